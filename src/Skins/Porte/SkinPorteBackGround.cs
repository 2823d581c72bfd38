using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Display;
using TalreLin.Geometry.Menus.Loading;
using TalreLin.Geometry.Utilities;
using UnityEngine;
using GUIUtility = TalreLin.Geometry.Utilities.GUIUtility;

namespace TalreLin.Geometry.Skins.Porte
{
    /// <summary>
    /// Porte skin: a black background drawn at the shared opacity m_Opacite, with the "cache"
    /// texture as the mask layer. Both foreground slots are cleared, so this skin draws no
    /// foreground.
    /// </summary>
    public class SkinPorteBackGround : SkinBackGroundBase
    {
        public static bool m_Locked; // lock le fondu entre deux niveaux pour éviter un tractopelle de photons
        public static float m_Opacite; // opacité du skin lorsqu'il est affiché à l'écran, ne pas y toucher
        private Rect m_RctVortex = new Rect(0f, 0f, 0f, 0f); // rect de la texture 2

        public override void LoadBackGround()
        {
            m_TexForeGround = null;
            m_TexForeGround2 = null;

            //fond uni
            m_TexBackGround = (Texture2D)Resources.Load("Std/Tex/Simple/Black64");

            //vortex
            m_TexBackGround2 = (Texture2D)Resources.Load("Skin/Porte/cache");

            // The fade screen takes the black background texture, so a fade between levels stays
            // black.
            FadeLevelManager.Instance.SetTexture(m_TexBackGround);
            // The vortex rect covers the standard screen. AdaptToScreenR then maps it to the real
            // screen on each draw.
            m_RctVortex = ScreenManager.ScreenStandard;
            m_RctVortex = ScreenManager.ScreenStandard;
        }

        public override void DrawBackGround()
        {
            // Only alpha changes. The other GUI color channels are kept as they were.
            Color v_Color = GUI.color;
            v_Color.a = m_Opacite;
            GUI.color = v_Color;

            // rect de la texture (x,y,w,h)

            GUI.DrawTexture(GUIUtility.AdaptToScreenR(m_RctVortex, false), m_TexBackGround);

            // Alpha is set back to 1 rather than to its earlier value, so later IMGUI draws are
            // always fully opaque.
            v_Color.a = 1f;
            GUI.color = v_Color;
        }

        /// <summary>
        /// Same opacity handling as DrawBackGround, but draws the mask texture over the same rect.
        /// </summary>
        public override void DrawBackGroundMask()
        {
            Color v_Color = GUI.color;
            v_Color.a = m_Opacite;
            GUI.color = v_Color;

            GUI.DrawTexture(GUIUtility.AdaptToScreenR(m_RctVortex, false), m_TexBackGround2);

            v_Color.a = 1f;
            GUI.color = v_Color;
        }


    }
}
