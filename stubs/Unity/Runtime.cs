// Stand-in for Unity's runtime services: Time, Input, Screen, Application, Random and Debug (console lines).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;

        internal static void Advance(float delta)
        {
            frameCount++;
            unscaledDeltaTime = delta;
            deltaTime = delta * timeScale;
            unscaledTime += delta;
            realtimeSinceStartup += delta;
            time += deltaTime;
        }

        internal static void Reset()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = realtimeSinceStartup = 0f;
            frameCount = 0;
            timeScale = 1f;
        }
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        Menu = 319,
        Mouse0 = 323,
        Mouse1 = 324,
        Mouse2 = 325
    }

    // Input of the current frame; the host queues a tap or a key for the next frame.
    public static class Input
    {
        private static Touch[] s_Touches = new Touch[0];
        private static readonly HashSet<KeyCode> s_Keys = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_PendingKeys = new HashSet<KeyCode>();
        private static bool s_PendingTap;

        public static bool multiTouchEnabled { get; set; } = true;
        public static int touchCount => s_Touches.Length;
        public static Touch[] touches => (Touch[])s_Touches.Clone();
        public static Vector3 mousePosition { get; private set; }
        public static bool anyKeyDown => s_Keys.Count > 0;

        public static Touch GetTouch(int index) => s_Touches[index];
        public static bool GetKeyDown(KeyCode key) => s_Keys.Contains(key);
        public static bool GetKey(KeyCode key) => s_Keys.Contains(key);
        public static bool GetKeyUp(KeyCode key) => false;
        public static bool GetMouseButtonDown(int button) => s_Keys.Contains(KeyCode.Mouse0 + button);
        public static bool GetMouseButton(int button) => s_Keys.Contains(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => false;

        internal static void QueueTap() => s_PendingTap = true;
        internal static void QueueKey(KeyCode key) => s_PendingKeys.Add(key);

        internal static void BeginFrame()
        {
            s_Keys.Clear();
            s_Keys.UnionWith(s_PendingKeys);
            s_PendingKeys.Clear();
            if (s_PendingTap)
            {
                var center = new Vector2(Screen.width / 2f, Screen.height / 2f);
                s_Touches = new[] { new Touch { fingerId = 0, position = center, phase = TouchPhase.Began, tapCount = 1 } };
                mousePosition = center;
                s_Keys.Add(KeyCode.Mouse0);
                s_PendingTap = false;
            }
        }

        internal static void EndFrame()
        {
            s_Touches = new Touch[0];
            s_Keys.Clear();
        }

        internal static void Reset()
        {
            EndFrame();
            s_PendingKeys.Clear();
            s_PendingTap = false;
        }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
        public static float dpi { get; set; } = 420f;
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16
    }

    public enum SystemLanguage
    {
        Chinese = 6,
        English = 10,
        French = 14,
        German = 15,
        Italian = 21,
        Japanese = 22,
        Korean = 23,
        Portuguese = 28,
        Russian = 30,
        Spanish = 34,
        Unknown = 42
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public static class Application
    {
        public static string version => "1.0";
        public static bool isEditor => false;
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static SystemLanguage systemLanguage => SystemLanguage.English;
        public static string persistentDataPath => Directory.GetCurrentDirectory();
        public static int targetFrameRate { get; set; } = -1;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        // Set by Quit: the host ends its run when it sees it.
        public static bool QuitRequested { get; set; }

        public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);

        public static void Quit()
        {
            Debug.Log("Application.Quit");
            QuitRequested = true;
        }
    }

    public static class Random
    {
        private static System.Random s_Random = new System.Random();

        public static void InitState(int seed) => s_Random = new System.Random(seed);

        public static float value => (float)s_Random.NextDouble();

        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (float)s_Random.NextDouble() * (maxInclusive - minInclusive);

        public static int Range(int minInclusive, int maxExclusive) => maxExclusive <= minInclusive ? minInclusive : s_Random.Next(minInclusive, maxExclusive);

        public static Vector2 insideUnitCircle
        {
            get
            {
                var angle = value * 2f * Mathf.PI;
                var radius = Mathf.Sqrt(value);
                return new Vector2(Mathf.Cos(angle) * radius, Mathf.Sin(angle) * radius);
            }
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Write("Log", message);
        public static void Log(object message, Object context) => Write("Log", message);
        public static void LogWarning(object message) => Write("Warning", message);
        public static void LogWarning(object message, Object context) => Write("Warning", message);
        public static void LogError(object message) => Write("Error", message);
        public static void LogError(object message, Object context) => Write("Error", message);
        public static void LogException(Exception exception) => Write("Exception", exception);
        public static void LogException(Exception exception, Object context) => Write("Exception", exception);
        public static void LogFormat(string format, params object[] args) => Write("Log", string.Format(format, args));
        public static void LogWarningFormat(string format, params object[] args) => Write("Warning", string.Format(format, args));
        public static void LogErrorFormat(string format, params object[] args) => Write("Error", string.Format(format, args));

        private static void Write(string kind, object message)
        {
            Console.Out.WriteLine(kind + ": " + (message == null ? "Null" : message.ToString()));
        }
    }
}
