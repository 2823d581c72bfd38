/*
 * Pops a button in by scaling it from 0 to 1 with an elastic ease-out over 1 s. It drives its own
 * ActionParallel and ends on the tick after that inner action reports completion.
 */
using TalreLin.Geometry.Actions;
using TalreLin.Geometry.Display.Buttons;
using TalreLin.Geometry.Utilities;
using UnityEngine;

namespace TalreLin.Geometry.Core.Actions
{
    public class ActionButtonAppears : ActionBase
    {
        private ActionParallel m_ActP;
        private readonly Button m_Bt;
        private bool m_DoAction;

        public ActionButtonAppears(Button _bt)
        {
            m_Bt = _bt;
        }

        public override void StartAction()
        {
            m_DoAction = true;
            m_ActP = new ActionParallel();
            var _actI
                = new ActionInterpolate(InterpolationUtility.Equations.ElasticEaseOut, 0.0f, 1.0f, 1.0f);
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
            // The inner result is only stored here, so this tick still returns true and the next
            // tick returns false.
            m_DoAction = m_ActP.Update_LL();
            return true;
        }

        public override void EndAction()
        {
        }
    }
}
