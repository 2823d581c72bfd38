/*
 * Draws an animated lightning beam between two GUI-space points, with a glow ball texture at each
 * end, as an action in the game's action framework. The constructor clones the two materials and
 * cuts the beam texture into an 8-frame sprite sheet. StartAction stamps the start time and plays
 * a zap sound that is throttled across instances. Update_LL advances the frame and reports whether
 * the action is still running, and OnGUI draws the current frame. When the action ends with
 * fade-out enabled, a fresh copy of the beam is queued on the level's action manager beside two
 * interpolations that ramp its beam and ball alpha to zero.
 */
using System.Collections.Generic;
using TalreLin.Geometry.Actions;
using TalreLin.Geometry.Audio;
using TalreLin.Geometry.Actions;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Display;
using TalreLin.Geometry.Utilities;
using UnityEngine;

namespace TalreLin.Geometry.Core.Actions
{
    public class ActionThunder : ActionBase
    {
        #region VARS
		//---
		//--- STATICS
		//------
        static float m_LastSoundTime;

		//---
		//--- MEMBERS
		//------
		Material m_BeamTexMat;
        /// <summary>
        /// Last alpha pushed to the beam material; tint changes keep it unless forced, and fade-out
        /// copies start from it.
        /// </summary>
        float m_BeamAlpha = 1;
        /// <summary>
        /// Beam width is this times length/128, capped at 70: a 64-unit beam is 25 wide and a
        /// 256-unit beam is capped at 70.
        /// </summary>
        readonly int m_BeamTexFixedWidth = 50;
        Color m_BeamTintColor = Color.white;
        int m_CurTexAnimIndex;
        bool m_DoAction;
        /// <summary>
        /// Lifetime in seconds; -1 means no time limit, so the action runs until Abort clears
        /// m_DoAction.
        /// </summary>
        readonly float m_Duration = -1;
        bool m_FadeIn;
        float m_FadeInDuration = 0.5f;
        bool m_FadeOut;
        float m_FadeOutDuration = 0.5f;
        bool m_FadeOutDone;
        bool m_Init;
        float m_LastTexAnimDate;
        List<Rect> m_LTexAnimRect;
        /// <summary>
        /// The sheet is 4 columns by 2 rows, giving the 8 frames below.
        /// </summary>
        readonly int m_NbCol = 4;
        readonly int m_NbRow = 2;
        readonly int m_NbTexAnimElt = 8;
        public bool m_PlaySound = true;
        /// <summary>
        /// When true, the far end grows from m_Pnt1 toward m_Pnt2 over the first half of the
        /// duration.
        /// </summary>
        public bool m_Progressed = false;
        Vector2 m_Pnt1 = Vector2.zero;
        Vector2 m_Pnt2 = Vector2.zero;
        Material m_SnapOriginTexMat;
        float m_SnapAlpha = 1;
        readonly float m_SnapOriginSize = 50;
        Color m_SnapTintColor = Color.white;
        float m_StartTime;
        Texture2D m_ThunderBallTex;
        Texture2D m_ThunderTex;
        /// <summary>
        /// About 14 frames per second.
        /// </summary>
        readonly float m_TexAnimFrameDuration = 0.07f;

        #endregion

        #region Constructor
		//---
		//--- ACTION_THUNDER CONSTRUCTOR
		//------
        public ActionThunder(Vector2 _pnt1, Vector2 _pnt2, float _duration = -1)
        {
            // Materials are loaded here so the setters called right after construction have
            // materials to write to.
            if (!m_Init) Init();

            m_Duration = _duration;
            m_Pnt1 = _pnt1;
            m_Pnt2 = _pnt2;
        }
        #endregion

        #region Initialization
		//---
		//--- INIT
		//------
        void Init()
        {
            // Instantiate gives this action its own material copy, so its alpha and tint changes
            // do not touch other thunders loaded from the same resource.
            m_SnapOriginTexMat = (Material)Object.Instantiate(Resources.Load("FxSnap/halo1"));
            m_BeamTexMat = (Material)Object.Instantiate(Resources.Load("FxSnap/lightning5"));
            m_ThunderTex = (Texture2D)m_BeamTexMat.mainTexture;
            m_ThunderBallTex = (Texture2D)m_SnapOriginTexMat.mainTexture;

            var fColSize = 1f / m_NbCol;
            var fRowSize = 1f / m_NbRow;
            m_LTexAnimRect = new List<Rect>();
            m_LTexAnimRect.Clear();

            // Frames 0–3 use row 0 and frames 4–7 row 1; each rect is 0.25 by 0.5 in UV units.
            for (var i = 0; i < m_NbTexAnimElt; ++i)
            {
                var indexRow = 0;
                if (i >= m_NbCol) indexRow = 1;

                m_LTexAnimRect.Add(new Rect(i * fColSize, indexRow * fRowSize, fColSize, fRowSize));
            }


            m_Init = true;
            // Setting white also writes the current alphas, both 1, into the material colors.
            SetBeamTintColor(Color.white);
            SetSnapTintColor(Color.white);
        }
        #endregion

