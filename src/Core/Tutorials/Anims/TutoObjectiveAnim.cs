/*
 * Shows a tutorial objective as a bubble texture that fades from m_StartAlpha to m_EndAlpha and
 * then holds for m_DisplayDuration, with the objective text centred on it. StartAction clears
 * everything, then PrepareFadeTexture queues the bubble and text and starts the base action again
 * so that PrepareAction builds actions from them. StopFade restarts with nothing queued, which
 * leaves the manager holding only an empty parallel action.
 */
using TalreLin.Geometry.Display;
using TalreLin.Geometry.Utilities;
using UnityEngine;

namespace TalreLin.Geometry.Core.Tutorials.Anims
{
    public class TutoObjectiveAnim : TutoShowTexture
    {
        enum State
        {
            ShowObjective,
            StartFadeObjective,
            StopFadeObjective
        }

        public float m_StartAlpha;
        public Vector2 m_StartPos = Vector2.zero;
        public float m_DisplayDuration = 4.0f;
        public float m_FadeDuration = 0.5f;
        public float m_EndAlpha = 1f;
        public string m_ObjectiveStr = "";
        public Vector2 m_TextWidthRatio = new Vector2(0.5f, 0.5f);

        /// <summary>
        /// The ratios size the text box as fractions of the bubble's width and height.
        /// </summary>
        public TutoObjectiveAnim(string _Obj, float _WRatio = 0.5f, float _HRatio = 0.5f)
        {
            m_ObjectiveStr = _Obj;
            m_TextWidthRatio.x = _WRatio;
            m_TextWidthRatio.y = _HRatio;
        }

        public override void StartAction()
        {
            Clear();
            base.StartAction();
            PrepareFadeTexture();
        }

        public void PrepareFadeTexture()
        {
            Clear();
            var BGTexture = (Texture2D) Resources.Load("Images/Tutorial/TutoBubble");
            // The fade takes m_FadeDuration with no pause before it, then the bubble holds for
            // m_DisplayDuration.
            AddTexture(new Rect(m_StartPos.x, m_StartPos.y, BGTexture.width, BGTexture.height), m_StartAlpha, m_EndAlpha, m_FadeDuration, BGTexture, 0f, 0f, m_DisplayDuration);

            // The text box is centred on its rect's corner, so the corner is the bubble's centre.
            // Example: a 400x200 bubble with ratios 0.5 gives a 200x100 text box centred at (200,
            // 100).
            var TextStartPos = m_StartPos + new Vector2(((float) BGTexture.width) * 0.5f,
                                                        (float) BGTexture.height * 0.5f);
            AddText(m_ObjectiveStr, new Rect(TextStartPos.x, TextStartPos.y, ((float) BGTexture.width) * m_TextWidthRatio.x, (float) BGTexture.height * m_TextWidthRatio.y),
                    -6f, FontManager.Type.Title, 1);
            base.StartAction();
        }

        public void StopFade()
        {
            Clear();
            base.StartAction();
        }

        /// <summary>
        /// Returns false without calling the base update, so the action manager is not advanced
        /// from here.
        /// </summary>
        public override bool Update_LL()
        {
            return false;
        }
    }
}
