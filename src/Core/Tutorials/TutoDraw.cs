/*
 * Two tutorial controllers animate a hand drawing a closed polygon through points already in the
 * level, one over four points and the other over three. Each is a state machine advanced once per
 * frame by Update_LL. After the intro delay, it fades a pointing hand in at the first point, moves
 * the hand onto it, drags it edge by edge back to the start, fades it out, waits, and then idles
 * in InGame, replaying every m_DelayBeforeNextAction seconds while ComputeCanDoAction allows.
 * StartAction must run first, because it resets the states and picks the points that every drag
 * position reads. When the tutorial cannot be interrupted, each point a drag leaves from is marked
 * stoned and the finished shape is added to the graph, and SetInGameMode and AbortAll unmark the
 * points on the skins.
 */
using TalreLin.Geometry.Core.Actions;
using TalreLin.Geometry.Core.Combos;
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Core.Elements.Shapes;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Core.Tutorials.Anims;
using TalreLin.Geometry.Skins;
using TalreLin.Geometry.Utilities;
using System.Collections.Generic;
using UnityEngine;
using GUIUtility = TalreLin.Geometry.Utilities.GUIUtility;

namespace TalreLin.Geometry.Core.Tutorials
{
	/// <summary>
	/// Four-point version: edges run P1→P2→P3→P4→P1, but StartAction fills the slots as P1, P2, P4,
	/// P3 in graph order, so in the order the points were found the hand draws 1st→2nd→4th→3rd→1st.
	/// </summary>
	internal class TutoDrawQuad : TutoControl
	{
		/// <summary>
		/// Phases of one playback in the order Update_LL walks them; Intro is left only once its
		/// delay has passed and the action is allowed, and InGame is the idle phase between
		/// replays.
		/// </summary>
		private enum State
		{
			Intro,
			FadeIn,
			PointAndMove,
			StartDragMove,
			FadeOut,
			EndWait,
			InGame
		}

		/// <summary>
		/// Current edge; each value selects a start point in GetDragPosStart and an end point in
		/// GetDragPosEnd.
		/// </summary>
		private enum StateMove
		{
			Line1,
			Line2,
			Line3,
			Line4
		}

		private TutoDrawQuad.State m_State;

		private TutoDrawQuad.StateMove m_StateMove;

		/// <summary>
		/// Time.time when EndWait began, compared against m_EndWaitDuration (1 second) before
		/// switching to InGame.
		/// </summary>
		private float m_StartEndWaitTime;

		private float m_EndWaitDuration = 1f;

		/// <summary>
		/// These stay null until StartAction finds enough points; FindTargetForAction returns false
		/// while any of the four is null.
		/// </summary>
		private ElementPoint m_P1;

		private ElementPoint m_P2;

		private ElementPoint m_P3;

		private ElementPoint m_P4;

		/// <summary>
		/// Sets a 3-second gap, measured from m_StartTime, between availability checks in InGame.
		/// </summary>
		public TutoDrawQuad()
		{
			this.m_DelayBeforeNextAction = 3f;
		}

		/// <summary>
		/// True only when the base check passes, all four points are set, and the graph returns no
		/// ElementShapeQuadBase, so once such a shape exists (including the one this class adds)
		/// the result is false.
		/// </summary>
		protected override bool FindTargetForAction()
		{
			bool result;
			if (!base.FindTargetForAction())
			{
				result = false;
			}
			else if (this.m_P1 == null || this.m_P2 == null || this.m_P3 == null || this.m_P4 == null)
			{
				result = false;
			}
			else
			{
				List<ElementShapeQuadBase> elementFromType = LevelController.GetGraphMgr().GetElementFromType<ElementShapeQuadBase>();
				if (elementFromType.Count > 0)
				{
					result = false;
				}
				else
				{
					result = true;
				}
			}
			return result;
		}

		/// <summary>
		/// Start of the current edge, passed through GUIUtility.AdaptRealToStd for drawing; the
		/// default case falls back to Line1's point.
		/// </summary>
		private Vector2 GetDragPosStart()
		{
			switch (this.m_StateMove)
			{
			case TutoDrawQuad.StateMove.Line1:
				return GUIUtility.AdaptRealToStd(this.m_P1.m_Pos);
			case TutoDrawQuad.StateMove.Line2:
				return GUIUtility.AdaptRealToStd(this.m_P2.m_Pos);
			case TutoDrawQuad.StateMove.Line3:
				return GUIUtility.AdaptRealToStd(this.m_P3.m_Pos);
			case TutoDrawQuad.StateMove.Line4:
				return GUIUtility.AdaptRealToStd(this.m_P4.m_Pos);
			default:
				return GUIUtility.AdaptRealToStd(this.m_P1.m_Pos);
			}
		}

