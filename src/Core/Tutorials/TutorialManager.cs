/*
 * Drives scripted in-game tutorials. TutorialManager looks up a TutoControl by name in a
 * TutorialBank, queues it on its own ActionManager, and forwards frame, physics and GUI calls to
 * that manager while a tutorial is open. The three TutoControl subclasses pick points from the
 * level's element graph in StartAction. Each one then advances a per-frame state machine in
 * Update_LL: intro delay, objective text, hand fade-in, pointing move, a drag or tap gesture,
 * fade-out, and then an in-game wait that replays the hint while ComputeCanDoAction allows it.
 * OnGUI draws only the animation owned by the current state, so state changes and animation fields
 * must always move together.
 */
using UnityEngine;
using TalreLin.Geometry.Actions;
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Utilities;
using TalreLin.Geometry.Core.Display;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Core.Tutorials.Anims;
using GUIUtility = TalreLin.Geometry.Utilities.GUIUtility;

namespace TalreLin.Geometry.Core.Tutorials
{

	public class TutorialManager
	{
		/// <summary>
		/// Owned by this manager; the current tutorial is queued on it, so Update, FixedUpdate and
		/// OnGUI reach the tutorial only through it.
		/// </summary>
		readonly ActionManager

		actionManager;


		/// <summary>
		/// Only StartTutorial sets this, to true; EndTutorial and kill leave it as is, so
		/// IsBlocking (which also checks currentTutorial) is the test that turns false after them.
		/// </summary>
		bool isTutorialOpen;
		/// <summary>
		/// Null when the bank had no tutorial of the requested name, and after EndTutorial or kill.
		/// </summary>
		public TutoControl currentTutorial;

		readonly TutorialBank

		tutorialBank	=	new TutorialBank();

		public TutorialManager()
		{
			this.actionManager = new ActionManager();
		}


		/// <summary>
		/// Returns false and leaves isTutorialOpen untouched when the bank has no such tutorial,
		/// but currentTutorial is still overwritten with that null.
		/// </summary>
		public bool StartTutorial(string tutorialName)
		{
			this.currentTutorial = tutorialBank.GetTuto(tutorialName);
			if(this.currentTutorial == null)
			{
				return false;
			}
			this.isTutorialOpen = true;
			this.RestartTutorial();

			return true;
		}

		/// <summary>
		/// Needs currentTutorial to be non-null, which StartTutorial checks before calling this;
		/// the action manager is started first and the tutorial is then queued as its action.
		/// </summary>
		void RestartTutorial()
		{
			this.actionManager.Start();
			this.actionManager.Add(this.currentTutorial);
		}

		/// <summary>
		/// Same effect as kill: the queued actions are cleared and the reference is dropped, so
		/// IsBlocking becomes false.
		/// </summary>
		public void EndTutorial()
		{
			this.actionManager.Clear();
			this.currentTutorial = null;
		}

		/// <summary>
		/// Nothing in the tutorials advances unless the owner calls this every frame.
		/// </summary>
		public void Update()
		{
			this.actionManager.Update();
		}


		public void FixedUpdate()
		{
			this.actionManager.FixedUpdate();
		}

		public bool IsRunning()
		{
			return this.isTutorialOpen;
		}

		/// <summary>
		/// True only between a successful StartTutorial and the next EndTutorial or kill, because
		/// both of those null currentTutorial.
		/// </summary>
		public bool IsBlocking()
		{
			if(this.currentTutorial == null)
			{
				return false;
			}
			return this.isTutorialOpen;
		}

		/// <summary>
		/// Draws the tutorial directly, without the action manager and without checking
		/// isTutorialOpen.
		/// </summary>
		public void OnGUICurrentTutorial()
		{
			if(currentTutorial != null)
			{
				this.currentTutorial.OnGUI();
			}
		}
		/// <summary>
		/// Skipped entirely until some tutorial has been opened.
		/// </summary>
		public void OnGUI()
		{
			if(!this.isTutorialOpen)
			{
				return;
			}

			this.actionManager.OnGUI();
            
		}


		public void kill()
		{
			actionManager.Clear();
			currentTutorial = null;
		}



	}


