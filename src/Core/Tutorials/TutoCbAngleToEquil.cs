/*
 * Runs a hand-animation tutorial that shows the player how to pick a triangle and then tap three
 * angles in order. Update_LL advances it one step per frame through the private State enum. Each
 * Start* method sets m_State, builds a fresh hand animation and starts it. Update_LL moves to the
 * next Start* once the current animation's Update_LL returns false, and OnGUI draws whichever
 * animation that state owns. StartAction caches the points and angles, and FindTargetForAction
 * checks them before any cycle may begin. When the tutorial cannot be interrupted it performs the
 * taps itself, and SetInGameMode undoes what those taps built before the cycle repeats from
 * InGame.
 */
using System.Collections.Generic;
using TalreLin.Geometry.Core.Actions;
using TalreLin.Geometry.Core.Combos;
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Core.Elements.Shapes;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Display;
using TalreLin.Geometry.Utilities;
using UnityEngine;
using TalreLin.Geometry.Core.Tutorials.Anims;
using GUIUtility = TalreLin.Geometry.Utilities.GUIUtility;
using ActCombo = TalreLin.Geometry.Core.Actions.ActCombo;

namespace TalreLin.Geometry.Core.Tutorials
{
    internal class TutoCbAngleToEquil : TutoControl
    {
        /// <summary>
        /// Current step. StartAction sets it to Intro; SetInGameMode and AbortAll send it to
        /// InGame, from which the cycle restarts after m_DelayBeforeNextAction.
        /// </summary>
        private State m_State;

        /// <summary>
        /// First three point elements of the graph in index order, filled by StartAction. Only
        /// their presence matters: FindTargetForAction refuses to start a cycle while any of them
        /// is null.
        /// </summary>
        private ElementPoint m_P1;
        private ElementPoint m_P2;
        private ElementPoint m_P3;

        /// <summary>
        /// First three non-null angles of GetLAngle, in list order. The hand moves to and taps them
        /// as angle 1, 2 and 3.
        /// </summary>
        private ElementAngleBase m_Angle1;
        private ElementAngleBase m_Angle2;
        private ElementAngleBase m_Angle3;

        /// <summary>
        /// Triangle the hand points at before the angles. StartFadeIn writes the first isosceles
        /// triangle here and GetHeadPos writes the first ElementShapeTriBase; the later write is
        /// the one StartClickHead uses.
        /// </summary>
        private ElementShapeTriBase m_Head;

        private ActCombo.ActionContext m_ActContext;

        /// <summary>
        /// Allows a cycle only when the base checks pass, all six cached points and angles exist,
        /// and no equilateral triangle is in the graph yet, so the tutorial stops offering itself
        /// once one has been built.
        /// </summary>
        protected override bool FindTargetForAction()
        {
            if (!base.FindTargetForAction())
            {
                return false;
            }
            if (m_P1 == null || m_P2 == null || m_P3 == null)
            {
                return false;
            }
            if (m_Angle1 == null || m_Angle2 == null || m_Angle3 == null)
            {
                return false;
            }
            return LevelController.GetGraphMgr().GetElementFromType<ElementShapeTriEquil>().Count == 0;
        }

        /// <summary>
        /// Resets to Intro and fills the point and angle caches. Both loops only assign fields that
        /// are still null, so values from an earlier run are kept. Each loop stops as soon as its
        /// third slot is filled; e.g. with angles [a, null, b, c, d] it caches a, b, c and never
        /// reaches d.
        /// </summary>
        public override void StartAction()
        {
            base.StartAction();
            m_State = State.Intro;
            for (int i = 0; i < LevelController.GetGraphMgr().GetEltCount(); i++)
            {
                ElementPoint elementPoint = LevelController.GetGraphMgr().GetElt(i) as ElementPoint;
                if (!(elementPoint != null))
                {
                    continue;
                }
                if (m_P1 == null)
                {
                    m_P1 = elementPoint;
                    continue;
                }
                if (m_P2 == null)
                {
                    m_P2 = elementPoint;
                    continue;
                }
                if (m_P3 == null)
                {
                    m_P3 = elementPoint;
                    break;
                }
            }
            List<ElementAngleBase> lAngle = LevelController.GetGraphMgr().GetLAngle();
            for (int j = 0; j < lAngle.Count; j++)
            {
                ElementAngleBase elementAngleBase = lAngle[j];
                if (!(elementAngleBase != null))
                {
                    continue;
                }
                if (m_Angle1 == null)
                {
                    m_Angle1 = elementAngleBase;
                    continue;
                }
                if (m_Angle2 == null)
                {
                    m_Angle2 = elementAngleBase;
                    continue;
                }
                if (m_Angle3 == null)
                {
                    m_Angle3 = elementAngleBase;
                    break;
                }
            }
        }

