using UnityEngine;
using TalreLin.Geometry.Actions;
using TalreLin.Geometry.Utilities;
using GUIUtility = TalreLin.Geometry.Utilities.GUIUtility;

namespace TalreLin.Geometry.Core.Actions
{
    /// <summary>
    /// An action which represents the rain in a specific level.
    /// </summary>
    public class ActionLvlRain : ActionBase
    {
        #region Fields
        /// <summary>
        /// The texture and rectangle for the rain.
        /// </summary>
        private static Texture2D m_TexRain = null;
        private Rect m_RctRain = new Rect(0, 0, 0, 0);

        /// <summary>
        /// The action for the alpha of rain.
        /// </summary>
        private ActionInterpolate m_ActInt = null;

        /// <summary>
        /// The color of the GUI and the tmp color to change the alpha.
        /// </summary>
        private Color m_ColTmp = Color.white;
        private Color m_ColTmp2 = Color.white;

        /// <summary>
        /// The global alpha value of the rain.
        /// </summary>
        private float m_Alpha = 0.15f;

        /// <summary>
        /// Checks if the action is done.
        /// </summary>
        private bool m_DoAction = false;

        /// <summary>
        /// Duration of the rain.
        /// </summary>
        private readonly float m_Duration = 3.0f;

        /// <summary>
        /// The scale of the image.
        /// </summary>
        private float m_Scale = 1.0f;
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="ActionLvlRain"/> class.
        /// </summary>
        /// <param name="_Pos">_Position.</param>
        public ActionLvlRain(Vector2 _Pos)
        {
            m_RctRain.x = _Pos.x;
            m_RctRain.y = _Pos.y;
        }
        #endregion

        #region API Functions
        /// <summary>
        /// Starts the action.
        /// </summary>
        public override void StartAction()
        {
            // The texture is static, so it is loaded once and shared by every rain action; later
            // starts reuse it.
            if (m_TexRain == null)
            {
                m_TexRain = (Texture2D)Resources.Load("Images/tach");
            }

            // The rectangle is a quarter of the texture's pixel size before screen adaptation,
            // e.g. a 512 by 256 image gives 128 by 64.
            m_RctRain.width = m_TexRain.width / 4f;
            m_RctRain.height = m_TexRain.height / 4f;

            m_RctRain = GUIUtility.AdaptToScreenR(m_RctRain, false);

            // Alpha fades linearly from 0.15 to 0 over the duration, matching the starting value
            // of m_Alpha so the first frame does not jump.
            m_ActInt = new ActionInterpolate(InterpolationUtility.Equations.Linear, 0.15f, 0, m_Duration);
            m_ActInt.updateValueCallback += () =>
            {
                m_Alpha = m_ActInt.GetValue();
            };

            m_ActInt.StartAction();
            m_DoAction = true;
        }

        /// <summary>
        /// Update the action anyway.
        /// </summary>
        /// <returns>_True if we need to draw.</returns>
        public override bool Update_LL()
        {
            // Once the fade reports it has finished, the next update ends the action and stops
            // drawing.
            if (!m_DoAction || m_ActInt == null)
            {
                EndAction();
                return false;
            }

            m_DoAction = m_ActInt.Update_LL();

            return true;
        }

        /// <summary>
        /// Displays the action.
        /// </summary>
        /// <returns>True if this frame could be computed.</returns>
        public override bool OnGUI()
        {
            // The previous GUI color is saved and restored after drawing so the rain alpha does
            // not leak into later GUI calls.
            m_ColTmp = GUI.color;
            m_ColTmp2 = GUI.color;
            m_ColTmp2.a = m_Alpha;

            GUI.color = m_ColTmp2;

            GUI.DrawTexture(m_RctRain, m_TexRain);

            GUI.color = m_ColTmp;

            return true;
        }
        #endregion
    }
}
