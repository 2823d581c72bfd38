/*
 * Fades a colour property on a GameObject's material. It eases a 0-to-1 value in an ActionParallel
 * registered with the ActionManager at start and lerps From to To on each step.
 */
namespace TalreLin.Geometry.Actions
{
    using UnityEngine;
    using TalreLin.Geometry.Utilities;

    public class ActionInterpolateTintColor : ActionBase
    {
        public bool m_DoAction = true;
        private Color From = Color.black;
        private Color To = Color.black;
        protected float m_StartTime;

        private ActionParallel m_LongestSerie;

        private GameObject m_GO;
        private Material Current;
        /// <summary>
        /// Shader property written on each step; the callback reads it every time, so a change
        /// takes effect on the next step.
        /// </summary>
        public string m_ColorName = "_TintColor";

        private float m_duration = 0;
        ActionManager mActionManager;
        InterpolationUtility.Equations m_Equation;

        public ActionInterpolateTintColor(ActionManager actionManager, GameObject _GO, Color _From, Color _To, float _duration, InterpolationUtility.Equations _Equation)
        {
            mActionManager = actionManager;
            m_GO = _GO;
            From = _From;
            To = _To;
            m_duration = _duration;
            // Needs a Renderer on the object. Renderer.material gives this renderer its own
            // material instance, so the colour change does not reach other renderers that share
            // the original.
            Current = m_GO.GetComponent<Renderer>().material;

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

            Color col_Out = new Color();
            ActIF4.updateValueCallback += () =>
            {
                col_Out = Color.Lerp(From, To, ActIF4.GetValue());

                // Lerps every channel, including alpha: From black and To white at 0.5 give
                // (0.5,0.5,0.5,1).
                Current.SetColor(m_ColorName, col_Out);
            };

            m_LongestSerie.AddAction(ActIF4);

            mActionManager.Add(m_LongestSerie);
        }


        public override bool Update_LL()
        {
            m_DoAction = m_LongestSerie.Update_LL();


            if (m_DoAction == false)
            {
                EndAction();
                return false;
            }

            return true;
        }

    }
}
