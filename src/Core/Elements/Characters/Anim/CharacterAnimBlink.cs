/*
 * Plays a blink on the character's eyes using the AnimAsleep texture sequence. It runs 0.2 seconds
 * forward through the frames, then 0.2 seconds back, and then sends OnEyeMoveDone to the
 * behaviour. Start recentres the pupil, clears the pupil texture and reloads the frames each time
 * it runs; End restores the default eye and pupil textures.
 */
using System.Collections.Generic;
using UnityEngine;
using TalreLin.Geometry.Core.Elements.Characters.Behaviour;
using TalreLin.Geometry.Utilities;

namespace TalreLin.Geometry.Core.Elements.Characters.Anim
{
	public class CharacterAnimBlink : CharacterAnimBase
	{
		private enum MvtState
		{
			BlinkIn,
			BlinkOut,
		}

		private MvtState 	m_CrtState;

		private readonly float   m_AnimDuration = 0.2f;

		private float 		m_StartAnimTime;
		
		private int 		m_NbFrames;

		private	List<Texture2D>	m_LTex;

		public override void Start()
		{
			base.Start();

			m_StartAnimTime = Time.time;

			m_CrtState = MvtState.BlinkIn;
			
			elementCharacter.SetPupilPos( Vector2.zero );
						
			//load anim sprites
			elementCharacter.SetCrtTexPupil( null );
			
			var texAnimAsleep = Resources.LoadAll<Texture2D>( elementCharacter.GetAssetPath() + "AnimAsleep");
      
			// An empty result is only logged, and loading continues with an empty list.
			if (texAnimAsleep.Length == 0 )
			{
				Debug.LogWarning("couldn't load anim textures at "+ elementCharacter.GetAssetPath() + "AnimAsleep");
			}
			
			m_LTex = new List<Texture2D>( texAnimAsleep );

			m_NbFrames = m_LTex.Count;
		}

		public override void End()
		{
			base.End();

			elementCharacter.SetDefaultTexEye();
			elementCharacter.SetDefaultTexPupil();
		}

		public override void Update()
		{
			if( m_IsFinished ) return;

			float uptime = Time.time - m_StartAnimTime;

			if( uptime >= m_AnimDuration )
			{
				m_StartAnimTime = Time.time;
				uptime = 0;

				// After BlinkIn the clock restarts for BlinkOut. After BlinkOut the event is sent
				// and Update returns without setting a texture, which leaves the last frame shown
				// until the state's callback reacts.
				if( m_CrtState == MvtState.BlinkIn )
				{
					m_CrtState = MvtState.BlinkOut;
				}
				else
				{
					elementCharacter.GetBehavior().SendEvent( new BehaviorEvent( BehaviorEvent.Name.OnEyeMoveDone ) );
					return;
				}
			}

			float timeInterpol = uptime;

			// One index is computed for both phases; BlinkOut reads it mirrored.
			int tex = Mathf.RoundToInt ( InterpolationUtility.Interpol( InterpolationUtility.Equations.Linear, timeInterpol, 0, m_NbFrames - 1, m_AnimDuration ) );
			
			switch( m_CrtState )
			{
				case MvtState.BlinkIn:

					elementCharacter.SetCrtTexEye( m_LTex[tex] );
				
					break;

				case MvtState.BlinkOut:

					// With 6 frames, tex 0 shows frame 5 and tex 5 shows frame 0, so the sequence
					// plays in reverse.
					elementCharacter.SetCrtTexEye( m_LTex[ m_NbFrames -1 - tex] );

				break;
			}
		}
	}
}
