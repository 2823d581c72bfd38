using TalreLin.Geometry;
using UnityEngine;
using TalreLin.Geometry.Utilities;
using GeometryUtility = TalreLin.Geometry.Utilities.GeometryUtility;
using GUIUtility = TalreLin.Geometry.Utilities.GUIUtility;
namespace TalreLin.Geometry.Display.Buttons
{

    /// <summary>
    /// Slider built from a rail button and a draggable value button. The value is the cursor
    /// position across the rail as a fraction 0..1 of m_SizeSlider. Int, float/double and enum
    /// types are handled; any other type only logs a message.
    /// </summary>
    public class ButtonSlideValue<T> : Button
    {
        #region attributs
        /*-----------------public/ private attributs-----------------*/

        public Rect m_RctCurseur = new Rect(0, 0, 0, 0);
        private string m_VType = "";

        /// <summary>
        /// Pixel margin at both rail ends: it is the texture border in Draw and the snap zone in
        /// Born.
        /// </summary>
        private readonly int m_Border = 10;

        private T m_StartValue;
        private T m_MinValue;
        private T m_MaxValue;

        public float m_SizeSlider = 50;
        public ButtonValue<T> m_BtValue;

        public Mode m_Mode;

        private Texture2D m_TexSlider;
        private Texture2D m_TexCurseur;

        public enum Mode
        {
            HORI,
            VERTI
        }

        //contiendra la valeur actuelle du slide
        protected float m_Value = 0;
        #endregion

        #region constructors
        /// <summary>
        /// Build a Button slide from a button value existing
        /// </summary>
        /// <param name="_BtV">the button value its sef</param>
        /// <param name="_startValue">the init of the button slider</param>
        /// <param name="_minValue">the minimun of the button slider</param>
        /// <param name="_maxValue">the maximum of the button slider</param>
        /// <param name="_sizeSlide">the size of the button slider</param>
        /// <param name="_name">its internal name</param>
        /// <param name="_pos">its position</param>
        /// <param name="_size">its size</param>
        public ButtonSlideValue(ButtonValue<T> _BtV, T _startValue, T _minValue, T _maxValue, float _sizeSlide, string _name, Vector2 _pos, Vector2 _size) : base(_name, _pos, new Vector2(_sizeSlide, 10))
        {
            InitSlideBt(_BtV, _startValue, _minValue, _maxValue, _sizeSlide, _name, _pos, _size);
        }

        /// <summary>
        /// Build a button slide from scratch
        /// </summary>
        /// <param name="_startValue"></param>
        /// <param name="_minValue"></param>
        /// <param name="_maxValue"></param>
        /// <param name="_sizeSlide"></param>
        /// <param name="_name"></param>
        /// <param name="_pos"></param>
        /// <param name="_size"></param>
        public ButtonSlideValue(T _startValue, T _minValue, T _maxValue, float _sizeSlide, string _name, Vector2 _pos, Vector2 _size) : base(_name, _pos, new Vector2(_sizeSlide, 10))
        {
            InitSlideBt(null, _startValue, _minValue, _maxValue, _sizeSlide, _name, _pos, _size);
        }
        #endregion

