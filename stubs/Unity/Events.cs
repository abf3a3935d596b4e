// Stand-in for Unity's UnityEngine.Events: UnityAction and UnityEvent; every added listener is reported as a persistent one.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        internal readonly List<Delegate> m_Calls = new List<Delegate>();

        /// <summary>
        /// Unity counts only editor-saved listeners here, so AddListener calls add to this count
        /// only in the stub.
        /// </summary>
        public int GetPersistentEventCount() => m_Calls.Count;
        public Object GetPersistentTarget(int index) => m_Calls[index].Target as Object;
        public string GetPersistentMethodName(int index) => m_Calls[index].Method.Name;
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => m_Calls.Add(call);

        public void Invoke() => m_Calls.ForEach(call => ((UnityAction)call)());
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => m_Calls.Add(call);

        public void Invoke(T0 arg0) => m_Calls.ForEach(call => ((UnityAction<T0>)call)(arg0));
    }
}
