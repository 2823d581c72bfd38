// The about screen: scrolling credits (drawn by the menu) beside the studio, privacy and licence links.
using TalreLin.Geometry.Menus.About;
using TalreLin.Geometry.Menus.World;
using UnityEngine;
using static Host.Builder;

namespace Host
{
    public static partial class Scenes
    {
        [Scene("ScAbout")]
        static void About()
        {
            Context();
            Camera();
            Systems();
            // Positions are centres in 1024 by 768 GUI pixels with y downward, and the last
            // argument is depth: the backgrounds are at 0 and 1, the other items at 2.
            SettingsGuiTexture("Background", 512, 384, 1024, 768, "Images/About/Background", 0);
            // The second background covers the left half only: centre x 256, width 512.
            SettingsGuiTexture("Background2", 256, 384, 512, 768, "Images/About/Background2", 1);
            SettingsGuiTexture("VALROVIA", 256, 180, 240, 120, "Std/Tex/Com/valrovia", 2);
            // The link buttons form a column centred at x 256, over the second background.
            SettingsGuiTexture("Privacy", 256, 360, 220, 60, "Images/About/Button", 2);
            SettingsGuiTexture("EULA", 256, 450, 220, 60, "Images/About/Button", 2);
            SettingsGuiTexture("Rate", 256, 540, 220, 60, "Images/About/Rate", 2);
            SettingsGuiTexture("Share", 256, 620, 220, 60, "Images/About/Share", 2);
            SettingsGuiTexture("Version", 900, 740, 160, 30, "Images/About/Version", 2);
            Button("BT_Back", null, 70, 70, 100, 100, "Images/Buttons/Retour").Add<BT_Back>();
            // Leaving the about menu loads "Intro".
            Obj("AboutMenu").Add<AboutMenu>(m => m.m_SceneToLoadBack = "Intro");
        }
    }
}
