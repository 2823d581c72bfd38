/*
 * The in-level help popup starts hidden, registers itself with the level's HelpManager in Start
 * and places itself over the help button. Open and Close show or hide the close button, the
 * background, the three rule and support buttons and the support button's age gate together. Open
 * also clears any gate that was left open.
 */
using TalreLin.Geometry.Core.Help;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Menus.AgeGate;
using TalreLin.Geometry.Utilities;
using UnityEngine;
using UnityEngine.Serialization;

namespace TalreLin.Geometry.Menus.Help {
    // ReSharper disable once CheckNamespace
    public class HelpPopup : MonoBehaviour {
        [FormerlySerializedAs("m_BackGround")]
        public GameObject background;

        [FormerlySerializedAs("m_CloseBt")]
        public GameObject closeButton;

        [FormerlySerializedAs("m_BtNxtRule")]
        public HelpPopupNextRuleButton nextRuleButton;

        [FormerlySerializedAs("m_BtAllRule")]
        public HelpPopupAllRulesButton allRulesButton;

        [FormerlySerializedAs("m_BtSupport")]
        public HelpPopupSupportButton supportButton;
        public HelpManager helpManager;

        private bool isOpen;

        // Use this for initialization
        private void Awake() {
            Close();
        }


        // Use this for initialization
        private void Start() {
            helpManager = LevelController.instance.helpManager;
            helpManager.helpPopup = this;

            // z is forced to -5 after the conversion, so the popup sits at a fixed depth.
            Vector3 _textPos = GetWorldPosFromButton(helpManager.m_BtHpOpCl);
            _textPos.z = -5;
            transform.position = _textPos;
        }

        /// <summary>
        /// Converts the button's GUI rect centre to world space. The y flip turns a top-down GUI
        /// coordinate into bottom-up screen space, measured against the standard screen height
        /// before AdaptToScreen scales it; for example, a centre at y 100 becomes the standard
        /// height minus 100.
        /// </summary>
        Vector3 GetWorldPosFromButton(Display.Buttons.Button button) {
            var camera = GameObject.Find("Main Camera");
            var p = button.GetRect().center;
            p.y = Display.ScreenManager.ScreenStandard.height - p.y;
            var v1 = p.AdaptToScreen();
            var v2 = new Vector3(v1.x, v1.y, 0);
            return camera.GetComponent<Camera>().ScreenToWorldPoint(v2);
        }

        // Update is called once per frame
        private void Update() {
        }

        public void Close() {
            closeButton.SetActive(false);
            background.SetActive(false);
            allRulesButton.gameObject.SetActive(false);
            nextRuleButton.gameObject.SetActive(false);
            supportButton.gameObject.SetActive(false);
            supportButton.m_AgeGate.gameObject.SetActive(false);
            isOpen = false;
        }

        public void Open() {
            closeButton.SetActive(true);
            background.SetActive(true);
            allRulesButton.gameObject.SetActive(true);
            nextRuleButton.gameObject.SetActive(true);
            supportButton.gameObject.SetActive(true);

            // Resetting a gate that was left open means a reopened help popup never shows a
            // half-finished hold.
            if (supportButton.m_AgeGate.IsOpened) {
                supportButton.m_AgeGate.Reset();
            }
            supportButton.m_AgeGate.gameObject.SetActive(true);
            
            isOpen = true;
        }
    }
}
