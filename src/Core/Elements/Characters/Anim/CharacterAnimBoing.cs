/*
 * Runs the same two-half bounce pulse as the one-second variant, but smaller and quicker. Global
 * and eye scale bounce from 1 toward 1.1 over 0.333 seconds and back over the next 0.333, the
 * pupil is recentred each frame, and OnBoingFinished is sent on every Update once 0.666 seconds
 * have passed. There is no End override, so ending leaves the last computed scale in place.
 */
using TalreLin.Geometry.Core.Elements.Characters.Behaviour;
using TalreLin.Geometry.Utilities;
using UnityEngine;

namespace TalreLin.Geometry.Core.Elements.Characters.Anim
{
	public class CharacterAnimBoing  : CharacterAnimBase
	{
		public override void Start()
		{
			base.Start();
			
			m_StartAnimTime = Time.time;
		}

		public override void Update()
		{
			if( m_IsFinished ) return;
			
			float uptime = Time.time - m_StartAnimTime;

			if( uptime >= m_AnimDuration )
			{
				elementCharacter.GetBehavior().SendEvent( new BehaviorEvent( BehaviorEvent.Name.OnBoingFinished ) );
			}
			
			float timeInterpol = uptime;
			
			// At uptime 0.5 the second half is active and timeInterpol is 0.5 - 0.333 = 0.167.
			if( uptime >= m_AnimDuration / 2.0f )
			{
				timeInterpol = uptime - m_AnimDuration / 2.0f;
			}
			
			float scaleCoef = m_MaxScale - m_MinScale;
			
			float  finalScaleCoef = InterpolationUtility.Interpol( InterpolationUtility.Equations.BounceEaseOut, timeInterpol, 0, scaleCoef, m_AnimDuration / 2 );
			float  gScale = m_MinScale + finalScaleCoef;
			
			if( uptime >= m_AnimDuration / 2.0f )
			{
				gScale = m_MaxScale - finalScaleCoef;
			}
			
			elementCharacter.SetGlobalScale( new Vector2( gScale , gScale ) );
			elementCharacter.SetEyeScale( new Vector2( gScale, gScale ) );
			
			elementCharacter.SetPupilPos( Vector2.zero );
		}


		private readonly float 	m_MaxScale = 1.1f;
		private readonly float 	m_MinScale = 1f;
		private readonly float  m_AnimDuration = 0.666f;
		private float			m_StartAnimTime;
	}
}
