/*
 * Runs a tutorial that shows how to select a circle and drag a finger around it to make a length,
 * advanced one step per frame by Update_LL through the private State enum. StartAction caches the
 * first circle and the first length. Each Start* method sets m_State and starts a hand animation,
 * and Update_LL moves on once that animation reports it has finished. OnGUI draws the current
 * animation and, in the two text steps, a localized label. In forced (non-interruptible) mode the
 * tutorial feeds real context and drag input so the demo actually happens, and SetInGameMode
 * afterwards deletes every length except the cached one. The cycle repeats from InGame while
 * FindTargetForAction allows it.
 */
using System;
using System.Collections.Generic;
using TalreLin.Geometry.Core.Actions;
using TalreLin.Geometry.Core.Combos;
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Core.Elements.Shapes;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Core.Tutorials.Anims;
using TalreLin.Geometry.Display;
using TalreLin.Geometry.Utilities;
using UnityEngine;
using GUIUtility = TalreLin.Geometry.Utilities.GUIUtility;

namespace TalreLin.Geometry.Core.Tutorials
{
    internal class TutoCbCircleToLength : TutoControl
    {
        private State m_State;

        /// <summary>
        /// First ElementCircle of the graph, found in StartAction; the drag is drawn around its
        /// center.
        /// </summary>
        private ElementCircle m_Circle;

        /// <summary>
        /// Entry at index 0 of the length list when StartAction runs; the one length SetInGameMode
        /// keeps.
        /// </summary>
        private ElementLength m_Length;

        /// <summary>
        /// Label areas for the two text steps, built in the constructor and already converted to
        /// screen space.
        /// </summary>
        private Rect m_RLabel1;
        private Rect m_RLabel2;

        /// <summary>
        /// End point of the circular drag, copied from the drag animation once it is configured.
        /// The fade-out and the final drag-end input both start from it.
        /// </summary>
        private Vector2 m_CircleEndPos = Vector2.zero;
        /// <summary>
        /// m_StartAngle feeds Mathf.Cos and Mathf.Sin, so it is in radians; it goes with m_RotAngle
        /// to SetDragAndDropFullCircleParams. m_RadiusRatio places the hand at half the circle
        /// radius.
        /// </summary>
        private float m_RotAngle = 2.670354f;
        private float m_StartAngle = 0.28274336f;
        private float m_RadiusRatio = 0.5f;

        /// <summary>
        /// Retries every 3 seconds. Each label is 500 by 100, centered horizontally on the
        /// reference screen and placed 100 or 150 below its center. For a 1024 by 768 reference,
        /// labels 1 and 2 would start at (262, 434) and (262, 484) before AdaptToScreenR scales
        /// them.
        /// </summary>
        public TutoCbCircleToLength()
        {
            m_DelayBeforeNextAction = 3f;

            float fWidth = 500;
            float fHeight = 100;

            m_RLabel1 = new Rect(GUIUtility.IpadScreen.x / 2f - fWidth / 2f, GUIUtility.IpadScreen.y / 2f - fHeight / 2f + 100, fWidth, fHeight);
            m_RLabel2 = new Rect(GUIUtility.IpadScreen.x / 2f - fWidth / 2f, GUIUtility.IpadScreen.y / 2f - fHeight / 2f + 150, fWidth, fHeight);

            m_RLabel1 = GUIUtility.AdaptToScreenR(m_RLabel1, false);
            m_RLabel2 = GUIUtility.AdaptToScreenR(m_RLabel2, false);
        }

        /// <summary>
        /// A cycle needs the goals on screen, a cached circle and fewer than 4 lengths, so the
        /// tutorial stops once enough lengths exist.
        /// </summary>
        protected override bool FindTargetForAction()
        {
            if (!base.FindTargetForAction())
            {
                return false;
            }
            if (!ComboManager.instance.goalManager.AreGoalsVisible())
            {
                return false;
            }
            if (m_Circle == null)
            {
                return false;
            }
            return LevelController.GetGraphMgr().elementLengthManager.m_LEltLength.Count < 4;
        }

