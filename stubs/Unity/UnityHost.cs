// Host-side API of the Unity stand-in: what the engine does for a scene, driven by example/ and tests/
using System.Collections.Generic;

namespace UnityEngine
{
    public static class UnityHost
    {
        // Scene building: Awake/OnEnable are deferred until EndLoad.
        public static void BeginLoad() => Engine.Loading = true;

        // Awake (+OnEnable when enabled) for every active scene object in hierarchy order; then normal rules apply.
        public static void EndLoad() => Engine.EndLoad();

        // A root that is not in the scene: no lifecycle for it or its children, never updated, not found by Find*.
        public static GameObject CreatePrefab(string name) => new GameObject(name, false);

        // One frame: Time advances; pending Start()s; Update(); coroutines; LateUpdate(); deferred Destroy; input cleared.
        public static void Step(float deltaTime) => Engine.Frame(deltaTime);

        // Next frame: Input.touchCount 1, touches[0].phase Began.
        public static void Tap() => Input.QueueTap();

        // Next frame: Input.GetKeyDown(key) true.
        public static void PressKey(KeyCode key) => Input.QueueKey(key);

        // Every active scene MonoBehaviour that declares the method (any access), like OnApplicationPause/Focus/Quit.
        public static void SendMessageToAll(string method, object arg = null) => Engine.SendMessageToAll(method, arg);

        // Destroys every scene object (OnDisable, OnDestroy), Time back to 0, input cleared.
        public static void Reset() => Engine.Reset();

        public static IEnumerable<GameObject> SceneRoots => Engine.Roots.ToArray();
    }
}
