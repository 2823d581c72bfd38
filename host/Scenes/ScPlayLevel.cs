// The level screen: the board is drawn by the GUI; the scene holds the shepherd, the side walls, the
// cameras the managers look up, the back/restart popups and the help popup.
using TalreLin.Geometry.Display;
using TalreLin.Geometry.Menus.Help;
using TalreLin.Geometry.Menus.Play;
using TalreLin.Geometry.Menus.Polydex;
using TalreLin.Geometry.Menus.Popups;
using UnityEngine;
using static Host.Builder;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>The layer Polydex puts its shepherd on, the one its camera shows.</summary>
        const int PolydexLayer = 15;

        [Scene("ScPlayLevel")]
        static void PlayLevel()
        {
            Context();
            // The Polydex's layer is shown by its own camera only.
            Camera().cullingMask = ~(1 << PolydexLayer);
            Systems();

            Obj("ShepGo", null, 120, 110, -5);
            Quad("DR", null, 1004, 384, 40, 768, null, 9).Add<GUIResize>();
            Quad("DL", null, 20, 384, 40, 768, null, 9).Add<GUIResize>();
            Obj("FxGodRay", null, 512, 768, 8);
            Obj("FxGodRayPrecis", null, 512, 768, 8);
            Quad("Bouche", null, 120, 150, 20, 10, "Images/Shepherd/Bouche", -6).GetComponent<Renderer>().enabled = false;
            // The badges line up from BadgeStart; they fly out of the Polydex's book.
            Obj("BadgeStart", null, 900, 700, -5);
            // The book at the bottom right; its parent's collider takes the clicks while the book is shown.
            GameObject polydexCollider = Obj("PolydexCollider", null, 964, 60, -5);
            polydexCollider.transform.localScale = new Vector3(80, 80, 1);
            polydexCollider.Add<BoxCollider>();
            GameObject polydexButton = Quad("Polydex", polydexCollider.transform, 0, 0, 1, 1, "Images/Polydex/BookButtonClosed");
            polydexCollider.Add<BT_PolydexCollider>(c => c.m_BtPoly = polydexButton.Add<BT_Polydex>(b =>
            {
                b.m_TexBookOpen = Resources.Load<Texture2D>("Images/Polydex/BookButtonOpen");
                b.m_TexBookClose = Resources.Load<Texture2D>("Images/Polydex/BookButtonClosed");
                b.m_IDCardPrefab = Prefabs.Asset("ScPlayLevel/IDCard", Prefabs.IDCard);
            }));
            PolydexCamera();
            Camera popupCam = Prefabs.OtherCamera("CamPopup");
            Prefabs.OtherCamera("CamForeground");

            Obj("ScPlayLevel").Add<ScPlayLevel>(s =>
            {
                s.backPopup = LevelPopup("PopBack", "Popup.Back", 1);
                s.restartPopup = LevelPopup("PopReStart", "Popup.Restart", -1);
                s.popupCamera = popupCam;
                s.polydexButton = polydexButton;
            });
            // After the level's script: it starts once the level controller is made.
            LevelHelpPopup();
        }

        /// <summary>The Polydex's own camera, and the goal text on the layer only it shows.</summary>
        static void PolydexCamera()
        {
            Camera cam = Prefabs.OtherCamera("CamPolyDex");
            Text("PolydexGoaText", cam.transform, 0, 300).gameObject.layer = PolydexLayer;
        }

        /// <summary>The help button's popup, closed: next rule, all rules, support (behind the parents' gate), close.</summary>
        static void LevelHelpPopup()
        {
            GameObject go = Obj("HelpPopup", null, 512, 384, -5);
            var popup = go.Add<HelpPopup>();
            popup.background = Quad("BackGround", go.transform, 0, -130, 420, 200, "Images/Help/Background", 1);
            popup.closeButton = Button("Close", go.transform, 190, -50, 50, 50, "Std/Tex/Button2/Delete");
            popup.closeButton.Add<HelpPopupCloseButton>(b => b.helpPopup = popup);
            GameObject next = Button("NextRule", go.transform, -120, -130, 120, 70, "Images/Help/NextRule");
            popup.nextRuleButton = next.Add<HelpPopupNextRuleButton>(b => { b.helpPopup = popup; b.m_YourText = "Help.NextRule"; b.m_TextMesh = Text("Text", next.transform, 0, -0.8f); });
            GameObject all = Button("AllRules", go.transform, 0, -130, 120, 70, "Images/Help/AllRules");
            popup.allRulesButton = all.Add<HelpPopupAllRulesButton>(b => { b.helpPopup = popup; b.m_YourText = "Help.AllRules"; b.m_TextMesh = Text("Text", all.transform, 0, -0.8f); });
            GameObject support = Button("Support", go.transform, 120, -130, 120, 70, "Images/Help/Support");
            popup.supportButton = support.Add<HelpPopupSupportButton>(b => { b.helpPopup = popup; b.m_YourText = "Help.Support"; b.m_TextMesh = Text("Text", support.transform, 0, -0.8f); b.m_AgeGate = AgeGate(null); });
        }

        /// <summary>
        /// A yes/no popup, closed as the scene holds it. ScPlayLevel moves it onto its button (the
        /// back button at the top left, the restart one at the top right): its parts hang below it,
        /// toward the middle of the screen (side = 1 rightward, -1 leftward).
        /// </summary>
        static Popup LevelPopup(string name, string key, float side)
        {
            GameObject go = Obj(name, null, 512, 384, -30);
            var popup = go.Add<Popup>(p => { p.m_YourText = key; p.m_Localised = true; });
            popup.m_BackGround = Quad("BackGround", go.transform, side * 160, -110, 300, 160, "Images/Popup/Background", 1);
            popup.m_TextMesh = Text("Text", go.transform, side * 160, -70);
            popup.m_PositivAnswer = Button("Yes", go.transform, side * 160 - 60, -140, 80, 60, "Images/Popup/Yes");
            popup.m_PositivAnswer.Add<PopupPositiv>(p => p.m_Popup = popup);
            popup.m_NegativAnswer = Button("No", go.transform, side * 160 + 60, -140, 80, 60, "Images/Popup/No");
            popup.m_NegativAnswer.Add<PopupNegativ>(p => p.m_Popup = popup);
            return popup;
        }
    }
}
