// Stand-ins for Unity's coroutine types: Coroutine, the yield instructions and AsyncOperation.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    /// <summary>An operation that completes over the next frames (scene loads).</summary>
    public class AsyncOperation : YieldInstruction
    {
        internal float m_Progress;
        internal bool m_IsDone;
        internal Action m_Activate;
        Action<AsyncOperation> m_Completed;

        public bool isDone => m_IsDone;
        public float progress => m_IsDone ? 1f : m_Progress;
        public bool allowSceneActivation { get; set; } = true;

        public event Action<AsyncOperation> completed
        {
            add
            {
                if (m_IsDone) value(this);
                else m_Completed += value;
            }
            remove => m_Completed -= value;
        }

        // Advances by one frame; returns true once done.
        internal bool Advance()
        {
            if (m_IsDone) return true;
            if (m_Progress < 0.9f)
            {
                // Progress advances at a fixed pace here: 0.45 after one frame, 0.9 after two, and
                // done on the third if activation is allowed. In Unity, the actual load time
                // decides the pace.
                m_Progress = Mathf.Min(0.9f, m_Progress + 0.45f);
                return false;
            }
            if (!allowSceneActivation) return false;
            m_Activate?.Invoke();
            m_IsDone = true;
            m_Completed?.Invoke(this);
            return true;
        }
    }

    /// <summary>A running coroutine: a stack of enumerators and what the top one waits for.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        internal bool m_Done;
        readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        object m_Waiting;
        float m_WaitUntil;
        int m_YieldFrame = -1;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_Owner = owner;
            m_Stack.Push(routine);
        }

        bool Ready(Runtime.Phase phase)
        {
            switch (m_Waiting)
            {
                case null: return phase == Runtime.Phase.Start || phase == Runtime.Phase.Update && Time.frameCount > m_YieldFrame;
                case WaitForSeconds _: return phase == Runtime.Phase.Update && Time.time >= m_WaitUntil;
                case WaitForEndOfFrame _: return phase == Runtime.Phase.EndOfFrame;
                case WaitForFixedUpdate _: return phase == Runtime.Phase.FixedUpdate;
                case AsyncOperation op: return phase == Runtime.Phase.Update && op.isDone;
                case Coroutine co: return phase == Runtime.Phase.Update && co.m_Done;
                default: return phase == Runtime.Phase.Update;
            }
        }

        // Runs the coroutine until its next yield when what it waits for is ready in this phase.
        internal void Step(Runtime.Phase phase)
        {
            if (m_Done || !Ready(phase)) return;
            m_Waiting = null;
            while (m_Stack.Count > 0)
            {
                if (m_Owner.m_Destroyed || m_Done) { m_Done = true; return; }
                IEnumerator top = m_Stack.Peek();
                if (!top.MoveNext())
                {
                    m_Stack.Pop();
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested)
                {
                    m_Stack.Push(nested);
                    continue;
                }
                m_Waiting = current;
                m_YieldFrame = Time.frameCount;
                if (current is WaitForSeconds w) m_WaitUntil = Time.time + w.m_Seconds;
                return;
            }
            m_Done = true;
        }
    }
}
