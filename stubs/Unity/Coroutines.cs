// Stand-in for Unity's coroutines: Coroutine, CustomYieldInstruction and their scheduler. A routine
// resumes the next frame, or once the CustomYieldInstruction it yielded stops waiting.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Coroutine
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal bool m_Done;
        internal int m_ResumeFrame;
        internal CustomYieldInstruction m_WaitFor;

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
            var coroutine = new Coroutine { m_Owner = owner, m_Routine = routine };
            s_Coroutines.Add(coroutine);
            Advance(coroutine);
            return coroutine;
        }

        private static void Advance(Coroutine coroutine)
        {
            bool moved;
            try
            {
                moved = coroutine.m_Routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                coroutine.m_Done = true;
                return;
            }
            if (!moved)
            {
                coroutine.m_Done = true;
                return;
            }
            coroutine.m_ResumeFrame = Time.frameCount + 1;
            // Any other yielded value, including a Coroutine or WaitForSeconds, waits only one
            // frame here, whereas Unity waits for the nested coroutine to finish or for the
            // seconds to pass.
            coroutine.m_WaitFor = coroutine.m_Routine.Current as CustomYieldInstruction;
        }

        private static bool Ready(Coroutine coroutine)
        {
            return Time.frameCount >= coroutine.m_ResumeFrame && (coroutine.m_WaitFor == null || !coroutine.m_WaitFor.keepWaiting);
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
