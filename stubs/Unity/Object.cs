// Stand-in for Unity's UnityEngine.Object: identity, destroyed-equals-null, Destroy, Instantiate (a deep copy) and Find.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Object
    {
        private static int s_NextInstanceId;

        private readonly int m_InstanceId = ++s_NextInstanceId;
        internal bool m_Destroyed;
        private string m_Name = "";

        public string name
        {
            get => GetName();
            set => SetName(value);
        }

        internal virtual string GetName() => m_Name;
        internal virtual void SetName(string value) => m_Name = value;

        public override string ToString() => name + " (" + GetType().FullName + ")";
        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);
        public override int GetHashCode() => m_InstanceId;

        internal static bool IsNull(Object o) => ReferenceEquals(o, null) || o.m_Destroyed;

        public static bool operator ==(Object x, Object y)
        {
            var xNull = IsNull(x);
            var yNull = IsNull(y);
            if (xNull || yNull)
            {
                return xNull && yNull;
            }
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) => !(x == y);

        public static implicit operator bool(Object exists) => !IsNull(exists);

        public static void Destroy(Object obj) => Engine.ScheduleDestroy(obj);

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Instantiate(original, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Instantiate(original, parent);

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (var found in Engine.FindAll(typeof(T)))
            {
                return (T)found;
            }
            return null;
        }
    }

    // Instantiate: copies a GameObject hierarchy (of a GameObject or a component) with its components, remapping references into the copy.
    internal static class Cloner
    {
        private const int MaxDepth = 10;

        public static Object Instantiate(Object original, Transform parent)
        {
            if (Object.IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            var sourceGo = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component source, Component copy)>();
            var root = CloneObject(sourceGo, null, map, pairs);
            root.name = sourceGo.name + "(Clone)";
            foreach (var (source, copy) in pairs)
            {
                CopyFields(source, copy, map, 0);
            }
            root.m_Transform.Attach(parent);
            Engine.Refresh(root);
            return original is GameObject ? root : (Object)map[original];
        }

        private static GameObject CloneObject(GameObject source, Transform parent, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var copy = new GameObject(source.name, false);
            copy.m_ActiveSelf = source.m_ActiveSelf;
            copy.tag = source.tag;
            map[source] = copy;
            var st = source.m_Transform;
            var ct = copy.m_Transform;
            map[st] = ct;
            ct.m_LocalPosition = st.m_LocalPosition;
            ct.m_LocalRotation = st.m_LocalRotation;
            ct.m_LocalScale = st.m_LocalScale;
            ct.m_SizeDelta = st.m_SizeDelta;
            if (parent is not null)
            {
                ct.m_Parent = parent;
                parent.m_Children.Add(ct);
            }
            foreach (var component in source.m_Components)
            {
                if (component is Transform || component.m_Destroyed)
                {
                    continue;
                }
                var newComponent = (Component)CreateInstance(component.GetType());
                newComponent.m_GameObject = copy;
                if (component is Behaviour behaviour)
                {
                    ((Behaviour)newComponent).m_Enabled = behaviour.m_Enabled;
                }
                copy.m_Components.Add(newComponent);
                map[component] = newComponent;
                pairs.Add((component, newComponent));
            }
            foreach (var child in st.m_Children)
            {
                CloneObject(child.gameObject, ct, map, pairs);
            }
            return copy;
        }

        private static object CreateInstance(Type type)
        {
            return type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true)
                : RuntimeHelpers.GetUninitializedObject(type);
        }

        private static bool IsEngineBase(Type type)
        {
            return type == typeof(object) || type == typeof(Object) || type == typeof(Component) || type == typeof(Behaviour)
                || type == typeof(MonoBehaviour) || type == typeof(Transform) || type == typeof(RectTransform);
        }

        private static void CopyFields(object source, object copy, Dictionary<object, object> map, int depth)
        {
            for (var type = source.GetType(); type != null && !IsEngineBase(type); type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Only NonSerialized fields are skipped, so private fields without
                    // SerializeField and readonly fields are copied too, unlike Unity's
                    // Instantiate, which copies only serialized fields and leaves the rest at
                    // their initial values.
                    if (field.IsDefined(typeof(NonSerializedAttribute), false))
                    {
                        continue;
                    }
                    if (TryCloneValue(field.GetValue(source), field.FieldType, map, depth, out var value))
                    {
                        field.SetValue(copy, value);
                    }
                }
            }
        }

        private static bool TryCloneValue(object value, Type declaredType, Dictionary<object, object> map, int depth, out object result)
        {
            result = value;
            if (typeof(Delegate).IsAssignableFrom(declaredType))
            {
                return false;
            }
            if (value == null)
            {
                return typeof(Object).IsAssignableFrom(declaredType) || declaredType == typeof(string) || declaredType.IsArray
                    || IsList(declaredType) || IsCopiedClass(declaredType);
            }
            var type = value.GetType();
            if (value is Object obj)
            {
                result = map.TryGetValue(obj, out var mapped) ? mapped : obj;
                return true;
            }
            if (value is string || type.IsValueType)
            {
                return true;
            }
            if (value is Delegate)
            {
                return false;
            }
            if (value is UnityEventBase unityEvent)
            {
                result = CloneEvent(unityEvent, map);
                return true;
            }
            if (value is Array array)
            {
                var elementType = type.GetElementType();
                var newArray = Array.CreateInstance(elementType, array.Length);
                for (var i = 0; i < array.Length; i++)
                {
                    newArray.SetValue(CloneElement(array.GetValue(i), elementType, map, depth), i);
                }
                result = newArray;
                return true;
            }
            if (IsList(type))
            {
                var elementType = type.GetGenericArguments()[0];
                var newList = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)value)
                {
                    newList.Add(CloneElement(item, elementType, map, depth));
                }
                result = newList;
                return true;
            }
            if (IsCopiedClass(type) && depth < MaxDepth)
            {
                var copy = CreateInstance(type);
                CopyFields(value, copy, map, depth + 1);
                result = copy;
                return true;
            }
            return false;
        }

        private static object CloneElement(object item, Type elementType, Dictionary<object, object> map, int depth)
        {
            return TryCloneValue(item, elementType, map, depth + 1, out var value) ? value : item;
        }

        private static bool IsList(Type type) => type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);

        private static bool IsCopiedClass(Type type)
        {
            return type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(type) && type.Assembly == typeof(Object).Assembly;
        }

        private static UnityEventBase CloneEvent(UnityEventBase source, Dictionary<object, object> map)
        {
            var copy = (UnityEventBase)CreateInstance(source.GetType());
            // Listeners with a null target, and listeners on engine objects, are kept, with the
            // target remapped into the copy when it was cloned; listeners on other targets are
            // dropped. Unity's Instantiate copies only listeners saved in the editor, so listeners
            // added by AddListener would be missing from its clone.
            foreach (var call in source.m_Calls)
            {
                if (call.Target == null)
                {
                    copy.m_Calls.Add(call);
                }
                else if (call.Target is Object target)
                {
                    copy.m_Calls.Add(map.TryGetValue(target, out var mapped) ? Delegate.CreateDelegate(call.GetType(), mapped, call.Method) : call);
                }
            }
            return copy;
        }
    }
}
