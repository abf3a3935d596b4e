// Stand-in for Unity's player loop: scene roots, the lifecycle messages, frames and deferred destruction.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static readonly List<GameObject> Roots = new List<GameObject>();
        internal static bool Loading;

        private static readonly List<MonoBehaviour> s_PendingStarts = new List<MonoBehaviour>();
        private static readonly List<Object> s_PendingDestroys = new List<Object>();
        private static readonly Dictionary<(Type, string, int), MethodInfo> s_Methods = new Dictionary<(Type, string, int), MethodInfo>();

        internal static void AddRoot(GameObject go)
        {
            Roots.Add(go);
            go.m_IsSceneRoot = true;
        }

        internal static void RemoveRoot(GameObject go)
        {
            if (RemoveRef(Roots, go))
            {
                go.m_IsSceneRoot = false;
            }
        }

        internal static int RootIndex(GameObject go) => IndexOfRef(Roots, go);

        // List lookups by reference: Object.Equals treats every destroyed object as equal to null.
        internal static int IndexOfRef<T>(List<T> list, T item) where T : class
        {
            for (var i = 0; i < list.Count; i++)
            {
                if (ReferenceEquals(list[i], item))
                {
                    return i;
                }
            }
            return -1;
        }

        internal static bool RemoveRef<T>(List<T> list, T item) where T : class
        {
            var index = IndexOfRef(list, item);
            if (index >= 0)
            {
                list.RemoveAt(index);
            }
            return index >= 0;
        }

        internal static bool InScene(GameObject go)
        {
            if (go.m_Destroyed)
            {
                return false;
            }
            var root = go.m_Transform.root.m_GameObject;
            return root.m_IsSceneRoot;
        }

        // Active scene objects in hierarchy order: roots in creation order, depth first.
        private static List<GameObject> SceneObjects()
        {
            var result = new List<GameObject>();
            foreach (var root in Roots.ToArray())
            {
                Collect(root.m_Transform, false, result);
            }
            return result;
        }

        // An object and its children, depth first; inactive ones (and their children) only when includeInactive.
        internal static void Collect(Transform t, bool includeInactive, List<GameObject> result)
        {
            var go = t.m_GameObject;
            if (!includeInactive && !go.m_ActiveSelf)
            {
                return;
            }
            result.Add(go);
            foreach (var child in t.m_Children)
            {
                Collect(child, includeInactive, result);
            }
        }

        // Active scene objects and their components of the type.
        internal static IEnumerable<Object> FindAll(Type type)
        {
            foreach (var go in SceneObjects())
            {
                if (type.IsInstanceOfType(go))
                {
                    yield return go;
                }
                foreach (var component in go.m_Components.ToArray())
                {
                    if (type.IsInstanceOfType(component) && !component.m_Destroyed)
                    {
                        yield return component;
                    }
                }
            }
        }

        // Brings the lifecycle state of an object and its children in line with its activity and scene membership.
        internal static void Refresh(GameObject go)
        {
            foreach (var component in go.m_Components.ToArray())
            {
                if (component is MonoBehaviour behaviour)
                {
                    Sync(behaviour);
                }
            }
            foreach (var child in go.m_Transform.m_Children.ToArray())
            {
                if (ReferenceEquals(child.m_Parent, go.m_Transform))
                {
                    Refresh(child.m_GameObject);
                }
            }
        }

        internal static void OnComponentAdded(Component component)
        {
            if (component is MonoBehaviour behaviour)
            {
                Sync(behaviour);
            }
        }

        internal static void Sync(MonoBehaviour behaviour)
        {
            if (behaviour.m_Destroyed)
            {
                return;
            }
            var go = behaviour.m_GameObject;
            var active = go.activeInHierarchy && InScene(go);
            if (active && !Loading && !behaviour.m_Awoken)
            {
                behaviour.m_Awoken = true;
                Call(behaviour, "Awake");
                if (behaviour.m_Destroyed)
                {
                    return;
                }
                active = go.activeInHierarchy && InScene(go);
            }
            var shouldBeEnabled = active && behaviour.m_Enabled;
            if (shouldBeEnabled && !behaviour.m_EnableCalled && !Loading && behaviour.m_Awoken)
            {
                behaviour.m_EnableCalled = true;
                if (!behaviour.m_Started && !behaviour.m_StartPending)
                {
                    behaviour.m_StartPending = true;
                    s_PendingStarts.Add(behaviour);
                }
                Call(behaviour, "OnEnable");
            }
            else if (!shouldBeEnabled)
            {
                Disable(behaviour);
            }
            if (!go.activeInHierarchy)
            {
                Scheduler.StopAll(behaviour);
            }
        }

        internal static void EndLoad()
        {
            Loading = false;
            foreach (var root in Roots.ToArray())
            {
                if (!root.m_Destroyed)
                {
                    Refresh(root);
                }
            }
        }

        // One frame: Time, Input, pending Starts, Update, coroutines, LateUpdate, deferred Destroy.
        internal static void Frame(float deltaTime)
        {
            // No FixedUpdate, physics or rendering step runs here, whereas Unity's player loop
            // also sends FixedUpdate before Update.
            Time.Advance(deltaTime);
            Input.BeginFrame();
            RunPendingStarts();
            SendEveryFrame("Update");
            Scheduler.Tick();
            SendEveryFrame("LateUpdate");
            ProcessDestroys();
            Input.EndFrame();
        }

        private static void RunPendingStarts()
        {
            for (var pass = 0; pass < 100 && s_PendingStarts.Count > 0; pass++)
            {
                var starts = s_PendingStarts.ToArray();
                s_PendingStarts.Clear();
                foreach (var behaviour in starts)
                {
                    behaviour.m_StartPending = false;
                    if (!behaviour.m_Destroyed && behaviour.m_EnableCalled && !behaviour.m_Started)
                    {
                        behaviour.m_Started = true;
                        Call(behaviour, "Start");
                    }
                }
            }
        }

        // Update or LateUpdate: every started, enabled behaviour of the active scene objects that declares it.
        private static void SendEveryFrame(string message)
        {
            var listeners = new List<MonoBehaviour>();
            foreach (var go in SceneObjects())
            {
                foreach (var component in go.m_Components)
                {
                    if (component is MonoBehaviour behaviour && FindMethod(behaviour.GetType(), message, 0) != null)
                    {
                        listeners.Add(behaviour);
                    }
                }
            }
            foreach (var behaviour in listeners)
            {
                if (!behaviour.m_Destroyed && behaviour.m_EnableCalled && behaviour.m_Started)
                {
                    Call(behaviour, message);
                }
            }
        }

        // The message method: declared in the most derived class that has it (any access), never in the engine's own classes.
        internal static MethodInfo FindMethod(Type type, string name, int parameterCount)
        {
            var key = (type, name, parameterCount);
            if (s_Methods.TryGetValue(key, out var method))
            {
                return method;
            }
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (var candidate in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (candidate.Name == name && candidate.GetParameters().Length == parameterCount && !candidate.ContainsGenericParameters)
                    {
                        method = candidate;
                        break;
                    }
                }
                if (method != null)
                {
                    break;
                }
            }
            s_Methods[key] = method;
            return method;
        }

        internal static void Call(MonoBehaviour behaviour, string message)
        {
            var method = FindMethod(behaviour.GetType(), message, 0);
            if (method != null)
            {
                Invoke(behaviour, method, null);
            }
        }

        private static void Invoke(MonoBehaviour behaviour, MethodInfo method, object[] args)
        {
            try
            {
                method.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        // The method with one parameter when a value is sent, else the one without.
        internal static void SendMessageToAll(string methodName, object value)
        {
            var args = value == null ? null : new[] { value };
            foreach (var go in SceneObjects())
            {
                foreach (var component in go.m_Components.ToArray())
                {
                    if (component is MonoBehaviour behaviour && !behaviour.m_Destroyed && go.activeInHierarchy)
                    {
                        var method = FindMethod(behaviour.GetType(), methodName, args == null ? 0 : 1);
                        if (method != null)
                        {
                            Invoke(behaviour, method, args);
                        }
                    }
                }
            }
        }

        internal static void ScheduleDestroy(Object target)
        {
            if (!Object.IsNull(target))
            {
                s_PendingDestroys.Add(target);
            }
        }

        // Destroys requested by OnDisable/OnDestroy of this frame's destroys are done in a further pass.
        private static void ProcessDestroys()
        {
            for (var pass = 0; pass < 100 && s_PendingDestroys.Count > 0; pass++)
            {
                var due = s_PendingDestroys.ToArray();
                s_PendingDestroys.Clear();
                foreach (var target in due)
                {
                    DestroyNow(target);
                }
            }
        }

        private static void Disable(MonoBehaviour behaviour)
        {
            if (behaviour.m_EnableCalled)
            {
                behaviour.m_EnableCalled = false;
                Call(behaviour, "OnDisable");
            }
        }

        private static void CallOnDestroy(MonoBehaviour behaviour)
        {
            if (behaviour.m_Awoken && !behaviour.m_DestroyCalled)
            {
                behaviour.m_DestroyCalled = true;
                Call(behaviour, "OnDestroy");
            }
        }

        internal static void DestroyNow(Object target)
        {
            if (Object.IsNull(target))
            {
                return;
            }
            if (target is GameObject go)
            {
                var objects = new List<GameObject>();
                Collect(go.m_Transform, true, objects);
                foreach (var o in objects)
                {
                    foreach (var component in o.m_Components.ToArray())
                    {
                        if (component is MonoBehaviour behaviour)
                        {
                            Disable(behaviour);
                        }
                    }
                }
                foreach (var o in objects)
                {
                    foreach (var component in o.m_Components.ToArray())
                    {
                        if (component is MonoBehaviour behaviour)
                        {
                            CallOnDestroy(behaviour);
                        }
                    }
                }
                foreach (var o in objects)
                {
                    foreach (var component in o.m_Components)
                    {
                        component.m_Destroyed = true;
                        if (component is MonoBehaviour behaviour)
                        {
                            Scheduler.StopAll(behaviour);
                        }
                    }
                    o.m_Destroyed = true;
                }
                go.m_Transform.Detach();
                return;
            }
            if (target is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                return;
            }
            if (target is Component c)
            {
                if (c is MonoBehaviour behaviour)
                {
                    Disable(behaviour);
                    CallOnDestroy(behaviour);
                    Scheduler.StopAll(behaviour);
                }
                c.m_Destroyed = true;
                RemoveRef(c.m_GameObject.m_Components, c);
                return;
            }
            target.m_Destroyed = true;
        }

        internal static void Reset()
        {
            Loading = false;
            foreach (var root in Roots.ToArray())
            {
                DestroyNow(root);
            }
            foreach (var root in Roots)
            {
                root.m_IsSceneRoot = false;
            }
            Roots.Clear();
            s_PendingStarts.Clear();
            s_PendingDestroys.Clear();
            Scheduler.Clear();
            Time.Reset();
            Input.Reset();
        }
    }
}
