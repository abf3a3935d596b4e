// Stand-in for Unity's runtime services: Time, Input, Screen, Application, Random and Debug (console lines).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static int frameCount { get; private set; }

        internal static void Advance(float delta)
        {
            frameCount++;
            deltaTime = delta;
            time += deltaTime;
        }

        internal static void Reset()
        {
            time = deltaTime = 0f;
            frameCount = 0;
        }
    }

    public enum TouchPhase
    {
        Began
    }

    public struct Touch
    {
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode
    {
        Escape = 27,
        Space = 32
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

        public static bool GetKeyDown(KeyCode key) => s_Keys.Contains(key);

        internal static void QueueTap() => s_PendingTap = true;
        internal static void QueueKey(KeyCode key) => s_PendingKeys.Add(key);

        internal static void BeginFrame()
        {
            s_Keys.Clear();
            s_Keys.UnionWith(s_PendingKeys);
            s_PendingKeys.Clear();
            if (s_PendingTap)
            {
                s_Touches = new[] { new Touch { phase = TouchPhase.Began } };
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
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaLocalAreaNetwork = 2
    }

    public static class Application
    {
        /// <summary>
        /// Fixed at 1.0 in this stub; Unity returns the version set in the player settings.
        /// </summary>
        public static string version => "1.0";
        public static bool isEditor => false;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        // Set by Quit: the host ends its run when it sees it.
        public static bool QuitRequested { get; set; }

        /// <summary>
        /// Only logs the URL here; Unity opens it with the system's default handler.
        /// </summary>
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

        /// <summary>
        /// Range is 0 up to but not including 1 here, since NextDouble never returns 1; Unity's
        /// value can be 1.
        /// </summary>
        public static float value => (float)s_Random.NextDouble();

        /// <summary>
        /// maxInclusive is never reached here, as NextDouble stays below 1; Unity's float Range can
        /// return it.
        /// </summary>
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (float)s_Random.NextDouble() * (maxInclusive - minInclusive);

        public static int Range(int minInclusive, int maxExclusive) => maxExclusive <= minInclusive ? minInclusive : s_Random.Next(minInclusive, maxExclusive);
    }

    public static class Debug
    {
        public static void Log(object message) => Write("Log", message);
        public static void LogError(object message) => Write("Error", message);
        public static void LogException(Exception exception) => Write("Exception", exception);

        private static void Write(string kind, object message)
        {
            Console.Out.WriteLine(kind + ": " + (message == null ? "Null" : message.ToString()));
        }
    }
}