        private void InitSlideBt(ButtonValue<T> _BtV , T _startValue, T _minValue, T _maxValue, float _sizeSlide, string _name, Vector2 _pos, Vector2 _size)
        {
            if (_BtV != null)
            {
                m_BtValue = _BtV;
            }
            m_VType = typeof(T).ToString();
            // This runs before m_StartValue is assigned, so it checks the default of T. For a
            // reference type T the default is null and GetType throws.
            if (m_StartValue.GetType().IsEnum)
            {
                m_VType = "Enum";
                int i = 0;
                foreach (T enumVal in System.Enum.GetValues(typeof(T)))
                {
                    if (i == 0)
                    {
                        m_MinValue = enumVal;
                    }
                    i++;
                    m_MaxValue = enumVal;
                }
            }
            // The cursor texture must exist under Resources, because its size is read without a
            // null check.
            m_TexSlider = Resources.Load("Std/Tex/Button/SliderC") as Texture2D;
            m_TexCurseur = Resources.Load("Std/Tex/Button/curseur") as Texture2D;
            m_RctCurseur.width = m_TexCurseur.width;
            m_RctCurseur.height = m_TexCurseur.height;
            
            m_SizeSlider = _sizeSlide;
            m_StartValue = _startValue;
            // The explicit min and max overwrite the enum bounds found above.
            m_MinValue = _minValue;
            m_MaxValue = _maxValue;
            if (m_BtValue == null)
            {
                m_BtValue = new ButtonValue<T>(_startValue, "BtV", _pos, _size, false, false);
            }
            else
            {
                m_BtValue.Position = _pos;
                m_BtValue.Size = _size;
                m_BtValue.SetValue(_startValue);
                
            }
            // A release time of zero lets the value button respond at once while being dragged.
            m_BtValue.releaseTime = 0f;
            SetDragable(m_BtValue, true, false);

            onUpdate += this.UpdateSlide;
            // Born runs on the value button's input and clamps it to the rail ends.
            m_BtValue.InputArg += Born;
            SetDragable(this, true, true);

            m_BtValue.SetValue(m_StartValue);

        }

        public override void Draw()
        {
            Graphics.DrawTexture(guiRect.ScreenRect, m_TexSlider, m_Border, m_Border, 0, 0);
            m_BtValue.Draw();
            GUI.DrawTexture(GUIUtility.AdaptToScreenR(m_RctCurseur, false), m_TexCurseur);
        }

        /// <summary>
        /// Ecode un object dans le bon type, T
        /// </summary>
        /// <param name="_obj"></param>
        /// <returns></returns>
        private T Encode(object _obj)
        {
            return (T)_obj;
        }

        #region METHODES
        /// <summary>
        /// method for updates the curse and compute the value
        /// </summary>
        public void UpdateSlide()
        {
            m_BtValue.Update();

            // Outside a drag the value button is snapped back to the spot that matches the current
            // value. During a drag only its vertical offset is kept above the rail.
            if (m_BtValue.isDragging == false)
            {
                ScotchBt();
            }
            else
            {
                m_BtValue.PixelInset = new Vector2(0, -(m_RctCurseur.height * 1.5f + m_BtValue.guiRect.OriginRect.height / 2f));
            }
            ComputeValue();

            m_RctCurseur = GeometryUtility.SyncRectCenter(m_RctCurseur, GeometryUtility.GetPosFromRect(m_BtValue.guiRect.OriginRect));
            m_RctCurseur.y = m_BtValue.guiRect.OriginRect.yMax + m_TexCurseur.height;
            m_RctCurseur.x += m_BtValue.guiRect.OriginRect.width / 2f;            
        }
        /// <summary>
        /// Méthode qui calcul la valeur actuelle de l'int
        /// </summary>
        /// <returns></returns>
        private int ComputeInt()
        {
            // Mapping uses min + (max - min) * fraction. Example: min 0, max 10 and fraction 0.45
            // give 5 after rounding. Parse throws if T's text is not an integer.
            int l_min = int.Parse(m_MinValue.ToString());
            return l_min + Mathf.RoundToInt((int.Parse(m_MaxValue.ToString()) - l_min) * m_Value);
        }
        /// <summary>
        /// Méthode qui calcul la valeur actuelle du float
        /// </summary>
        /// <returns></returns>
        private float ComputeFloat()
        {
            float l_min = float.Parse(m_MinValue.ToString());
            return l_min + (float.Parse(m_MaxValue.ToString()) - l_min) * m_Value;
        }

