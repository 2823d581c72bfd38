/*
 * A generic on-screen button that shows a value of type T and, when writing is enabled, lets the
 * user change it. The constructor reads T's type name once into m_VType and wires input events
 * from it. Booleans toggle on release, and enums step to the next declared member. With the option
 * flag, integer and floating types change by dragging horizontally away from the button's center.
 * Each frame, Draw prefers a texture registered for the current value through the AddTex methods,
 * otherwise it shows a text field or label chosen by the same m_VType string. Every write goes
 * through Encode, which casts a boxed object back to T.
 */
using TalreLin.Geometry.Input;
using TalreLin.Geometry.Utilities;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;
using GUIUtility = TalreLin.Geometry.Utilities.GUIUtility;



namespace TalreLin.Geometry.Display.Buttons
{
    /// <summary>
    /// Button displaying and editing a value of type T
    /// </summary>
    public class ButtonValue<T> : Button
    {

        /// <summary>
        /// Current value, read by GetValue and replaced by SetValue, the input delegates and Draw's
        /// text fields.
        /// </summary>
        private T m_Value;
        /// <summary>
        /// Names of T's members in Enum.GetValues order; built only when T is an enum, otherwise
        /// null.
        /// </summary>
        private readonly List<string> m_EnumValue;
        /// <summary>
        /// Fractional running value during a drag, seeded from m_Value on InputDown and rounded
        /// into m_Value on each update, so steps smaller than one still add up over frames.
        /// </summary>
        private float m_Increment;
        /// <summary>
        /// Full type name such as "System.Int32", or "Enum"; it selects both the constructor's
        /// event wiring and the case in Draw.
        /// </summary>
        private readonly string m_VType = "";
        private bool m_drag = false;
        /// <summary>
        /// Drag speed is the pointer's distance from the button center divided by the button width.
        /// For example, 100 px right of center on a 200 px button gives 0.5, so the value rises by
        /// 0.25 * 0.5 = 0.125 per update.
        /// </summary>
        private float m_speed = 1;
        private readonly float m_step = 0.25f;
        /// <summary>
        /// Optional map from value to texture, created lazily by AddTex.
        /// </summary>
        private Dictionary<T, Texture2D> m_DTex;
        public bool m_WriteEnabled = true;
        public bool m_DrawBoth = false;



        /// <summary>
        /// The pixel Rect's position is turned into a screen percentage through ScreenManager,
        /// while its size is passed on unchanged.
        /// </summary>
        public ButtonValue(T _default, string _name, Rect _R = default,bool _writeEnabled = true, bool _option = false) :
            this(_default, _name, ScreenManager.m_Inst.PixelToPctgScreen(TalreLin.Geometry.Utilities.GeometryUtility.GetPosFromRect(_R)), TalreLin.Geometry.Utilities.GeometryUtility.GetSizeFromRect(_R), _writeEnabled, _option)
        {
             
        }