        /// <summary>
        /// In forced (non-interruptible) mode this is always false, so the hand always goes through
        /// the head-tap path. Otherwise any element in the current combo context counts as a
        /// selection, whichever element it is.
        /// </summary>
        private bool IsTriangleSelected()
        {
            if (!m_CanBeInterrupted)
            {
                return false;
            }
            return ComboManager.instance.contextManager.currentContextElements.Count > 0;
        }

        /// <summary>
        /// Angle midpoint converted from real graph coordinates to the standard GUI coordinates the
        /// hand animations use.
        /// </summary>
        private Vector2 GetAnglePos1()
        {
            return GUIUtility.AdaptRealToStd(m_Angle1.GetMidPos());
        }

        private Vector2 GetAnglePos2()
        {
            return GUIUtility.AdaptRealToStd(m_Angle2.GetMidPos());
        }

        private Vector2 GetAnglePos3()
        {
            return GUIUtility.AdaptRealToStd(m_Angle3.GetMidPos());
        }

        /// <summary>
        /// If something is already selected the move starts on angle 1 itself, so the hand does not
        /// travel; otherwise it travels there from the triangle middle.
        /// </summary>
        private void StartMoveToAngle1()
        {
            m_State = State.MoveToAngle1;
            m_TutoMoveHand = new TutoMoveHandAnim();
            Vector2 startPos = (IsTriangleSelected() ? GetAnglePos1() : GetHeadPos());
            SetMoveToCardParams(ref m_TutoMoveHand, startPos, GetAnglePos1(), 0.333f);
            m_TutoMoveHand.StartAction();
        }

        /// <summary>
        /// Starts the tap animation and, in forced mode, sends a real input event on angle 1, so
        /// the tutorial itself makes the selection the hand shows. Angles 2 and 3 repeat this
        /// pattern.
        /// </summary>
        private void StartClickAngle1()
        {
            m_State = State.Click1;
            m_TutoClickHand = new TutoClickHandAnim();
            SetSimpleTapParams(ref m_TutoClickHand, GetAnglePos1());
            m_TutoClickHand.StartAction();
            if (!m_CanBeInterrupted)
            {
                AddInputEvent(m_Angle1);
            }
        }

        /// <summary>
        /// Each later move starts where the previous tap ended, chaining angle 1 to 2 to 3.
        /// </summary>
        private void StartMoveToAngle2()
        {
            m_State = State.MoveToAngle2;
            m_TutoMoveHand = new TutoMoveHandAnim();
            SetMoveToCardParams(ref m_TutoMoveHand, GetAnglePos1(), GetAnglePos2(), 0.333f);
            m_TutoMoveHand.StartAction();
        }

        private void StartClickAngle2()
        {
            m_State = State.Click2;
            m_TutoClickHand = new TutoClickHandAnim();
            SetSimpleTapParams(ref m_TutoClickHand, GetAnglePos2());
            m_TutoClickHand.StartAction();
            if (!m_CanBeInterrupted)
            {
                AddInputEvent(m_Angle2);
            }
        }

        private void StartMoveToAngle3()
        {
            m_State = State.MoveToAngle3;
            m_TutoMoveHand = new TutoMoveHandAnim();
            SetMoveToCardParams(ref m_TutoMoveHand, GetAnglePos2(), GetAnglePos3(), 0.333f);
            m_TutoMoveHand.StartAction();
        }

        private void StartClickAngle3()
        {
            m_State = State.Click3;
            m_TutoClickHand = new TutoClickHandAnim();
            SetSimpleTapParams(ref m_TutoClickHand, GetAnglePos3());
            m_TutoClickHand.StartAction();
            if (!m_CanBeInterrupted)
            {
                AddInputEvent(m_Angle3);
            }
        }

