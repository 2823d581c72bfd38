/*
 * Teaches drawing a triangle by tracing its three sides between the first three points in the
 * graph. StartAction collects those points. Update_LL then shows an objective caption, fades a
 * hand in at the first point, holds it, and drags it along each side in turn, with m_StateMove
 * choosing the pair of points. It then fades out and enters InGame. Each phase keeps its animation
 * until that animation's Update_LL returns false. Replays from InGame skip the objective and
 * restart at the fade-in.
 */
using UnityEngine;
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Input;
using TalreLin.Geometry.Utilities;
using TalreLin.Geometry.Core.Tutorials.Anims;
using GUIUtility = TalreLin.Geometry.Utilities.GUIUtility;

namespace TalreLin.Geometry.Core.Tutorials
{
	class TutoTriangleLine : TutoControl
	{
		enum State
		{
			Intro,
			ShowObjective,

			FadeIn,
			PointAndMove,
			DragMove,
			FadeOut,
			
			InGame
		};

		// Etat du tuto
		State m_State;


		// Etat des mouvements de la souris pour les segments.
		enum StateMove
		{
			Line1,
			Line2,
			Line3
		};
		
		/// <summary>
		/// Selects the side being traced: Line1 runs P1 to P2, Line2 runs P2 to P3, and Line3 runs
		/// P3 to P1.
		/// </summary>
		StateMove m_StateMove = StateMove.Line1;

		/// <summary>
		/// The first three ElementPoint instances in graph order, filled by StartAction.
		/// </summary>
		ElementPoint m_P1;
		ElementPoint m_P2;
		ElementPoint m_P3;

		override protected bool FindTargetForAction()
		{
			// Without all three points the drag positions cannot be computed, so the hint is
			// disabled.
			if (m_P1 == null || m_P2 == null || m_P3 == null)
				return false;

			// S'il y a un bravo sur la scène, on quitte tout de suite pour l'attente.
			return LevelController.GetGraphMgr().GetElementsForState(ElementBase.State.TargetComplete).Count == 0;
		}

		Vector2 GetDragPosStart ()
		{
			if (m_StateMove == StateMove.Line1) {
				// Point positions go through AdaptRealToStd before being handed to the animations.
				return GUIUtility.AdaptRealToStd(m_P1.m_Pos);
			} else if (m_StateMove == StateMove.Line2) {
				return GUIUtility.AdaptRealToStd(m_P2.m_Pos);
			} else if (m_StateMove == StateMove.Line3) {
				return GUIUtility.AdaptRealToStd(m_P3.m_Pos);
			}
			// This fallback gives the same start as Line1.
			return GUIUtility.AdaptRealToStd(m_P1.m_Pos);
		}

		Vector2 GetDragPosEnd ()
		{
			if (m_StateMove == StateMove.Line1) {
				return GUIUtility.AdaptRealToStd(m_P2.m_Pos);
			} else if (m_StateMove == StateMove.Line2) {
				return GUIUtility.AdaptRealToStd(m_P3.m_Pos);
			}  else if (m_StateMove == StateMove.Line3) {
				return GUIUtility.AdaptRealToStd(m_P1.m_Pos);
			}
			return GUIUtility.AdaptRealToStd(m_P2.m_Pos);
		}



		public override void StartAction()
		{
			base.StartAction ();
			m_State = State.Intro;
			// Each run starts tracing from the first side.
			m_StateMove = StateMove.Line1;

			// Recherche des points du triangle.
			for (int i = 0; i < LevelController.GetGraphMgr ().GetEltCount (); i++) {
				
				// Elements that are not points are skipped. The search returns as soon as the
				// third point is stored, so with ten points only the first three are used.
				ElementPoint point = LevelController.GetGraphMgr ().GetElt (i) as ElementPoint;
				if (point == null)
					continue;

				if (m_P1 == null) {
					m_P1 = point;

				} else if (m_P2 == null) {
					m_P2 = point;

				} else if (m_P3 == null) {
					m_P3 = point;
					return;
				}
			}

		}

		void StartPointAndMoveHand()
		{
			m_State = State.PointAndMove;

			m_TutoMoveHand = new TutoMoveHandAnim ();
			// Pointage RAS
			SetMoveToCardParams(ref m_TutoMoveHand, GetDragPosStart(), GetDragPosStart(), 0.333f);
			m_TutoMoveHand.StartAction ();
		}

		void StartDragMoveHand()
		{
			m_State = State.DragMove;

			m_TutoMoveHand = new TutoMoveHandAnim ();
			// Déplacement le long d'une ligne.
			SetDragAndDropParams(ref m_TutoMoveHand, GetDragPosStart(), GetDragPosEnd(), true, 0.333f);
			m_TutoMoveHand.StartAction ();
		}
		