        #region Actions
		//---
		//--- START_ACTION
		//------
        public override void StartAction()
        {
            m_LastTexAnimDate = Time.time;
            m_DoAction = true;
            m_StartTime = Time.time;

            // The 0.2 s check uses the static time, so it spans all instances.
            if (m_PlaySound && Time.time - m_LastSoundTime > 0.2f)
            {
                AudioManager.PlayClip2D("Sounds/Gameplay/Zap", 0.5f);
                m_LastSoundTime = Time.time;
            }
        }


        public override bool Update_LL()
        {
            // Example: with duration 0.3 started at t=10, the first update after t=10.3 stops the
            // action, calls EndAction, which may queue the fade-out, and returns false.
            if (m_Duration != -1 && Time.time - m_StartTime > m_Duration) m_DoAction = false;
            if (!m_DoAction)
            {
                EndAction();
                return false;
            }

            // Update Tex Anim
            if (Time.time - m_LastTexAnimDate > m_TexAnimFrameDuration)
            {
                m_LastTexAnimDate = Time.time;
                m_CurTexAnimIndex++;
                // Wraps the frame index from 7 back to 0.
                if (m_CurTexAnimIndex == m_NbTexAnimElt) m_CurTexAnimIndex = 0;
            }

            return true;
        }

		//---
		//--- GET_DO_ACTION
		//------
        public bool GetDoAction()
        {
            return m_DoAction;
        }
		
		//---
		//--- END_ACTION
		//------
        public override void EndAction()
        {
            FadeOut();
        }

		//---
		//--- FADE_OUT_ACTION
		//------
        void FadeOut()
        {
            // m_FadeOutDone makes this queue the fade only once, even if EndAction runs again.
            if (m_FadeOut && !m_FadeOutDone)
            {
                var parallel = new ActionParallel();

                // The copy gets a finite duration so it ends by itself, and it never fades out
                // itself, because SetFadeOut is not called on it; sound is off so there is no
                // second zap.
                var ActTh = new ActionThunder(m_Pnt1, m_Pnt2, m_FadeOutDuration);
                ActTh.SetBeamTintColor(m_BeamTintColor);
                ActTh.SetSnapTintColor(m_SnapTintColor);
                ActTh.SetBeamAlpha(m_BeamAlpha);
                ActTh.SetSnapAlpha(m_SnapAlpha);
                ActTh.m_PlaySound = false;

                // Both interpolations run beside the copy over the same duration and, through
                // their callbacks, drive its beam and ball alpha from the current values down to
                // 0.
                var ActInt = new ActionInterpolate(InterpolationUtility.Equations.BounceEaseInOut, m_BeamAlpha, 0, m_FadeOutDuration);
                ActInt.updateValueCallback += delegate
                {
                    ActTh.SetBeamAlpha(ActInt.GetValue());
                };

                var ActInt2 = new ActionInterpolate(InterpolationUtility.Equations.BounceEaseInOut, m_SnapAlpha, 0, m_FadeOutDuration);
                ActInt2.updateValueCallback += delegate
                {
                    ActTh.SetSnapAlpha(ActInt2.GetValue());
                };

                parallel.AddAction(ActTh);
                parallel.AddAction(ActInt);
                parallel.AddAction(ActInt2);

                // Handed to the level's action manager because this action is ending and is no
                // longer updated.
                LevelController.instance.actionManager.Add(parallel);
                m_FadeOutDone = true;
            }
        }


        public override bool OnGUI()
        {
            DrawThunder();
            return true;
        }

		//---
		//--- DRAW_THUNDER
		//------
        void DrawThunder()
        {
            // A zero-length beam has no direction or size to draw.
            if (m_Pnt1 == m_Pnt2) return;
            if (m_BeamTexMat == null || m_SnapOriginTexMat == null) return;

            // Reaches 1 at half the duration: with duration 1, at 0.25 s the factor is 0.5 and the
            // end is drawn halfway.
            var interpFactor = (Time.time - m_StartTime) * 2 / m_Duration;
            var pnt2 = m_Pnt2;
            if (m_Progressed && interpFactor < 1) pnt2 = m_Pnt1 + (m_Pnt2 - m_Pnt1) * interpFactor;

            var v = pnt2 - m_Pnt1;

            // Rect starts at Pnt1 with height equal to the beam length.
            var r = new Rect(m_Pnt1.x, m_Pnt1.y, Mathf.Min(m_BeamTexFixedWidth * (v.magnitude / 128), 70), v.magnitude);
            var r1 = m_LTexAnimRect[m_CurTexAnimIndex];

            // At zero rotation the rect's height runs along +y, which is 90°, so rotating by the
            // vector's angle minus 90 lays it along v.
            var angle = 57.29578f * Mathf.Atan2(v.y, v.x) - 90;
            // Moves the origin back half a width along the rotated x axis, centring the beam on
            // the line.
            r.x -= Mathf.Cos(0.017453292f * angle) * r.width / 2;
            r.y -= Mathf.Sin(0.017453292f * angle) * r.width / 2;
            var r2 = TalreLin.Geometry.Utilities.GUIUtility.AdaptRealToScreen(r);
            var pivot = new Vector2(r2.x, r2.y);

            // The GUI matrix is rotated for this one draw and then rotated back so later drawing
            // is unaffected.
            UnityEngine.GUIUtility.RotateAroundPivot(angle, pivot);
            Graphics.DrawTexture(r2, m_ThunderTex, r1, 0, 0, 0, 0, m_BeamTexMat);
            UnityEngine.GUIUtility.RotateAroundPivot(-angle, pivot);

            // Ball size is 50 × length/64, so a 128-unit beam gets 100-unit balls at both ends.
            var ballDim = m_SnapOriginSize * (v.magnitude / 64);
            Graphics.DrawTexture(TalreLin.Geometry.Utilities.GUIUtility.AdaptRealToScreen(new Rect(m_Pnt1.x - ballDim / 2, m_Pnt1.y - ballDim / 2, ballDim, ballDim)), m_ThunderBallTex, m_SnapOriginTexMat);
            Graphics.DrawTexture(TalreLin.Geometry.Utilities.GUIUtility.AdaptRealToScreen(new Rect(pnt2.x - ballDim / 2, pnt2.y - ballDim / 2, ballDim, ballDim)), m_ThunderBallTex, m_SnapOriginTexMat);
        }


