/*
 * A ButtonMenu with no starting children, toggled once at construction and not by its own clicks.
 * It draws its children without a box and only while m_IsOpen is true. SetOpenValue calls
 * ClickBtMenu only when the requested state differs.
 */
using TalreLin.Geometry.Utilities;
using UnityEngine;

namespace TalreLin.Geometry.Display.Buttons
{
    public class ButtonContainer : ButtonMenu
    {
        public ButtonContainer(string _name, Vector2 _pos, Vector2 _size, bool _ForcePos = true) :
            base(_name, _pos, _size, new Button[] { })
        {
            m_ForcePos = _ForcePos;
            ClickBtMenu();
            InputUp -= ClickBtMenu;
            m_DrawBox = false;
        }

        public override void Draw()
        {
            if (m_IsOpen)
            {
                DrawBtMenu();
            }
        }

        public void SetOpenValue(bool _v)
        {
            if (_v && !m_IsOpen || !_v && m_IsOpen)
            {
                ClickBtMenu();
            }
        }
    }
}
