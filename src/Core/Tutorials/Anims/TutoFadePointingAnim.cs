/*
 * Shows a hand or mouse texture at m_StartPos that fades between two alpha values after an
 * optional delay. The constructor picks fade-out or fade-in. The caller then sets m_HandState,
 * m_StartPos and m_WaitBeforeFadeDuration before StartAction, because PrepareFadeHand reads them
 * there. Update_LL clears the textures once the delay plus the fade has elapsed, and takes its
 * return value from the base update.
 */
using UnityEngine;
using TalreLin.Geometry.Display;

namespace TalreLin.Geometry.Core.Tutorials.Anims
{
  public class TutoFadePointingAnim : TutoShowTexture
  {
    enum State
    {
      ShowPointingHand,
      StartFadePointingHand,
      StopFadePointingHand
    };
    State m_State;
	float m_StateStartTime;


	/// Variables IN : il faut passer en paramètre
	// Position : début
    public Vector2 m_StartPos = Vector2.zero;
	
	// Durée du fading
	public float m_FadeDuration    = 0.5f;
	// Durée avant le fading
	public float m_WaitBeforeFadeDuration = 0.0f;
	
	// Alpha de départ (préciser la valeur FadeOut : 1 alpha vers 0  or FadeIn: 0 alpha vers 1 )
	public HandState m_HandState ;
	public float m_StartAlpha = 1.0f;
	public float m_EndAlpha = 0.0f;

	// Private : Durée totale de l'animation
	float m_TotalDuration = 0.0f;
	
	
    /// <summary>
    /// Fade-out runs alpha 1 to 0 over 0.5s, and fade-in runs 0 to 1 over 0.15s. The body runs
    /// after the field initializers, so its values win.
    /// </summary>
    public TutoFadePointingAnim (bool _FadeOut = true)
    {
		if (_FadeOut) {
			m_StartAlpha = 1.0f;
          	m_EndAlpha = 0.0f;
		} else {
			m_StartAlpha = 0.0f;
			m_EndAlpha = 1.0f;
			m_FadeDuration = 0.15f;
			
		}
    }

    public override void StartAction()
    {
      Clear ();
      base.StartAction ();
      PrepareFadeHand ();
    }
		
	public void  PrepareFadeHand ()
    {
      Clear ();
		
		string fileName = "Std/Tex/Tuto/HandPoint";
		// Any state not listed keeps the pointing-hand texture.
		switch ( m_HandState )
		{
		case HandState.Point:
		fileName = "Std/Tex/Tuto/HandPoint";
		break;
		case HandState.Click:
		fileName = "Std/Tex/Tuto/HandClick";
		break;
		case HandState.PinchIn:
		fileName = "Std/Tex/Tuto/MouseScroll1";
		break;
		case HandState.PinchOut:
		fileName = "Std/Tex/Tuto/MouseScroll2";
		break;
		case HandState.TranslateStart:
		fileName = "Std/Tex/Tuto/RightClickOff";
		break;
		case HandState.TranslateMove:
		fileName = "Std/Tex/Tuto/RightClickOn";
		break;
		}
		
      Texture2D handTex = (Texture2D)Resources.Load (fileName);
		
		AddTexture (new Rect (m_StartPos.x + m_TutoHandOffset.x, m_StartPos.y + m_TutoHandOffset.y, handTex.width, handTex.height), m_StartAlpha, m_EndAlpha, m_FadeDuration, handTex, 0, m_WaitBeforeFadeDuration);
      	
		// Time until StopFade. For example, a fade-in with a 0.5s wait lasts 0.15 + 0.5 = 0.65s.
		m_TotalDuration = m_FadeDuration + m_WaitBeforeFadeDuration;


      base.StartAction ();

      m_State = State.StartFadePointingHand;
      m_StateStartTime = Time.time;
    }

    public void StopFade ()
    {
      Clear ();

      base.StartAction ();

      m_State = State.StopFadePointingHand;
      m_StateStartTime = Time.time;
    }

    public override bool Update_LL()
    {
      switch (m_State) {

      case State.StartFadePointingHand:
        // After the delay and fade, the texture is cleared, and the StopFadePointingHand state
        // does nothing more.
        if (Time.time > m_StateStartTime + m_TotalDuration)
        {
          StopFade();
        }
          break;

      case State.StopFadePointingHand:
        break;
      }
      
      return base.Update_LL ();
    }
  }
}
