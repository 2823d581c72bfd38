/*
 * Eases a Vector2 by running one ActionInterpolate per axis in its own ActionParallel, which it
 * starts and steps itself instead of handing to the ActionManager. Each axis callback writes its
 * component into m_Result. m_UpdateValue is raised after every step and once more at the end.
 */
namespace TalreLin.Geometry.Actions
{
    using UnityEngine;
    using TalreLin.Geometry.Utilities;

    public class ActionInterpolateVec : ActionBase
    {
        public event System.Action m_UpdateValue;

        private bool m_DoAction = false;

        private Vector2 m_Result = Vector2.zero;
        private readonly Vector2 m_StartValue = Vector2.zero;
        private readonly Vector2 m_EndValue = Vector2.zero;
        private readonly float m_Duration;

        private readonly InterpolationUtility.Equations m_InterpolType;
        private ActionParallel m_ActP;


        public ActionInterpolateVec(InterpolationUtility.Equations _fct, Vector2 _startV, Vector2 _endV, float _duration, System.Action _func = null)
        {
            m_StartValue = _startV;
            m_EndValue = _endV;
            m_Duration = _duration;
            m_InterpolType = _fct;
            m_UpdateValue = _func;
        }

        public override void StartAction()
        {
            m_DoAction = true;

            m_ActP = new ActionParallel();

            var actInterX = new ActionInterpolate(m_InterpolType, m_StartValue.x, m_EndValue.x, m_Duration, null);
            var actInterY = new ActionInterpolate(m_InterpolType, m_StartValue.y, m_EndValue.y, m_Duration, null);

            actInterX.updateValueCallback += () =>
            {
                m_Result.x = actInterX.GetValue();
            };
            actInterY.updateValueCallback += () =>
            {
                m_Result.y = actInterY.GetValue();
            };

            m_ActP.AddAction(actInterX);
            m_ActP.AddAction(actInterY);

            m_ActP.StartAction();
        }


        public override bool Update_LL()
        {
            if (!m_DoAction)
            {
                // Reached on the call after the parallel reports completion, so the last eased
                // value is followed by one more call that snaps to the end value.
                EndAction();
                return false;
            }

            // m_UpdateValue fires on every step, including the one where the parallel reports it
            // has finished.
            m_DoAction = m_ActP.Update_LL();

            m_UpdateValue?.Invoke();

            return true;
        }

        public Vector2 GetValue()
        {
            return m_Result;
        }

        public override void EndAction()
        {
            // Both components jump to their end values at once, so easing (0,0) to (4,2) ends at
            // exactly (4,2).
            m_Result = m_EndValue;
            m_UpdateValue?.Invoke();
        }

    }
}
