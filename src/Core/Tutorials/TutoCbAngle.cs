/*
 * Runs a looping tutorial in which a pointing hand selects two angles of the level's graph.
 * StartAction picks the first two non-null angles. Update_LL then drives a state machine through a
 * fade-in, a move and tap on the first angle, a move to and tap on the second, and a fade-out.
 * Each step owns one hand animation, which is updated until it reports completion, then ended,
 * cleared and replaced by the next. OnGUI draws the animation the current state owns. After the
 * fade-out, the demonstration replays each time the delay between actions elapses and it can still
 * be done.
 */
using TalreLin.Geometry.App;
using TalreLin.Geometry.Core.Combos;
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Core.Elements.Characters;
using TalreLin.Geometry.Core.Help;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Core.Tutorials.Anims;
using TalreLin.Geometry.Utilities;
using System.Collections.Generic;
using UnityEngine;
using GUIUtility = TalreLin.Geometry.Utilities.GUIUtility;

namespace TalreLin.Geometry.Core.Tutorials
{
    class TutoCbAngle : TutoControl
    {
        /// <summary>
        /// Update_LL moves through these in declaration order, and InGame loops back to FadeIn.
        /// </summary>
        enum State
        {
            Intro,
            FadeIn,
            MoveToAngle1,
            Click1,
            MoveToAngle2,
            Click2,
            FadeOut,
            InGame
        }
        State m_State;

        ElementAngleBase m_Angle1;
        ElementAngleBase m_Angle2;

        /// <summary>
        /// The demonstration is possible only when the goals are shown and StartAction has found
        /// two angles. With fewer than two angles in the graph, this stays false.
        /// </summary>
        protected override bool FindTargetForAction()
        {
            if (!ComboManager.instance.goalManager.AreGoalsVisible())
                return false;
            if (m_Angle1 == null || m_Angle2 == null)
                return false;
            return true;
        }