        public ButtonValue(T _default, string _name, Vector2 _pos, Vector2 _size,bool _writeEnabled = true, bool _option = false) : base(_name, _pos, _size)
        {
            m_WriteEnabled = _writeEnabled;
            this.m_Value = _default;
            m_VType = typeof(T).ToString();

            if (m_Value is Enum)
            {
                m_VType = "Enum";
                m_EnumValue = new List<string>();
                // Enum.GetValues yields members ordered by underlying value, which sets the
                // cycling order used on release.
                foreach (T ET in Enum.GetValues(typeof(T)))
                {
                    m_EnumValue.Add(ET.ToString());
                }
            }

            if (m_WriteEnabled && m_VType == "System.Boolean")
            {
                // Toggles by comparing the value's text with "True", then stores the opposite
                // bool.
                this.InputUp += new BtEvent(delegate { if (m_Value.ToString() == "True") { m_Value = Encode(false); } else { m_Value = Encode(true); } });
            }
            else if (m_WriteEnabled && _option && m_VType.Contains("Int"))
            {
                this.InputDown += new BtEvent(delegate { m_Increment = int.Parse(m_Value.ToString()); });
                this.Input += new BtEvent(delegate { m_drag = true; });
                this.onUpdate += new BtEvent(delegate
                {
                    if (m_drag)
                    {
                        // The speed is recomputed every update, so moving farther from the center
                        // speeds the change up without restarting the drag.
                        m_speed = Mathf.Abs((UnityEngine.Input.mousePosition.x) - (this.guiRect.ScreenRect.x + this.guiRect.ScreenRect.width / 2)) / this.guiRect.ScreenRect.width;
                        // The left half lowers the value and the right half raises it; a pointer
                        // exactly on the center leaves it unchanged.
                        if (UnityEngine.Input.mousePosition.x < this.guiRect.ScreenRect.x + this.guiRect.ScreenRect.width / 2)
                        {
                            // "N0" rounds to a whole number, but it also inserts group separators,
                            // so the string is parsed with the Number style that accepts them.
                            m_Increment -= m_step * m_speed;
                            // "N0" rounds to a whole number, but it also inserts group separators,
                            // so the string is parsed with the Number style that accepts them.
                            m_Value = Encode(Convert.ChangeType(int.Parse(m_Increment.ToString("N0"), System.Globalization.NumberStyles.Number), typeof(T)));
                        }
                        else if (UnityEngine.Input.mousePosition.x > this.guiRect.ScreenRect.x + this.guiRect.ScreenRect.width / 2)
                        {
                            m_Increment += m_step * m_speed;
                            m_Value = Encode(Convert.ChangeType(int.Parse(m_Increment.ToString("N0"), System.Globalization.NumberStyles.Number), typeof(T)));
                        }
                        // The drag also ends on a release anywhere in the standard screen rect, so
                        // lifting the finger outside the button still stops it.
                        if (MouseFinger.TestButtonUp(GUIUtility.AdaptToScreenR(ScreenManager.ScreenStandard, false), true))
                        {
                            m_drag = false;
                        }
                    }
                });
                this.InputUp += new BtEvent(delegate { m_drag = false; });


            }
            else if (m_WriteEnabled && _option && (m_VType == "System.Double" || m_VType == "System.Float" || m_VType == "System.Single"))
            {
                this.InputDown += new BtEvent(delegate { m_Increment = float.Parse(m_Value.ToString()); });
                this.Input += new BtEvent(delegate { m_drag = true; });
                this.onUpdate += new BtEvent(delegate
                {
                    if (m_drag)
                    {
                        m_speed = Mathf.Abs((UnityEngine.Input.mousePosition.x) - (this.guiRect.ScreenRect.x + this.guiRect.ScreenRect.width / 2)) / this.guiRect.ScreenRect.width;
                        if (UnityEngine.Input.mousePosition.x < this.guiRect.ScreenRect.x + this.guiRect.ScreenRect.width / 2)
                        {
                            m_Increment -= m_step * m_speed;
                            // "N3" rounds the running value to three decimals before it becomes
                            // the stored value.
                            m_Value = Encode(Convert.ChangeType(float.Parse(m_Increment.ToString("N3")), typeof(T)));
                        }
                        else if (UnityEngine.Input.mousePosition.x > this.guiRect.ScreenRect.x + this.guiRect.ScreenRect.width / 2)
                        {
                            m_Increment += m_step * m_speed;
                            m_Value = Encode(Convert.ChangeType(float.Parse(m_Increment.ToString("N3")), typeof(T)));
                        }
                        if (MouseFinger.TestButtonUp(GUIUtility.AdaptToScreenR(ScreenManager.ScreenStandard, false), true))
                        {
                            m_drag = false;
                        }
                    }
                });
                this.InputUp += new BtEvent(delegate { m_drag = false; });

            }
            else if (m_WriteEnabled && m_VType == "Enum")
            {

                // Steps to the next member. If the current value is the last member or isn't
                // found, it wraps to the first. With members A, B, C and value C, the loop checks
                // only A and B, finds nothing, and picks A.
                this.InputUp += new BtEvent(delegate
                {
                    bool actif = false;
                    string nextValue = "";
                    for (int i = 0; i < m_EnumValue.Count - 1; ++i)
                    {
                        if (m_Value.ToString() == m_EnumValue[i])
                        {
                            nextValue = m_EnumValue[i + 1];
                            actif = true;
                            break;
                        }
                    }
                    if (!actif && m_EnumValue.Count > 0)
                    {
                        nextValue = m_EnumValue[0];
                    }
                    // The chosen name is mapped back to a T by scanning the members again.
                    foreach (T ET in Enum.GetValues(typeof(T)))
                    {
                        if (ET.ToString().Equals(nextValue))
                        {
                            m_Value = Encode(ET);
                            break;
                        }
                    }

                });

            }
        }