	/// <summary>
	/// Demonstrates two gestures in sequence: a drag from point 1 to point 2, then a circular drag
	/// that starts at point 2 and goes around point 1.
	/// </summary>
	class TutoRlCircle : TutoControl
	{
		enum State
		{
			Intro,
			ShowObjective,
			FadeIn,
			PointAndMove,
			DragMove,
			FadeOut,
			InGame			// Laisse le joueur jouer
		}
		/// <summary>
		/// Selects which animation Update_LL advances and OnGUI draws.
		/// </summary>
		State m_State ;

		enum StateMove
		{
			Line,
			Circle
		}
		/// <summary>
		/// Starts as Line, becomes Circle once the line drag finishes, and is set back to Line
		/// after the fade-out is started.
		/// </summary>
		StateMove m_StateMove ;

		/// <summary>
		/// The first and second non-target points in graph index order, found once in StartAction.
		/// </summary>
		ElementPoint m_P1 ;
		ElementPoint m_P2 ;

		float m_CircleRadius ;
		/// <summary>
		/// Stays zero until OnGUI copies the hand position into it during the circle drag; the
		/// fade-out then starts from this point.
		/// </summary>
		Vector2 m_CircleEndPos = Vector2.zero ;
		
		public TutoRlCircle()
		{
		}
		
		/// <summary>
		/// False until both points exist; otherwise true only while no element is in the
		/// TargetComplete state, so completing a target stops the hints.
		/// </summary>
		protected override bool FindTargetForAction()
		{
			if(m_P1 == null || m_P2 == null)
				return false ;

			return LevelController.GetGraphMgr().GetElementsForState(ElementBase.State.TargetComplete).Count == 0 ;
		}

		/// <summary>
		/// The line gesture starts at P1; the circle gesture starts at P2, which lies on the circle
		/// centred at P1.
		/// </summary>
		Vector2 GetDragPosStart()
		{
			switch(m_StateMove)
			{
			case StateMove.Line:
				return GUIUtility.AdaptRealToStd(m_P1.m_Pos) ;
			case StateMove.Circle:
				return GUIUtility.AdaptRealToStd(m_P2.m_Pos) ;
			default:
				return GUIUtility.AdaptRealToStd(m_P1.m_Pos) ;
			}
		}

		/// <summary>
		/// The line ends at P2; the circle ends at the last hand position that OnGUI recorded.
		/// </summary>
		Vector2 GetDragPosEnd()
		{
			switch(m_StateMove)
			{
			case StateMove.Line:
				return GUIUtility.AdaptRealToStd(m_P2.m_Pos) ;
			case StateMove.Circle:
				return m_CircleEndPos ;
			default:
				return m_CircleEndPos ;
			}
		}
		
		/// <summary>
		/// Needs at least two non-target points for the radius computation. Points are assigned
		/// only while their fields are null, so a second StartAction keeps the earlier pair.
		/// </summary>
		public override void StartAction()
		{
			base.StartAction() ;
			m_State = State.Intro ;
			m_StateMove = StateMove.Line ;

			// Find element to use
			ElementPoint P ;
			for(int i=0;i<LevelController.GetGraphMgr().GetEltCount();i++)
			{
				P = LevelController.GetGraphMgr().GetElt(i) as ElementPoint ;
				if(P == null || P.IsTarget())
					continue ;
				if(m_P1 == null)
				{
					m_P1 = P ;
					continue ;
				}
				if(m_P2 == null)
				{
					m_P2 = P ;
					break ;
				}
				continue ;
			}
			m_CircleRadius = (GUIUtility.AdaptRealToStd(m_P1.m_Pos) - GUIUtility.AdaptRealToStd(m_P2.m_Pos)).magnitude ;
		}

		/// <summary>
		/// Start and end positions are the same, so the hand only travels to the drag start, taking
		/// 0.333.
		/// </summary>
		void StartPointAndMoveHand()
		{
			m_State = State.PointAndMove ;
			m_TutoMoveHand = new TutoMoveHandAnim() ;

			SetMoveToCardParams(ref m_TutoMoveHand, GetDragPosStart(), GetDragPosStart(), 0.333f) ;
			m_TutoMoveHand.StartAction() ;
		}

