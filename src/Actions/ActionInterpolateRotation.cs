/*
 * Rotates a GameObject between two Euler-angle orientations. It eases a 0-to-1 value in an
 * ActionParallel registered with the ActionManager at start and applies each step to
 * localRotation.
 */
namespace TalreLin.Geometry.Actions
{
    using UnityEngine;
    using TalreLin.Geometry.Utilities;

    public class ActionInterpolateRotation : ActionBase
    {
        public bool m_DoAction = true;
        private Quaternion From = Quaternion.identity;
        private Quaternion To = Quaternion.identity;
        protected float m_StartTime;

        private ActionParallel m_LongestSerie;

        private GameObject m_GO;

        private float m_duration = 0;
        Quaternion q = Quaternion.identity;
        ActionManager mActionManager;
        InterpolationUtility.Equations m_Equation;

        public ActionInterpolateRotation(ActionManager actionManager, GameObject _GO, Vector3 _From, Vector3 _To, float _duration, InterpolationUtility.Equations _Equation)
        {
            mActionManager = actionManager;
            m_GO = _GO;
            // Euler angles are turned into quaternions once here, so each step only needs
            // Quaternion.Lerp.
            From = Quaternion.Euler(_From);
            To = Quaternion.Euler(_To);

            m_duration = _duration;

            // Local rotation at construction; every step is composed onto it.
            q = m_GO.transform.localRotation;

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
                // The lerped rotation is multiplied on the right of the captured one, so From and
                // To are relative to it. For example, From zero and To (0,90,0) end at the base
                // rotation turned 90 degrees about its own Y axis.
                var v = q * Quaternion.Lerp(From, To, ActIF4.GetValue());
                m_GO.transform.localRotation = v;
            };

            m_LongestSerie.AddAction(ActIF4);


            mActionManager.Add(m_LongestSerie);
        }


        public override bool Update_LL()
        {
            m_DoAction = m_LongestSerie.Update_LL();


            if (m_DoAction == false)
            {
                m_GO.transform.localRotation = q;

                EndAction();
                return false;
            }

            return true;
        }

    }
}
