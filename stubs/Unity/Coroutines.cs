// Stand-in for Unity's coroutines: Coroutine, CustomYieldInstruction and their scheduler.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Coroutine
    {
        internal MonoBehaviour m_Owner;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal bool m_Done;
        internal int m_ResumeFrame;
        internal CustomYieldInstruction m_WaitFor;
        internal Coroutine m_WaitForCoroutine;

        internal Coroutine()
        {
        }
    }

    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }

    internal static class Scheduler
    {
        private static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine { m_Owner = owner };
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
            if (Time.frameCount < coroutine.m_ResumeFrame)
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

        internal static void Clear()
        {
            foreach (var coroutine in s_Coroutines)
            {
                coroutine.m_Done = true;
            }
            s_Coroutines.Clear();
        }
    }
}