		/// <summary>
		/// The radius is recomputed because the points may have moved since StartAction. The circle
		/// call passes Mathf.PI * 0.25 / 2 = PI / 8, about 0.393.
		/// </summary>
		void StartDragMoveHand()
		{
			m_CircleRadius = (GUIUtility.AdaptRealToStd(m_P1.m_Pos) - GUIUtility.AdaptRealToStd(m_P2.m_Pos)).magnitude ;
			m_State = State.DragMove ;
			m_TutoMoveHand = new TutoMoveHandAnim() ;
			if(m_StateMove == StateMove.Line)
			{
				SetDragAndDropParams(ref m_TutoMoveHand, GetDragPosStart(), GetDragPosEnd(), true, 0.333f) ;
			}
			else if(m_StateMove == StateMove.Circle)
			{
				SetDragAndDropCircleParams(ref m_TutoMoveHand, GetDragPosStart(), GUIUtility.AdaptRealToStd(m_P1.m_Pos), m_CircleRadius, Mathf.PI * 0.25F / 2.0F ) ;
			}
			
			m_TutoMoveHand.StartAction() ;
		}


		void StartShowObjective()
		{
			m_State = State.ShowObjective ;
			m_TutoObjective = new TutoObjectiveAnim("Create a Life Circle!",0.5F, 0.4F) ;
			m_TutoObjective.m_DisplayDuration = 4.0F ;
			m_TutoObjective.m_StartPos = m_ObjectivePos ;
			m_TutoObjective.StartAction() ;
		}

		/// <summary>
		/// After a 0.5 wait, the hand fades in at the start of the current gesture.
		/// </summary>
		void StartFadeIn()
		{
			m_State = State.FadeIn ;
			m_TutoFadeHand = new TutoFadePointingAnim(false) ;
			m_TutoFadeHand.m_WaitBeforeFadeDuration = 0.5F ;
			m_TutoFadeHand.m_StartPos = GetDragPosStart() ;
			m_TutoFadeHand.StartAction() ;
		}
		void StartFadeOut()
		{
			m_State = State.FadeOut ;
			m_TutoFadeHand = new TutoFadePointingAnim(true) ;
			m_TutoFadeHand.m_WaitBeforeFadeDuration = 0.5F ;
			// Starts from the gesture end shifted back by the hand's own offset.
			m_TutoFadeHand.m_StartPos = GetDragPosEnd() - m_TutoFadeHand.m_TutoHandOffset ;
			m_TutoFadeHand.StartAction() ;
		}

		protected override void SetInGameMode()
		{
			base.SetInGameMode() ;
			m_State = State.InGame ;
		}

		/// <summary>
		/// Intro and InGame own no animation, so there is nothing to abort. Otherwise any hand
		/// animations are ended (their fields are not nulled) and the state drops to InGame.
		/// </summary>
		protected override void AbortAll()
		{
			if(m_State == State.Intro || m_State == State.InGame)
				return ;

			base.AbortAll() ;

			if(m_TutoFadeHand != null)
				m_TutoFadeHand.EndAction() ;
			if(m_TutoMoveHand != null)
				m_TutoMoveHand.EndAction() ;

			m_State = State.InGame ;
		}