        /// <summary>
        /// Point on a circle of half the radius at m_StartAngle, with y subtracted. With radius 100
        /// the offset from the center is about (48.0, -13.9) before conversion to GUI coordinates.
        /// </summary>
        private Vector2 GetCirclePosStart()
        {
            Vector2 zero = Vector2.zero;
            float a = m_StartAngle;
            float num = m_Circle.m_Radius * m_RadiusRatio;
            zero.x = m_Circle.m_Center.x + Mathf.Cos(a) * num;
            zero.y = m_Circle.m_Center.y - Mathf.Sin(a) * num;
            return GUIUtility.AdaptRealToStd(zero);
        }

        /// <summary>
        /// Same point kept in real graph coordinates, which is what AddInputDragStart is given.
        /// </summary>
        private Vector2 GetCirclePosStartReal()
        {
            Vector2 zero = Vector2.zero;
            float a = m_StartAngle;
            float num = m_Circle.m_Radius * m_RadiusRatio;
            zero.x = m_Circle.m_Center.x + Mathf.Cos(a) * num;
            zero.y = m_Circle.m_Center.y - Mathf.Sin(a) * num;
            return zero;
        }

        private Vector2 GetCirclePosEnd()
        {
            return m_CircleEndPos;
        }

        /// <summary>
        /// m_Circle is replaced only when a circle is found, so an earlier value survives a graph
        /// that has none. m_Length is the list's first element at this moment.
        /// </summary>
        public override void StartAction()
        {
            base.StartAction();
            m_State = State.Intro;
            for (int i = 0; i < LevelController.GetGraphMgr().GetEltCount(); i++)
            {
                ElementCircle elementCircle = LevelController.GetGraphMgr().GetElt(i) as ElementCircle;
                if (elementCircle != null)
                {
                    m_Circle = elementCircle;
                    break;
                }
            }
            m_Length = LevelController.GetGraphMgr().elementLengthManager.m_LEltLength[0];
        }

        /// <summary>
        /// The radius given to the drag is half the circle radius times 4/3 times screen height
        /// over width, then times 0.85. For example, radius 100 on a 1920 by 1080 screen gives 50 *
        /// 4/3 * 0.5625 = 37.5, then 31.875; on a 4:3 screen the aspect factor is 1.
        /// </summary>
        private void StartDragMoveHand()
        {
            m_State = State.DragMove;
            m_TutoDragHand = new TutoMoveHandAnim();
            float num = m_Circle.m_Radius * m_RadiusRatio * 4f / 3f * Screen.height / Screen.width;
            float num2 = 0.85f;
            SetDragAndDropFullCircleParams(ref m_TutoDragHand, GetCirclePosStart(), GUIUtility.AdaptRealToStd(m_Circle.m_Center), num * num2, m_RotAngle, m_StartAngle);
            // Read after SetDragAndDropFullCircleParams so the stored end matches the configured
            // path.
            m_CircleEndPos = m_TutoDragHand.m_EndPos;
            m_TutoDragHand.StartAction();
            // Forced mode presses a real drag at the start point; Update_LL then streams the moves
            // and the release.
            if (!m_CanBeInterrupted)
            {
                AddInputDragStart(GetCirclePosStartReal());
            }
        }

        /// <summary>
        /// Always false in forced mode. Otherwise true only when the context compares equal to a
        /// list holding just m_Circle.
        /// </summary>
        private bool IsCircleSelected()
        {
            if (!m_CanBeInterrupted)
            {
                return false;
            }
            return ElementBase.EltListComparaison(false, ComboManager.instance.contextManager.currentContextElements, new ElementBase[1] { m_Circle });
        }

        private void StartFadeIn()
        {
            m_State = State.FadeIn;
            m_TutoFadeHand = new TutoFadePointingAnim(false);
            m_TutoFadeHand.m_WaitBeforeFadeDuration = 0.5f;
            // The fade starts at the drag start if the circle is already selected, and at the
            // GetCirclePos edge point otherwise.
            m_TutoFadeHand.m_StartPos = (IsCircleSelected() ? GetCirclePosStart() : GetCirclePos());
            m_TutoFadeHand.StartAction();
        }

