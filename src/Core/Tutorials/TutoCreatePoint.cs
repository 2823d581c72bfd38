/*
 * Runs a tutorial that shows a drag between two points to create a line segment. StartAction
 * collects the first four non-target points in the graph. Update_LL then moves through a chain of
 * states: a timed intro, an objective caption, a hand fade-in, a point, a drag, and a fade-out.
 * After the fade-out the tutorial waits in InGame and repeats from the fade-in. m_StateMove
 * chooses the pair: P1 to P2 at first, then P3 to P4 once a cargo holds the segment P1P2.
 * FindTargetForAction runs every frame, so the switch can happen mid-sequence.
 */
using UnityEngine;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Utilities;
using TalreLin.Geometry.Core.Tutorials.Anims;
using GUIUtility = TalreLin.Geometry.Utilities.GUIUtility;

namespace TalreLin.Geometry.Core.Tutorials
{
  class TutoCreatePoint : TutoControl
  {
    enum State
    {
      Intro,
      ShowObjective,
      FadeIn,
      PointAndMove,
      DragMove,
      FadeOut,
      InGame,
    };

    enum StateMove
    {
      Line1,
      Line2,
    }

    State               m_State;
    StateMove           m_StateMove;

    /// <summary>
    /// Filled by StartAction in graph index order. P1 and P2 form the first drag and P3 and P4 the
    /// second.
    /// </summary>
    ElementPoint        m_P1 = null;
    ElementPoint        m_P2 = null;
    ElementPoint        m_P3 = null;
    ElementPoint        m_P4 = null;

    protected override bool     FindTargetForAction ()
    {
      // Returns false until all four points exist.
      if (m_P1 == null || m_P2 == null || m_P3 == null || m_P4 == null) return false;
      // in lcargo we need p1 and p2 in a line to propose the line sergement
      System.Collections.Generic.List<ElementCargoBase> lCargos = LevelController.GetGraphMgr().GetLCargo();
      // A temporary segment between P1 and P2, built only to test with ContainElt whether any
      // cargo already holds that line.
      ElementLineSegment l = new ElementLineSegment (m_P1.m_Pos, m_P2.m_Pos, TalreLin.Geometry.Core.Elements.ElementBase.State.Constructed);
      for(int i = 0; i < lCargos.Count; i++)
      {
        if (lCargos[i].ContainElt (l))
        {
          // Only switches to Line2. Nothing here sets Line1 again except StartAction, so the first
          // drag is not shown again once a cargo holds it.
          m_StateMove = StateMove.Line2;
          break;
        }
      }
      // The tutorial may run only while no element is in the TargetComplete state.
      return LevelController.GetGraphMgr ().GetElementsForState (ElementBase.State.TargetComplete).Count == 0;
    }

    Vector2           GetDragPosStart ()
    {
      // Line1 gives P1 as the start and GetDragPosEnd gives P2. Line2 gives P3 and P4.
      switch (m_StateMove)
      {
      case StateMove.Line1:
        return GUIUtility.AdaptRealToStd (m_P1.m_Pos);
      case StateMove.Line2:
        return GUIUtility.AdaptRealToStd (m_P3.m_Pos);
      default:
        return GUIUtility.AdaptRealToStd (m_P1.m_Pos);
      }
    }

    Vector2           GetDragPosEnd ()
    {
      switch (m_StateMove)
      {
      case StateMove.Line1:
        return GUIUtility.AdaptRealToStd (m_P2.m_Pos);
      case StateMove.Line2:
        return GUIUtility.AdaptRealToStd (m_P4.m_Pos);
      default:
        return GUIUtility.AdaptRealToStd (m_P2.m_Pos);
      }
    }

    public override void    StartAction ()
    {
      base.StartAction ();
      m_State = State.Intro;
      m_StateMove = StateMove.Line1;
      // Skips non-points and target points. The first four remaining points fill the empty slots
      // in order, and fewer than four leaves FindTargetForAction returning false.
      for (int i = 0; i < LevelController.GetGraphMgr().GetEltCount(); i++)
      {
        ElementPoint pPoint = LevelController.GetGraphMgr ().GetElt (i) as ElementPoint;
        if (pPoint == null) continue;
        if (pPoint.IsTarget ()) continue;
        if (m_P1 == null) m_P1 = pPoint;
        else if (m_P2 == null) m_P2 = pPoint;
        else if (m_P3 == null) m_P3 = pPoint;
        else if (m_P4 == null) { m_P4 = pPoint; break; }
      }
    }

    void          StartPointAndMoveHand ()
    {
      m_State = State.PointAndMove;
      // start move
      m_TutoMoveHand = new TutoMoveHandAnim ();
      // A zero-length move holds the hand on the drag start before the drag begins.
      SetMoveToCardParams (ref m_TutoMoveHand, GetDragPosStart (), GetDragPosStart (), 0.333f);
      m_TutoMoveHand.StartAction();
    }