		/// <summary>
		/// Returns false as soon as the base says to stop. Otherwise each animation that reports it
		/// is finished is ended and the next phase is started, and the method returns true.
		/// </summary>
		public override bool Update_LL()	// low level
		{
			if(!base.Update_LL())
				return false ;


			switch(m_State)
			{
			case State.Intro:
				// When the recheck fails, the timer restarts and the InGame wait takes over the
				// retrying.
				if(Time.time > m_StartTime + m_DelayIntro)
				{
					m_CanDoAction = ComputeCanDoAction() ;	// Recheck
					if(m_CanDoAction)
					{
						StartShowObjective() ;
					}
					else
					{
						m_StartTime = Time.time ;
						m_State = State.InGame ;
					}
				}
				break ;

			case State.ShowObjective:
				if(!m_TutoObjective.Update_LL())
				{
					m_TutoObjective.EndAction() ;
					m_TutoObjective = null ;
					
					StartFadeIn() ;
				}
				break ;

			case State.FadeIn:
				if(!m_TutoFadeHand.Update_LL())
				{
					m_TutoFadeHand.EndAction() ;
					m_TutoFadeHand = null ;
					StartPointAndMoveHand() ;
				}
				break ;

			case State.PointAndMove:
				if(!m_TutoMoveHand.Update_LL())
				{
					m_TutoMoveHand.EndAction() ;
					m_TutoMoveHand = null ;
					StartDragMoveHand() ;
				}
				break ;

			// The first finished drag switches to the circle and plays it as a fresh animation.
			// The second one fades out, and only afterwards is the gesture reset to Line, so the
			// fade-out still uses the circle end position.
			case State.DragMove:
				if(!m_TutoMoveHand.Update_LL())
				{
					m_TutoMoveHand.EndAction() ;
					if(m_StateMove == StateMove.Line)
					{
						m_StateMove = StateMove.Circle ;
						StartDragMoveHand() ;
					}
					else
					{
						m_TutoMoveHand = null ;
						StartFadeOut() ;
						m_StateMove = StateMove.Line ;
					}
				}
				break ;


			case State.FadeOut:
				if(!m_TutoFadeHand.Update_LL())
				{
					m_TutoFadeHand.EndAction() ;
					m_TutoFadeHand = null ;
					SetInGameMode() ;
				}
				break ;

			// Rechecks every m_DelayBeforeNextAction seconds; after the first check that delay
			// becomes 2. Example: a failed check at time 10 gives the next check just after 12.
			case State.InGame:
			{
				if(Time.time > m_StartTime + m_DelayBeforeNextAction)
				{
					m_StartTime = Time.time ;
					m_CanDoAction = ComputeCanDoAction() ;

					m_DelayBeforeNextAction = 2.0F ;
					if(m_CanDoAction)
					{
						StartFadeIn() ;
					}
				}
				break ;
			}
				
			}

			return true ;
		}


		/// <summary>
		/// Intro and InGame draw nothing beyond the base.
		/// </summary>
		public override bool OnGUI()
		{
			base.OnGUI() ;
			
			switch(m_State)
			{
			case State.Intro:
				break ;
			case State.ShowObjective:
				m_TutoObjective.OnGUI() ;
				break ;
			case State.PointAndMove:
			case State.DragMove:
				m_TutoMoveHand.OnGUI() ;
				if(m_StateMove == StateMove.Circle)
				{
					// Recorded on every GUI pass so the fade-out can start where the circling hand
					// stopped.
					m_CircleEndPos = m_TutoMoveHand.m_CurrentActionShowTexture.m_Pos ;
				}
				break ;
			case State.FadeIn:
			case State.FadeOut:
				m_TutoFadeHand.OnGUI() ;
				break ;
			}




			return true ;
		}
	}

	
	/// <summary>
	/// Teaches extending existing lines: a drag from P1 out past P2, or from P3 out past P4 once
	/// the first line already has a half-line.
	/// </summary>
	class TutoRlLineHalf : TutoControl
	{
		enum State
		{
			Intro,
			ShowObjective,
			FadeIn,
			PointAndMove,
			DragMove,
			FadeOut,
			InGame			// Laisse le joueur jouer
		}
		State m_State ;

		enum StateMove
		{
			Line1,
			Line2
		}
		StateMove m_StateMove ;

		ElementPoint m_P1 ;
		ElementPoint m_P2 ;
		ElementPoint m_P3 ;
		ElementPoint m_P4 ;

		/// <summary>
		/// Each end point is 100 real units beyond the second point along its line. Example: P1
		/// (0,0) and P2 (10,0) give (110,0).
		/// </summary>
		Vector2 m_EndPosL1 ;
		Vector2 m_EndPosL2 ;
		
		public TutoRlLineHalf()
		{
		}
		
		/// <summary>
		/// Besides answering, this switches the hint to the second line once P1's cargo line holds
		/// at least one half-line. Only StartAction sets it back to Line1.
		/// </summary>
		protected override bool FindTargetForAction()
		{
			if(m_P1 == null || m_P2 == null || m_P3 == null || m_P4 == null)
				return false ;

			// Change the start line if L1 is full
			ElementCargoLine cargoLine1 = LevelController.instance.elementGraphManager.GetCargoFromElt(m_P1) as ElementCargoLine ;
			if(cargoLine1 != null)
			{
				if(cargoLine1.GetNbHalfLine() > 0)
				{
					m_StateMove = StateMove.Line2 ;
				}
			}

			return LevelController.GetGraphMgr().GetElementsForState(ElementBase.State.TargetComplete).Count == 0 ;
		}