		/// <summary>
		/// End of the current edge is the next point in the cycle, so Line4 ends back at P1 and
		/// closes the shape.
		/// </summary>
		private Vector2 GetDragPosEnd()
		{
			switch (this.m_StateMove)
			{
			case TutoDrawQuad.StateMove.Line1:
				return GUIUtility.AdaptRealToStd(this.m_P2.m_Pos);
			case TutoDrawQuad.StateMove.Line2:
				return GUIUtility.AdaptRealToStd(this.m_P3.m_Pos);
			case TutoDrawQuad.StateMove.Line3:
				return GUIUtility.AdaptRealToStd(this.m_P4.m_Pos);
			case TutoDrawQuad.StateMove.Line4:
				return GUIUtility.AdaptRealToStd(this.m_P1.m_Pos);
			default:
				return GUIUtility.AdaptRealToStd(this.m_P2.m_Pos);
			}
		}

		/// <summary>
		/// Resets both state values, then scans the graph by index for ElementPoint elements and
		/// fills only the point slots that are still null; slots set by an earlier call stay as
		/// they are.
		/// </summary>
		public override void StartAction()
		{
			base.StartAction();
			this.m_State = TutoDrawQuad.State.Intro;
			this.m_StateMove = TutoDrawQuad.StateMove.Line1;
			for (int i = 0; i < LevelController.GetGraphMgr().GetEltCount(); i++)
			{
				ElementBase elt = LevelController.GetGraphMgr().GetElt(i);
				ElementPoint elementPoint = elt as ElementPoint;
				if (elementPoint != null)
				{
					if (this.m_P1 == null)
					{
						this.m_P1 = elementPoint;
					}
					else if (this.m_P2 == null)
					{
						this.m_P2 = elementPoint;
					}
					else if (this.m_P4 == null)
					{
						// The third point found goes to P4 and the fourth to P3; the loop breaks
						// once P3 is set, and with fewer than four points some slots stay null.
						this.m_P4 = elementPoint;
					}
					else if (this.m_P3 == null)
					{
						this.m_P3 = elementPoint;
						break;
					}
				}
			}
		}

		/// <summary>
		/// Both positions passed to SetMoveToCardParams are the current edge start, so this phase
		/// only brings the hand to the first point before any drag.
		/// </summary>
		private void StartPointAndMoveHand()
		{
			this.m_State = TutoDrawQuad.State.PointAndMove;
			this.m_TutoMoveHand = new TutoMoveHandAnim();
			this.SetMoveToCardParams(ref this.m_TutoMoveHand, this.GetDragPosStart(), this.GetDragPosStart(), 0.333f);
			this.m_TutoMoveHand.StartAction();
		}

		/// <summary>
		/// Reuses the hand animation if one is still held, as it is after an edge in StartDragMove
		/// since that phase does not null it, and configures a drag from the current edge start to
		/// its end with created swipe trails kept.
		/// </summary>
		private void StartDragMoveHand(int _FxId = 0)
		{
			this.m_State = TutoDrawQuad.State.StartDragMove;
			if (this.m_TutoMoveHand == null)
			{
				this.m_TutoMoveHand = new TutoMoveHandAnim();
			}
			this.SetDragAndDropParams(ref this.m_TutoMoveHand, this.GetDragPosStart(), this.GetDragPosEnd(), false, 0.5f, null);
			this.m_TutoMoveHand.m_KeepCreatedSwipeTrail = true;
			this.m_TutoMoveHand.StartAction();
			// When the tutorial cannot be interrupted, the point the drag leaves from is stoned on
			// its skin and an ActionPntIsStoned for it is added to the action manager.
			if (!this.m_CanBeInterrupted)
			{
				switch (this.m_StateMove)
				{
				case TutoDrawQuad.StateMove.Line1:
					((SkinPntBase)this.m_P1.m_SkinBase).SetIsStoned(true);
					LevelController.instance.actionManager.Add(new ActionPntIsStoned(this.m_P1));
					break;
				case TutoDrawQuad.StateMove.Line2:
					((SkinPntBase)this.m_P2.m_SkinBase).SetIsStoned(true);
					LevelController.instance.actionManager.Add(new ActionPntIsStoned(this.m_P2));
					break;
				case TutoDrawQuad.StateMove.Line3:
					((SkinPntBase)this.m_P3.m_SkinBase).SetIsStoned(true);
					LevelController.instance.actionManager.Add(new ActionPntIsStoned(this.m_P3));
					break;
				case TutoDrawQuad.StateMove.Line4:
					((SkinPntBase)this.m_P4.m_SkinBase).SetIsStoned(true);
					LevelController.instance.actionManager.Add(new ActionPntIsStoned(this.m_P4));
					break;
				}
			}
			// Update_LL passes 1 to 4, one per edge; the default 0 skips the selected-point
			// effect.
			if (_FxId > 0)
			{
				this.StartSelectedPointFx(_FxId, !this.m_CanBeInterrupted);
			}
		}

