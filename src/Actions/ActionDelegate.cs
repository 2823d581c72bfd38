/*
 * Action whose start, step and end are supplied by event handlers; it ends once the step handler
 * returns false.
 */
namespace TalreLin.Geometry.Actions
{
    using UnityEngine;

    public class ActionDelegate : ActionBase
    {
        public bool m_DoAction;

        public override void StartAction()
        {
            if (StartActionEvent != null)
                StartActionEvent();
            m_DoAction = true;
            return;
        }

        /// <summary>
        /// Returns true on the call where DoActionEvent yields false, so the action ends on the
        /// following call. With no handler attached, it runs one step and then ends.
        /// </summary>
        public override bool Update_LL()
        {
            if (m_DoAction == false)
            {
                return false;
            }

            if (DoActionEvent != null)
                m_DoAction = DoActionEvent();
            else
                m_DoAction = false;

            return true;
        }

        public override void EndAction()
        {
            if (EndActionEvent != null)
                EndActionEvent();
        }


        public delegate void VoidDelegate();
        public delegate bool BoolDelegate();

        public event BoolDelegate DoActionEvent;
        public event VoidDelegate StartActionEvent;
        public event VoidDelegate EndActionEvent;

    }
}