        /// <summary>
        /// Méthode qui calcul la valeur actuelle de l'enum
        /// </summary>
        /// <returns></returns>
        private T ComputeEnum()
        {

            int l_maxEnum = 0, l_index = 0;
            l_maxEnum = System.Enum.GetNames(typeof(T)).Length;
            // The fraction is scaled by the number of names. A fraction of 1 gives an index one
            // past the end, which the second loop maps to the last value.
            l_index = (int)(m_Value * l_maxEnum);
            l_maxEnum = 0;
            foreach (T enumValue in System.Enum.GetValues(typeof(T)))
            {
                if (l_maxEnum == l_index)
                    return enumValue;
                l_maxEnum++;
            }

            l_index = l_maxEnum;
            l_maxEnum = 0;

            foreach (T enumValue in System.Enum.GetValues(typeof(T)))
            {
                l_maxEnum++;
                if (l_maxEnum == l_index)
                    return enumValue;
            }
            return m_StartValue;
        }

        /// <summary>
        /// méthode pour calculer la valeur en fonction de la positon du curseur
        /// suivant le type de slide mis en place
        /// </summary>
        public void ComputeValue()
        {
            // The fraction is measured from the rail's left edge to the value button's centre.
            // Example: with the centre 30 px in and a size of 60, the fraction is 0.5.
            m_Value = (m_BtValue.guiRect.OriginRect.x - guiRect.OriginRect.x +( m_BtValue.Size.x / 2f )) / m_SizeSlider;
            switch (m_VType)
            {
                case "System.Int16":
                case "System.Int32":
                case "System.Int64":
                    m_BtValue.SetValue(Encode(System.Convert.ChangeType(ComputeInt(), typeof(T))));
                    break;
                case "System.Double":
                case "System.Float":
                case "System.Single":
                    m_BtValue.SetValue(Encode(System.Convert.ChangeType(ComputeFloat(), typeof(T))));
                    break;
                case "Enum":
                    m_BtValue.SetValue(Encode(ComputeEnum()));
                    break;
                default:
                    // Types with no case only log a message, and the displayed value stays as it
                    // was.
                    Debug.Log("Le type T:" + m_VType + " n'est pas pris en compte par ButtonValue<T>");
                    break;
            }
        }

        /// <summary>
        /// méthode pour aggréger le curseur aux limites du slide
        /// </summary>
        public void ScotchBt()
        {
            // This is the inverse of ComputeValue, but it uses the button's left edge, so the
            // value can drift by half the button width on each snap.
            m_BtValue.Position = ScreenManager.m_Inst.PixelToPctgScreen(new Vector2(guiRect.OriginRect.x + (m_SizeSlider*m_Value), guiRect.OriginRect.y));
            m_BtValue.PixelInset = new Vector2(0, -(m_RctCurseur.height * 1.5f + m_BtValue.guiRect.OriginRect.height / 2f));
        }

        public void Born(Button _bt) 
        {
            // Within m_Border of the left end it snaps to the rail start; within 2*m_Border of the
            // right end it snaps to the rail end.
            if (m_BtValue.guiRect.OriginRect.x + m_BtValue.guiRect.OriginRect.width / 2f < guiRect.OriginRect.x + m_Border)
            {
                m_BtValue.Position = ScreenManager.m_Inst.PixelToPctgScreen(new Vector2(guiRect.OriginRect.x, guiRect.OriginRect.y));
                m_BtValue.PixelInset = new Vector2(0, -(m_RctCurseur.height * 1.5f + m_BtValue.guiRect.OriginRect.height / 2f));
            }                
            else if (m_BtValue.guiRect.OriginRect.x + m_BtValue.guiRect.OriginRect.width / 2f > guiRect.OriginRect.x + guiRect.OriginRect.width - (m_Border * 2))
            {
                m_BtValue.Position = ScreenManager.m_Inst.PixelToPctgScreen(new Vector2(guiRect.OriginRect.x + guiRect.OriginRect.width, guiRect.OriginRect.y));
                m_BtValue.PixelInset = new Vector2(0, -(m_RctCurseur.height * 1.5f + m_BtValue.guiRect.OriginRect.height / 2f));
            }
                
        }
        /// <summary>
        /// retourne la valeur calculée depuis le bouton
        /// </summary>
        /// <returns></returns>
        public T GetValue()
        {
            return m_BtValue.GetValue();
        }
        #endregion
    }
}