		/// <summary>
		/// Always resets to Line1, so a replay begins at P1 even if an earlier run was aborted
		/// partway through the shape.
		/// </summary>
		private void StartFadeIn()
		{
			this.m_State = TutoDrawQuad.State.FadeIn;
			this.m_StateMove = TutoDrawQuad.StateMove.Line1;
			this.m_TutoFadeHand = new TutoFadePointingAnim(false);
			this.m_TutoFadeHand.m_StartPos = this.GetDragPosStart();
			this.m_TutoFadeHand.StartAction();
		}

		/// <summary>
		/// Fades the hand out at the current edge's end position, after a 0.5-second wait before
		/// the fade.
		/// </summary>
		private void StartFadeOut()
		{
			this.m_State = TutoDrawQuad.State.FadeOut;
			this.m_TutoFadeHand = new TutoFadePointingAnim(true);
			this.m_TutoFadeHand.m_WaitBeforeFadeDuration = 0.5f;
			this.m_TutoFadeHand.m_StartPos = this.GetDragPosEnd();
			this.m_TutoFadeHand.StartAction();
		}

		private void StartEndWait()
		{
			this.m_State = TutoDrawQuad.State.EndWait;
			this.m_StartEndWaitTime = Time.time;
		}

		/// <summary>
		/// Clears the stoned flag on all four point skins, including any that were not stoned in
		/// this run.
		/// </summary>
		protected void DisableStonedPoint()
		{
			((SkinPntBase)this.m_P1.m_SkinBase).SetIsStoned(false);
			((SkinPntBase)this.m_P2.m_SkinBase).SetIsStoned(false);
			((SkinPntBase)this.m_P3.m_SkinBase).SetIsStoned(false);
			((SkinPntBase)this.m_P4.m_SkinBase).SetIsStoned(false);
		}

		/// <summary>
		/// Unstones the points when needed before the base switch, then parks the machine in
		/// InGame, where the replay timer runs.
		/// </summary>
		protected override void SetInGameMode()
		{
			if (!this.m_CanBeInterrupted)
			{
				this.DisableStonedPoint();
			}
			base.SetInGameMode();
			this.m_State = TutoDrawQuad.State.InGame;
		}

		/// <summary>
		/// Does nothing while in Intro, so an abort before the first playback leaves the intro wait
		/// running; otherwise it unstones points when needed and drops to InGame.
		/// </summary>
		protected override void AbortAll()
		{
			if (this.m_State != TutoDrawQuad.State.Intro)
			{
				if (!this.m_CanBeInterrupted)
				{
					this.DisableStonedPoint();
				}
				base.AbortAll();
				this.m_State = TutoDrawQuad.State.InGame;
			}
		}

