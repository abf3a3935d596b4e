// Stand-in for Unity's Component, Behaviour and MonoBehaviour: the parts attached to a GameObject, with coroutines.
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_GameObject;

        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject.m_Transform;

        public string tag
        {
            get => m_GameObject.tag;
            set => m_GameObject.tag = value;
        }

        internal override string GetName() => m_GameObject.name;
        internal override void SetName(string value) => m_GameObject.name = value;

        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value)
                {
                    return;
                }
                m_Enabled = value;
                if (this is MonoBehaviour behaviour)
                {
                    Engine.Sync(behaviour);
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken;
        internal bool m_EnableCalled;
        internal bool m_Started;
        internal bool m_StartPending;
        internal bool m_DestroyCalled;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!m_GameObject.activeInHierarchy)
            {
                Debug.LogError("StartCoroutine on the inactive object " + name);
                return null;
            }
            return Scheduler.Start(this, routine);
        }
    }
}
