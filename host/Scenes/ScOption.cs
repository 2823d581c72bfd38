// The options screen: language flags (drawn by the menu), music and sound volume steppers.
using TalreLin.Geometry.Menus.Options;
using TalreLin.Geometry.Menus.World;
using TalreLin.LegacyGUIElements;
using UnityEngine;
using static Host.Builder;

namespace Host
{
    public static partial class Scenes
    {
        [Scene("ScOption")]
        static void Option()
        {
            Context();
            Camera();
            Systems();
            SettingsGuiTexture("Background", 512, 384, 1024, 768, "Images/Options/Background", 0);
            SettingsGuiTexture("Background2", 512, 384, 1024, 768, "Images/Options/Background2", 1);
            // Text takes y upward, so 768 - y turns a GUI row into it: LanguageTxt lands on GUI
            // row 200, counted from the top.
            Text("LanguageTxt", null, 200, 768 - 200);
            Text("LanguageVal", null, 200, 768 - 260);
            Text("MusicTxt", null, 200, 768 - 560);
            Text("SoundTxt", null, 200, 768 - 660);
            // Each volume value sits at x 630, between its minus stepper at 560 and its plus
            // stepper at 720.
            SettingsGuiText("MusicVal", 630, 545);
            SettingsGuiText("SoundVal", 630, 645);
            SettingsGuiTexture("MusicMinus", 560, 560, 64, 64, "Std/Tex/Button2/Minus", 2);
            SettingsGuiTexture("MusicPlus", 720, 560, 64, 64, "Std/Tex/Button2/Plus", 2);
            SettingsGuiTexture("SoundMinus", 560, 660, 64, 64, "Std/Tex/Button2/Minus", 2);
            SettingsGuiTexture("SoundPlus", 720, 660, 64, 64, "Std/Tex/Button2/Plus", 2);
            Button("BT_Back", null, 70, 70, 100, 100, "Images/Buttons/Retour").Add<BT_Back>();
            Obj("OptionsMenu").Add<OptionsMenu>(m => m.m_SceneToLoadBack = "Intro");
        }

        /// <summary>A legacy GUI texture centred at GUI pixel (x, y): its position in viewport units, its size in its pixel inset.</summary>
        static GameObject SettingsGuiTexture(string name, float x, float y, float w, float h, string texture, float z)
        {
            // GUI pixels become viewport units with y flipped: (512, 384) gives (0.5, 0.5), and z
            // passes through as depth.
            GameObject go = Obj(name, null, x / 1024, 1 - y / 768, z);
            // With a zero scale, the drawn size comes from the pixel inset alone.
            go.transform.localScale = Vector3.zero;
            go.Add<GUITextureReplacement>(t =>
            {
                t.texture = Resources.Load<Texture2D>(texture);
                t.color = Color.grey;
                // The inset is centred on the position: w 220 and h 60 give Rect(-110, -30, 220,
                // 60).
                t.pixelInset = new Rect(-w / 2, -h / 2, w, h);
            });
            return go;
        }

        /// <summary>A legacy GUI text whose top left is at GUI pixel (x, y).</summary>
        static GUITextReplacement SettingsGuiText(string name, float x, float y, string text = "")
        {
            // Unlike SettingsGuiTexture, there is no inset, so the anchor point is the text's top
            // left, and no depth is passed.
            GameObject go = Obj(name, null, x / 1024, 1 - y / 768);
            return go.Add<GUITextReplacement>(t =>
            {
                t.text = text;
                t.color = Color.white;
                // Each call builds its own material from the built-in GUI text shader.
                t.material = new Material(Shader.Find("GUI/Text Shader"));
            });
        }
    }
}
