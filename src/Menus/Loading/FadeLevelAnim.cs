/*
 * Drives a level-transition fade as a small state machine that a manager advances. StartFadeLevel
 * enters FadeOut, either at once or, when m_UseCrtScreenTex is set, only after a screen capture
 * finishes. StartWait holds FadeWait while the next level loads, StartFadeIn enters FadeIn, and
 * OnGUI hands each frame to the draw hook for the current state. The draw hooks and the Update_LL
 * and FixedUpdate_LL hooks are empty here, so subclasses supply the visuals and any later move
 * back to Done, which nothing in this class sets after a fade starts. m_StartTime is stamped when
 * fade-out and fade-in begin so that subclasses can time their animation.
 */
using TalreLin.Geometry.Input;
using TalreLin.Geometry.Utilities;
using UnityEngine;
using System.Collections;

namespace TalreLin.Geometry.Menus.Loading
{
    internal class FadeLevelAnim : MonoBehaviour
    {
        protected const string m_DefaultTexPath = "Std/Tex/Simple/White64";

        /// <summary>
        /// Done is also the initial state, so IsFadeLevelCompleted reports true before any fade has
        /// started.
        /// </summary>
        public enum FadingState
        {
            FadeOut,
            FadeWait,
            FadeIn,
            Done,
        }
    

        /// <summary>
        /// FormerlySerializedAs lets Unity load values that were saved under the old field name
        /// into this field.
        /// </summary>
        [UnityEngine.Serialization.FormerlySerializedAs("m_Texture")]
        public Texture2D texture = null;

        public Texture2D m_CapturedTexture;
        protected FadingState m_State = FadingState.Done;
        protected float m_StartTime;
        /// <summary>
        /// Is false only while a screen capture is pending, between StartFadeLevel and the end of
        /// CaptureScreen; callers poll it through IsReadyForFade.
        /// </summary>
        protected bool m_IsReadyForFade = true;
        protected bool m_UseCrtScreenTex = false;
    
        public bool IsFadeLevelCompleted()
        {
            return m_State == FadingState.Done;
        }

        public bool IsWaitingForLoading()
        {
            return m_State == FadingState.FadeWait;
        }

        public bool IsReadyForFade()
        {
            return m_IsReadyForFade;
        }

        /// <summary>
        /// In the capture path the state is left as it was until CaptureScreen finishes on a later
        /// frame, so no fade drawing starts before the screenshot exists.
        /// </summary>
        virtual public void StartFadeLevel()
        {
            m_StartTime = Time.time;
            if (m_UseCrtScreenTex)
            {
                m_IsReadyForFade = false;
                StartCoroutine(CaptureScreen());
            }
            else
            {
                m_IsReadyForFade = true;
                m_State = FadingState.FadeOut;
            }
        }

        public void StartWait()
        {
            m_State = FadingState.FadeWait;
        }

        public void StartFadeIn()
        {
            m_StartTime = Time.time;
            m_State = FadingState.FadeIn;
        }

        /// <summary>
        /// Done has no case, so nothing is drawn once a fade is complete or before one starts.
        /// </summary>
        public void OnGUI()
        {
            switch (m_State)
            {
                case FadingState.FadeOut:
                    DrawFadeOut();
                    break;
                case FadingState.FadeWait:
                    DrawFadeWait();
                    break;
                case FadingState.FadeIn:
                    DrawFadeIn();
                    break;
            }
        }

        protected virtual void DrawFadeOut() { }
    
        protected virtual void DrawFadeWait() { }
    
        protected virtual void DrawFadeIn() { }
    
        protected IEnumerator CaptureScreen()
        {
            // ReadPixels copies from the current render target, and waiting for the end of the
            // frame makes sure rendering has finished so the capture holds the whole screen.
            yield return new WaitForEndOfFrame();
            Texture2D screen = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
            screen.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0, false); //yPixStart, horPixelShift
            // Apply uploads the pixels that ReadPixels wrote on the CPU side, so the texture can
            // be drawn.
            screen.Apply();
            m_CapturedTexture = screen;
            m_IsReadyForFade = true;
            m_State = FadingState.FadeOut;
        }

        /// <summary>
        /// Update and FixedUpdate only forward to virtual hooks, so subclasses add per-frame work
        /// by overriding those hooks rather than redeclaring Unity's message methods.
        /// </summary>
        public void Update()
        {
            Update_LL();
        }

        public void FixedUpdate()
        {
            FixedUpdate_LL();
        }
    
        protected virtual void Update_LL() { }
    
        protected virtual void FixedUpdate_LL() { }
    
        virtual public void SetTexture(Texture2D _Tex)
        {
            texture = _Tex;
        }
    
    }
}
