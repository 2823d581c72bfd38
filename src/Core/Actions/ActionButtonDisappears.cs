/*
 * Pops a button out by scaling it from 1 to 0 with an elastic ease-in over 0.7 s. It drives its
 * own ActionParallel and, once that finishes, removes the button from ButtonManager unless it was
 * built with _RemoveBt false.
 */
using TalreLin.Geometry.Actions;
using TalreLin.Geometry.Display.Buttons;
using TalreLin.Geometry.Utilities;
using UnityEngine;

namespace TalreLin.Geometry.Core.Actions
{
    public class ActionButtonDisappears : ActionBase
    {
        private ActionParallel m_ActP;
        private readonly Button m_Bt;
        private bool m_DoAction;
        private readonly bool m_RemoveBt;

        public ActionButtonDisappears(Button _bt, bool _RemoveBt = true)
        {
            m_Bt = _bt;
            m_RemoveBt = _RemoveBt;
        }

        public override void StartAction()
        {
            m_DoAction = true;
            m_ActP = new ActionParallel();
            var _actI
                = new ActionInterpolate
                      (InterpolationUtility.Equations.ElasticEaseIn, 1.0f, 0.0f, 0.7f);
            _actI.updateValueCallback += () => { m_Bt.Scale = new Vector2(_actI.GetValue(), _actI.GetValue()); };
            m_ActP.AddAction(_actI);
            m_ActP.StartAction();
        }

        public override bool Update_LL()
        {
            if (!m_DoAction)
            {
                EndAction();
                return false;
            }
            m_DoAction = m_ActP.Update_LL();
            return true;
        }

        public override void EndAction()
        {
            // When removal is off, the button stays registered at scale 0.
            if (m_RemoveBt)
            {
                ButtonManager.Instance.RemoveButton(m_Bt);
            }
        }
    }
}
