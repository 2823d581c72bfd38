/*
 * Sets up the night-theme background layers. It loads the goal panel and the foreground from the
 * Night folder and takes the background from the current chapter, or from a default night image
 * when there is none. It then places the goal panel and the foreground and hands the background to
 * the level fade. It replaces the Picmin loading entirely rather than extending it.
 */
using TalreLin.Geometry.Display;
using TalreLin.Geometry.Utilities;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Menus.Loading;
using TalreLin.Geometry.Skins.Picmin;
using UnityEngine;

namespace TalreLin.Geometry.Skins.Nigth
{
    public class SkinNightBackGround : SkinPicminBackGround
    {
        public override void LoadBackGround()
        {
            m_TexGoalBackGround = (Texture2D)Resources.Load("Skin/Night/GoalBg");
            m_TexForeGround = (Texture2D)Resources.Load("Skin/Night/PremierPlanNuit");

            // paysage talrelin
            if (LevelManager.Instance.currentChapter != null)
            {
                m_TexBackGround = (Texture2D)Resources.Load("Skin/Talrelin/Background/" + LevelManager.Instance.currentChapter.backgroundName);
            }
            // paysage nuit
            else
            {
                m_TexBackGround = (Texture2D)Resources.Load("Skin/Night/fondNuit");
            }
            // The goal panel keeps its texture's own size. Its top is placed so its bottom sits 5
            // units past the standard screen height: for a screen height of 768 and a texture
            // height of 200, y is 573.
            float width = m_TexGoalBackGround.width;
            float height = m_TexGoalBackGround.height;
            Rect standard = TalreLin.Geometry.Display.ScreenManager.GetScreenStandard();
            //rectangle en bas à gauche de l'écran
            m_RectGoalBackGround = new Rect(0f, standard.height - height + 5, width, height);

            if (m_TexForeGround != null)
            {
                m_GUIRct1 = new GUIRect(new Vector2(0f, 0f), new Vector2(m_TexForeGround.width, m_TexForeGround.height), new Vector2(m_TexForeGround.width / 2f, m_TexForeGround.height / 2f));
            }

            // The background is forwarded only when a fade manager instance exists.
            if (FadeLevelManager.Instance != null)
            {
                FadeLevelManager.Instance.SetTexture(m_TexBackGround);
            }
        }
    }
}
