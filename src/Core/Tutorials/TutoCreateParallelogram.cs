/*
 * Runs a hand-animation tutorial that shows the player how to build a parallelogram from a quad
 * and four macarons. FindTargetForAction decides whether the tutorial can run and picks the
 * pieces: the four macarons and any existing trapeze. Update_LL moves a state machine forward one
 * frame at a time. Each state runs one fade, move or click animation until that animation's
 * Update_LL returns false, then ends it and starts the next state. The route through the states
 * depends on whether the quad is already selected and whether a trapeze exists. OnGUI draws the
 * animation that belongs to the current state, so m_State and the live animation field must always
 * match.
 */
using UnityEngine;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Utilities;
using System.Collections.Generic;
using TalreLin.Geometry.Core.Tutorials.Anims;
using TalreLin.Geometry.Core.Combos;
using TalreLin.Geometry.Core.Elements.Shapes;
using GUIUtility = TalreLin.Geometry.Utilities.GUIUtility;

namespace TalreLin.Geometry.Core.Tutorials
{
  class TutoCreateParallelogram : TutoControl
  {
    enum State
    {
      Intro,
      FadeIn,
      MoveToHead,
      ClickHead,
      MoveToMac1,
      Click1,
      MoveToMac2,
      Click2,
      PauseOnMac2,
      MoveToMac3,
      Click3,
      MoveToMac4,
      Click4,
      FadeOut,
      InGame,
    };

    /// <summary>
    /// The current step of the tutorial. OnGUI reads it to choose which of m_TutoMoveHand,
    /// m_TutoClickHand or m_TutoFadeHand to draw, so each Start method sets it together with the
    /// field it fills.
    /// </summary>
    State               m_State;

    /// <summary>
    /// FindTargetForAction fills these in the graph's list order. Mac1 and Mac2 form the first pair
    /// the hand taps and Mac3 and Mac4 the second.
    /// </summary>
    ElementMacaron          m_Mac1;
    ElementMacaron          m_Mac2;
    ElementMacaron          m_Mac3;
    ElementMacaron          m_Mac4;
    /// <summary>
    /// The quad whose m_Middle the hand taps first to select it.
    /// </summary>
    ElementShapeQuadBase    m_Head;
    /// <summary>
    /// Stays null until a trapeze is found. Once set, it steers the route toward Mac3 or ends the
    /// sequence early after Click2.
    /// </summary>
    ElementShapeQuadTrapeze m_Trapeze;

    protected override bool           FindTargetForAction ()
    {
      // The tutorial runs only when goals are visible, at least one quad exists, no parallelogram
      // exists yet and there are exactly four macarons.
      if (!base.FindTargetForAction()) return false;
      if (!ComboManager.instance.goalManager.AreGoalsVisible()) return false;
      if (LevelController.GetGraphMgr().GetElementFromType<ElementShapeQuadBase>().Count == 0) return false;
      if (LevelController.GetGraphMgr().GetElementFromType<ElementShapeQuadParallelogram>().Count > 0) return false;
      List<ElementMacaron> lMac = LevelController.GetGraphMgr().GetElementFromType<ElementMacaron> ();
      if (lMac.Count != 4) return false;
      for(int i = 0; i < lMac.Count; i++)
      {
        ElementMacaron pMac = lMac[i];
        if (pMac == null) continue;
        // Only empty slots take a macaron, so slots filled by an earlier call are kept. With all
        // four empty, list items 0 to 3 go to Mac1 to Mac4.
        if (m_Mac1 == null) m_Mac1 = pMac;
        else if (m_Mac2 == null) m_Mac2 = pMac;
        else if (m_Mac3 == null) m_Mac3 = pMac;
        else if (m_Mac4 == null) { m_Mac4 = pMac; break; }
      }
      // Null entries in the list are skipped, so even with four items this can fail.
      if (m_Mac1 == null || m_Mac2 == null || m_Mac3 == null || m_Mac4 == null) return false;
      // on recherche un trapeze
      List<ElementShapeQuadTrapeze> lTraps = LevelController.instance.elementGraphManager.GetElementFromType<ElementShapeQuadTrapeze> ();
      // With no trapeze, m_Trapeze keeps whatever value it already had.
      if (lTraps.Count != 0)
        m_Trapeze = lTraps[0];
      return true;
    }

