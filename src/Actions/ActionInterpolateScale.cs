/*
 * Scales a GameObject by easing a 0-to-1 value in an ActionParallel registered with the
 * ActionManager at start. From and To are treated as per-axis factors of the scale captured at
 * construction.
 */
namespace TalreLin.Geometry.Actions
{
    using UnityEngine;
    using TalreLin.Geometry.Utilities;

    public class ActionInterpolateScale : ActionBase
    {
        public bool m_DoAction = true;
        private Vector3 From = Vector3.zero;
        private Vector3 To = Vector3.zero;
        protected float m_StartTime;

        private ActionParallel m_LongestSerie;

        private GameObject m_GO;

        private float m_duration = 0;
        Vector3 q = Vector3.zero;
        ActionManager mActionManager;
        InterpolationUtility.Equations m_Equation;

        public ActionInterpolateScale(ActionManager actionManager, GameObject _GO, Vector3 _From, Vector3 _To, float _duration, InterpolationUtility.Equations _Equation)
        {
            mActionManager = actionManager;
            m_GO = _GO;
            From = _From;
            To = _To;
            m_duration = _duration;

            // Base scale that every factor multiplies; From and To of (1,1,1) leave it unchanged.
            q = m_GO.transform.localScale;

            m_Equation = _Equation;
        }

        public override void StartAction()
        {
            base.StartAction();
            SetupAlpha();
        }

        public void SetupAlpha()
        {
            m_LongestSerie = new ActionParallel();

            ActionInterpolate ActIF4 = new ActionInterpolate(m_Equation, 0.0f, 1.0f, m_duration, null);

            ActIF4.updateValueCallback += () =>
            {
                // v is this step's per-axis factor, lying between From and To for the current
                // eased value.
                var v = Vector3.Lerp(From, To, ActIF4.GetValue());

                // Works on a copy so q keeps its captured value across steps; for example, q
                // (2,2,2) and v (1,0.5,1) give (2,1,2).
                var q1 = q;
                q1.x *= v.x;
                q1.y *= v.y;
                q1.z *= v.z;
                m_GO.transform.localScale = q1;
            };

            m_LongestSerie.AddAction(ActIF4);

            mActionManager.Add(m_LongestSerie);
        }


        /// <summary>
        /// The action lasts as long as the inner parallel reports that it is still running.
        /// </summary>
        public override bool Update_LL()
        {
            m_DoAction = m_LongestSerie.Update_LL();


            if (m_DoAction == false)
            {
                m_GO.transform.localScale = q;

                EndAction();
                return false;
            }

            return true;
        }

    }
}
