/*
 * Shows a tap hint at m_ClickPos: a clicking hand with a caption, then a pointing hand, and, when
 * m_OptionDoubleClick is set, a second click and pointing phase. StartAction builds the first
 * frame. Update_LL advances the phases by comparing Time.time with m_StateStartTime, which each
 * phase change resets, and returns false once the last pointing hand is shown.
 */
using UnityEngine;

namespace TalreLin.Geometry.Core.Tutorials.Anims
{
  public class TutoClickHandAnim : TutoShowTexture
  {
    enum State
    {
      WaitClickingHand,
      ShowClickingHand,
      ShowPointingHand,
      ShowClickingHand2,
      ShowPointingHand2
    };

    State m_State;
    float m_StateStartTime;

    // Options externes à l'anim
    public bool m_OptionDoubleClick;

    // Variable : parameters pour les step 3 and 4
    public Vector2 m_ClickPos = Vector2.zero;
    /// <summary>
    /// Seconds for the first click, the second click, and the pointing pause between them.
    /// </summary>
    public float   m_ClickDuration = 0.4f;
    public float   m_ClickDuration2 = 0.4f;
    public float   m_BetweenClickDuration = 0.2f;

    public TutoClickHandAnim ()
    {

    }

    public override void StartAction ()
    {
      m_State = State.ShowClickingHand;
      PrepareClickHand ();
    }

    public void  PrepareClickHand ()
    {
      Clear ();
      Texture2D handTex = (Texture2D)Resources.Load ("Std/Tex/Tuto/HandDrag");

      // réglage pos apr défaut.
      Rect sourcePos = new Rect (m_ClickPos.x + m_TutoHandOffset.x, m_ClickPos.y + m_TutoHandOffset.y, handTex.width, handTex.height);
      AddTexture (sourcePos, handTex);

      m_WaitBeforeText = 0.0f;
      // The caption and its offset depend on the phase. A single click gives "TapIt" at +15,-20,
      // the first click of a double gives "TapIt" at +15,-80, and the second gives "TapTapIt" at
      // +15,-80. With m_ClickPos (100,200) and a zero hand offset, a single-click caption lands at
      // (115,180).
      string message = "TapIt";
      Vector2 messageOffset = new Vector2 (15, -20);
      //  Changement de texte base sur l'option.
      if (m_State == State.ShowClickingHand2 || m_OptionDoubleClick) {
        if (m_State == State.ShowClickingHand2) {
          message = "TapTapIt";
        }
        messageOffset = new Vector2 (15, -80);
      }
      sourcePos.x += messageOffset.x;
      sourcePos.y += messageOffset.y;

      AddText (message, sourcePos, 1.0f, Geometry.Display.FontManager.Type.Title, 3, 0.0f);

      base.StartAction ();
      // Resetting the clock here gives each click phase its full duration.
      m_StateStartTime = Time.time;
      // Audio
      Audio.AudioManager.PlayClip2D("Std/Sound/Tack");
    }

    public void ShowPointingHand ()
    {
      Clear ();
      Texture2D handTex = (Texture2D)Resources.Load ("Std/Tex/Tuto/HandPoint");
      AddTexture (new Rect (m_ClickPos.x + m_TutoHandOffset.x, m_ClickPos.y + m_TutoHandOffset.y, handTex.width, handTex.height), handTex);

      base.StartAction();

      m_State = State.ShowPointingHand;
      m_StateStartTime = Time.time;
    }

    public override bool Update_LL()
    {
      // Affichage des étapes de la main qui clique.
      if (m_State == State.ShowClickingHand) {
        // For a single click the pointing hand is the final frame, so the hint ends here. With
        // double click it falls through, but the next check fails this frame because the clock was
        // just reset.
        if (Time.time > m_StateStartTime+m_ClickDuration) {
          ShowPointingHand();
          if (m_OptionDoubleClick == false)
            return false;
        }
      }

      if (m_State == State.ShowPointingHand) {
        if (Time.time > m_StateStartTime+m_BetweenClickDuration) {
          m_State = State.ShowClickingHand2;
          PrepareClickHand();
        }
      }

      // Reached only through the double-click path; it ends with the pointing hand left on screen.
      if (m_State == State.ShowClickingHand2) {
        if (Time.time > m_StateStartTime+m_ClickDuration2) {
          ShowPointingHand();
          return false;
        }
      }

      return true;
    }
  }
}
