// Stand-in for Unity's UnityEngine.GameObject: a named, activatable holder of components with a RectTransform.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal readonly RectTransform m_Transform;
        internal bool m_ActiveSelf = true;
        internal bool m_IsSceneRoot;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, true)
        {
        }

        public GameObject(string name, params Type[] components) : this(name, true)
        {
            foreach (var type in components)
            {
                AddComponent(type);
            }
        }

        internal GameObject(string name, bool sceneRoot)
        {
            this.name = name;
            m_Transform = new RectTransform { m_GameObject = this };
            m_Components.Add(m_Transform);
            if (sceneRoot)
            {
                Engine.AddRoot(this);
            }
        }

        public Transform transform => m_Transform;
        public GameObject gameObject => this;
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool activeSelf => m_ActiveSelf;

        public bool activeInHierarchy
        {
            get
            {
                for (var t = (Transform)m_Transform; t is not null; t = t.m_Parent)
                {
                    if (!t.m_GameObject.m_ActiveSelf)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value)
            {
                return;
            }
            m_ActiveSelf = value;
            Engine.Refresh(this);
        }

        public bool CompareTag(string tag) => this.tag == tag;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                return m_Transform;
            }
            var component = (Component)Activator.CreateInstance(componentType, true);
            component.m_GameObject = this;
            m_Components.Add(component);
            Engine.OnComponentAdded(component);
            return component;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            foreach (var component in m_Components)
            {
                if (type.IsInstanceOfType(component))
                {
                    return component;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            var result = new List<T>();
            foreach (var component in m_Components)
            {
                if (component is T t)
                {
                    result.Add(t);
                }
            }
            return result.ToArray();
        }

        public Component[] GetComponents(Type type)
        {
            var result = new List<Component>();
            foreach (var component in m_Components)
            {
                if (type.IsInstanceOfType(component))
                {
                    result.Add(component);
                }
            }
            return result.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);

        public Component GetComponentInChildren(Type type, bool includeInactive = false)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return null;
            }
            var own = GetComponent(type);
            if (own != null)
            {
                return own;
            }
            foreach (var child in m_Transform.m_Children)
            {
                var found = child.m_GameObject.GetComponentInChildren(type, includeInactive);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var result = new List<T>();
            if (includeInactive || activeInHierarchy)
            {
                CollectInChildren(this, includeInactive, result);
            }
            return result.ToArray();
        }

        private static void CollectInChildren<T>(GameObject go, bool includeInactive, List<T> result)
        {
            foreach (var component in go.m_Components)
            {
                if (component is T t)
                {
                    result.Add(t);
                }
            }
            foreach (var child in go.m_Transform.m_Children)
            {
                if (includeInactive || child.m_GameObject.m_ActiveSelf)
                {
                    CollectInChildren(child.m_GameObject, includeInactive, result);
                }
            }
        }

        public T GetComponentInParent<T>(bool includeInactive = false) => (T)(object)GetComponentInParent(typeof(T), includeInactive);

        public Component GetComponentInParent(Type type, bool includeInactive = false)
        {
            for (var t = (Transform)m_Transform; t is not null; t = t.m_Parent)
            {
                if (includeInactive || t.m_GameObject.activeInHierarchy)
                {
                    var found = t.m_GameObject.GetComponent(type);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return null;
        }

        public void SendMessage(string methodName, object value = null)
        {
            foreach (var component in m_Components.ToArray())
            {
                if (component is MonoBehaviour behaviour && !behaviour.m_Destroyed)
                {
                    Engine.SendMessage(behaviour, methodName, value);
                }
            }
        }
    }
}