        private void StartFadeOut()
        {
            m_State = State.FadeOut;
            m_TutoFadeHand = new TutoFadePointingAnim(true);
            m_TutoFadeHand.m_WaitBeforeFadeDuration = 0.5f;
            m_TutoFadeHand.m_StartPos = GetCirclePosEnd();
            m_TutoFadeHand.StartAction();
        }

        private void StartTextHelp1()
        {
            StartTextHelp(GetCirclePos(), true);
            m_State = State.TextHelp1;
        }

        private void StartTextHelp2()
        {
            StartTextHelp(GetCirclePosStart(), true);
            m_State = State.TextHelp2;
        }

        private void StartClickCircle()
        {
            m_State = State.ClickCircle;
            m_TutoClickHand = new TutoClickHandAnim();
            SetSimpleTapParams(ref m_TutoClickHand, GetCirclePos());
            m_TutoClickHand.StartAction();
            if (!m_CanBeInterrupted)
            {
                ComboManager.instance.contextManager.InitNewContext(new ElementBase[1] { m_Circle });
            }
        }

        /// <summary>
        /// Uses the first circle of GetLCircle rather than m_Circle: its center shifted by minus
        /// the radius in y, the point tapped to select it.
        /// </summary>
        private Vector2 GetCirclePos()
        {
            List<ElementCircle> lCircle = LevelController.instance.elementGraphManager.GetLCircle();
            return GUIUtility.AdaptRealToStd(lCircle[0].m_Center + new Vector2(0f, -lCircle[0].m_Radius));
        }

        private void StartMoveToCircle()
        {
            m_State = State.MoveToCircle;
            if (m_TutoMoveHand == null)
            {
                m_TutoMoveHand = new TutoMoveHandAnim();
            }
            // Same start and end, so the hand holds still on the circle for the short 0.2 setting.
            SetMoveToCardParams(ref m_TutoMoveHand, GetCirclePos(), GetCirclePos(), 0.2f);
            m_TutoMoveHand.StartAction();
        }

        private void StartMoveToLength()
        {
            m_State = State.MoveToLength;
            if (m_TutoMoveHand == null)
            {
                m_TutoMoveHand = new TutoMoveHandAnim();
            }
            // Holds still on the drag start when the circle is already selected; otherwise travels
            // there from the circle edge.
            Vector2 startPos = (IsCircleSelected() ? GetCirclePosStart() : GetCirclePos());
            SetMoveToCardParams(ref m_TutoMoveHand, startPos, GetCirclePosStart(), 0.4f);
            m_TutoMoveHand.StartAction();
        }

        /// <summary>
        /// In forced mode this deletes every length except m_Length, so the demo leaves no extra
        /// lengths behind. The lengths to delete are first gathered into a separate list, so
        /// removing them cannot disturb iteration over m_LEltLength. The object casts compare by
        /// reference, bypassing any overloaded equality.
        /// </summary>
        protected override void SetInGameMode()
        {
            if (!m_CanBeInterrupted)
            {
                List<ElementLength> lEltLength = LevelController.GetGraphMgr().elementLengthManager.m_LEltLength;
                List<ElementLength> list = new List<ElementLength>();
                for (int i = 0; i < lEltLength.Count; i++)
                {
                    ElementLength elementLength = lEltLength[i];
                    if ((object)elementLength != (object)m_Length)
                    {
                        list.Add(elementLength);
                    }
                }
                for (int j = 0; j < list.Count; j++)
                {
                    LevelController.instance.elementGraphManager.RemoveElt(list[j], false);
                }
            }
            base.SetInGameMode();
            m_State = State.InGame;
        }

        /// <summary>
        /// Outside Intro, forced mode releases the drag at the end point before the base abort.
        /// </summary>
        protected override void AbortAll()
        {
            if (m_State == State.Intro)
            {
                return;
            }
            if (!m_CanBeInterrupted)
            {
                AddInputDragEnd(GetCirclePosEnd());
            }
            base.AbortAll();
            m_State = State.InGame;
        }