        public override void StartAction()
        {
            base.StartAction();
            m_State = State.Intro;
            // Keeps the first two non-null entries. For a list [null, A, B, C], A becomes the
            // first angle, B the second, and the loop stops. A field that already holds an angle
            // is not replaced.
            List<ElementAngleBase> lAngles = LevelController.GetGraphMgr().GetLAngle();
            for (int lIdx = 0; lIdx < lAngles.Count; ++lIdx)
            {
                ElementAngleBase lAngle = lAngles[lIdx];
                if (lAngle != null)
                {
                    if (m_Angle1 == null)
                        m_Angle1 = lAngle;
                    else if (m_Angle2 == null)
                    {
                        m_Angle2 = lAngle;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Midpoints are read when each step starts, so every step targets where the angle is at
        /// that moment. AdaptRealToStd converts the midpoint before it is handed to the hand
        /// animations.
        /// </summary>
        private Vector2 GetAnglePos1()
        {
            return GUIUtility.AdaptRealToStd(m_Angle1.GetMidPos());
        }
        private Vector2 GetAnglePos2()
        {
            return GUIUtility.AdaptRealToStd(m_Angle2.GetMidPos());
        }

        private void StartMoveToAngle1()
        {
            m_State = State.MoveToAngle1;
            m_TutoMoveHand = new TutoMoveHandAnim();
            // Start and end are both the first angle's position.
            SetMoveToCardParams(ref m_TutoMoveHand, GetAnglePos1(), GetAnglePos1(), 0.333f);
            m_TutoMoveHand.StartAction();
        }
        private void StartClickAngle1()
        {
            m_State = State.Click1;
            m_TutoClickHand = new TutoClickHandAnim();
            SetSimpleTapParams(ref m_TutoClickHand, GetAnglePos1());
            m_TutoClickHand.StartAction();
        }
        private void StartMoveToAngle2()
        {
            m_State = State.MoveToAngle2;
            m_TutoMoveHand = new TutoMoveHandAnim();
            // Runs from the first angle to the second, so the hand travels between the two taps.
            SetMoveToCardParams(ref m_TutoMoveHand, GetAnglePos1(), GetAnglePos2(), 0.333f);
            m_TutoMoveHand.StartAction();
        }
        private void StartClickAngle2()
        {
            m_State = State.Click2;
            m_TutoClickHand = new TutoClickHandAnim();
            SetSimpleTapParams(ref m_TutoClickHand, GetAnglePos2());
            m_TutoClickHand.StartAction();
        }
        private void StartFadeIn()
        {
            m_State = State.FadeIn;
            // The flag is false for the fade-in and true for the fade-out. Both fades wait 0.5
            // first, and each starts at the angle of its neighbouring tap.
            m_TutoFadeHand = new TutoFadePointingAnim(false);
            m_TutoFadeHand.m_WaitBeforeFadeDuration = 0.5f;
            m_TutoFadeHand.m_StartPos = GetAnglePos1();
            m_TutoFadeHand.StartAction();
        }
        private void StartFadeOut()
        {
            m_State = State.FadeOut;
            m_TutoFadeHand = new TutoFadePointingAnim(true);
            m_TutoFadeHand.m_WaitBeforeFadeDuration = 0.5f;
            m_TutoFadeHand.m_StartPos = GetAnglePos2();
            m_TutoFadeHand.StartAction();
        }
        protected override void SetInGameMode()
        {
            base.SetInGameMode();
            m_State = State.InGame;
        }
        /// <summary>
        /// During Intro no hand animation exists yet, so an abort is ignored and the intro wait
        /// continues. From any later state, the base abort runs and the tutorial drops to InGame to
        /// wait for the next replay.
        /// </summary>
        protected override void AbortAll()
        {
            if (m_State != State.Intro)
            {
                base.AbortAll();
                m_State = State.InGame;
            }
        }
        public override bool Update_LL()
        {
            // When the base update reports false, the state machine does not advance this frame.
            if (!base.Update_LL())
                return false;
            switch (m_State)
            {
                case State.Intro:
                    // Intro waits m_DelayIntro after m_StartTime before the first attempt. If the
                    // demonstration cannot run, the timer restarts and InGame takes over the
                    // retries.
                    if (UnityEngine.Time.time > (m_StartTime + m_DelayIntro))
                    {
                        m_CanDoAction = ComputeCanDoAction();
                        if (m_CanDoAction)
                            StartFadeIn();
                        else
                        {
                            m_StartTime = UnityEngine.Time.time;
                            m_State = State.InGame;
                        }
                    }
                    break;
                case State.FadeIn:
                    if (!m_TutoFadeHand.Update_LL())
                    {
                        // Each finished animation is ended and its field nulled before the next
                        // step starts, so OnGUI never draws a finished hand.
                        m_TutoFadeHand.EndAction();
                        m_TutoFadeHand = null;
                        StartMoveToAngle1();
                    }
                    break;
                case State.MoveToAngle1:
                    if (!m_TutoMoveHand.Update_LL())
                    {
                        m_TutoMoveHand.EndAction();
                        m_TutoMoveHand = null;
                        StartClickAngle1();
                    }
                    break;
                case State.Click1:
                    if (!m_TutoClickHand.Update_LL())
                    {
                        m_TutoClickHand.EndAction();
                        m_TutoClickHand = null;
                        StartMoveToAngle2();
                    }
                    break;
                case State.MoveToAngle2:
                    if (!m_TutoMoveHand.Update_LL())
                    {
                        m_TutoMoveHand.EndAction();
                        m_TutoMoveHand = null;
                        StartClickAngle2();
                    }
                    break;
                case State.Click2:
                    if (!m_TutoClickHand.Update_LL())
                    {
                        m_TutoClickHand.EndAction();
                        m_TutoClickHand = null;
                        StartFadeOut();
                    }
                    break;
                case State.FadeOut:
                    if (!m_TutoFadeHand.Update_LL())
                    {
                        m_TutoFadeHand.EndAction();
                        m_TutoFadeHand = null;
                        SetInGameMode();
                    }
                    break;
                case State.InGame:
                    // The timer restarts whether or not the demonstration can run, so checks are
                    // spaced by m_DelayBeforeNextAction. With a delay of 5, a failed check at time
                    // 12 means the next check comes after time 17.
                    if (UnityEngine.Time.time > (m_StartTime + m_DelayBeforeNextAction))
                    {
                        m_StartTime = UnityEngine.Time.time;
                        m_CanDoAction = ComputeCanDoAction();
                        if (m_CanDoAction)
                            StartFadeIn();
                    }
                    break;
            }
            return true;
        }
        public override bool OnGUI()
        {
            base.OnGUI();
            // Intro and InGame own no animation, so nothing extra is drawn in those states.
            switch (m_State)
            {
                case State.MoveToAngle1:
                case State.MoveToAngle2:
                    m_TutoMoveHand.OnGUI();
                    break;
                case State.Click1:
                case State.Click2:
                    m_TutoClickHand.OnGUI();
                    break;
                case State.FadeIn:
                case State.FadeOut:
                    m_TutoFadeHand.OnGUI();
                    break;
            }
            return true;
        }
    }
}
