/*
 * Runs a hand-animation tutorial on the angle at index 2 of the graph's angle list. It first shows
 * the angle being tapped, then, after a short hidden pause, shows it being dragged 100 units along
 * its bisector away from its opening. FindTargetForAction allows it only when the graph holds at
 * most three angles and that angle was found by StartAction. m_IsAngleSelected separates the two
 * passes: the first FadeOut sets it and goes through Hidden back to FadeIn, which then chooses the
 * drag. When m_CanBeInterrupted is false, the tutorial itself opens a combo context on the angle's
 * two cargo lines and adds an ActionSablier. It then feeds drag input while the hand moves, and
 * SetInGameMode aborts and cancels these.
 */
using System.Collections.Generic;
using TalreLin.Geometry.Core.Actions;
using TalreLin.Geometry.Core.Combos;
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Core.Tutorials.Anims;
using TalreLin.Geometry.Display;
using TalreLin.Geometry.Utilities;
using UnityEngine;
using GUIUtility = TalreLin.Geometry.Utilities.GUIUtility;

namespace TalreLin.Geometry.Core.Tutorials
{
    internal class TutoCbAngleOpposite : TutoControl
    {
        private TutoCbAngleOpposite.State m_State;

        /// <summary>
        /// Time at which Hidden began; compared with m_HiddenDuration before the next FadeIn.
        /// </summary>
        private float m_HiddenStartTime;

        /// <summary>
        /// Length in seconds of the pause between the tap pass and the drag pass.
        /// </summary>
        private float m_HiddenDuration = 0.666f;

        /// <summary>
        /// False during the tap pass, true once its FadeOut has finished; SetInGameMode and
        /// StartAction clear it, and the Intro state clears it again before the first FadeIn.
        /// </summary>
        private bool m_IsAngleSelected;

        /// <summary>
        /// Angle being demonstrated; only StartAction assigns it.
        /// </summary>
        private ElementAngleBase m_Angle;

        /// <summary>
        /// Distance from the angle's midpoint to the drop point used by GetAngleDragPos.
        /// </summary>
        private float m_DragLength = 100f;

        /// <summary>
        /// Kept so that SetInGameMode can abort the action added in StartSelectIntersect.
        /// </summary>
        private ActionSablier m_ActSablier;

        private Rect m_RLabel1;
        private Rect m_RLabel2;

        private enum State
        {
            Intro,
            TextHelp1,
            FadeIn,
            SelectIntersect,
            Hidden,
            TextHelp2,
            MoveToAngle,
            Click,
            DragAngle,
            FadeOut,
            InGame
        }

        /// <summary>
        /// The (-170, -100) offset moves both identical labels left and up from centre: x =
        /// RefScreen.x/2 - 250 - 170 = RefScreen.x/2 - 420 and y = RefScreen.y/2 - 50 - 100 =
        /// RefScreen.y/2 - 150, before conversion to screen space.
        /// </summary>
        public TutoCbAngleOpposite()
        {
            Vector2 vector2 = new Vector2(-170.0f, -100.0f);
            float width = 500f;
            float height = 100f;
            m_RLabel1 = new Rect(GUIUtility.RefScreen.x / 2f - width / 2f + vector2.x,
                GUIUtility.RefScreen.y / 2f - height / 2f + vector2.y, width, height);
            m_RLabel2 = new Rect(GUIUtility.RefScreen.x / 2f - width / 2f + vector2.x,
                GUIUtility.RefScreen.y / 2f - height / 2f + vector2.y, width, height);
            m_RLabel1 = GUIUtility.AdaptToScreenR(m_RLabel1, false);
            m_RLabel2 = GUIUtility.AdaptToScreenR(m_RLabel2, false);
        }

        protected override bool FindTargetForAction()
        {
            if (!base.FindTargetForAction())
                return false;
            // Counts every ElementAngleBase in the graph; four or more block the tutorial even
            // when m_Angle is set.
            if (LevelController.GetGraphMgr().GetElementFromType<ElementAngleBase>().Count > 3)
                return false;
            return m_Angle != null;
        }

        public override void StartAction()
        {
            base.StartAction();
            m_State = TutoCbAngleOpposite.State.Intro;
            m_IsAngleSelected = false;
            // Only index 2 can satisfy the test, so m_Angle stays null if the list has fewer than
            // three entries or that entry is null; an angle found earlier is kept, since m_Angle
            // is not reset here.
            List<ElementAngleBase> lAngle = LevelController.GetGraphMgr().GetLAngle();
            for (int index = 0; index < lAngle.Count; ++index)
            {
                ElementAngleBase elementAngleBase = lAngle[index];
                if (elementAngleBase != null && index == 2 && m_Angle == null)
                {
                    m_Angle = elementAngleBase;
                    break;
                }
            }
        }