		void StartShowObjective ()
		{
			m_State = State.ShowObjective;
			// Caption shown for 4s at m_ObjectivePos, only before the first fade-in.
			m_TutoObjective = new TutoObjectiveAnim ("Draw the segments!", 0.6f, 0.35f);
			m_TutoObjective.m_DisplayDuration = 4.0f;
			m_TutoObjective.m_StartPos = m_ObjectivePos;
			m_TutoObjective.StartAction ();
		}

		void StartFadeIn ()
		{
			m_State = State.FadeIn;
			m_TutoFadeHand = new TutoFadePointingAnim (false);
			// Fades in at the start of the current side. Replays arrive with m_StateMove back at
			// Line1, so the hand appears at P1.
			m_TutoFadeHand.m_WaitBeforeFadeDuration = 0.5f;
			m_TutoFadeHand.m_StartPos = GetDragPosStart ();
			m_TutoFadeHand.StartAction ();
		}

		void StartFadeOut ()
		{
			m_State = State.FadeOut;
			m_TutoFadeHand = new TutoFadePointingAnim (true);
			m_TutoFadeHand.m_WaitBeforeFadeDuration = 0.5f;
			// Called while m_StateMove is still Line3, so the end is P1, where the last drag
			// stopped.
			m_TutoFadeHand.m_StartPos = GetDragPosEnd ();
			m_TutoFadeHand.StartAction ();
		}

		override protected void SetInGameMode ()
		{
			base.SetInGameMode ();
			m_State = State.InGame;
		}
		
		override protected void AbortAll()
		{
			if (m_State == State.Intro) return;
			if (m_State == State.InGame) return;
			
			
			base.AbortAll ();
			
			// Si le tuto est en train de s'effectuer, on force la fin.
			if (m_TutoFadeHand != null) {
				m_TutoFadeHand.EndAction ();
			}
			
			if (m_TutoMoveHand != null) {
				m_TutoMoveHand.EndAction ();
			}
			
			m_State = State.InGame;
		}
		
		
		override public bool Update_LL()
		{
			if (base.Update_LL () == false)
					return false;
			
			switch (m_State) {
				case State.Intro:
					if (Time.time > m_StartTime + m_DelayIntro) {
							m_CanDoAction = ComputeCanDoAction ();
							if (m_CanDoAction) {
								StartShowObjective ();
							
							} else {
									// When no action is possible, the tutorial waits in InGame and
									// retries after m_DelayBeforeNextAction.
									m_StartTime = Time.time;
									m_State = State.InGame;
							}
					}
					break;
				
			case State.ShowObjective:
				if (m_TutoObjective.Update_LL ())
						break;
				m_TutoObjective.EndAction ();
				m_TutoObjective = null;
				
				StartFadeIn ();
				break;
				
				case State.FadeIn:
						if (m_TutoFadeHand.Update_LL ())
								break;

						m_TutoFadeHand.EndAction ();
						m_TutoFadeHand = null;

						StartPointAndMoveHand ();
						break;
				
				case State.PointAndMove:
						if (m_TutoMoveHand.Update_LL ())
								break;

						m_TutoMoveHand.EndAction ();
						m_TutoMoveHand = null;

						StartDragMoveHand ();
						break;

				case State.DragMove:
						if (m_TutoMoveHand.Update_LL ())
								break;

						m_TutoMoveHand.EndAction ();
						m_TutoMoveHand = null;

						// Each finished side starts the next drag directly, with no fade or point
						// phase between. After Line3 the fade-out starts before m_StateMove is
						// reset. Reversing those two lines would fade out at P2 instead of P1.
						if (m_StateMove == StateMove.Line1) {
							m_StateMove = StateMove.Line2;
							StartDragMoveHand ();
						} else if (m_StateMove == StateMove.Line2) {
							m_StateMove = StateMove.Line3;
							StartDragMoveHand ();
						} else if (m_StateMove == StateMove.Line3) {
							StartFadeOut ();
							m_StateMove = StateMove.Line1;
						}
						break;
				
				case State.FadeOut:
						if (m_TutoFadeHand.Update_LL ())
								break;

						m_TutoFadeHand.EndAction ();
						m_TutoFadeHand = null;

						SetInGameMode ();
						break;
				
				case State.InGame:
						if (Time.time > m_StartTime + m_DelayBeforeNextAction) {
								m_StartTime = Time.time;
								m_CanDoAction = ComputeCanDoAction ();
								// After the first check, later checks come every 2 seconds.
								m_DelayBeforeNextAction = 2.0f;
								if (m_CanDoAction) {
										StartFadeIn ();
								}
						}
						break;
				}
				
			return true;
		}

		override public bool OnGUI()
		{
			base.OnGUI ();
			
			// Only the animation owned by the current state is drawn; Intro and InGame draw
			// nothing beyond the base.
			switch (m_State) {
			case State.ShowObjective:
				m_TutoObjective.OnGUI ();
				break;
			case State.PointAndMove:
			case State.DragMove:
				m_TutoMoveHand.OnGUI ();
				break;

			case State.FadeIn:
			case State.FadeOut:
				m_TutoFadeHand.OnGUI ();
				break;
			}

			return true;
		}

	}


}
