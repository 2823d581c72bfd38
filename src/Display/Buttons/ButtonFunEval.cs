/*
 * A ButtonSlideValue<int> whose value button repeats with no hold delay, showing textures Fun0 to
 * Fun4 for values 0 to 4.
 */
using UnityEngine;

namespace TalreLin.Geometry.Display.Buttons
{
    public class ButtonFunEval : ButtonSlideValue<int>
    {
        public ButtonFunEval() : base(2, 0, 4, 220, "BtFunEval", new Vector2(0.5f, 0.8f), new Vector2(60, 60))
        {
			m_BtValue.releaseTime = 0f;
            for (int i = 0; i < 5; i++)
            {
                m_BtValue.AddTex(i, (Texture2D)Resources.Load("Std/Tex/Dialog/Fun" + i));
            }
            m_Value = 0.5f;
        }
    }
}
