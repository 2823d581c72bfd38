/*
 * Loads the Picmin-theme background layers. When there is a current chapter, the background and
 * foreground are named by that chapter; otherwise default Picmin images are used and the second
 * layers are cleared. It builds the foreground GUI rect from the foreground's size when one
 * loaded, then hands the background to the fade manager.
 */
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Display;
using TalreLin.Geometry.Menus.Loading;
using TalreLin.Geometry.Utilities;
using UnityEngine;

namespace TalreLin.Geometry.Skins.Picmin
{
    public class SkinPicminBackGround : SkinBackGroundBase
    {
        public override void LoadBackGround()
        {
            // In the chapter branch, m_TexForeGround2 and m_TexBackGround2 keep whatever they held
            // before.
            if (LevelManager.Instance.currentChapter != null)
            {
                m_TexBackGround = (Texture2D)Resources.Load("Skin/Talrelin/Background/" + LevelManager.Instance.currentChapter.backgroundName);
                m_TexForeGround = (Texture2D)Resources.Load("Skin/Talrelin/Foreground/" + LevelManager.Instance.currentChapter.foregroundName);
            }
            else
            {
                m_TexForeGround = (Texture2D)Resources.Load("Skin/Picmin/Fond/foreground");
                m_TexForeGround2 = null;
                m_TexBackGround = (Texture2D)Resources.Load("Skin/Picmin/Fond/fond");
                m_TexBackGround2 = null;
            }

            if (m_TexForeGround != null)
            {
                // The third vector is half the texture size, so 1024x768 gives (512, 384). When no
                // foreground loaded, no rect is built and the previous one stays.
                m_GUIRct1 = new GUIRect( new Vector2(0.0f, 0.0f) ,  new Vector2(m_TexForeGround.width, m_TexForeGround.height) , new Vector2(m_TexForeGround.width / 2f, m_TexForeGround.height / 2f));
            }

            //On précharge le background dis car,  l'instance n'est pas encore crée. Elle sera initialisée dans le Awake qui aura été exécuté 1 frame avant OnGUI.
            MonoSingleton<FadeLevelManager>.Instance.SetTexture(m_TexBackGround);
        }
    }
}
