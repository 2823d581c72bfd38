/*
 * A help popup button: a click asks the HelpManager for the next rule and records a help use in
 * the gaming stats. Its label is set once in Start.
 */
using TalreLin.Geometry.Analytics;
using TalreLin.Geometry.Localization;
using UnityEngine;
using UnityEngine.Serialization;

namespace TalreLin.Geometry.Menus.Help
{
    // ReSharper disable once CheckNamespace
    public class HelpPopupNextRuleButton : MonoBehaviour
    {
        public bool m_Localised = true;

        public string m_YourText = "";

        [FormerlySerializedAs("m_HelpPop")]
        public HelpPopup helpPopup;

        public TextMesh m_TextMesh;

        // Use this for initialization
        void Start()
        {
            SetText(m_YourText, m_Localised);
        }


        void OnMouseUpAsButton()
        {
            helpPopup.helpManager.OnGetNextRule();
            GamingStatsMgr.GetInstance().NotifyLevelHelp();
        }

        /// <summary>
        /// The label is m_YourText, used as a TextManager key when localised and as literal text
        /// otherwise; the flag passed in replaces m_Localised.
        /// </summary>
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