        private void StartFadeIn()
        {
            // Caches the first isosceles triangle as the head, if there is one. When
            // IsTriangleSelected is false, GetHeadPos below replaces it with the first
            // ElementShapeTriBase.
            List<ElementShapeTriIso> elementFromType = LevelController.instance.elementGraphManager.GetElementFromType<ElementShapeTriIso>();
            if (elementFromType.Count > 0)
            {
                m_Head = elementFromType[0];
            }

            m_State = State.FadeIn;
            // The constructor flag is the opposite of StartFadeOut's (true). Both animations wait
            // 0.5 before fading.
            m_TutoFadeHand = new TutoFadePointingAnim(false);
            m_TutoFadeHand.m_WaitBeforeFadeDuration = 0.5f;
            m_TutoFadeHand.m_StartPos = (IsTriangleSelected() ? GetAnglePos1() : GetHeadPos());
            m_TutoFadeHand.StartAction();
        }

        private void StartFadeOut()
        {
            m_State = State.FadeOut;
            m_TutoFadeHand = new TutoFadePointingAnim(true);
            m_TutoFadeHand.m_WaitBeforeFadeDuration = 0.5f;
            m_TutoFadeHand.m_StartPos = GetAnglePos3();
            m_TutoFadeHand.StartAction();
        }

        /// <summary>
        /// Reads the first ElementShapeTriBase of the graph, stores it in m_Head as a side effect
        /// and returns its middle in GUI coordinates. StartClickHead relies on that store.
        /// </summary>
        private Vector2 GetHeadPos()
        {
            List<ElementShapeTriBase> elementFromType = LevelController.instance.elementGraphManager.GetElementFromType<ElementShapeTriBase>();
            m_Head = elementFromType[0];
            return GUIUtility.AdaptRealToStd(m_Head.m_Middle);
        }

        /// <summary>
        /// In forced mode this opens a combo context holding m_Head, the selection a real tap on
        /// the triangle would make. GetHeadPos runs first in SetSimpleTapParams, so m_Head is
        /// current by then.
        /// </summary>
        private void StartClickHead()
        {
            m_State = State.ClickHead;
            m_TutoClickHand = new TutoClickHandAnim();
            SetSimpleTapParams(ref m_TutoClickHand, GetHeadPos());
            m_TutoClickHand.StartAction();
            if (!m_CanBeInterrupted)
            {
                ComboManager.instance.contextManager.InitNewContext(new ElementBase[1] { m_Head });
            }
        }

        /// <summary>
        /// Start and end are both the head middle, so the hand stays in place for the short 0.2
        /// setting before the tap. An existing move animation is reused rather than rebuilt.
        /// </summary>
        private void StartMoveToHead()
        {
            m_State = State.MoveToHead;
            if (m_TutoMoveHand == null)
            {
                m_TutoMoveHand = new TutoMoveHandAnim();
            }
            SetMoveToCardParams(ref m_TutoMoveHand, GetHeadPos(), GetHeadPos(), 0.2f);
            m_TutoMoveHand.StartAction();
        }

        /// <summary>
        /// In forced mode this rolls back the demo. The equilateral triangle built by the taps is
        /// replaced by a plain starter triangle on the same three points, the first isosceles
        /// triangle is removed, and the pending angle action and combo context are dropped. Without
        /// this, FindTargetForAction would see an equilateral triangle and never allow another
        /// cycle.
        /// </summary>
        protected override void SetInGameMode()
        {
            if (!m_CanBeInterrupted)
            {
                List<ElementShapeTriEquil> elementFromType = LevelController.instance.elementGraphManager.GetElementFromType<ElementShapeTriEquil>();
                if (elementFromType.Count > 0)
                {
                    ElementShapeTriEquil elt = elementFromType[0];
                    LevelController.instance.elementGraphManager.RemoveElt(elt, true);
                    ElementShapeTriBase newTri = new ElementShapeTriBase(elt.m_LPnt[0], elt.m_LPnt[1], elt.m_LPnt[2], ElementBase.State.Starter);
                    LevelController.instance.elementGraphManager.AddElt(newTri, 0, null, true, true);
                }
                List<ElementShapeTriIso> elementFromType2 = LevelController.instance.elementGraphManager.GetElementFromType<ElementShapeTriIso>();
                if (elementFromType2.Count > 0)
                {
                    ElementShapeTriIso elt2 = elementFromType2[0];
                    LevelController.instance.elementGraphManager.RemoveElt(elt2, true);
                }
                AbortThunderAngleAction();
                ComboManager.instance.contextManager.CancelCurrentContext();
            }
            base.SetInGameMode();
            m_State = State.InGame;
        }

