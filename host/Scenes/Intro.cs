// The title screen.
using TalreLin.Geometry.App.Synchronization;
using TalreLin.Geometry.Menus;
using TalreLin.Geometry.Menus.About;
using TalreLin.Geometry.Menus.AgeGate;
using TalreLin.Geometry.Menus.Intro;
using TalreLin.Geometry.Menus.Options;
using TalreLin.LegacyGUIElements;
using UnityEngine;
using static Host.Builder;

namespace Host
{
    public static partial class Scenes
    {
        [Scene("Intro")]
        static void Intro()
        {
            Context();
            Camera();
            Systems();
            Fond("Intro");
            var playerName = Text("TXT_PlayerName", null, 512, 600);

            AgeGatePopUp gate = AgeGate(null);

            var intro = Obj("ScIntro").Add<ScIntro>(s => s.m_AgeGatePopUp = gate);
            intro.Set("playerNameTextMesh", playerName);

            GameObject play = Button("BT_Play", null, 512, 330, 220, 110, "Std/Tex/Button2/Play");
            play.Add<BT_Play>(b => b.m_PlayText = Text("PlayText", play.transform, 0, -0.6f));
            Button("BT_Quit", null, 970, 714, 80, 80, "Std/Tex/Button2/Delete").Add<BT_Quit>();
            GameObject parents = Button("BT_Parents", null, 90, 714, 120, 80, "Std/Tex/Button2/About");
            parents.Add<AboutButton>().Set("text", Text("ParentsText", parents.transform, 0, -0.6f));
            parents.Add<ParentZoneModeComponent>();
            GameObject options = Button("BT_Options", null, 970, 54, 80, 80, "Std/Tex/Button2/Options");
            Text("OptionsText", options.transform, 0, -0.6f);
            options.Add<OptionsButton>();
        }

        /// <summary>The menu's full-screen background "Fond", drawn by the GUI.</summary>
        static void Fond(string background) =>
            Obj("Fond", null, 0.5f, 0.5f, 10).Add<GUITextureReplacement>(t => t.texture = Resources.Load<Texture2D>("Skin/Talrelin/Background/" + background));

        /// <summary>The parents' gate: hold it 3 s to pass; a full-screen locker behind it resets it.</summary>
        static AgeGatePopUp AgeGate(Transform parent)
        {
            GameObject go = Button("AgeGate", parent, 512, 384, 300, 200, "Std/Tex/AgeGate/Hold", "Hold");
            go.transform.localPosition = new Vector3(512, 384, -20);
            AgeGatePopUp gate = go.Add<AgeGatePopUp>();
            // Closed as the scene holds it: hidden and not clickable until opened.
            go.GetComponent<Collider>().enabled = false;
            foreach (Renderer r in go.GetComponentsInChildren<Renderer>()) r.enabled = false;
            GameObject locker = Obj("AgeGateLocker", parent, 512, 384, -10);
            locker.transform.localScale = new Vector3(1024, 768, 1);
            var collider = locker.Add<BoxCollider>(c => c.enabled = false);
            locker.Add<AgeGateLocker>(l => { l.m_AgeGate = gate; l.m_Collider = collider; });
            return gate;
        }
    }
}
