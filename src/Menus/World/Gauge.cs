/*
 * Drives a vertical gauge. Decrement animates m_ActualPointValue downward, and RefreshScale turns
 * each step into m_Controller's y scale. ComputeTouchedJaugeAnim flashes the three gauge parts red
 * at the same time. Both animations run on this component's own ActionManager, which Update
 * advances once per frame. The base flash color comes from m_TopJauge's _TintColor in Awake.
 */
using UnityEngine;
using TalreLin.Geometry.Actions;
using TalreLin.Geometry.Utilities;

namespace TalreLin.Geometry.Menus.World
{
    public class Gauge : MonoBehaviour
    {
        /// <summary>
        /// Value drawn as full height; RefreshScale divides by it.
        /// </summary>
        public float m_JaugePointMax = 200f;
        public float m_ActualPointValue = 0;
        private ActionSerie m_ActS = new ActionSerie();
        private ActionManager mActManager;
        private Color m_Color = Color.white;
        public GameObject m_Controller;
        public GameObject m_Eclaboussure;
        public GameObject m_TopJauge;
        public GameObject m_DownJaugeJauge;
        public GameObject m_CorJaugeJauge;
        void Awake()
        {
            mActManager = new ActionManager();
            m_Color = m_TopJauge.GetComponent<Renderer>().material.GetColor("_TintColor");
        }
        void Start()
        {
            m_ActS = new ActionSerie();
        }
        void Update()
        {
            mActManager.Update();
        }
        public void Decrement(float _DecreValue)
        {
            // -100 marks "not captured yet": the start value is read on the first callback, when
            // the tween actually runs, so it sees changes made by earlier tweens.
            float ActualValue = -100f;
            ActionInterpolate ActInte = new ActionInterpolate(InterpolationUtility.Equations.Linear, 0f, _DecreValue, 0.3f, null);
            ActInte.updateValueCallback += () =>
            {
                if (ActualValue == -100f)
                {
                    ActualValue = m_ActualPointValue; 
                }
                // The tween goes linearly from 0 to _DecreValue over 0.3 s; e.g. start 150 and
                // _DecreValue 50 end at 100.
                m_ActualPointValue = ActualValue - ActInte.GetValue();
                RefreshScale();
            };
            m_ActS.AddAction(ActInte);
            // m_ActS is handed to the manager only when the manager reports no actions; otherwise
            // the tween is only appended to m_ActS.
            if (mActManager.GetNbAction() == 0)
            {
                mActManager.Add(m_ActS);
            }
            ComputeTouchedJaugeAnim();

        }

        public void RefreshScale()
        {
            float jaugePercent = m_ActualPointValue / m_JaugePointMax;
            Vector3 localScale = m_Controller.transform.localScale;
            // Clamped to 0.001 so the height never reaches zero or goes negative; e.g. 100 of 200
            // points gives 0.5.
            localScale.y = Mathf.Max(0.001f, jaugePercent);
            m_Controller.transform.localScale = localScale;

            // Inverse of the clamped ratio: 0.5 gives the splash a y scale of 2, and the 0.001
            // floor gives 1000 and avoids dividing by zero.
            m_Eclaboussure.transform.localScale = new Vector3(1, 1f / Mathf.Max(0.001f, jaugePercent), 1);
        }

        private void ComputeTouchedJaugeAnim()
        {
          

            // One two-step series per gauge part fades base color to red in 0.1 s and back in 0.1
            // s; the parallel group makes all three parts flash together.
            ActionParallel ActPara = new ActionParallel();
            ActionSerie ActSTop = new ActionSerie();
            ActionInterpolateTintColor ActI1Top = new ActionInterpolateTintColor(mActManager, m_TopJauge, m_Color, Color.red, 0.1f, InterpolationUtility.Equations.Linear);
            ActionInterpolateTintColor ActI2Top = new ActionInterpolateTintColor(mActManager, m_TopJauge, Color.red, m_Color, 0.1f, InterpolationUtility.Equations.Linear);
            ActSTop.AddAction(ActI1Top);
            ActSTop.AddAction(ActI2Top);
            ActionSerie ActSCor = new ActionSerie();
            ActionInterpolateTintColor ActI1Cor = new ActionInterpolateTintColor(mActManager, m_CorJaugeJauge, m_Color, Color.red, 0.1f, InterpolationUtility.Equations.Linear);
            ActionInterpolateTintColor ActI2Cor = new ActionInterpolateTintColor(mActManager, m_CorJaugeJauge, Color.red, m_Color, 0.1f, InterpolationUtility.Equations.Linear);
            ActSCor.AddAction(ActI1Cor);
            ActSCor.AddAction(ActI2Cor);
            ActionSerie ActSDow = new ActionSerie();
            ActionInterpolateTintColor ActI1Dow = new ActionInterpolateTintColor(mActManager, m_DownJaugeJauge, m_Color, Color.red, 0.1f, InterpolationUtility.Equations.Linear);
            ActionInterpolateTintColor ActI2Dow = new ActionInterpolateTintColor(mActManager, m_DownJaugeJauge, Color.red, m_Color, 0.1f, InterpolationUtility.Equations.Linear);
            ActSDow.AddAction(ActI1Dow);
            ActSDow.AddAction(ActI2Dow);
            ActPara.AddAction(ActSTop);
            ActPara.AddAction(ActSCor);
            ActPara.AddAction(ActSDow);
            mActManager.Add(ActPara);
            }

         }
}