        /// <summary>
        /// Interruptible flow: FadeIn, then MoveToCircle and ClickCircle unless the circle is
        /// already selected, then MoveToLength, DragMove and FadeOut. Forced flow inserts TextHelp1
        /// before MoveToCircle and TextHelp2 before DragMove, each held for m_TextDisplayDuration.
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
                        if (m_CanBeInterrupted)
                        {
                            if (!IsCircleSelected())
                            {
                                StartMoveToCircle();
                            }
                            else
                            {
                                StartMoveToLength();
                            }
                        }
                        else
                        {
                            StartTextHelp1();
                        }
                    }
                    break;
                case State.TextHelp1:
                    if (Time.time - m_TextStartTime > m_TextDisplayDuration)
                    {
                        StartMoveToCircle();
                    }
                    break;
                case State.MoveToCircle:
                    if (!m_TutoMoveHand.Update_LL())
                    {
                        m_TutoMoveHand.EndAction();
                        m_TutoMoveHand = null;
                        StartClickCircle();
                    }
                    break;
                case State.ClickCircle:
                    if (!m_TutoClickHand.Update_LL())
                    {
                        m_TutoClickHand.EndAction();
                        StartMoveToLength();
                    }
                    break;
                case State.MoveToLength:
                    if (!m_TutoMoveHand.Update_LL())
                    {
                        m_TutoMoveHand.EndAction();
                        m_TutoMoveHand = null;
                        if (m_CanBeInterrupted)
                        {
                            StartDragMoveHand();
                        }
                        else
                        {
                            StartTextHelp2();
                        }
                    }
                    break;
                case State.TextHelp2:
                    m_TutoMoveHand.Update_LL();
                    if (Time.time - m_TextStartTime > m_TextDisplayDuration)
                    {
                        StartDragMoveHand();
                    }
                    break;
                case State.DragMove:
                    // Drag finished: in forced mode the release is sent at m_CircleEndPos, and the
                    // fade-out then starts from there.
                    if (!m_TutoDragHand.Update_LL())
                    {
                        if (!m_CanBeInterrupted)
                        {
                            AddInputDragEnd(GetCirclePosEnd());
                        }
                        m_TutoDragHand.EndAction();
                        StartFadeOut();
                    }
                    else if (!m_CanBeInterrupted)
                    {
                        // While the drag runs in forced mode, each frame moves the real drag to
                        // the hand texture position shifted on both axes by 40 scaled by
                        // horizontal zoom; e.g. zoom 1.5 gives (+60, +60).
                        float num2 = 40f * GUIUtility.GetZoomScreen().x;
                        Vector2 fingerPosition = m_TutoDragHand.m_CurrentActionShowTexture.m_Pos + new Vector2(num2, num2);
                        AddInputDragMove(fingerPosition);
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
                    // The timer resets on every check, so a refused check waits another 3 seconds
                    // before retrying.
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
        /// The text steps draw a localized label and then the move-hand animation over it. Intro
        /// and InGame draw nothing beyond the base.
        /// </summary>
        public override bool OnGUI()
        {
            base.OnGUI();
            switch (m_State)
            {
                case State.TextHelp1:
                    FontManager.Instance.GUILabel(m_RLabel1, "Tuto.CircleToLength1", 3, TextAnchor.MiddleCenter, true, true);
                    m_TutoMoveHand.OnGUI();
                    break;
                case State.DragMove:
                    m_TutoDragHand.OnGUI();
                    break;
                case State.FadeIn:
                case State.FadeOut:
                    m_TutoFadeHand.OnGUI();
                    break;
                case State.TextHelp2:
                    FontManager.Instance.GUILabel(m_RLabel2, "Tuto.CircleToLength2", 3, TextAnchor.MiddleCenter, true, true);
                    m_TutoMoveHand.OnGUI();
                    break;
                case State.MoveToCircle:
                    m_TutoMoveHand.OnGUI();
                    break;
                case State.ClickCircle:
                    m_TutoClickHand.OnGUI();
                    break;
                case State.MoveToLength:
                    m_TutoMoveHand.OnGUI();
                    break;
            }
            return true;
        }

        #region STATE

        /// <summary>
        /// Tutorial steps. Their declaration order differs from playback order, which Update_LL
        /// defines.
        /// </summary>
        private enum State
        {
            Intro = 0,
            TextHelp1,
            FadeIn,
            MoveToCircle,
            ClickCircle,
            TextHelp2,
            MoveToLength,
            DragMove,
            FadeOut,
            InGame
        }
        #endregion
    }
}
