/*
 * Defines the per-frame action model. A subclass overrides Update_LL or FixedUpdate_LL to do one
 * step and returns false when it is finished. The public Update and FixedUpdate wrappers run that
 * step at most once per time value and call EndAction when it stops. ToTheEnd makes the next
 * wrapper call end the action, and Abort ends it at once and detaches it from its ActionManager.
 * ActionCounter is a one-step action that changes a shared counter.
 */
namespace TalreLin.Geometry.Actions
{
    using UnityEngine;

    public class ActionBase
    {
        /// <summary>
        /// Owner that Abort detaches this action from; when it is null, Abort only calls EndAction.
        /// </summary>
        public ActionManager m_Root;
        /// <summary>
        /// Time.time of the last Update run; a second call at the same time returns true without
        /// stepping.
        /// </summary>
        protected float m_UpdateTime;
        protected float m_FixedUpdateTime;
        protected bool m_ToTheEnd = false;

        public virtual void StartAction()
        {
            m_ToTheEnd = false;
            return;
        }

        public virtual bool Update_LL()
        {
            return true;
        }

        public bool Update()
        {
            // A repeated call within one frame is skipped unless ToTheEnd was requested, so a
            // forced end still runs at once.
            if (m_ToTheEnd == false && Time.time == m_UpdateTime)
            {
                return true;
            }

            m_UpdateTime = Time.time;

            bool DoAction;

            // Once ToTheEnd is set, Update_LL is not called: the action goes straight to EndAction
            // and reports false.
            DoAction = (m_ToTheEnd == false);
            if (DoAction == true)
                DoAction = Update_LL();
            if (DoAction == false)
                EndAction();

            return (DoAction);

        }

        public bool FixedUpdate()
        {
            if (m_ToTheEnd == false && Time.fixedTime == m_FixedUpdateTime)
            {
                return true;
            }

            m_FixedUpdateTime = Time.fixedTime;

            bool DoAction;

            DoAction = (m_ToTheEnd == false);
            if (DoAction == true)
                DoAction = FixedUpdate_LL();
            if (DoAction == false)
                EndAction();

            return (DoAction);

        }

        public virtual bool FixedUpdate_LL()
        {
            return true;
        }

        public virtual bool OnGUI()
        {
            return true;
        }

        public virtual void EndAction()
        {
        }

        public virtual void Abort()
        {
            EndAction();

            if (m_Root != null)
            {
                m_Root.Remove(this);
            }

        }

        public virtual void ToTheEnd()
        {
            m_ToTheEnd = true;
        }

    }

    public class ActionCounter : ActionBase
    {
        public int m_ValueToSet;
        public Counter m_Counter;
        public bool m_DoRelative = true;
        public bool m_DoIncrease = true;

        public ActionCounter(bool _DoIncrease, Counter _Counter)
        {
            m_DoRelative = true;
            m_DoIncrease = _DoIncrease;

            m_Counter = _Counter;
        }

        public ActionCounter(int _ValueToSet, Counter _Counter)
        {
            m_DoRelative = false;
            m_ValueToSet = _ValueToSet;

            m_Counter = _Counter;
        }

        /// <summary>
        /// Runs once, because returning false makes Update call EndAction and report completion in
        /// the same frame. Example: relative increase on a counter holding 3 leaves 4, and absolute
        /// mode with m_ValueToSet 7 leaves 7.
        /// </summary>
        public override bool Update_LL()
        {
            if (m_DoRelative == true)
            {
                if (m_DoIncrease == true)
                {
                    m_Counter.m_Value ++;
                }
                else
                {
                    m_Counter.m_Value --;
                }

            }
            else
                m_Counter.m_Value = m_ValueToSet;

            return false;
        }

        /// <summary>
        /// Shared mutable box, so several actions can change the same integer.
        /// </summary>
        public class Counter
        {
            public int m_Value;
        }
    }
}