        private Vector2 GetIntersectPos()
        {
            Vector2 pt = m_Angle.m_Pnt;
            return GUIUtility.AdaptRealToStd(pt);
        }

        private Vector2 GetAnglePos()
        {
            Vector2 pt = m_Angle.GetMidPos();
            return GUIUtility.AdaptRealToStd(pt);
        }

        /// <summary>
        /// The drop point lies m_DragLength from the midpoint, against the direction of m_Seg1 +
        /// m_Seg2. For example, with m_Seg1 = (1,0) and m_Seg2 = (0,1) the sum normalizes to about
        /// (0.707,0.707), so the point is the midpoint minus (70.7,70.7). Opposite sides sum to
        /// zero, and Unity's normalized then yields zero, leaving the midpoint.
        /// </summary>
        private Vector2 GetAngleDragPos()
        {
            Vector2 pt = m_Angle.GetMidPos() - (m_Angle.m_Seg1 + m_Angle.m_Seg2).normalized * m_DragLength;
            return GUIUtility.AdaptRealToStd(pt);
        }

        /// <summary>
        /// Start and end positions are both the angle's midpoint, so the hand moves in place; the
        /// second movement phase is set to 1 second.
        /// </summary>
        private void StartMoveToAngle()
        {
            m_State = TutoCbAngleOpposite.State.MoveToAngle;
            m_TutoMoveHand = new TutoMoveHandAnim();
            this.SetMoveToCardParams(ref this.m_TutoMoveHand, this.GetAnglePos(), this.GetAnglePos(),
                0.333f);
            this.m_TutoMoveHand.m_MvtPhase2Duration = 1f;
            this.m_TutoMoveHand.StartAction();
        }

        /// <summary>
        /// A single tap on the angle's midpoint, after which Update_LL goes to DragAngle.
        /// </summary>
        private void StartClickAngle()
        {
            this.m_State = TutoCbAngleOpposite.State.Click;
            this.m_TutoClickHand = new TutoClickHandAnim();
            this.SetSimpleTapParams(ref this.m_TutoClickHand, this.GetAnglePos());
            this.m_TutoClickHand.StartAction();
        }

        /// <summary>
        /// Uses m_TutoDragHand rather than m_TutoMoveHand, so AbortAll can also destroy the drag
        /// trail.
        /// </summary>
        private void StartDragAngle()
        {
            m_State = TutoCbAngleOpposite.State.DragAngle;
            m_TutoDragHand = new TutoMoveHandAnim();
            SetDragAndDropParams(ref m_TutoDragHand, GetAnglePos(), GetAngleDragPos(), true, 0.333f, null);
            m_TutoDragHand.StartAction();
        }

        private void StartFadeIn()
        {
            m_State = State.FadeIn;
            m_TutoFadeHand = new TutoFadePointingAnim(false);
            m_TutoFadeHand.m_WaitBeforeFadeDuration = 0.5f;
            m_TutoFadeHand.m_StartPos = this.GetAnglePos();
            m_TutoFadeHand.StartAction();
        }

        /// <summary>
        /// After the drag (either flag set) the hand fades at the drop point, with 0.5 second wait
        /// and fade. After the first tap pass it fades at the angle's midpoint, where the tap
        /// happened, with 0.25 second wait and fade.
        /// </summary>
        private void StartFadeOut()
        {
            m_State = TutoCbAngleOpposite.State.FadeOut;
            m_TutoFadeHand = new TutoFadePointingAnim(true);
            m_TutoFadeHand.m_WaitBeforeFadeDuration = 0.5f;
            m_TutoFadeHand.m_FadeDuration = 0.5f;
            m_TutoFadeHand.m_StartPos = this.GetAngleDragPos();
            if (!this.IsIntersectSelected() && !this.m_IsAngleSelected)
            {
                m_TutoFadeHand.m_WaitBeforeFadeDuration = 0.25f;
                m_TutoFadeHand.m_FadeDuration = 0.25f;
                m_TutoFadeHand.m_StartPos = this.GetAnglePos();
            }

            m_TutoFadeHand.StartAction();
        }

        private void StartHidden()
        {
            m_State = TutoCbAngleOpposite.State.Hidden;
            m_HiddenStartTime = Time.time;
        }

        private void StartTextHelp1()
        {
            StartTextHelp(GetAnglePos(), true);
            m_State = State.TextHelp1;
        }

        private void StartTextHelp2()
        {
            this.StartTextHelp(this.GetAnglePos(), true);
            this.m_State = TutoCbAngleOpposite.State.TextHelp2;
        }