        /// <summary>
        /// Nothing is aborted during Intro, since no animation exists yet. Otherwise the cycle
        /// falls back to InGame and restarts after the delay.
        /// </summary>
        protected override void AbortAll()
        {
            if (m_State == State.Intro)
            {
                return;
            }
            base.AbortAll();
            m_State = State.InGame;
        }

        /// <summary>
        /// Each case waits for its animation's Update_LL to return false, ends it, clears the field
        /// and starts the next step. The order is FadeIn, MoveToHead and ClickHead (both skipped
        /// when something is selected), MoveToAngle1, Click1, MoveToAngle2, Click2, MoveToAngle3,
        /// Click3, FadeOut, then SetInGameMode. A false from the base skips the step and is passed
        /// up.
        /// </summary>
        public override bool Update_LL()
        {
            if (!base.Update_LL())
            {
                return false;
            }
            switch (m_State)
            {
                case State.Intro:
                    // Intro waits m_DelayIntro after m_StartTime before its first check. If
                    // ComputeCanDoAction is false the state stays Intro and is checked again next
                    // frame.
                    if (Time.time > m_StartTime + m_DelayIntro)
                    {
                        // Good tutorial, can be played several times in a row
                        m_CanDoAction = ComputeCanDoAction();

                        if (m_CanDoAction)
                        {
                            StartFadeIn();
                        }
                    }
                    break;
                case State.FadeIn:
                    if (!m_TutoFadeHand.Update_LL())
                    {
                        m_TutoFadeHand.EndAction();
                        m_TutoFadeHand = null;
                        if (IsTriangleSelected())
                        {
                            StartMoveToAngle1();
                        }
                        else
                        {
                            StartMoveToHead();
                        }
                    }
                    break;
                case State.MoveToHead:
                    if (!m_TutoMoveHand.Update_LL())
                    {
                        m_TutoMoveHand.EndAction();
                        m_TutoMoveHand = null;
                        StartClickHead();
                    }
                    break;
                case State.ClickHead:
                    if (!m_TutoClickHand.Update_LL())
                    {
                        m_TutoClickHand.EndAction();
                        m_TutoClickHand = null;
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
                        StartMoveToAngle3();
                    }
                    break;
                case State.MoveToAngle3:
                    if (!m_TutoMoveHand.Update_LL())
                    {
                        m_TutoMoveHand.EndAction();
                        m_TutoMoveHand = null;
                        StartClickAngle3();
                    }
                    break;
                case State.Click3:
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
                    // Unlike Intro, this branch resets the timer on each check, so a refused check
                    // waits another full m_DelayBeforeNextAction before retrying.
                    if (Time.time > m_StartTime + m_DelayBeforeNextAction)
                    {
                        m_StartTime = Time.time;
                        // Good tutorial, can be played several times in a row
                        m_CanDoAction = ComputeCanDoAction();

                        if (m_CanDoAction)
                        {
                            StartFadeIn();
                        }
                    }
                    break;
            }
            return true;
        }

        /// <summary>
        /// Draws only the animation owned by the current state; Intro and InGame draw nothing
        /// beyond the base.
        /// </summary>
        public override bool OnGUI()
        {
            base.OnGUI();
            switch (m_State)
            {
                case State.MoveToHead:
                case State.MoveToAngle1:
                case State.MoveToAngle2:
                case State.MoveToAngle3:
                    m_TutoMoveHand.OnGUI();
                    break;
                case State.ClickHead:
                case State.Click1:
                case State.Click2:
                case State.Click3:
                    m_TutoClickHand.OnGUI();
                    break;
                case State.FadeIn:
                case State.FadeOut:
                    m_TutoFadeHand.OnGUI();
                    break;
            }
            return true;
        }

        #region STATE

        /// <summary>
        /// Steps of one tutorial cycle, declared in playback order.
        /// </summary>
        private enum State
        {
            Intro = 0,
            FadeIn,
            MoveToHead,
            ClickHead,
            MoveToAngle1,
            Click1,
            MoveToAngle2,
            Click2,
            MoveToAngle3,
            Click3,
            FadeOut,
            InGame
        }
        #endregion
    }
}