    public override void        StartAction ()
    {
      base.StartAction ();
      m_State = State.Intro;
      // on recupere le quad
      List<ElementShapeQuadBase>  lQuads = LevelController.instance.elementGraphManager.GetElementFromType<ElementShapeQuadBase> ();
      // Takes the first quad in the graph's list as the head to tap.
      m_Head = lQuads[0];
    }

    bool          IsQuadSelected ()
    {
      // When the tutorial cannot be interrupted, this always reports false, whatever the context
      // manager holds.
      if (!m_CanBeInterrupted) return false;
      return ComboManager.instance.contextManager.currentContextElements.Count > 0;
    }

    bool          IsTrapezeCreated ()
    {
      return m_Trapeze != null;
    }

    bool          IsTrapezeCreatedWithHMac ()
    {
      if (!IsTrapezeCreated ()) return false;
      // Further narrows the trapeze case by its ParaIsFirstPair result. True sends the hand along
      // the Mac1/Mac2 route, false along the Mac3/Mac4 route.
      return m_Trapeze.ParaIsFirstPair ();
    }

    Vector2       GetHeadPos ()
    {
      // Converts the quad's middle through AdaptRealToStd into the coordinate space the hand
      // animations use. The GetMacPos methods do the same for each macaron.
      return GUIUtility.AdaptRealToStd (m_Head.m_Middle);
    }

    Vector2       GetMacPos1 ()
    {
      return GUIUtility.AdaptRealToStd (m_Mac1.m_Pnt);
    }

    Vector2       GetMacPos2 ()
    {
      return GUIUtility.AdaptRealToStd (m_Mac2.m_Pnt);
    }

    Vector2       GetMacPos3 ()
    {
      return GUIUtility.AdaptRealToStd (m_Mac3.m_Pnt);
    }

    Vector2       GetMacPos4 ()
    {
      return GUIUtility.AdaptRealToStd (m_Mac4.m_Pnt);
    }

    void          StartMoveToHead ()
    {
      m_State = State.MoveToHead;
      // start move
      if (m_TutoMoveHand == null)
        m_TutoMoveHand = new TutoMoveHandAnim ();
      // Start and end are both the head, so the hand hovers in place before the tap. Unlike the
      // other moves, this one reuses an existing move animation.
      SetMoveToCardParams (ref m_TutoMoveHand, GetHeadPos (), GetHeadPos (), 0.2f);
      m_TutoMoveHand.StartAction();
    }

    void          StartMoveToMac1 ()
    {
      m_State = State.MoveToMac1;
      // start move
      m_TutoMoveHand = new TutoMoveHandAnim ();
      Vector2  beginPos = GetHeadPos ();
      // Uses the same choice as StartFadeIn, so the move begins where the fade-in left the hand.
      // From FadeIn with the quad selected, this gives Mac1, a zero-length move. From ClickHead
      // with the quad not selected, it starts at the head.
      if (IsQuadSelected ())
      {
        if(!IsTrapezeCreated () || IsTrapezeCreatedWithHMac ())
          beginPos = GetMacPos1 ();
        else
          beginPos = GetMacPos3 ();
      }
      SetMoveToCardParams (ref m_TutoMoveHand, beginPos, GetMacPos1 (), 0.333f);
      m_TutoMoveHand.StartAction();
    }

    void          StartClickPoint1 ()
    {
      m_State = State.Click1;
      m_TutoClickHand = new TutoClickHandAnim ();
      SetSimpleTapParams (ref m_TutoClickHand, GetMacPos1 ());
      m_TutoClickHand.StartAction();
    }

    void          StartClickHead ()
    {
      m_State = State.ClickHead;
      m_TutoClickHand = new TutoClickHandAnim ();
      SetSimpleTapParams (ref m_TutoClickHand, GetHeadPos ());
      m_TutoClickHand.StartAction();

      // si on n'interompre pas on selectionne la tete du quad
      if(!m_CanBeInterrupted)
      {
        ComboManager.instance.contextManager.InitNewContext (new ElementBase[]{ m_Head });
      }
    }

    void          StartMoveToMac2 ()
    {
      m_State = State.MoveToMac2;
      // start move
      m_TutoMoveHand = new TutoMoveHandAnim ();
      SetMoveToCardParams (ref m_TutoMoveHand, GetMacPos1 (), GetMacPos2 (), 0.2f);
      m_TutoMoveHand.StartAction();
    }

