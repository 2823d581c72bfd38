/*
 * Two-state check button that shows a tick texture when on and a cross when off, with an info
 * label beside it. Pressing it flips the state only while the button is active.
 */
using TalreLin.Geometry.Utilities;
using UnityEngine;
using GUIUtility = TalreLin.Geometry.Utilities.GUIUtility;

namespace TalreLin.Geometry.Display.Buttons
{
    /// <summary>
    /// Bouton a 2 état true/false ou 0/1
    /// </summary>
    public class ButtonToogle : Button
    {
        public bool m_Toggle;
        private Texture2D m_txtTick;
        private Texture2D m_txtCross;
        public string m_Info = "Info";

        /// <summary>
        /// Shared across all instances, so each toggle gets a distinct name: BtToggle0, BtToggle1
        /// and so on.
        /// </summary>
        private static int m_NbrBtToggle = 0;

        public ButtonToogle(string _info, bool _value = false)
        {
            m_Info = _info;
            Init(_value);
        }

        void Init(bool _value)
        {
            m_txtTick = Resources.Load("Std/Tex/Dialog/tick") as Texture2D;
            m_txtCross = Resources.Load("Std/Tex/Dialog/cross") as Texture2D;
            m_Toggle = _value;
            texture = _value ? m_txtTick : m_txtCross;
            // If no texture loaded, the size is left as the base class set it.
            if (texture != null)
            {
                Size = new Vector2(texture.width, texture.height);
            }
            name = "BtToggle" + m_NbrBtToggle.ToString();
            m_NbrBtToggle++;
            InputDown += Clicked;

            IsGreyed = false;            
        }

        public void Clicked()
        {
            // Presses on an inactive toggle are ignored.
            if (active == true)
            {
                m_Toggle = !m_Toggle;
                if (m_Toggle == true)
                    texture = m_txtTick;
                else
                    texture = m_txtCross;
            }
        }

        public override void Draw()
        {
            // The icon is a square of side min(width, height) at the left edge, and the label
            // takes the remaining width at the right, passed through ZoomRect(0.8f). Example: a
            // 200 by 40 rect gives a 40 by 40 icon and a label area 160 wide.
            Rect l_rTexture = GetRect();
            l_rTexture.width = l_rTexture.height = Mathf.Min(l_rTexture.width, l_rTexture.height);
            l_rTexture.x = GetRect().x;
            GUI.DrawTexture(GUIUtility.AdaptToScreenR(l_rTexture, false), texture);
            l_rTexture.width = GetRect().width - l_rTexture.width;
            l_rTexture.x = GetRect().xMax - l_rTexture.width;
            // The label shows m_Info.
            FontManager.Instance.GUILabel(GUIUtility.AdaptToScreenR(l_rTexture.ZoomRect(0.8f), false), m_Info, 0, TextAnchor.MiddleCenter, false, true);

        }
    }
}
