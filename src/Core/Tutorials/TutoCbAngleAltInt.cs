/*
 * Runs a hand-animation tutorial that demonstrates picking a line and then dragging one angle onto
 * another angle of equal value. StartAction scans the graph's angle list: the first non-null entry
 * becomes m_Angle2, and the next entry whose m_AngleValue matches it within 0.001 becomes
 * m_Angle1. It then looks up the cargo line through m_Angle1's vertex along its second side.
 * Update_LL advances a state machine each frame (Intro, FadeIn, ClickLine, MoveToAngle, DragAngle,
 * FadeOut, InGame), inserting text-help steps when m_CanBeInterrupted is false. OnGUI draws only
 * the animation that belongs to the current state. The ActionContext opened on the line in
 * ClickLine is aborted by FadeOut or AbortAll.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using TalreLin.Geometry.Core.Actions.ActCombo;
using TalreLin.Geometry.Core.Combos;
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Core.Tutorials.Anims;
using TalreLin.Geometry.Display;
using TalreLin.Geometry.Utilities;
using GUIUtility = TalreLin.Geometry.Utilities.GUIUtility;

namespace TalreLin.Geometry.Core.Tutorials
{

    internal class TutoCbAngleAltInt : TutoControl
    {
        /// <summary>
        /// Both label rects are 500 by 100 in reference-screen units, centred horizontally and
        /// raised 50 above centre, so x = RefScreen.x/2 - 250 and y = RefScreen.y/2 - 100, before
        /// AdaptToScreenR maps them to the real screen.
        /// </summary>
        public TutoCbAngleAltInt()
        {
            float width = 500f;
            float height = 100f;
            m_RLabel1 = new Rect(GUIUtility.RefScreen.x / 2f - width / 2f, GUIUtility.RefScreen.y / 2f - height / 2f - 50f, width, height);
            m_RLabel2 = new Rect(GUIUtility.RefScreen.x / 2f - width / 2f, GUIUtility.RefScreen.y / 2f - height / 2f - 50f, width, height);
            this.m_RLabel1 = GUIUtility.AdaptToScreenR(this.m_RLabel1, false);
            this.m_RLabel2 = GUIUtility.AdaptToScreenR(this.m_RLabel2, false);
        }

        /// <summary>
        /// m_Angle1 and m_Angle2 are private and only StartAction assigns them, so this returns
        /// false until StartAction has found a matching pair; any ElementMacaron present in the
        /// graph also blocks the tutorial.
        /// </summary>
        protected override bool FindTargetForAction()
        {
            if (!base.FindTargetForAction())
            {
                return false;
            }
            if (LevelController.GetGraphMgr().GetElementFromType<ElementMacaron>().Count > 0)
            {
                return false;
            }
            if (this.m_Angle1 == null || this.m_Angle2 == null)
            {
                return false;
            }
            return true;
        }

        public override void StartAction()
        {
            base.StartAction();
            this.m_State = TutoCbAngleAltInt.State.Intro;
            // Example with angle values [30, 45, 30]: index 0 becomes m_Angle2, index 1 fails the
            // value test, and index 2 becomes m_Angle1 and ends the loop. Neither field is reset
            // here, so a later call keeps the pair found earlier.
            List<ElementAngleBase> lAngle = LevelController.GetGraphMgr().GetLAngle();
            for (int i = 0; i < lAngle.Count; i++)
            {
                ElementAngleBase elementAngleBase = lAngle[i];
                if (elementAngleBase != null)
                {
                    if (this.m_Angle2 == null)
                    {
                        this.m_Angle2 = elementAngleBase;
                    }
                    else if (this.m_Angle1 == null && EqualityUtility.AreSameLength(elementAngleBase.m_AngleValue, this.m_Angle2.m_AngleValue, 0.001f))
                    {
                        this.m_Angle1 = elementAngleBase;
                        break;
                    }
                }
            }
            // m_Angle1 is only dereferenced when the loop above found a matching pair. Scaling the
            // second side by 100 gives the lookup a far point along that side of the angle.
            if (this.m_Angle1 != null)
            {
                this.m_Line = LevelController.instance.elementGraphManager.GetCargoLineFromPntDirection(this.m_Angle1.m_Pnt, this.m_Angle1.m_Seg2 * 100f);
            }
        }

        /// <summary>
        /// Aborts and forgets the context opened by StartClickLine; with no context open it does
        /// nothing, so FadeOut and AbortAll can both call it.
        /// </summary>
        protected void CancelActionContext()
        {
            if (this.m_ActContext != null)
            {
                this.m_ActContext.Abort();
                this.m_ActContext = null;
            }
        }

        /// <summary>
        /// The tap target on the line: the angle's vertex plus m_Seg2 scaled by 155, converted from
        /// real to standard GUI coordinates. It also serves as the start of the move to the angle
        /// and as the fade-in point when the line is not yet selected.
        /// </summary>
        private Vector2 GetPt1()
        {
            Vector2 result = this.m_Angle1.m_Pnt + this.m_Angle1.m_Seg2 * 155f;
            return GUIUtility.AdaptRealToStd(result);
        }

        private Vector2 GetPt2()
        {
            Vector2 result = this.m_Angle2.m_Pnt - this.m_Angle2.m_Seg1 * 100f;
            return GUIUtility.AdaptRealToStd(result);
        }

        /// <summary>
        /// Shows a tap on the line and registers an ActionContext holding only m_Line with the
        /// action manager; the context is kept in m_ActContext so that FadeOut and AbortAll can
        /// abort it.
        /// </summary>
        private void StartClickLine()
        {
            this.m_State = TutoCbAngleAltInt.State.ClickLine;
            this.m_TutoClickHand = new TutoClickHandAnim();
            base.SetSimpleTapParams(ref this.m_TutoClickHand, this.GetPt1());
            this.m_TutoClickHand.StartAction();
            List<ElementBase> list = new List<ElementBase>();
            list.Add(this.m_Line);
            this.m_ActContext = new ActionContext(list);
            LevelController.instance.actionManager.Add(this.m_ActContext);
        }

        /// <summary>
        /// Midpoint of m_Angle1 in standard GUI coordinates; the hand moves here after the tap and
        /// starts the drag from here.
        /// </summary>
        private Vector2 GetAngle1Pos()
        {
            Vector2 result = this.m_Angle1.GetMidPos();
            return GUIUtility.AdaptRealToStd(result);
        }

        /// <summary>
        /// Midpoint of m_Angle2, where the demonstrated drag ends and the fade-out hand appears.
        /// </summary>
        private Vector2 GetAngle2Pos()
        {
            Vector2 result = this.m_Angle2.GetMidPos();
            return GUIUtility.AdaptRealToStd(result);
        }

        private Vector2 GetAngleDragPos()
        {
            Vector2 result = this.m_Angle1.GetMidPos() - (this.m_Angle1.m_Seg1 + this.m_Angle1.m_Seg2).normalized * this.m_DragLength;
            return GUIUtility.AdaptRealToStd(result);
        }

        /// <summary>
        /// The hand travels from the tap point on the line to m_Angle1's midpoint, bridging
        /// ClickLine and DragAngle.
        /// </summary>
        private void StartMoveToAngle()
        {
            this.m_State = TutoCbAngleAltInt.State.MoveToAngle;
            this.m_TutoMoveHand = new TutoMoveHandAnim();
            base.SetMoveToCardParams(ref this.m_TutoMoveHand, this.GetPt1(), this.GetAngle1Pos(), 0.333f);
            this.m_TutoMoveHand.StartAction();
        }

        /// <summary>
        /// Drag-and-drop from m_Angle1's midpoint to m_Angle2's midpoint, showing one equal angle
        /// being dropped on the other.
        /// </summary>
        private void StartDragAngle()
        {
            this.m_State = TutoCbAngleAltInt.State.DragAngle;
            this.m_TutoMoveHand = new TutoMoveHandAnim();
            base.SetDragAndDropParams(ref this.m_TutoMoveHand, this.GetAngle1Pos(), this.GetAngle2Pos(), true, 0.333f, null);
            this.m_TutoMoveHand.StartAction();
        }

        /// <summary>
        /// The fade-in hand appears where the next step begins: at m_Angle1 when the line is
        /// already the selected context (the tap is skipped), otherwise at the tap point on the
        /// line.
        /// </summary>
        private void StartFadeIn()
        {
            this.m_State = TutoCbAngleAltInt.State.FadeIn;
            this.m_TutoFadeHand = new TutoFadePointingAnim(false);
            this.m_TutoFadeHand.m_WaitBeforeFadeDuration = 0.5f;
            this.m_TutoFadeHand.m_StartPos = ((!this.IsLineSelected()) ? this.GetPt1() : this.GetAngle1Pos());
            this.m_TutoFadeHand.StartAction();
        }

        /// <summary>
        /// Fades the hand out at m_Angle2, where the drag ended, and closes the line context at the
        /// same time.
        /// </summary>
        private void StartFadeOut()
        {
            this.m_State = TutoCbAngleAltInt.State.FadeOut;
            this.m_TutoFadeHand = new TutoFadePointingAnim(true);
            this.m_TutoFadeHand.m_WaitBeforeFadeDuration = 0.5f;
            this.m_TutoFadeHand.m_StartPos = this.GetAngle2Pos();
            this.m_TutoFadeHand.StartAction();
            this.CancelActionContext();
        }

        /// <summary>
        /// The state is set after base.StartTextHelp; Update_LL then waits m_TextDisplayDuration
        /// from m_TextStartTime before moving on to ClickLine.
        /// </summary>
        private void StartTextHelp1()
        {
            base.StartTextHelp(this.GetPt1(), true);
            this.m_State = TutoCbAngleAltInt.State.TextHelp1;
        }

        /// <summary>
        /// Same pattern as StartTextHelp1, anchored at m_Angle1; it leads to DragAngle.
        /// </summary>
        private void StartTextHelp2()
        {
            base.StartTextHelp(this.GetAngle1Pos(), true);
            this.m_State = TutoCbAngleAltInt.State.TextHelp2;
        }

        protected override void SetInGameMode()
        {
            base.SetInGameMode();
            this.m_State = TutoCbAngleAltInt.State.InGame;
        }

        /// <summary>
        /// Calls during Intro are ignored; otherwise base cleanup runs, the machine drops to
        /// InGame, and the line context is closed.
        /// </summary>
        protected override void AbortAll()
        {
            if (this.m_State == TutoCbAngleAltInt.State.Intro)
            {
                return;
            }
            base.AbortAll();
            this.m_State = TutoCbAngleAltInt.State.InGame;
            this.CancelActionContext();
        }

        /// <summary>
        /// True only when the current combo context holds at most one element and
        /// EltListComparaison matches it against m_Line; a context with two or more elements never
        /// counts as the line being selected.
        /// </summary>
        protected bool IsLineSelected()
        {
            return ComboManager.instance.contextManager.currentContextElements.Count <= 1 && ElementBase.EltListComparaison(false, ComboManager.instance.contextManager.currentContextElements, new ElementBase[]
            {
                this.m_Line
            });
        }

        /// <summary>
        /// Returns false without advancing whenever the base update does. Each animation state
        /// polls its hand animation and, once Update_LL reports it finished, ends it and starts the
        /// next step.
        /// </summary>
        public override bool Update_LL()
        {
            if (!base.Update_LL())
            {
                return false;
            }
            switch (this.m_State)
            {
                    case TutoCbAngleAltInt.State.Intro:
                {
                    // When ComputeCanDoAction is false the state stays Intro and the check repeats
                    // on every later frame.
                    if ((Time.time > this.m_StartTime + this.m_DelayIntro))
                    {
                        this.m_CanDoAction = this.ComputeCanDoAction();
                        if (this.m_CanDoAction)
                        {
                            this.StartFadeIn();
                        }
                    }
                    break;
                }
                    case TutoCbAngleAltInt.State.FadeIn:
                {
                    if (!this.m_TutoFadeHand.Update_LL())
                    {
                        this.m_TutoFadeHand.EndAction();
                        this.m_TutoFadeHand = null;
                        // An interruptible tutorial goes straight to the animation, skipping the
                        // tap when the line is already selected. Otherwise TextHelp1 is shown
                        // first and then leads to ClickLine.
                        if (this.m_CanBeInterrupted)
                        {
                            if (this.IsLineSelected())
                            {
                                this.StartDragAngle();
                            }
                            else
                            {
                                this.StartClickLine();
                            }
                        }
                        else
                        {
                            this.StartTextHelp1();
                        }
                    }
                    break;
                }
                    case TutoCbAngleAltInt.State.TextHelp1:
                {
                    if (((Time.time - this.m_TextStartTime) > this.m_TextDisplayDuration))
                    {
                        this.StartClickLine();
                    }
                    break;
                }
                    case TutoCbAngleAltInt.State.ClickLine:
                {
                    if (!this.m_TutoClickHand.Update_LL())
                    {
                        this.m_TutoClickHand.EndAction();
                        this.m_TutoClickHand = null;
                        this.StartMoveToAngle();
                    }
                    break;
                }
                    case TutoCbAngleAltInt.State.MoveToAngle:
                {
                    if (!this.m_TutoMoveHand.Update_LL())
                    {
                        this.m_TutoMoveHand.EndAction();
                        this.m_TutoMoveHand = null;
                        // Same split as after FadeIn: interruptible goes to the drag, otherwise
                        // TextHelp2 is shown first.
                        if (this.m_CanBeInterrupted)
                        {
                            this.StartDragAngle();
                        }
                        else
                        {
                            this.StartTextHelp2();
                        }
                    }
                    break;
                }
                    case TutoCbAngleAltInt.State.TextHelp2:
                {
                    if (((Time.time - this.m_TextStartTime) > this.m_TextDisplayDuration))
                    {
                        this.StartDragAngle();
                    }
                    break;
                }
                    case TutoCbAngleAltInt.State.DragAngle:
                {
                    if (!this.m_TutoMoveHand.Update_LL())
                    {
                        this.m_TutoMoveHand.EndAction();
                        this.StartFadeOut();
                    }
                    break;
                }
                    case TutoCbAngleAltInt.State.FadeOut:
                {
                    if (!this.m_TutoFadeHand.Update_LL())
                    {
                        this.m_TutoFadeHand.EndAction();
                        this.m_TutoFadeHand = null;
                        this.SetInGameMode();
                    }
                    break;
                }
                    case TutoCbAngleAltInt.State.InGame:
                {
                    // m_StartTime is reset before the check, so ComputeCanDoAction runs once per
                    // m_DelayBeforeNextAction interval. For example, a delay of 5 gives checks
                    // about 5, 10, 15 seconds after InGame begins, and a success restarts the
                    // sequence at FadeIn.
                    if ((Time.time > this.m_StartTime + this.m_DelayBeforeNextAction))
                    {
                        this.m_StartTime = Time.time;
                        this.m_CanDoAction = this.ComputeCanDoAction();
                        if (this.m_CanDoAction)
                        {
                            this.StartFadeIn();
                        }
                    }
                    break;
                }
            }
            return true;
        }

        public override bool OnGUI()
        {
            // Intro and InGame draw nothing beyond the base; each other state draws its own hand
            // animation, and the text-help states also draw their label.
            base.OnGUI();
            switch (this.m_State)
            {
                    case TutoCbAngleAltInt.State.TextHelp1:
                {
                    FontManager.Instance.GUILabel(this.m_RLabel1, "Tuto.AngleAltInt1", 3, TextAnchor.MiddleCenter, true, true);
                    this.m_TutoMoveHand.OnGUI();
                    break;
                }
                    case TutoCbAngleAltInt.State.TextHelp2:
                {
                    FontManager.Instance.GUILabel(this.m_RLabel2, "Tuto.AngleAltInt2", 3, TextAnchor.MiddleCenter, true, true);
                    this.m_TutoMoveHand.OnGUI();
                    break;
                }
                    case TutoCbAngleAltInt.State.MoveToAngle:
                    case TutoCbAngleAltInt.State.DragAngle:
                {
                    this.m_TutoMoveHand.OnGUI();
                    break;
                }
                    case TutoCbAngleAltInt.State.ClickLine:
                {
                    this.m_TutoClickHand.OnGUI();
                    break;
                }
                    case TutoCbAngleAltInt.State.FadeIn:
                    case TutoCbAngleAltInt.State.FadeOut:
                {
                    this.m_TutoFadeHand.OnGUI();
                    break;
                }
            }
            return true;
        }

        /// <summary>
        /// Current step of the tutorial; only the Start* helpers, SetInGameMode and AbortAll change
        /// it.
        /// </summary>
        private TutoCbAngleAltInt.State m_State;

        /// <summary>
        /// Cargo line through m_Angle1's vertex along its second side; it is both the tap target
        /// and the only element of the opened context.
        /// </summary>
        private ElementCargoLine m_Line;

        /// <summary>
        /// Angle that is dragged; its value matches m_Angle2's within 0.001.
        /// </summary>
        private ElementAngleBase m_Angle1;

        private ElementAngleBase m_Angle2;

        /// <summary>
        /// Context opened by StartClickLine; null whenever no tap step is active.
        /// </summary>
        private ActionContext m_ActContext;

        private float m_DragLength = 75f;

        private Rect m_RLabel1;

        private Rect m_RLabel2;

        /// <summary>
        /// Declaration order is not play order; the transitions come from Update_LL.
        /// </summary>
        private enum State
        {
            Intro,
            TextHelp1,
            FadeIn,
            ClickLine,
            TextHelp2,
            MoveToAngle,
            DragAngle,
            FadeOut,
            InGame
        }
    }
}
