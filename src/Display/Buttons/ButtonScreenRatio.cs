using TalreLin.Geometry;
using UnityEngine;
using TalreLin.Geometry.Utilities;
using GeometryUtility = TalreLin.Geometry.Utilities.GeometryUtility;
using GUIUtility = TalreLin.Geometry.Utilities.GUIUtility;

namespace TalreLin.Geometry.Display.Buttons
{
    /// <summary>
    /// Classe qui permet à l'utilisateur de créer des boutons en s'affranchissant de la résolution écran et qui conserve le même ratio a la superficibus
    /// </summary>
    public class ButtonScreenRatio : Button
    {
        /// <summary>
        /// constructor for ButtonScre with ratio preservation with a setted rect
        /// </summary>
        /// <param name="_Name">name of thtge button</param>
        /// <param name="_R">rect for the button, describing in PERCENTAGE DES SCREENS !</param>
        /// <param name="_texture">texture for the button (may be null)</param>
        public ButtonScreenRatio(string _Name ,Rect _R, Texture2D _texture) : base(_Name)
        {
            CreateButton_LL(_R, _texture);            
        }

        /// <summary>
        /// constructor for ButtonScre with ratio preservation
        /// </summary>
        /// <param name="_Name">name of thtge button</param>
        /// <param name="_pos">position for the button, describing in PERCENTAGE DES SCREENS !</param>
        /// <param name="_size">size of the button in UNITY SCREENS</param>
        /// <param name="_texture">texture for the button (may be null)</param>
        public ButtonScreenRatio(string _Name, Vector2 _pos, Vector2 _size, Texture2D _texture) : base(_Name)
        {

            // Position is a screen fraction scaled onto the reference screen, while size stays in
            // reference pixels.
            Rect l_R = new Rect(_pos.x * GUIUtility.RefScreen.x, _pos.y * GUIUtility.RefScreen.y, _size.x, _size.y);
            CreateButton_LL(l_R, _texture);
        }

       


        private void CreateButton_LL(Rect _R, Texture2D _texture)
        {
            // The rect is rescaled to keep its aspect ratio at the current resolution before being
            // turned back into a screen percentage.
            Rect l_temp = GUIUtility.ResizeRectToKeepRatio(_R, true);
            Rect l_r = l_temp;
            l_r = l_temp;
            // The inset of half the size puts the button's top-left corner at the given position
            // instead of its centre.
            PixelInset = new Vector2(l_r.width / 2,  l_r.height / 2  );
            InitGuiRect(ScreenManager.m_Inst.PixelToPctgScreen(GeometryUtility.GetPosFromRect(l_r)), GeometryUtility.GetSizeFromRect(l_r));

            texture = _texture;
            // No greyed or locked texture is set, so greyed and locked states show the same
            // texture as normal.
            greyedTexture = null;
            lockCoinsTexture = null;
            hasBeenClicked = false;
        }

    }
}