		/// <summary>
		/// Returns false without touching the state when the base update does, and true otherwise.
		/// Each animated phase waits until its animation's Update_LL returns false, ends that
		/// animation, and starts the next phase.
		/// </summary>
		public override bool Update_LL()
		{
			bool result;
			if (base.Update_LL() == false)
			{
				result = false;
			}
			else
			{
				switch (this.m_State)
				{
				case TutoDrawQuad.State.Intro:
					// Waits until m_DelayIntro has passed since m_StartTime; if ComputeCanDoAction
					// refuses, the machine stays in Intro and asks again every frame.
					if (Time.time > this.m_StartTime + this.m_DelayIntro)
					{
						this.m_CanDoAction = this.ComputeCanDoAction();
						if (this.m_CanDoAction)
						{
							this.StartFadeIn();
						}
					}
					break;
				case TutoDrawQuad.State.FadeIn:
					if (!this.m_TutoFadeHand.Update_LL())
					{
						this.m_TutoFadeHand.EndAction();
						this.m_TutoFadeHand = null;
						this.StartPointAndMoveHand();
					}
					break;
				case TutoDrawQuad.State.PointAndMove:
					if (!this.m_TutoMoveHand.Update_LL())
					{
						this.m_TutoMoveHand.EndAction();
						// The hand is nulled here, so StartDragMoveHand builds a fresh animation
						// for the first edge.
						this.m_TutoMoveHand = null;
						this.StartDragMoveHand(1);
					}
					break;
				case TutoDrawQuad.State.StartDragMove:
					if (!this.m_TutoMoveHand.Update_LL())
					{
						// The finished animation is ended but kept and reconfigured for the next
						// edge, with the edge and effect id advancing together; for example, when
						// Line2 finishes, Line3 starts with effect 3.
						this.m_TutoMoveHand.EndAction();
						if (this.m_StateMove == TutoDrawQuad.StateMove.Line1)
						{
							this.m_StateMove = TutoDrawQuad.StateMove.Line2;
							this.StartDragMoveHand(2);
						}
						else if (this.m_StateMove == TutoDrawQuad.StateMove.Line2)
						{
							this.m_StateMove = TutoDrawQuad.StateMove.Line3;
							this.StartDragMoveHand(3);
						}
						else if (this.m_StateMove == TutoDrawQuad.StateMove.Line3)
						{
							this.m_StateMove = TutoDrawQuad.StateMove.Line4;
							this.StartDragMoveHand(4);
						}
						else if (this.m_StateMove == TutoDrawQuad.StateMove.Line4)
						{
							// Only a non-interruptible run adds the shape: a Constructed
							// ElementShapeQuadBase at the four positions in drag order, with a new
							// combo context opened for it before it is added to the graph.
							if (!this.m_CanBeInterrupted)
							{
								this.m_CreatedShape = new ElementShapeQuadBase(this.m_P1.m_Pos, this.m_P2.m_Pos, this.m_P3.m_Pos, this.m_P4.m_Pos, ElementBase.State.Constructed);
								ComboManager.instance.contextManager.InitNewContext(new ElementBase[]
								{
									this.m_CreatedShape
								});
								LevelController.instance.elementGraphManager.AddElt(this.m_CreatedShape, 0, null, true, true);
							}
							// StartFadeOut must run before the reset to Line1, because it reads
							// GetDragPosEnd; with Line4 still current, that position is P1.
							this.StartFadeOut();
							this.m_StateMove = TutoDrawQuad.StateMove.Line1;
						}
					}
					break;
				case TutoDrawQuad.State.FadeOut:
					if (!this.m_TutoFadeHand.Update_LL())
					{
						this.m_TutoFadeHand.EndAction();
						this.m_TutoFadeHand = null;
						this.StartEndWait();
					}
					break;
				case TutoDrawQuad.State.EndWait:
					// For example, if EndWait began at 10.0 s, the switch to InGame happens on the
					// first frame after 11.0 s.
					if (Time.time - this.m_StartEndWaitTime > this.m_EndWaitDuration)
					{
						this.SetInGameMode();
					}
					break;
				case TutoDrawQuad.State.InGame:
					// m_StartTime is reset on every check, so ComputeCanDoAction runs at most once
					// per 3 seconds; if m_StartTime was 20 s, the next check is the first frame
					// after 23 s.
					if (Time.time > this.m_StartTime + this.m_DelayBeforeNextAction)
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
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Draws the animation the current phase owns; Intro, EndWait and InGame draw nothing
		/// beyond the base call.
		/// </summary>
		public override bool OnGUI()
		{
			base.OnGUI();
			switch (this.m_State)
			{
			case TutoDrawQuad.State.PointAndMove:
			case TutoDrawQuad.State.StartDragMove:
				this.m_TutoMoveHand.OnGUI();
				break;
			case TutoDrawQuad.State.FadeIn:
			case TutoDrawQuad.State.FadeOut:
				this.m_TutoFadeHand.OnGUI();
				break;
			}
			return true;
		}
	}
	/// <summary>
	/// Three-point version: the slots are filled in graph order and edges run P1→P2→P3→P1. Unlike
	/// the quad, the shape is added when the last edge starts, and trail keeping is switched off
	/// once that edge ends.
	/// </summary>
	internal class TutoDrawTriangle : TutoControl
	{
		/// <summary>
		/// Same phases as the quad tutorial, with DragMove covering the edge drags.
		/// </summary>
		private enum State
		{
			Intro,
			FadeIn,
			PointAndMove,
			DragMove,
			FadeOut,
			EndWait,
			InGame
		}

		private enum StateMove
		{
			Line1,
			Line2,
			Line3
		}

		private TutoDrawTriangle.State m_State;

		private TutoDrawTriangle.StateMove m_StateMove;

		private float m_StartEndWaitTime;

		private float m_EndWaitDuration = 1f;

		/// <summary>
		/// These stay null until StartAction finds enough points; FindTargetForAction returns false
		/// while any of the three is null.
		/// </summary>
		private ElementPoint m_P1;

		private ElementPoint m_P2;

		private ElementPoint m_P3;

		public TutoDrawTriangle()
		{
			this.m_DelayBeforeNextAction = 3f;
		}

		/// <summary>
		/// True only when the base check passes, all three points are set, and the graph returns no
		/// ElementShapeTriBase.
		/// </summary>
		protected override bool FindTargetForAction()
		{
			bool result;
			if (!base.FindTargetForAction())
			{
				result = false;
			}
			else if (this.m_P1 == null || this.m_P2 == null || this.m_P3 == null)
			{
				result = false;
			}
			else
			{
				List<ElementShapeTriBase> elementFromType = LevelController.GetGraphMgr().GetElementFromType<ElementShapeTriBase>();
				if (elementFromType.Count > 0)
				{
					result = false;
				}
				else
				{
					result = true;
				}
			}
			return result;
		}

		private Vector2 GetDragPosStart()
		{
			switch (this.m_StateMove)
			{
			case TutoDrawTriangle.StateMove.Line1:
				return GUIUtility.AdaptRealToStd(this.m_P1.m_Pos);
			case TutoDrawTriangle.StateMove.Line2:
				return GUIUtility.AdaptRealToStd(this.m_P2.m_Pos);
			case TutoDrawTriangle.StateMove.Line3:
				return GUIUtility.AdaptRealToStd(this.m_P3.m_Pos);
			default:
				return GUIUtility.AdaptRealToStd(this.m_P1.m_Pos);
			}
		}

		/// <summary>
		/// Line3 ends at P1, closing the triangle.
		/// </summary>
		private Vector2 GetDragPosEnd()
		{
			switch (this.m_StateMove)
			{
			case TutoDrawTriangle.StateMove.Line1:
				return GUIUtility.AdaptRealToStd(this.m_P2.m_Pos);
			case TutoDrawTriangle.StateMove.Line2:
				return GUIUtility.AdaptRealToStd(this.m_P3.m_Pos);
			case TutoDrawTriangle.StateMove.Line3:
				return GUIUtility.AdaptRealToStd(this.m_P1.m_Pos);
			default:
				return GUIUtility.AdaptRealToStd(this.m_P2.m_Pos);
			}
		}

		/// <summary>
		/// Fills null point slots from the first three ElementPoint elements in graph index order
		/// and stops once P3 is set.
		/// </summary>
		public override void StartAction()
		{
			base.StartAction();
			this.m_State = TutoDrawTriangle.State.Intro;
			this.m_StateMove = TutoDrawTriangle.StateMove.Line1;
			for (int i = 0; i < LevelController.GetGraphMgr().GetEltCount(); i++)
			{
				ElementBase elt = LevelController.GetGraphMgr().GetElt(i);
				ElementPoint elementPoint = elt as ElementPoint;
				if (elementPoint != null)
				{
					if (this.m_P1 == null)
					{
						this.m_P1 = elementPoint;
					}
					else if (this.m_P2 == null)
					{
						this.m_P2 = elementPoint;
					}
					else if (this.m_P3 == null)
					{
						this.m_P3 = elementPoint;
						break;
					}
				}
			}
		}

		private void StartPointAndMoveHand()
		{
			this.m_State = TutoDrawTriangle.State.PointAndMove;
			this.m_TutoMoveHand = new TutoMoveHandAnim();
			this.SetMoveToCardParams(ref this.m_TutoMoveHand, this.GetDragPosStart(), this.GetDragPosStart(), 0.333f);
			this.m_TutoMoveHand.StartAction();
		}

		/// <summary>
		/// Same as the quad version, except the effect id has no default; a value of 0 or less
		/// skips the effect.
		/// </summary>
		private void StartDragMoveHand(int _FxId)
		{
			this.m_State = TutoDrawTriangle.State.DragMove;
			if (this.m_TutoMoveHand == null)
			{
				this.m_TutoMoveHand = new TutoMoveHandAnim();
			}
			this.SetDragAndDropParams(ref this.m_TutoMoveHand, this.GetDragPosStart(), this.GetDragPosEnd(), false, 0.5f, null);
			this.m_TutoMoveHand.m_KeepCreatedSwipeTrail = true;
			this.m_TutoMoveHand.StartAction();
			if (!this.m_CanBeInterrupted)
			{
				switch (this.m_StateMove)
				{
				case TutoDrawTriangle.StateMove.Line1:
					((SkinPntBase)this.m_P1.m_SkinBase).SetIsStoned(true);
					LevelController.instance.actionManager.Add(new ActionPntIsStoned(this.m_P1));
					break;
				case TutoDrawTriangle.StateMove.Line2:
					((SkinPntBase)this.m_P2.m_SkinBase).SetIsStoned(true);
					LevelController.instance.actionManager.Add(new ActionPntIsStoned(this.m_P2));
					break;
				case TutoDrawTriangle.StateMove.Line3:
					((SkinPntBase)this.m_P3.m_SkinBase).SetIsStoned(true);
					LevelController.instance.actionManager.Add(new ActionPntIsStoned(this.m_P3));
					break;
				}
			}
			if (_FxId > 0)
			{
				this.StartSelectedPointFx(_FxId, !this.m_CanBeInterrupted);
			}
		}

		private void StartFadeIn()
		{
			this.m_State = TutoDrawTriangle.State.FadeIn;
			this.m_StateMove = TutoDrawTriangle.StateMove.Line1;
			this.m_TutoFadeHand = new TutoFadePointingAnim(false);
			// Unlike the quad version, the fade-in also sets m_WaitBeforeFadeDuration, here to 1.
			this.m_TutoFadeHand.m_WaitBeforeFadeDuration = 1f;
			this.m_TutoFadeHand.m_StartPos = this.GetDragPosStart();
			this.m_TutoFadeHand.StartAction();
		}

		private void StartFadeOut()
		{
			this.m_State = TutoDrawTriangle.State.FadeOut;
			this.m_TutoFadeHand = new TutoFadePointingAnim(true);
			this.m_TutoFadeHand.m_WaitBeforeFadeDuration = 0.5f;
			this.m_TutoFadeHand.m_StartPos = this.GetDragPosEnd();
			this.m_TutoFadeHand.StartAction();
		}

		private void StartEndWait()
		{
			this.m_State = TutoDrawTriangle.State.EndWait;
			this.m_StartEndWaitTime = Time.time;
		}

		/// <summary>
		/// Clears the stoned flag on all three point skins.
		/// </summary>
		protected void DisableStonedPoint()
		{
			((SkinPntBase)this.m_P1.m_SkinBase).SetIsStoned(false);
			((SkinPntBase)this.m_P2.m_SkinBase).SetIsStoned(false);
			((SkinPntBase)this.m_P3.m_SkinBase).SetIsStoned(false);
		}

		protected override void SetInGameMode()
		{
			if (!this.m_CanBeInterrupted)
			{
				this.DisableStonedPoint();
			}
			base.SetInGameMode();
			this.m_State = TutoDrawTriangle.State.InGame;
		}

		/// <summary>
		/// Does nothing while in Intro; otherwise it unstones points when needed and drops to
		/// InGame.
		/// </summary>
		protected override void AbortAll()
		{
			if (this.m_State != TutoDrawTriangle.State.Intro)
			{
				if (!this.m_CanBeInterrupted)
				{
					this.DisableStonedPoint();
				}
				base.AbortAll();
				this.m_State = TutoDrawTriangle.State.InGame;
			}
		}

		/// <summary>
		/// Runs the same phase sequence as the quad version, with the shape added at a different
		/// step.
		/// </summary>
		public override bool Update_LL()
		{
			bool result;
			if (base.Update_LL() == false)
			{
				result = false;
			}
			else
			{
				switch (this.m_State)
				{
				case TutoDrawTriangle.State.Intro:
					if (Time.time > this.m_StartTime + this.m_DelayIntro)
					{
						this.m_CanDoAction = this.ComputeCanDoAction();
						if (this.m_CanDoAction)
						{
							this.StartFadeIn();
						}
					}
					break;
				case TutoDrawTriangle.State.FadeIn:
					if (!this.m_TutoFadeHand.Update_LL())
					{
						this.m_TutoFadeHand.EndAction();
						this.m_TutoFadeHand = null;
						this.StartPointAndMoveHand();
					}
					break;
				case TutoDrawTriangle.State.PointAndMove:
					if (!this.m_TutoMoveHand.Update_LL())
					{
						this.m_TutoMoveHand.EndAction();
						this.m_TutoMoveHand = null;
						this.StartDragMoveHand(1);
					}
					break;
				case TutoDrawTriangle.State.DragMove:
					if (!this.m_TutoMoveHand.Update_LL())
					{
						this.m_TutoMoveHand.EndAction();
						if (this.m_StateMove == TutoDrawTriangle.StateMove.Line1)
						{
							this.m_StateMove = TutoDrawTriangle.StateMove.Line2;
							this.StartDragMoveHand(2);
						}
						else if (this.m_StateMove == TutoDrawTriangle.StateMove.Line2)
						{
							this.m_StateMove = TutoDrawTriangle.StateMove.Line3;
							this.StartDragMoveHand(3);
							// The triangle is added as soon as the third edge's drag starts, not
							// after it ends: a Constructed ElementShapeTriBase at P1, P2 and P3,
							// with a combo context opened for it first.
							if (!this.m_CanBeInterrupted)
							{
								this.m_CreatedShape = new ElementShapeTriBase(this.m_P1.m_Pos, this.m_P2.m_Pos, this.m_P3.m_Pos, ElementBase.State.Constructed);
								ComboManager.instance.contextManager.InitNewContext(new ElementBase[]
								{
									this.m_CreatedShape
								});
								LevelController.instance.elementGraphManager.AddElt(this.m_CreatedShape, 0, null, true, true);
							}
						}
						else if (this.m_StateMove == TutoDrawTriangle.StateMove.Line3)
						{
							// Trail keeping is cleared on the finished animation, which is not
							// nulled; the fade-out then starts at GetDragPosEnd for Line3, which
							// is P1.
							this.m_TutoMoveHand.m_KeepCreatedSwipeTrail = false;
							this.StartFadeOut();
							this.m_StateMove = TutoDrawTriangle.StateMove.Line1;
						}
					}
					break;
				case TutoDrawTriangle.State.FadeOut:
					if (!this.m_TutoFadeHand.Update_LL())
					{
						this.m_TutoFadeHand.EndAction();
						this.m_TutoFadeHand = null;
						this.StartEndWait();
					}
					break;
				case TutoDrawTriangle.State.EndWait:
					if (Time.time - this.m_StartEndWaitTime > this.m_EndWaitDuration)
					{
						this.SetInGameMode();
					}
					break;
				case TutoDrawTriangle.State.InGame:
					// m_StartTime is reset on every check, so availability is re-tested at most
					// once per 3 seconds.
					if (Time.time > this.m_StartTime + this.m_DelayBeforeNextAction)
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
				result = true;
			}
			return result;
		}

		public override bool OnGUI()
		{
			base.OnGUI();
			switch (this.m_State)
			{
			case TutoDrawTriangle.State.PointAndMove:
			case TutoDrawTriangle.State.DragMove:
				this.m_TutoMoveHand.OnGUI();
				break;
			case TutoDrawTriangle.State.FadeIn:
			case TutoDrawTriangle.State.FadeOut:
				this.m_TutoFadeHand.OnGUI();
				break;
			}
			return true;
		}
	}
}
