/*
 * A help popup button that puts the support page behind the age gate. A click shows the gate,
 * records a help use and opens the gate with OnAgeGate as the callback. That callback opens the
 * page in the browser and hides the gate again.
 */
using TalreLin.Geometry.Analytics;
using TalreLin.Geometry.Localization;
using TalreLin.Geometry.Menus.AgeGate;
using UnityEngine;
using UnityEngine.Serialization;

namespace TalreLin.Geometry.Menus.Help
{
    // ReSharper disable once CheckNamespace
    public class HelpPopupSupportButton : MonoBehaviour
    {
        public bool m_Localised = true;

        public string m_YourText = "";

        [FormerlySerializedAs("m_HelpPop")]
        public HelpPopup helpPopup;

        public TextMesh m_TextMesh;
        public AgeGatePopUp m_AgeGate;

        // Use this for initialization
        void Start()
        {
            SetText(m_YourText, m_Localised);
            // The gate starts inactive, so it stays hidden until this button is clicked.
            m_AgeGate.gameObject.SetActive(false);
        }


        void OnMouseUpAsButton()
        {
            // The gate object is activated before Open so that its Update runs and can time the
            // hold.
            m_AgeGate.gameObject.SetActive(true);
            GamingStatsMgr.GetInstance().NotifyLevelHelp();
            m_AgeGate.Open(OnAgeGate);
        }

        void OnAgeGate()
        {
            Application.OpenURL("http://support.example/about/faq");
            m_AgeGate.gameObject.SetActive(false);
        }

        public void SetText(string _txt, bool _localised)
        {
            m_Localised = _localised;

            var txtToDraw = "";
            if (m_Localised)
            {
                txtToDraw = TextManager.Get(m_YourText);
            }
            else
            {
                txtToDraw = m_YourText;
            }

            m_TextMesh.text = txtToDraw;
        }
    }
}