        public override void Abort()
        {
            // With the flag cleared, any later Update_LL ends the action and calls EndAction.
            m_DoAction = false;
            base.Abort();
        }

        #endregion

        #region Accessors

		//---
		//--- SET_BEAM_ALPHA
		//------
        public void SetBeamAlpha(float _value)
        {
            // Without a material nothing changes, not even the stored alpha.
            if (m_BeamTexMat != null)
            {
                m_BeamAlpha = _value;
                m_BeamTexMat.SetFloat("_Alpha", _value);
            }
        }


		//---
		//--- SET_SNAP_ALPHA
		//------
        public void SetSnapAlpha(float _value)
        {
            if (m_SnapOriginTexMat != null)
            {
                m_SnapAlpha = _value;

                // Only the alpha of _TintColor is replaced; the tint's RGB stays.
                var col = m_SnapOriginTexMat.GetColor("_TintColor");
                col.a = _value;
                m_SnapOriginTexMat.SetColor("_TintColor", col);
            }
        }

		//---
		//--- SET_BEAM_TINT_COLOR
		//------
        public void SetBeamTintColor(Color _value, bool _forceNewAlpha = false)
        {
            if (m_BeamTexMat != null)
            {
                var col = m_BeamTexMat.GetColor("_Color");
                var col2 = _value;
                // By default the stored alpha overrides the new color's alpha; when forced, the
                // color's alpha becomes the stored one.
                if (!_forceNewAlpha) col2.a = m_BeamAlpha;
                else m_BeamAlpha = col2.a;

                m_BeamTintColor = col2;
                m_BeamTexMat.SetColor("_Color", m_BeamTintColor);
            }
        }


		//---
		//--- SET_SNAP_TINT_COLOR
		//------
        public void SetSnapTintColor(Color _value, bool _forceNewAlpha = false)
        {
            if (m_SnapOriginTexMat != null)
            {
                var col = m_SnapOriginTexMat.GetColor("_TintColor");
                var col2 = _value;
                if (!_forceNewAlpha) col2.a = m_SnapAlpha;
                else m_SnapAlpha = col2.a;

                m_SnapTintColor = col2;
                m_SnapOriginTexMat.SetColor("_TintColor", m_SnapTintColor);
            }
        }


		//---
		//--- SET_PNT_1
		//------
        public void SetPnt1(Vector2 _pnt)
        {
            m_Pnt1 = _pnt;
        }


		//---
		//--- SET_PNT_2
		//------
        public void SetPnt2(Vector2 _pnt)
        {
            m_Pnt2 = _pnt;
        }

		//---
		//--- SET_FADE_IN
		//------
        public void SetFadeIn(bool _value, float _duration = 0.5f)
        {
            m_FadeIn = _value;
            m_FadeInDuration = _duration;
        }

		//---
		//--- SET_FADE_OUT
		//------
        public void SetFadeOut(bool _value, float _duration = 0.5f)
        {
            // Read only when EndAction runs.
            m_FadeOut = _value;
            m_FadeOutDuration = _duration;
        }

		//---
		//--- GET_COLOR_RGB_FROM_HSV
		//------
        public static Color GetColorRGBFromHSV(HSV _hsv, float _value = 1)
        {
            // The value component is dropped and _value is passed to ComputeRGB instead.
            var h = new HSV(_hsv.h, _hsv.s, 0);

            // Example: h=100, s=20 gives h=132, then s=(20+100)×3=360; a negative s shifts the hue
            // down by 32 instead.
            if (h.s < 0) h.h -= 32;
            else h.h += 32;

            h.s += 100;
            h.s *= 3;

            return h.ComputeRGB(_value);
        }
    }
    #endregion
}
