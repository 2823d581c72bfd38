/*
 * Jumps the character from its current centre to a target position passed as the first Start
 * parameter. Start records the start point, the distances and the start and end body scales, and
 * plays a random voice clip. For 0.8 seconds, Update moves the character along an eased path with
 * a 200-unit arc and changes its body scale linearly. It then snaps the character to the target
 * and sends OnStartJumpWin, which Init maps to JumpWin. The breath animation runs alongside the
 * whole time.
 */
using System.Collections;
using TalreLin.Geometry.Core.Elements.Characters.Anim;
using TalreLin.Geometry.Display;
using UnityEngine;
using TalreLin.Geometry.Audio;
using TalreLin.Geometry.Utilities;

namespace TalreLin.Geometry.Core.Elements.Characters.Behaviour
{
	public class CharacterBehaviourStateJumpToPos : CharacterBehaviourState
	{
		public CharacterBehaviourStateJumpToPos()
		{
			m_MainAnim = new CharacterAnimBreath();
		}

		public override void Init(CharacterBehaviour _Behavior)
		{
			base.Init(_Behavior);

			AddTransition(BehaviorEvent.Name.OnStartJumpWin, CharacterBehaviour.StateName.JumpWin);
		}

		public override void Start(ArrayList _Params)
		{
			base.Start(_Params);

			m_StartPos = m_Behavior.GetCharacter().GetCenter();
			
			// Precondition: _Params must be non-null and hold a Vector2 first; otherwise the
			// unboxing cast throws.
			m_JumpPos 	= (Vector2)m_Params[0];
			 
			m_StartAnimTime = Time.time;

			m_JumpDistX = m_JumpPos.x - m_StartPos.x;
			m_JumpDistY = m_JumpPos.y - m_StartPos.y;

			m_StartScale = m_Behavior.GetCharacter().GetGlobalScale();
			
			// The end scale ties body width to a fifteenth of the screen width. With a screen
			// width of 1920 and a body width of 128, coef is 1920 / 128 / 15 = 1.
			float coef = ScreenManager.ScreenStandard.width / m_Behavior.GetCharacter().m_RBody.width / 15;
			
			m_EndScale = new Vector2( coef, coef );
			
			// Integer Random.Range excludes Length, so any of the six names can be picked.
			string voiceName = m_AVoices[Random.Range( 0, m_AVoices.Length )];
			
			AudioManager.PlayClip2D( "Sounds/Voices/" + voiceName, 0.4f, false );

		}

		public override void Update()
		{
			base.Update();

			float uptime = Time.time - m_StartAnimTime;

			if( uptime < m_JumpDuration )
			{
				// While uptime < 0.8, PingPong over 0.8 returns uptime unchanged, so x and y go
				// straight from start to target.
				float x = Mathf.PingPong( uptime, m_JumpDuration );
				float y = Mathf.PingPong( uptime, m_JumpDuration );
				// z rises for the first 0.4 s and falls over the next 0.4 s. At uptime 0.6, z is
				// 0.2, so the arc is at the same height as at 0.2.
				float z = Mathf.PingPong( uptime, m_JumpDuration / 2f );

				Vector2 bodyScale = Vector2.Lerp ( m_StartScale, m_EndScale, uptime / m_JumpDuration );

				float distX = InterpolationUtility.Interpol( InterpolationUtility.Equations.QuadEaseInOut, x, 0, m_JumpDistX, m_JumpDuration );
				float distY = InterpolationUtility.Interpol( InterpolationUtility.Equations.QuadEaseInOut, y, 0, m_JumpDistY, m_JumpDuration );
				float distZ = InterpolationUtility.Interpol( InterpolationUtility.Equations.QuadEaseInOut, z, 0, m_JumpHeight, m_JumpDuration / 2 );

				// The arc amount is subtracted from the y distance, so the lift is applied toward
				// negative y.
				Vector2 jumpDist = new Vector2( distX, distY - distZ + 10 );

				m_MovePos = m_StartPos + jumpDist;

				m_Behavior.GetCharacter().SetPosition( m_MovePos );
				m_Behavior.GetCharacter().SetBodyScale( bodyScale );
			}
			else
			{
				m_Behavior.GetCharacter().SetBodyScale( m_EndScale );
				m_Behavior.GetCharacter().SetPosition( m_JumpPos );

				// This state is current, so its transition takes the character to JumpWin with
				// null params.
				m_Behavior.SendEvent( new BehaviorEvent( BehaviorEvent.Name.OnStartJumpWin ) );
			}
		}

		private void OnJumpMoveDone( ArrayList _Params )
		{
		}

		private readonly float 	m_JumpHeight 	= 200;
		private readonly float 	m_JumpDuration 	= 0.8f;

		private Vector2			m_StartPos = Vector2.zero;
		private Vector2			m_JumpPos = Vector2.zero;
		private Vector2			m_MovePos = Vector2.zero;

		private float			m_JumpDistX;
		private float 			m_JumpDistY;
		
		private Vector2			m_StartScale = Vector2.zero;
		private Vector2			m_EndScale = Vector2.one;

		private float			m_StartAnimTime;
		
		private readonly string[]	m_AVoices = new string[] { "hoho", "hololobeu", "weeee", "weeee2", "yepee", "yupe" };
	}
}