		Vector2 GetDragPosStart()
		{
			switch(m_StateMove)
			{
			case StateMove.Line1:
				return GUIUtility.AdaptRealToStd(m_P1.m_Pos) ;
			case StateMove.Line2:
				return GUIUtility.AdaptRealToStd(m_P3.m_Pos) ;
			default:
				return GUIUtility.AdaptRealToStd(m_P1.m_Pos) ;
			}
		}

		Vector2 GetDragPosEnd()
		{
			switch(m_StateMove)
			{
			case StateMove.Line1:
				return GUIUtility.AdaptRealToStd(m_EndPosL1) ;
			case StateMove.Line2:
				return GUIUtility.AdaptRealToStd(m_EndPosL2) ;
			default:
				return GUIUtility.AdaptRealToStd(m_EndPosL1) ;
			}
		}
		
		/// <summary>
		/// Points come from GetTriLPoint with NoTarget, and the first four non-target ones are
		/// used; both end-position lines need all four to exist.
		/// </summary>
		public override void StartAction()
		{
			base.StartAction() ;
			m_State = State.Intro ;
			m_StateMove = StateMove.Line1 ;

			// Find element to use
			System.Collections.Generic.List<ElementPoint> listPoints = LevelController.GetGraphMgr().GetTriLPoint(SnapManager.AcceptSnap.NoTarget) ;
			for (int i=0;i<listPoints.Count;i++)
			{
				ElementPoint P = listPoints[i];
				if(P == null || P.IsTarget())
					continue ;
				if(m_P1 == null)
				{
					m_P1 = P ;
					continue ;
				}
				if(m_P2 == null)
				{
					m_P2 = P ;
					continue ;
				}
				if(m_P3 == null)
				{
					m_P3 = P ;
					continue ;
				}
				if(m_P4 == null)
				{
					m_P4 = P ;
					break ;
				}
			}
			m_EndPosL1 = m_P2.m_Pos + (m_P2.m_Pos - m_P1.m_Pos).normalized * 100.0F ;
			m_EndPosL2 = m_P4.m_Pos + (m_P4.m_Pos - m_P3.m_Pos).normalized * 100.0F ;
		}

		void StartPointAndMoveHand()
		{
			m_State = State.PointAndMove ;
			m_TutoMoveHand = new TutoMoveHandAnim() ;
			SetMoveToCardParams(ref m_TutoMoveHand, GetDragPosStart(), GetDragPosStart(), 0.333f) ;
			m_TutoMoveHand.StartAction() ;
		}
		
		void StartDragMoveHand()
		{
			m_State = State.DragMove ;
			m_TutoMoveHand = new TutoMoveHandAnim() ;
			SetDragAndDropParams(ref m_TutoMoveHand, GetDragPosStart(), GetDragPosEnd(), true, 0.333f) ;
			m_TutoMoveHand.StartAction() ;
		}

		void StartShowObjective()
		{
			m_State = State.ShowObjective ;
			m_TutoObjective = new TutoObjectiveAnim("Extend\nthe Life Line!", 0.5F, 0.5F) ;
			m_TutoObjective.m_DisplayDuration = 4.0F ;
			m_TutoObjective.m_StartPos = m_ObjectivePos ;
			m_TutoObjective.StartAction() ;
		}

		/// <summary>
		/// Uses shorter waits (0.25) than the other tutorials.
		/// </summary>
		void StartFadeIn()
		{
			m_State = State.FadeIn ;
			m_TutoFadeHand = new TutoFadePointingAnim(false) ;
			m_TutoFadeHand.m_WaitBeforeFadeDuration = 0.25F ;
			m_TutoFadeHand.m_StartPos = GetDragPosStart() ;
			m_TutoFadeHand.StartAction() ;
		}
		void StartFadeOut()
		{
			m_State = State.FadeOut ;
			m_TutoFadeHand = new TutoFadePointingAnim(true) ;
			m_TutoFadeHand.m_WaitBeforeFadeDuration = 0.25F ;
			// Fades out exactly at the end point, with no hand offset.
			m_TutoFadeHand.m_StartPos = GetDragPosEnd() ;
			m_TutoFadeHand.StartAction() ;
		}

