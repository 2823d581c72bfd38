/*
 * A horizontal row of five one-texture ButtonValue<int> picks from 0 to 4. Pressing one stores its
 * value in m_Value and then calls the optional callback. Draw outlines the button at index m_Value
 * in red, relying on m_LBtFun being filled in value order.
 */
using TalreLin.Geometry.Utilities;
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.Geometry.Display.Buttons
{
    public class ButtonFunEval2 : ButtonContainer
    {
        /// <summary>
        /// Starts at 2, so the middle button is outlined before any press.
        /// </summary>
        int m_Value = 2;
		readonly List<ButtonValue<int>> m_LBtFun = new List<ButtonValue<int>>();

        public ButtonFunEval2(Vector2 _pos, BtEvent _func = null) : base("FunEval", _pos, new Vector2(60, 60), true)
        {
            Orientation = ORIENTATION.HORI;

            // Each handler reads its own button's value on InputDown, not on release, so the
            // choice updates as soon as a press lands.
            ButtonValue<int> Bt = null, Bt1 = null, Bt2 = null, Bt3 = null, Bt4 = null;
            Bt = new ButtonValue<int>(0, "0", Vector2.zero, Vector2.zero, false, false);
            Bt.AddTex(0, (Texture2D)Resources.Load("Std/Tex/Dialog/Fun0"));
            Bt.InputDown += () =>
            {
                m_Value = Bt.GetValue();
            };

            Bt1 = new ButtonValue<int>(1, "1", Vector2.zero, Vector2.zero, false, false);
            Bt1.AddTex(1, (Texture2D)Resources.Load("Std/Tex/Dialog/Fun1"));
            Bt1.InputDown += () =>
            {
                m_Value = Bt1.GetValue();
            };

            Bt2 = new ButtonValue<int>(2, "2", Vector2.zero, Vector2.zero, false, false);
            Bt2.AddTex(2, (Texture2D)Resources.Load("Std/Tex/Dialog/Fun2"));
            Bt2.InputDown += () =>
            {
                m_Value = Bt2.GetValue();
            };

            Bt3 = new ButtonValue<int>(3, "3", Vector2.zero, Vector2.zero, false, false);
            Bt3.AddTex(3, (Texture2D)Resources.Load("Std/Tex/Dialog/Fun3"));
            Bt3.InputDown += () =>
            {
                m_Value = Bt3.GetValue();
            };

            Bt4 = new ButtonValue<int>(4, "4", Vector2.zero, Vector2.zero, false, false);
            Bt4.AddTex(4, (Texture2D)Resources.Load("Std/Tex/Dialog/Fun4"));
            Bt4.InputDown += () =>
            {
                m_Value = Bt4.GetValue();
            };

			// Added after the value handlers, so the callback sees m_Value already updated; a null
			// _func leaves the events unchanged.
			Bt.InputDown += _func;
			Bt1.InputDown += _func;
			Bt2.InputDown += _func;
			Bt3.InputDown += _func;
			Bt4.InputDown += _func;

            AddButton(Bt);
            AddButton(Bt1);
            AddButton(Bt2);
            AddButton(Bt3);
            AddButton(Bt4);
            // List position equals each button's value, which lets Draw index it with m_Value.
            m_LBtFun.Add(Bt);
            m_LBtFun.Add(Bt1);
            m_LBtFun.Add(Bt2);
            m_LBtFun.Add(Bt3);
            m_LBtFun.Add(Bt4);
        }

        public override void Draw()
        {
            base.Draw();
            // The range check keeps a value outside 0 to 4 from indexing the list.
            if (m_Value >= 0 && m_Value < m_LBtFun.Count)
            {
                m_LBtFun[m_Value].GetScreenRect().GUIDrawRect(Color.red);
            }
        }

        public int GetValue()
        {
            return m_Value;
        }
    }
}