        /// <summary>
        /// In non-interruptible mode this undoes what StartSelectIntersect set up (the
        /// ActionSablier and the combo context) before the base switch to in-game mode. Clearing
        /// m_IsAngleSelected makes the next cycle start with the tap pass again.
        /// </summary>
        protected override void SetInGameMode()
        {
            if (!this.m_CanBeInterrupted)
            {
                if (this.m_ActSablier != null)
                    this.m_ActSablier.Abort();
                ComboManager.instance.contextManager.CancelCurrentContext();
            }

            base.SetInGameMode();
            this.m_State = TutoCbAngleOpposite.State.InGame;
            this.m_IsAngleSelected = false;
        }

        /// <summary>
        /// Calls during Intro are ignored; otherwise every hand animation still referenced is
        /// ended, and the drag hand's trail is destroyed as well.
        /// </summary>
        protected override void AbortAll()
        {
            if (this.m_State == TutoCbAngleOpposite.State.Intro)
                return;
            base.AbortAll();
            if (this.m_TutoFadeHand != null)
                this.m_TutoFadeHand.EndAction();
            if (this.m_TutoDragHand != null)
            {
                this.m_TutoDragHand.EndAction();
                this.m_TutoDragHand.DestroyTrail();
            }

            if (this.m_TutoMoveHand != null)
                this.m_TutoMoveHand.EndAction();
            if (this.m_TutoClickHand != null)
                this.m_TutoClickHand.EndAction();
            this.m_State = TutoCbAngleOpposite.State.InGame;
        }

        /// <summary>
        /// The hand taps the angle's midpoint. In non-interruptible mode the tutorial performs the
        /// selection itself: it opens a context on the cargo lines through the vertex along each
        /// side and adds a force-displayed ActionSablier for the angle.
        /// </summary>
        private void StartSelectIntersect()
        {
            this.m_State = TutoCbAngleOpposite.State.SelectIntersect;
            this.m_TutoClickHand = new TutoClickHandAnim();
            this.SetSimpleTapParams(ref this.m_TutoClickHand, this.GetAnglePos());
            this.m_TutoClickHand.StartAction();
            if (!this.m_CanBeInterrupted)
            {
                ElementCargoLine cargoLineFromPntDirection =
                    LevelController.instance.elementGraphManager.GetCargoLineFromPntDirection(this.m_Angle.m_Pnt,
                        this.m_Angle.m_Seg1);
                ElementCargoLine cargoLineFromPntDirection2 =
                    LevelController.instance.elementGraphManager.GetCargoLineFromPntDirection(this.m_Angle.m_Pnt,
                        this.m_Angle.m_Seg2);
                ComboManager.instance.contextManager.InitNewContext(new ElementBase[]
                {
                    cargoLineFromPntDirection,
                    cargoLineFromPntDirection2
                });
                this.m_ActSablier = new ActionSablier(this.m_Angle);
                this.m_ActSablier.m_ForceDisplay = true;
                LevelController.instance.actionManager.Add(this.m_ActSablier);
            }
        }

        /// <summary>
        /// Reports the player's own selection: only in interruptible mode, and only when the
        /// filtered context elements match m_Angle. In non-interruptible mode the second pass
        /// relies on m_IsAngleSelected instead.
        /// </summary>
        private bool IsIntersectSelected()
        {
            return this.m_CanBeInterrupted &&
                   this.m_Angle != null && ElementBase.EltListComparaison(true,
                       ComboManager.instance.contextManager.filteredElements, new ElementBase[] { this.m_Angle });
        }