    void          StartDragMoveHand ()
    {
      m_State = State.DragMove;
      // start move
      m_TutoMoveHand = new TutoMoveHandAnim ();
      SetDragAndDropParams (ref m_TutoMoveHand, GetDragPosStart (), GetDragPosEnd (), true);
      m_TutoMoveHand.StartAction();
    }

    void          StartShowObjective ()
    {
      m_State = State.ShowObjective;
      // Shown for 4 seconds at m_ObjectivePos before the hand fades in.
      m_TutoObjective = new TutoObjectiveAnim ("Two Life Lines\nsave the Wisp!", 0.6f, 0.4f);
      m_TutoObjective.m_DisplayDuration = 4.0f;
      m_TutoObjective.m_StartPos = m_ObjectivePos;
      m_TutoObjective.StartAction();
    }

    void          StartFadeIn ()
    {
      m_State = State.FadeIn;
      m_TutoFadeHand = new TutoFadePointingAnim (false);
      m_TutoFadeHand.m_WaitBeforeFadeDuration = 0.5f;
      m_TutoFadeHand.m_StartPos = GetDragPosStart ();
      m_TutoFadeHand.StartAction();
    }

    void          StartFadeOut ()
    {
      m_State = State.FadeOut;
      m_TutoFadeHand = new TutoFadePointingAnim (true);
      m_TutoFadeHand.m_WaitBeforeFadeDuration = 0.5f;
      m_TutoFadeHand.m_StartPos = GetDragPosEnd ();
      m_TutoFadeHand.StartAction();
    }

    protected override void     SetInGameMode ()
    {
      base.SetInGameMode ();
      m_State = State.InGame;
    }

    protected override void     AbortAll ()
    {
      // In Intro or InGame no animation is running, so the state is left as it is. Otherwise any
      // fade or move animation is ended before returning to InGame.
      if (m_State == State.Intro || m_State == State.InGame)
        return;
      base.AbortAll ();
      if (m_TutoFadeHand != null)
        m_TutoFadeHand.EndAction ();
      if (m_TutoMoveHand != null)
        m_TutoMoveHand.EndAction ();
      m_State = State.InGame;
    }

    public override bool  Update_LL ()
    {
      if (!base.Update_LL ())
        return false;

      // Runs every frame only to refresh m_StateMove. Its return value is ignored here.
      FindTargetForAction ();

      switch(m_State)
      {
      case State.Intro:
        if (Time.time > m_StartTime + m_DelayIntro)
        {
          m_CanDoAction = ComputeCanDoAction ();
          if (m_CanDoAction)
            StartShowObjective ();
          else
          {
            m_StartTime = Time.time;
            m_State = State.InGame;
          }
        }
        break;
      case State.ShowObjective:
        if(!m_TutoObjective.Update_LL ())
        {
          m_TutoObjective.EndAction ();
          m_TutoObjective = null;
          StartFadeIn ();
        }
        break;
      case State.FadeIn:
        if(!m_TutoFadeHand.Update_LL ())
        {
          m_TutoFadeHand.EndAction ();
          m_TutoFadeHand = null;
          StartPointAndMoveHand ();
        }
        break;
      case State.PointAndMove:
        if(!m_TutoMoveHand.Update_LL ())
        {
          m_TutoMoveHand.EndAction ();
          m_TutoMoveHand = null;
          StartDragMoveHand ();
        }
        break;
      case State.DragMove:
        if(!m_TutoMoveHand.Update_LL ())
        {
          m_TutoMoveHand.EndAction ();
          m_TutoMoveHand = null;
          StartFadeOut ();
        }
        break;
      case State.FadeOut:
        if(!m_TutoFadeHand.Update_LL ())
        {
          m_TutoFadeHand.EndAction ();
          m_TutoFadeHand = null;
          SetInGameMode ();
        }
        break;
      case State.InGame:
        if (Time.time > m_StartTime + m_DelayBeforeNextAction)
        {
          m_StartTime = Time.time;
          m_CanDoAction = ComputeCanDoAction ();
          // After the first check, later checks come every 2 seconds, whatever delay the first
          // wait used.
          m_DelayBeforeNextAction = 2.0f;
          if (m_CanDoAction)
            StartFadeIn ();
        }
        break;
      default:
        break;
      }

      return true;
    }
        
    public override bool    OnGUI ()
    {
      base.OnGUI ();
      // The objective caption and each hand animation are drawn only during the states that own
      // them.
      switch(m_State)
      {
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
      default:
        break;
      }
      return true;
    }
  }
}