		protected override void SetInGameMode()
		{
			base.SetInGameMode() ;
			m_State = State.InGame ;
		}

		protected override void AbortAll()
		{
			if(m_State == State.Intro || m_State == State.InGame)
				return ;

			base.AbortAll() ;

			if(m_TutoFadeHand != null)
				m_TutoFadeHand.EndAction() ;
			if(m_TutoMoveHand != null)
				m_TutoMoveHand.EndAction() ;

			m_State = State.InGame ;
		}

		public override bool Update_LL()	// low level
		{
			if(!base.Update_LL())
				return false ;

			// Called every frame, so the hint moves to the second line as soon as the player
			// extends the first one.
			FindTargetForAction() ;	// refresh statemoves

			switch(m_State)
			{
			case State.Intro:
				if(Time.time > m_StartTime + m_DelayIntro)
				{
					m_CanDoAction = ComputeCanDoAction() ;	// Recheck
					if(m_CanDoAction)
					{
						StartShowObjective() ;
					}
					else
					{
						m_StartTime = Time.time ;
						m_State = State.InGame ;
					}
				}
				break ;

			case State.ShowObjective:
				if(!m_TutoObjective.Update_LL())
				{
					m_TutoObjective.EndAction() ;
					m_TutoObjective = null ;
					
					StartFadeIn() ;
				}
				break ;

			case State.FadeIn:
				if(!m_TutoFadeHand.Update_LL())
				{
					m_TutoFadeHand.EndAction() ;
					m_TutoFadeHand = null ;
					StartPointAndMoveHand() ;
				}
				break ;

			case State.PointAndMove:
				if(!m_TutoMoveHand.Update_LL())
				{
					m_TutoMoveHand.EndAction() ;
					m_TutoMoveHand = null ;
					StartDragMoveHand() ;
				}
				break ;

			case State.DragMove:
				if(!m_TutoMoveHand.Update_LL())
				{
					m_TutoMoveHand.EndAction() ;
					m_TutoMoveHand = null ;
					StartFadeOut() ;
				}
				break ;


			case State.FadeOut:
				if(!m_TutoFadeHand.Update_LL())
				{
					m_TutoFadeHand.EndAction() ;
					m_TutoFadeHand = null ;
					SetInGameMode() ;
				}
				break ;

			case State.InGame:
			{
				if(Time.time > m_StartTime + m_DelayBeforeNextAction)
				{
					m_StartTime = Time.time ;
					m_CanDoAction = ComputeCanDoAction() ;

					// Rechecks every 0.5 seconds, faster than the other tutorials.
					m_DelayBeforeNextAction = 0.5F ;
					if(m_CanDoAction)
					{
						StartFadeIn() ;
					}
				}
				break ;
			}
				
			}

			return true ;
		}


		public override bool OnGUI()
		{
			base.OnGUI() ;
			
			switch(m_State)
			{
			case State.Intro:
				break ;
			case State.ShowObjective:
				m_TutoObjective.OnGUI() ;
				break ;
			case State.PointAndMove:
			case State.DragMove:
				m_TutoMoveHand.OnGUI() ;
				break ;
			case State.FadeIn:
			case State.FadeOut:
				m_TutoFadeHand.OnGUI() ;
				break ;
			}




			return true ;
		}
	}

	/// <summary>
	/// Two-step hint: while P2 is minimized it shows a tap on P2; after that it shows a drag from
	/// P1 to P2.
	/// </summary>
	class TutoSegmentLine : TutoControl
	{
		enum State
		{
			Intro,
			ShowObjective,
			FadeIn,
			Click,
			PointAndMove,
			DragMove,
			FadeOut,
			InGame			// Laisse le joueur jouer
		}
		State m_State ;

		enum TutoStep
		{
			MaximizePt,
			DrawSegment,
		}
		TutoStep m_TutoStep ;

		ElementPoint m_P1 ;
		ElementPoint m_P2 ;
		
		public TutoSegmentLine()
		{
		}