        public override bool Update_LL()
        {
            if (!base.Update_LL())
                return false;
            switch (this.m_State)
            {
                case TutoCbAngleOpposite.State.Intro:
                {
                    if (Time.time <= this.m_StartTime + this.m_DelayIntro)
                        break;
                    this.m_IsAngleSelected = false;
                    this.m_CanDoAction = this.ComputeCanDoAction();
                    if (!this.m_CanDoAction)
                        break;
                    this.StartFadeIn();
                    break;
                }
                case TutoCbAngleOpposite.State.FadeIn:
                {
                    if (this.m_TutoFadeHand.Update_LL())
                        break;
                    this.m_TutoFadeHand.EndAction();
                    this.m_TutoFadeHand = null;
                    // On the second pass, or when the angle is already selected, the tutorial goes
                    // on to the drag; otherwise it shows the tap, with TextHelp1 first when it
                    // cannot be interrupted.
                    if (this.IsIntersectSelected() || this.m_IsAngleSelected)
                    {
                        if (this.m_CanBeInterrupted)
                        {
                            this.StartDragAngle();
                            break;
                        }

                        this.StartTextHelp2();
                        break;
                    }

                    if (this.m_CanBeInterrupted)
                    {
                        this.StartSelectIntersect();
                        break;
                    }

                    this.StartTextHelp1();
                    break;
                }
                case TutoCbAngleOpposite.State.TextHelp1:
                {
                    if (Time.time - this.m_TextStartTime <= this.m_TextDisplayDuration)
                        break;
                    this.StartSelectIntersect();
                    break;
                }
                case TutoCbAngleOpposite.State.SelectIntersect:
                {
                    if (this.m_TutoClickHand.Update_LL())
                        break;
                    this.m_TutoClickHand.EndAction();
                    this.m_TutoClickHand = null;
                    this.StartFadeOut();
                    break;
                }
                case TutoCbAngleOpposite.State.Hidden:
                {
                    if (Time.time - this.m_HiddenStartTime <= this.m_HiddenDuration)
                        break;
                    this.StartFadeIn();
                    break;
                }
                case TutoCbAngleOpposite.State.TextHelp2:
                {
                    if (Time.time - this.m_TextStartTime <= this.m_TextDisplayDuration)
                        break;
                    this.StartDragAngle();
                    break;
                }
                case TutoCbAngleOpposite.State.MoveToAngle:
                {
                    if (this.m_TutoMoveHand.Update_LL())
                        break;
                    this.m_TutoMoveHand.EndAction();
                    this.m_TutoMoveHand = null;
                    this.StartDragAngle();
                    break;
                }
                case TutoCbAngleOpposite.State.Click:
                {
                    if (this.m_TutoClickHand.Update_LL())
                        break;
                    this.m_TutoClickHand.EndAction();
                    this.m_TutoClickHand = null;
                    this.StartDragAngle();
                    break;
                }
                case TutoCbAngleOpposite.State.DragAngle:
                {
                    if (!this.m_TutoDragHand.Update_LL())
                    {
                        this.m_TutoDragHand.EndAction();
                        this.StartFadeOut();
                        break;
                    }

                    // While the drag hand is still moving in non-interruptible mode, its texture
                    // position plus an offset of 40 times the horizontal zoom on both axes is fed
                    // as drag input each frame, so the game performs the drag. A zoom of 1.5 gives
                    // an offset of (60,60).
                    if (this.m_CanBeInterrupted)
                        break;
                    float num = 40f * GUIUtility.GetZoomScreen().x;
                    Vector2 pos = this.m_TutoDragHand.m_CurrentActionShowTexture.m_Pos +
                                  new Vector2(num, num);
                    this.AddInputDragMove(pos);
                    break;
                }
                case TutoCbAngleOpposite.State.FadeOut:
                {
                    if (this.m_TutoFadeHand.Update_LL())
                        break;
                    this.m_TutoFadeHand.EndAction();
                    this.m_TutoFadeHand = null;
                    // The first FadeOut, after the tap, marks the angle selected and pauses in
                    // Hidden; the second, after the drag, ends the sequence.
                    if (!this.m_IsAngleSelected)
                    {
                        this.m_IsAngleSelected = true;
                        this.StartHidden();
                        break;
                    }

                    this.SetInGameMode();
                    break;
                }
                case TutoCbAngleOpposite.State.InGame:
                {
                    // m_StartTime is reset before the check, so ComputeCanDoAction runs once per
                    // m_DelayBeforeNextAction interval; a success restarts at FadeIn with
                    // m_IsAngleSelected already cleared by SetInGameMode.
                    if (Time.time <= this.m_StartTime + this.m_DelayBeforeNextAction)
                        break;
                    this.m_StartTime = Time.time;
                    this.m_CanDoAction = this.ComputeCanDoAction();
                    if (!this.m_CanDoAction)
                        break;
                    this.StartFadeIn();
                    break;
                }
            }

            return true;
        }

        public override bool OnGUI()
        {
            // Intro, Hidden and InGame draw nothing beyond the base; the other states draw the
            // hand animation that Update_LL is advancing, plus the label in the text-help states.
            base.OnGUI();
            switch (this.m_State)
            {
                case TutoCbAngleOpposite.State.TextHelp1:
                    FontManager.Instance.GUILabel(m_RLabel1, "Tuto.AngleOpp1", 3, TextAnchor.MiddleCenter, true, true);
                    this.m_TutoMoveHand.OnGUI();
                    break;
                case TutoCbAngleOpposite.State.TextHelp2:
                    FontManager.Instance.GUILabel(m_RLabel2, "Tuto.AngleOpp2", 3, TextAnchor.MiddleCenter, true, true);
                    this.m_TutoMoveHand.OnGUI();
                    break;
                case TutoCbAngleOpposite.State.MoveToAngle:
                    this.m_TutoMoveHand.OnGUI();
                    break;
                case TutoCbAngleOpposite.State.SelectIntersect:
                case TutoCbAngleOpposite.State.Click:
                    this.m_TutoClickHand.OnGUI();
                    break;
                case TutoCbAngleOpposite.State.DragAngle:
                    this.m_TutoDragHand.OnGUI();
                    break;
                case TutoCbAngleOpposite.State.FadeIn:
                case TutoCbAngleOpposite.State.FadeOut:
                    this.m_TutoFadeHand.OnGUI();
                    break;
            }

            return true;
        }
    }
}
