/*
 * Cross-fades from a captured image of the current screen into the next level. The captured
 * texture is drawn full-screen in white tint while waiting, so it stays fully opaque. During
 * fade-in, its alpha falls linearly from 1 to 0 over 0.2 s of fixed time measured from
 * m_StartTime, and then the state becomes Done. Fade-out has no animation here and moves straight
 * to waiting.
 */
using UnityEngine;
using TalreLin.Geometry.Utilities;

namespace TalreLin.Geometry.Menus.Loading
{
    class FadeLevelWithCurrentScreenSimple : FadeLevelAnim
    {
        private readonly float m_FadeDuration = 0.2f;
        
        private Color m_FadeOutColor = Color.white;
        private Color m_FadeInColor = Color.white;

        private Rect m_ScreenRect;

        void Start()
        {
            m_UseCrtScreenTex = true;
        }

        public override void StartFadeLevel()
        {
            base.StartFadeLevel();

            // Both colours are reset on every fade, so a second fade-in starts opaque again.
            m_FadeOutColor = m_FadeInColor = Color.white;
            m_FadeOutColor.a = 0;
            m_FadeInColor.a = 1;
        }

        protected override void DrawFadeWait()
        {
            if(m_CapturedTexture == null)
                return;

            m_ScreenRect = new Rect(0, 0, Screen.width, Screen.height);

            GUI.color = m_FadeInColor;
            GUI.DrawTexture(m_ScreenRect, m_CapturedTexture);
        }

        protected override void DrawFadeIn()
        {
            if (m_CapturedTexture == null)
                return;

            m_ScreenRect = new Rect(0, 0, Screen.width, Screen.height);

            Color old_color = GUI.color;

            GUI.color = m_FadeInColor;
            GUI.DrawTexture(m_ScreenRect, m_CapturedTexture);

            // DrawFadeIn restores the previous GUI colour; DrawFadeWait leaves its tint set.
            GUI.color = old_color;
        }


        protected override void FixedUpdate_LL()
        {
            switch (m_State)
            {
                case FadingState.FadeIn:
                    {
                        // For example, 0.1 s in gives alpha 0.5. Lerp clamps t at 1, so alpha
                        // reaches exactly 0 and the equality test below succeeds.
                        m_FadeInColor.a = Mathf.Lerp(1.0f, 0.0f, (Time.fixedTime - m_StartTime) / m_FadeDuration);

                        if (m_FadeInColor.a == 0.0f)
                        {
                            m_State = FadingState.Done;
                        }

                    }
                    break;

                case FadingState.FadeOut:
                    {
                        // FadeOut has no animation of its own; the next fixed step puts it in
                        // FadeWait.
                        m_State = FadingState.FadeWait;
                    }
                    break;

                default:
                    {

                    }
                    break;
            }
        }
    }
}