    void          StartClickPoint2 ()
    {
      m_State = State.Click2;
      m_TutoClickHand = new TutoClickHandAnim ();
      SetSimpleTapParams (ref m_TutoClickHand, GetMacPos2 ());
      m_TutoClickHand.StartAction();
    }

    void          StartPauseOnMac2 ()
    {
      m_State = State.PauseOnMac2;
      // start move
      m_TutoMoveHand = new TutoMoveHandAnim ();
      // A zero-length move on Mac2 with a 0.4 second second phase holds the hand there before it
      // goes on to Mac3.
      SetMoveToCardParams (ref m_TutoMoveHand, GetMacPos2 (), GetMacPos2 (), 0.333f);
      m_TutoMoveHand.m_MvtPhase2Duration = 0.4f;
      m_TutoMoveHand.StartAction();
    }

    void          StartMoveToMac3 ()
    {
      m_State = State.MoveToMac3;
      // start move
      m_TutoMoveHand = new TutoMoveHandAnim ();
      Vector2  beginPos = GetMacPos2 ();
      // No trapeze means the hand arrives from the pause on Mac2. A trapeze with the quad selected
      // means it came straight from FadeIn, which left it at Mac3. A trapeze without selection
      // means it came from ClickHead at the head.
      if (IsTrapezeCreated ())
      {
        if(IsQuadSelected ())
          beginPos = GetMacPos3 ();
        else
          beginPos = GetHeadPos ();
      }
      SetMoveToCardParams (ref m_TutoMoveHand, beginPos, GetMacPos3 (), 0.333f);
      m_TutoMoveHand.StartAction();
    }

    void          StartClickPoint3 ()
    {
      m_State = State.Click3;
      m_TutoClickHand = new TutoClickHandAnim ();
      SetSimpleTapParams (ref m_TutoClickHand, GetMacPos3 ());
      m_TutoClickHand.StartAction();
    }

    void          StartClickPoint4 ()
    {
      m_State = State.Click4;
      m_TutoClickHand = new TutoClickHandAnim ();
      SetSimpleTapParams (ref m_TutoClickHand, GetMacPos4 ());
      m_TutoClickHand.StartAction();
    }

    void          StartMoveToMac4 ()
    {
      m_State = State.MoveToMac4;
      // start move
      m_TutoMoveHand = new TutoMoveHandAnim ();
      SetMoveToCardParams (ref m_TutoMoveHand, GetMacPos3 (), GetMacPos4 (), 0.2f);
      m_TutoMoveHand.StartAction();
    }

    void          StartFadeIn ()
    {
      m_State = State.FadeIn;
      m_TutoFadeHand = new TutoFadePointingAnim (false);
      Vector2  beginPos = GetHeadPos ();
      if (IsQuadSelected ())
      {
        // The quad already selected means the head tap is skipped. The hand then appears at Mac1,
        // or at Mac3 when a trapeze exists whose ParaIsFirstPair is false.
        if(!IsTrapezeCreated () || IsTrapezeCreatedWithHMac ())
          beginPos = GetMacPos1 ();
        else
          beginPos = GetMacPos3 ();
      }
      m_TutoFadeHand.m_StartPos = beginPos;
      m_TutoFadeHand.StartAction();
    }

    void          StartFadeOut ()
    {
      m_State = State.FadeOut;
      m_TutoFadeHand = new TutoFadePointingAnim (true);
      m_TutoFadeHand.m_WaitBeforeFadeDuration = 0.5f;
      Vector2  beginPos = GetMacPos4 ();
      // Starts where the last click happened: Mac2 when the route stopped after Click2 with a
      // first-pair trapeze, Mac4 otherwise.
      if (IsTrapezeCreatedWithHMac ())
        beginPos = GetMacPos2 ();
      m_TutoFadeHand.m_StartPos = beginPos;
      m_TutoFadeHand.StartAction();
    }

    protected override void     SetInGameMode ()
    {
      base.SetInGameMode ();
      m_State = State.InGame;
    }

    protected override void     AbortAll ()
    {
      // In Intro no animation has started, so there is nothing to abort and the state is left
      // unchanged.
      if (m_State == State.Intro)
        return;
      base.AbortAll ();
      m_State = State.InGame;
    }

