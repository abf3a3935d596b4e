// Stand-in for Unity's player loop: scene roots, the lifecycle messages, frames and deferred destruction.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static readonly List<GameObject> Roots = new List<GameObject>();
        internal static bool Loading;

        private static readonly List<MonoBehaviour> s_PendingStarts = new List<MonoBehaviour>();
        private static readonly List<(Object target, float time)> s_PendingDestroys = new List<(Object, float)>();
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

        // All scene objects in hierarchy order: roots in creation order, depth first.
        internal static List<GameObject> SceneObjects(bool includeInactive)
        {
            var result = new List<GameObject>();
            foreach (var root in Roots.ToArray())
            {
                Collect(root.m_Transform, includeInactive, result);
            }
            return result;
        }

        private static void Collect(Transform t, bool includeInactive, List<GameObject> result)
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

        internal static IEnumerable<Object> FindAll(Type type, bool includeInactive)
        {
            foreach (var go in SceneObjects(includeInactive))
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
            else if (!shouldBeEnabled && behaviour.m_EnableCalled)
            {
                behaviour.m_EnableCalled = false;
                Call(behaviour, "OnDisable");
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
            Time.Advance(deltaTime);
            Input.BeginFrame();
            RunPendingStarts();
            foreach (var behaviour in Listeners("Update"))
            {
                if (!behaviour.m_Destroyed && behaviour.m_EnableCalled && behaviour.m_Started)
                {
                    Call(behaviour, "Update");
                }
            }
            Scheduler.Tick();
            foreach (var behaviour in Listeners("LateUpdate"))
            {
                if (!behaviour.m_Destroyed && behaviour.m_EnableCalled && behaviour.m_Started)
                {
                    Call(behaviour, "LateUpdate");
                }
            }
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

        private static List<MonoBehaviour> Listeners(string message)
        {
            var result = new List<MonoBehaviour>();
            foreach (var go in SceneObjects(false))
            {
                foreach (var component in go.m_Components)
                {
                    if (component is MonoBehaviour behaviour && FindMethod(behaviour.GetType(), message, 0) != null)
                    {
                        result.Add(behaviour);
                    }
                }
            }
            return result;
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

        internal static void Invoke(MonoBehaviour behaviour, MethodInfo method, object[] args)
        {
            object result;
            try
            {
                result = method.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return;
            }
            if (result is IEnumerator routine && !behaviour.m_Destroyed)
            {
                behaviour.StartCoroutine(routine);
            }
        }

        internal static bool SendMessage(MonoBehaviour behaviour, string methodName, object value)
        {
            var type = behaviour.GetType();
            MethodInfo method;
            object[] args;
            if (value != null)
            {
                method = FindMethod(type, methodName, 1);
                args = new[] { value };
                if (method == null)
                {
                    method = FindMethod(type, methodName, 0);
                    args = null;
                }
            }
            else
            {
                method = FindMethod(type, methodName, 0);
                args = null;
                if (method == null)
                {
                    method = FindMethod(type, methodName, 1);
                    args = method == null ? null : new[] { DefaultOf(method.GetParameters()[0].ParameterType) };
                }
            }
            if (method == null)
            {
                return false;
            }
            Invoke(behaviour, method, args);
            return true;
        }

        private static object DefaultOf(Type type) => type.IsValueType ? Activator.CreateInstance(type) : null;

        internal static void SendMessageToAll(string methodName, object value)
        {
            foreach (var go in SceneObjects(false))
            {
                foreach (var component in go.m_Components.ToArray())
                {
                    if (component is MonoBehaviour behaviour && !behaviour.m_Destroyed && go.activeInHierarchy)
                    {
                        SendMessage(behaviour, methodName, value);
                    }
                }
            }
        }

        internal static void ScheduleDestroy(Object target, float delay)
        {
            if (!Object.IsNull(target))
            {
                s_PendingDestroys.Add((target, Time.time + delay));
            }
        }

        private static void ProcessDestroys()
        {
            for (var pass = 0; pass < 100; pass++)
            {
                var due = new List<Object>();
                for (var i = 0; i < s_PendingDestroys.Count; i++)
                {
                    if (s_PendingDestroys[i].time <= Time.time)
                    {
                        due.Add(s_PendingDestroys[i].target);
                        s_PendingDestroys.RemoveAt(i);
                        i--;
                    }
                }
                if (due.Count == 0)
                {
                    return;
                }
                foreach (var target in due)
                {
                    DestroyNow(target);
                }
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
                        if (component is MonoBehaviour behaviour && behaviour.m_EnableCalled)
                        {
                            behaviour.m_EnableCalled = false;
                            Call(behaviour, "OnDisable");
                        }
                    }
                }
                foreach (var o in objects)
                {
                    foreach (var component in o.m_Components.ToArray())
                    {
                        if (component is MonoBehaviour behaviour && behaviour.m_Awoken && !behaviour.m_DestroyCalled)
                        {
                            behaviour.m_DestroyCalled = true;
                            Call(behaviour, "OnDestroy");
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
                    if (behaviour.m_EnableCalled)
                    {
                        behaviour.m_EnableCalled = false;
                        Call(behaviour, "OnDisable");
                    }
                    if (behaviour.m_Awoken && !behaviour.m_DestroyCalled)
                    {
                        behaviour.m_DestroyCalled = true;
                        Call(behaviour, "OnDestroy");
                    }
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