        public T GetValue()
        {
            return m_Value;
        }

        public void SetValue(T _value)
        {
            m_Value = _value;
        }

        /// <summary>
        /// Adding a texture for a value that already has one replaces it.
        /// </summary>
        public void AddTex(T _value, Texture2D _tex)
        {
            if (m_DTex == null)
            {
                m_DTex = new Dictionary<T, Texture2D>();
            }
            if (m_DTex.ContainsKey(_value))
            {
                m_DTex[_value] = _tex;
            }
            else
            {
                m_DTex.Add(_value, _tex);
            }

        }

        /// <summary>
        /// Merges entry by entry through AddTex; a null map is ignored.
        /// </summary>
        public void AddTex( Dictionary<T, Texture2D> _dtex )
        {
            if (_dtex != null)
            {
                foreach (T type in _dtex.Keys)
                {
                    AddTex(type, _dtex[type]);
                }
            }
        }

        /// <summary>
        /// Stores the given dictionary reference itself, so later changes by the caller also show
        /// here.
        /// </summary>
        public void SetDTex(Dictionary<T, Texture2D> _dtex)
        {
            m_DTex = _dtex;
        }

        public void RemoveTex(T _value)
        {
            if (m_DTex != null && m_DTex.ContainsKey(_value))
            {
                m_DTex.Remove(_value);
            }
        }

        /// <summary>
        /// Draws the dico.
        /// </summary>
        /// <returns></returns>
        public bool DrawDico()
        {
            // Returns true only when a non-null texture exists for the current value and was
            // drawn.
            if ((m_DTex != null) && (m_DTex.ContainsKey(m_Value)) && (m_DTex[m_Value] != null))
            {
                GUI.DrawTexture(this.guiRect.ScreenRect, m_DTex[m_Value]);
                return true;
            }
            return false;
        }

        public override void Draw()
        {
            // The text or label fallback runs when no texture was drawn, or on top of it when
            // m_DrawBoth is set.
            if (!this.DrawDico() || m_DrawBoth)
            {
                string result = "";

                switch (m_VType)
                {
                    case "System.String":

                        // TextField returns the edited text each frame; it is kept only when
                        // writing is enabled.
                        result = GUI.TextField(this.guiRect.ScreenRect, m_Value.ToString());
                        if (m_WriteEnabled)
                        {
                            m_Value = Encode(result);
                        }
                        break;
                    case "System.Int16":
                    case "System.Int32":
                    case "System.Int64":

                        result = GUI.TextField(this.guiRect.ScreenRect, m_Value.ToString() );
                        int r = 0;
                        // An emptied field is read as "0", so clearing it stores zero.
                        if (result == "")
                        {
                            result = "0";
                        }
                        // Text that doesn't parse is dropped, and the field shows m_Value again on
                        // the next frame.
                        if (m_WriteEnabled && int.TryParse(result, out r))
                        {
                            // r is an int, so it is converted to T before the cast in Encode.
                            m_Value = Encode(Convert.ChangeType(r, typeof(T)));
                        }
                        break;
                    case "System.Boolean":
                        // The toggle itself comes from the InputUp handler wired in the
                        // constructor; GUI.Button's result is ignored here.
                        GUI.Button(this.guiRect.ScreenRect, m_Value.ToString());

                        break;
                    case "System.Double":
                    case "System.Float":
                    case "System.Single":

                        result = GUI.TextField(this.guiRect.ScreenRect, m_Value.ToString());
                        float f = 0;

                        if (result == "")
                        {
                            result = "0";
                        }
                        if (m_WriteEnabled && float.TryParse(result, out f))
                        {
                            // f is a float, so it is converted to T before the cast in Encode.
                            m_Value = Encode(Convert.ChangeType(f, typeof(T)));
                        }

                        break;
                    case "Enum":
                        GUI.Button(this.guiRect.ScreenRect, m_Value.ToString());


                        break;
                    default:
                        GUI.Button(this.guiRect.ScreenRect, m_Value.ToString());
                        break;

                }

            }


        }

        /// <summary>
        /// Unboxing cast: it throws InvalidCastException unless the object's type is exactly T,
        /// which is why numeric results are first passed through Convert.ChangeType.
        /// </summary>
        private T Encode(object _obj)
        {
            return (T)_obj;
        }
    }
}
