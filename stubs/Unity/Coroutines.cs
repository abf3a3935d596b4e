// Stand-in for Unity's coroutines and Invoke: YieldInstruction, Coroutine, WaitForSeconds, CustomYieldInstruction and their scheduler.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal bool m_Done;
        internal int m_ResumeFrame;
        internal float m_ResumeTime;
        internal CustomYieldInstruction m_WaitFor;
        internal Coroutine m_WaitForCoroutine;

        internal Coroutine()
        {
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    internal static class Scheduler
    {
        private static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        private static readonly List<PendingInvoke> s_Invokes = new List<PendingInvoke>();

        private sealed class PendingInvoke
        {
            public MonoBehaviour Owner;
            public string Method;
            public float Time;
            public float RepeatRate;
            public int Frame;
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine { m_Owner = owner, m_Routine = routine };
            coroutine.m_Stack.Push(routine);
            s_Coroutines.Add(coroutine);
            Advance(coroutine);
            return coroutine;
        }

        private static void Advance(Coroutine coroutine)
        {
            while (!coroutine.m_Done)
            {
                var top = coroutine.m_Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    coroutine.m_Done = true;
                    return;
                }
                if (coroutine.m_Done)
                {
                    return;
                }
                if (!moved)
                {
                    coroutine.m_Stack.Pop();
                    if (coroutine.m_Stack.Count == 0)
                    {
                        coroutine.m_Done = true;
                    }
                    continue;
                }
                var current = top.Current;
                coroutine.m_ResumeFrame = Time.frameCount + 1;
                coroutine.m_ResumeTime = 0f;
                coroutine.m_WaitFor = null;
                coroutine.m_WaitForCoroutine = null;
                switch (current)
                {
                    case CustomYieldInstruction custom:
                        coroutine.m_WaitFor = custom;
                        return;
                    case IEnumerator nested:
                        coroutine.m_Stack.Push(nested);
                        continue;
                    case WaitForSeconds wait:
                        coroutine.m_ResumeTime = Time.time + wait.m_Seconds;
                        return;
                    case Coroutine other:
                        coroutine.m_WaitForCoroutine = other;
                        return;
                    default:
                        return;
                }
            }
        }

        private static bool Ready(Coroutine coroutine)
        {
            if (Time.frameCount < coroutine.m_ResumeFrame || Time.time < coroutine.m_ResumeTime)
            {
                return false;
            }
            if (coroutine.m_WaitForCoroutine != null && !coroutine.m_WaitForCoroutine.m_Done)
            {
                return false;
            }
            return coroutine.m_WaitFor == null || !coroutine.m_WaitFor.keepWaiting;
        }

        internal static void Tick()
        {
            foreach (var coroutine in s_Coroutines.ToArray())
            {
                if (!coroutine.m_Done && !coroutine.m_Owner.m_Destroyed && Ready(coroutine))
                {
                    Advance(coroutine);
                }
            }
            s_Coroutines.RemoveAll(c => c.m_Done);

            foreach (var invoke in s_Invokes.ToArray())
            {
                if (invoke.Frame >= Time.frameCount || invoke.Time > Time.time || !s_Invokes.Contains(invoke))
                {
                    continue;
                }
                if (invoke.RepeatRate >= 0f)
                {
                    invoke.Time += invoke.RepeatRate;
                }
                else
                {
                    s_Invokes.Remove(invoke);
                }
                if (!invoke.Owner.m_Destroyed && !Engine.SendMessage(invoke.Owner, invoke.Method, null))
                {
                    Debug.LogError("Trying to Invoke method: " + invoke.Owner.GetType().Name + "." + invoke.Method + " couldn't be called.");
                }
            }
        }

        internal static void Stop(MonoBehaviour owner, Coroutine routine)
        {
            if (routine != null && ReferenceEquals(routine.m_Owner, owner))
            {
                routine.m_Done = true;
            }
        }

        internal static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (var coroutine in s_Coroutines)
            {
                if (ReferenceEquals(coroutine.m_Owner, owner) && coroutine.m_Routine == routine)
                {
                    coroutine.m_Done = true;
                }
            }
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (var coroutine in s_Coroutines)
            {
                if (ReferenceEquals(coroutine.m_Owner, owner))
                {
                    coroutine.m_Done = true;
                }
            }
        }

        internal static void Invoke(MonoBehaviour owner, string methodName, float time, float repeatRate)
        {
            s_Invokes.Add(new PendingInvoke { Owner = owner, Method = methodName, Time = Time.time + time, RepeatRate = repeatRate, Frame = Time.frameCount });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string methodName)
        {
            s_Invokes.RemoveAll(i => ReferenceEquals(i.Owner, owner) && (methodName == null || i.Method == methodName));
        }

        internal static bool IsInvoking(MonoBehaviour owner, string methodName)
        {
            return s_Invokes.Exists(i => ReferenceEquals(i.Owner, owner) && i.Method == methodName);
        }

        internal static void Clear()
        {
            foreach (var coroutine in s_Coroutines)
            {
                coroutine.m_Done = true;
            }
            s_Coroutines.Clear();
            s_Invokes.Clear();
        }
    }
}