    public override bool  Update_LL ()
    {
      if (!base.Update_LL ())
        return false;

      switch(m_State)
      {
      case State.Intro:
        // If ComputeCanDoAction is false, m_StartTime is not reset and the state stays Intro, so
        // the check repeats on every later frame.
        if (Time.time > m_StartTime + m_DelayIntro)
        {
          m_CanDoAction = ComputeCanDoAction ();
          if (m_CanDoAction)
            StartFadeIn ();
        }
        break;
      case State.FadeIn:
        // Each step ends its animation and clears the field before the next Start method assigns a
        // new one.
        if(!m_TutoFadeHand.Update_LL ())
        {
          m_TutoFadeHand.EndAction ();
          m_TutoFadeHand = null;
          if (IsQuadSelected ())
          {
            if (!IsTrapezeCreated () || IsTrapezeCreatedWithHMac ())
              StartMoveToMac1 ();
            else
              StartMoveToMac3 ();
          }
          else
            StartMoveToHead ();
        }
        break;
      case State.MoveToHead:
        if(!m_TutoMoveHand.Update_LL ())
        {
          m_TutoMoveHand.EndAction ();
          m_TutoMoveHand = null;
          StartClickHead ();
        }
        break;
      case State.ClickHead:
        if(!m_TutoClickHand.Update_LL ())
        {
          m_TutoClickHand.EndAction ();
          m_TutoClickHand = null;
          if (!IsTrapezeCreated () || IsTrapezeCreatedWithHMac ())
            StartMoveToMac1 ();
          else
            StartMoveToMac3 ();
        }
        break;
      case State.MoveToMac1:
        if(!m_TutoMoveHand.Update_LL ())
        {
          m_TutoMoveHand.EndAction ();
          m_TutoMoveHand = null;
          StartClickPoint1 ();
        }
        break;
      case State.Click1:
        if(!m_TutoClickHand.Update_LL ())
        {
          m_TutoClickHand.EndAction ();
          m_TutoClickHand = null;
          StartMoveToMac2 ();
        }
        break;
      case State.MoveToMac2:
        if(!m_TutoMoveHand.Update_LL ())
        {
          m_TutoMoveHand.EndAction ();
          m_TutoMoveHand = null;
          StartClickPoint2 ();
        }
        break;
      case State.Click2:
        if(!m_TutoClickHand.Update_LL ())
        {
          m_TutoClickHand.EndAction ();
          m_TutoClickHand = null;
          // wait to possibly test a trapeze again
          if (IsTrapezeCreated ())
            StartFadeOut ();
          else
            StartPauseOnMac2 ();
        }
        break;
      case State.PauseOnMac2:
        if(!m_TutoMoveHand.Update_LL ())
        {
          m_TutoMoveHand.EndAction ();
          m_TutoMoveHand = null;
          StartMoveToMac3 ();
        }
        break;
      case State.MoveToMac3:
        if(!m_TutoMoveHand.Update_LL ())
        {
          m_TutoMoveHand.EndAction ();
          m_TutoMoveHand = null;
          StartClickPoint3 ();
        }
        break;
      case State.Click3:
        if(!m_TutoClickHand.Update_LL ())
        {
          m_TutoClickHand.EndAction ();
          m_TutoClickHand = null;
          StartMoveToMac4 ();
        }
        break;
      case State.MoveToMac4:
        if(!m_TutoMoveHand.Update_LL ())
        {
          m_TutoMoveHand.EndAction ();
          m_TutoMoveHand = null;
          StartClickPoint4 ();
        }
        break;
      case State.Click4:
        if(!m_TutoClickHand.Update_LL ())
        {
          m_TutoClickHand.EndAction ();
          m_TutoClickHand = null;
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
        // Resets m_StartTime on each check, so after a failed ComputeCanDoAction the next check
        // comes m_DelayBeforeNextAction seconds later.
        if (Time.time > m_StartTime + m_DelayBeforeNextAction)
        {
          m_StartTime = Time.time;
          m_CanDoAction = ComputeCanDoAction ();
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

      // Intro and InGame draw nothing beyond the base.
      switch(m_State)
      {
      case State.MoveToHead:
      case State.MoveToMac1:
      case State.MoveToMac2:
      case State.PauseOnMac2:
      case State.MoveToMac3:
      case State.MoveToMac4:
        m_TutoMoveHand.OnGUI ();
        break;
      case State.ClickHead:
      case State.Click1:
      case State.Click2:
      case State.Click3:
      case State.Click4:
        m_TutoClickHand.OnGUI ();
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
