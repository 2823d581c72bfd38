// The level screen: the board is drawn by the GUI; the scene holds the shepherd, the side walls, the
// cameras the managers look up and the back/restart popups.
using TalreLin.Geometry.Display;
using TalreLin.Geometry.Menus.Play;
using TalreLin.Geometry.Menus.Polydex;
using TalreLin.Geometry.Menus.Popups;
using TalreLin.Geometry.Skins.Fx;
using UnityEngine;
using UnityEngine.StandIn;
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
            Prefabs.Register();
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
            Obj("BadgeStart", null, 900, 700, -5);
            Obj("Polydex", null, 60, 700, -5);
            Obj("Shapes");
            Camera cam = Prefabs.OtherCamera("CamPolyDex");
            Text("PolydexGoaText", cam.transform, 0, 300).gameObject.layer = PolydexLayer;
            Camera popupCam = Prefabs.OtherCamera("CamPopup");
            GameObject polydexButton = Quad("BT_Polydex", null, 60, 700, 80, 80, null, -5);
            polydexButton.Add<BT_Polydex>();

            Obj("ScPlayLevel").Add<ScPlayLevel>(s =>
            {
                s.backPopup = Popup("PopBack", "Popup.Back", 1);
                s.restartPopup = Popup("PopReStart", "Popup.Restart", -1);
                s.popupCamera = popupCam;
                s.polydexButton = polydexButton;
            });
        }

        /// <summary>
        /// A yes/no popup, closed as the scene holds it. ScPlayLevel moves it onto its button (the
        /// back button at the top left, the restart one at the top right): its parts hang below it,
        /// toward the middle of the screen (side = 1 rightward, -1 leftward).
        /// </summary>
        static Popup Popup(string name, string key, float side)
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
