/*
 * Moves a GameObject between two positions by driving a 0-to-1 ActionInterpolate inside an
 * ActionParallel, which is handed to the ActionManager when the action starts. Each eased value
 * lerps From to To and writes the transform in world or local space. Update_LL forwards to the
 * parallel until it reports it is finished.
 */
namespace TalreLin.Geometry.Actions
{
    using UnityEngine;
    using TalreLin.Geometry.Utilities;

    public class ActionInterpolatePosition : ActionBase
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
        bool useGlobalPos = false;

        public ActionInterpolatePosition(ActionManager actionManager, GameObject _GO, Vector3 _From, Vector3 _To, float _duration, InterpolationUtility.Equations _Equation, bool _useGlobalPos = false)
        {
            useGlobalPos = _useGlobalPos;
            mActionManager = actionManager;
            m_GO = _GO;
            From = _From;
            To = _To;
            m_duration = _duration;

            // The starting position is captured at construction, so moving the object between
            // construction and start does not change this base.
            if (useGlobalPos)
                q = m_GO.transform.position;
            else
                q = m_GO.transform.localPosition;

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
            //move object with lerp func

            ActionInterpolate ActIF4 = new ActionInterpolate(m_Equation, 0.0f, 1.0f, m_duration, null);

            ActIF4.updateValueCallback += () =>
            {
                // In local mode the lerped vector is an offset from the captured position: q
                // (1,0,0), From zero and To (0,2,0) at 0.5 give (1,1,0). In global mode the lerped
                // vector is used as the absolute position.
                var v = Vector3.Lerp(From, To, ActIF4.GetValue());
                if (useGlobalPos)
                    m_GO.transform.position = v;
                else
                    m_GO.transform.localPosition = q + v;
            };

            m_LongestSerie.AddAction(ActIF4);

            mActionManager.Add(m_LongestSerie);
        }


        public override bool Update_LL()
        {
            m_DoAction = m_LongestSerie.Update_LL();

            if (m_DoAction == false)
            {
                if (useGlobalPos)
                    m_GO.transform.position = q;
                else
                    m_GO.transform.localPosition = q;

                EndAction();
                return false;
            }
            return true;
        }

    }
}
