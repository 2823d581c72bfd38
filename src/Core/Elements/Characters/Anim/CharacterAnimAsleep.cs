/*
 * Plays the textures from the character's AnimAsleep resource folder in order over 0.333 seconds,
 * then holds the last frame for as long as the animation runs. Start loads the frames, clears the
 * pupil texture and sets the global scale to 0.8. Update keeps the pupil cleared and picks the eye
 * texture from elapsed time. End restores the default eye and pupil textures.
 */
using System.Collections.Generic;
using UnityEngine;
using TalreLin.Geometry.Utilities;

namespace TalreLin.Geometry.Core.Elements.Characters.Anim
{
			
	public class CharacterAnimAsleep : CharacterAnimBase
	{
		private enum MvtState
		{
			StartAsleep,
			Asleep,
		}

		private MvtState 	m_CrtState;

		private readonly float   m_AnimDuration = 0.333f;

		private float 		m_StartAnimTime;
		
		private int 		m_NbFrames;

		private	List<Texture2D>	m_LTex;
		
		private bool		m_FirstUpdate = false;

		public override void Start()
		{
			base.Start();

			m_StartAnimTime = Time.time;

			m_CrtState = MvtState.StartAsleep;
						
			//load anim sprites
			elementCharacter.SetCrtTexPupil( null );
			var texAnimAsleep = Resources.LoadAll<Texture2D>( elementCharacter.GetAssetPath() + "AnimAsleep");

			m_LTex = new List<Texture2D>( texAnimAsleep );

			m_NbFrames = m_LTex.Count;
			
			elementCharacter.SetGlobalScale( new Vector2( 0.8f, 0.8f ) );
		}

		public override void End()
		{
			base.End();

			elementCharacter.SetDefaultTexEye();
			elementCharacter.SetDefaultTexPupil();
		}

		public override void Update ()
		{
			// m_FirstUpdate is never cleared, so this extra 0.8 scale is applied only on the first
			// Update of this instance, not on every Start.
			if(!m_FirstUpdate)
			{
				m_FirstUpdate = true;
				elementCharacter.SetGlobalScale( new Vector2( 0.8f, 0.8f ) );
			}
			
			if( elementCharacter.GetCrtTexPupil() != null )
			{
				elementCharacter.SetCrtTexPupil( null );
			}

			if( m_IsFinished ) return;

			float uptime = Time.time - m_StartAnimTime;

			// When 0.333 s pass, the clock restarts and StartAsleep moves to Asleep; in Asleep,
			// later rollovers only reset the clock.
			if( uptime >= m_AnimDuration )
			{
				m_StartAnimTime = Time.time;
				uptime = 0;

				if( m_CrtState == MvtState.StartAsleep )
				{
					m_CrtState = MvtState.Asleep;
				}
			}

			switch( m_CrtState )
			{
				case MvtState.StartAsleep:
				
					float x = uptime;
					// Elapsed time becomes a frame index. The range passed is 0 to m_NbFrames - 1
					// over m_AnimDuration, then rounded, so with 10 frames the index climbs from 0
					// toward 9.
					int   y = Mathf.RoundToInt( InterpolationUtility.Interpol( InterpolationUtility.Equations.Linear, x, 0, m_NbFrames - 1, m_AnimDuration ) );
					
					elementCharacter.SetCrtTexEye( m_LTex[y] );
				break;
				
				case MvtState.Asleep:

					elementCharacter.SetCrtTexEye( m_LTex[m_NbFrames - 1] );

				break;
			}
		}
	}
}