		/// <summary>
		/// Picks the tap step while P2 is minimized and the drag step otherwise.
		/// </summary>
		void ComputeTutoStep()
		{
			if(m_P2.IsMinimized())
			{
				m_TutoStep = TutoStep.MaximizePt ;
			}
			else
			{
				m_TutoStep = TutoStep.DrawSegment ;
			}
		}
		
		/// <summary>
		/// In the tap step this is true while P2 is still minimized. In the drag step it is true
		/// only while no element is TargetComplete.
		/// </summary>
		protected override bool FindTargetForAction()
		{
			if(m_P1 == null || m_P2 == null)
				return false ;

			if(m_TutoStep == TutoStep.MaximizePt)
			{
				return m_P2.IsMinimized() ;		// You can start
			}
			else
				return LevelController.GetGraphMgr().GetElementsForState(ElementBase.State.TargetComplete).Count == 0 ;
		}

		/// <summary>
		/// In the tap step, start, click and end positions are all P2, so the whole hint stays on
		/// that point.
		/// </summary>
		Vector2 GetDragPosStart()
		{
			if(m_TutoStep == TutoStep.MaximizePt)
			{
				return GetClickPos() ;
			}
			return GUIUtility.AdaptRealToStd(m_P1.m_Pos) ;
		}

		Vector2 GetDragPosEnd()
		{
			return GUIUtility.AdaptRealToStd(m_P2.m_Pos) ;
		}
		Vector2 GetClickPos()
		{
			return GUIUtility.AdaptRealToStd(m_P2.m_Pos) ;
		}
		
		/// <summary>
		/// Unlike the other tutorials, target points are not skipped; the first two points in graph
		/// order are used.
		/// </summary>
		public override void StartAction()
		{
			base.StartAction() ;
			m_State = State.Intro ;
			m_TutoStep = TutoStep.MaximizePt ;

			// Find element to use
			for(int i=0;i<LevelController.GetGraphMgr().GetEltCount();i++)
			{
				ElementPoint P = LevelController.GetGraphMgr().GetElt(i) as ElementPoint ;
				if(P == null)
					continue ;
				if(m_P1 == null)
				{
					m_P1 = P ;
					continue ;
				}
				if(m_P2 == null)
				{
					m_P2 = P ;
					break ;
				}
				continue ;
			}

			ComputeTutoStep() ;
		}
		
		void StartPointAndMoveHand()
		{
			m_State = State.PointAndMove ;
			m_TutoMoveHand = new TutoMoveHandAnim() ;

			SetMoveToCardParams(ref m_TutoMoveHand, GetDragPosStart(), GetDragPosStart(), 0.333f) ;
			m_TutoMoveHand.StartAction() ;
		}


		void StartClickPoint()
		{
			m_State = State.Click ;
			m_TutoClickHand = new TutoClickHandAnim() ;
			SetSimpleTapParams(ref m_TutoClickHand, GetClickPos()) ;
			m_TutoClickHand.StartAction() ;
		}

		void StartDragMoveHand()
		{
			m_State = State.DragMove ;
			m_TutoMoveHand = new TutoMoveHandAnim() ;
			SetDragAndDropParams(ref m_TutoMoveHand, GetDragPosStart(), GetDragPosEnd(), true, 0.333f) ;
			m_TutoMoveHand.StartAction() ;
		}

		void StartFadeIn()
		{
			m_State = State.FadeIn ;
			m_TutoFadeHand = new TutoFadePointingAnim(false) ;
			m_TutoFadeHand.m_WaitBeforeFadeDuration = 0.5F ;
			m_TutoFadeHand.m_StartPos = GetDragPosStart() ;
			m_TutoFadeHand.StartAction() ;
		}
		void StartFadeOut()
		{
			m_State = State.FadeOut ;
			m_TutoFadeHand = new TutoFadePointingAnim(true) ;
			m_TutoFadeHand.m_WaitBeforeFadeDuration = 0.5F ;
			m_TutoFadeHand.m_StartPos = GetDragPosEnd() ;
			m_TutoFadeHand.StartAction() ;
		}

		void StartShowObjective()
		{
			m_State = State.ShowObjective ;
			m_TutoObjective = new TutoObjectiveAnim("Restore\n the Life Line!",0.55F, 0.4F) ;
			m_TutoObjective.m_DisplayDuration = 4.0F ;
			m_TutoObjective.m_StartPos = m_ObjectivePos ;
			m_TutoObjective.StartAction() ;
		}
		
		protected override void SetInGameMode()
		{
			base.SetInGameMode() ;
			m_State = State.InGame ;
		}
		
		protected override void AbortAll()
		{
			if(m_State == State.Intro || m_State == State.InGame)
				return ;
			
			base.AbortAll() ;
			
			if(m_TutoFadeHand != null)
				m_TutoFadeHand.EndAction() ;
			if(m_TutoMoveHand != null)
				m_TutoMoveHand.EndAction() ;
			if(m_TutoClickHand != null)
				m_TutoClickHand.EndAction() ;
			
			m_State = State.InGame ;
		}


		public override bool Update_LL()	// low level
		{
			if(!base.Update_LL())
				return false ;
			
			switch(m_State)
			{
			case State.Intro:
				// On success this goes straight to the fade-in, so the ShowObjective state is not
				// entered from here.
				if(Time.time > m_StartTime + m_DelayIntro)
				{
					m_CanDoAction = ComputeCanDoAction() ;
					if(m_CanDoAction)
					{
						StartFadeIn() ;
					}
					else
					{
						m_StartTime = Time.time ;
						m_State = State.InGame ;
					}
				}
				break ;
				
			case State.ShowObjective:
				if(!m_TutoObjective.Update_LL())
				{
					m_TutoObjective.EndAction() ;
					m_TutoObjective = null ;
					
					StartFadeIn() ;
				}
				break ;
				
			case State.FadeIn:
				if(!m_TutoFadeHand.Update_LL())
				{
					m_TutoFadeHand.EndAction() ;
					m_TutoFadeHand = null ;
					
					StartPointAndMoveHand() ;
				}
				break ;
				
			// After pointing, the current step decides between a tap and a drag.
			case State.PointAndMove:
				if(!m_TutoMoveHand.Update_LL())
				{
					m_TutoMoveHand.EndAction() ;
					m_TutoMoveHand = null ;
					if(m_TutoStep == TutoStep.MaximizePt)
					{
						StartClickPoint() ;
					}
					else if(m_TutoStep == TutoStep.DrawSegment)
					{
						StartDragMoveHand() ;
					}
				}
				break ;

			// After the tap the fade-out starts at P2, where the tap happened.
			case State.Click:
				if(!m_TutoClickHand.Update_LL())
				{
					m_TutoClickHand.EndAction() ;
					m_TutoClickHand = null ;
					StartFadeOut() ;
				}
				break ;
				
			case State.DragMove:
				if(!m_TutoMoveHand.Update_LL())
				{
					m_TutoMoveHand.EndAction() ;
					m_TutoMoveHand = null ;
					StartFadeOut() ;
				}
				break ;
				
				
			case State.FadeOut:
				if(!m_TutoFadeHand.Update_LL())
				{
					m_TutoFadeHand.EndAction() ;
					m_TutoFadeHand = null ;
					SetInGameMode() ;
				}
				break ;
				
			// The step is recomputed on each 2-second check before StartFadeIn, so the positions
			// follow whether P2 has been maximized.
			case State.InGame:
			{
				if(Time.time > m_StartTime + m_DelayBeforeNextAction)
				{
					m_StartTime = Time.time ;
					m_CanDoAction = ComputeCanDoAction() ;
					
					m_DelayBeforeNextAction = 2.0F ;
					ComputeTutoStep() ;
					if(m_CanDoAction)
					{
						StartFadeIn() ;
					}
				}
				break ;
			}
				
			}
			
			return true ;
		}
		
		
		/// <summary>
		/// Click is the only extra state with its own animation to draw.
		/// </summary>
		public override bool OnGUI()
		{
			base.OnGUI() ;
			
			switch(m_State)
			{
			case State.Intro:
				break ;
			case State.ShowObjective:
				m_TutoObjective.OnGUI() ;
				break ;
			case State.PointAndMove:
			case State.DragMove:
				m_TutoMoveHand.OnGUI() ;
				break ;
			case State.Click:
				m_TutoClickHand.OnGUI() ;
				break ;
			case State.FadeIn:
			case State.FadeOut:
				m_TutoFadeHand.OnGUI() ;
				break ;
			}
			
			
			
			
			return true ;
		}
	}

}
