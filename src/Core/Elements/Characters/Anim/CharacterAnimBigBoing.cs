/*
 * Pulses the character's global and eye scale over one second. The first half bounces up from 1
 * toward 1.3 and the second half bounces back down, with the pupil recentred each frame. When the
 * second is up, it sends OnBoingFinished to the behaviour, and End resets both scales to 1.
 */
using TalreLin.Geometry.Core.Elements.Characters.Behaviour;
using TalreLin.Geometry.Utilities;
using UnityEngine;

namespace TalreLin.Geometry.Core.Elements.Characters.Anim
{
	public class CharacterAnimBigBoing : CharacterAnimBase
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

			// No return follows the event, so it is sent again on every Update until End sets
			// m_IsFinished, and the scale keeps being computed meanwhile.
			if( uptime >= m_AnimDuration )
			{
				elementCharacter.GetBehavior().SendEvent( new BehaviorEvent( BehaviorEvent.Name.OnBoingFinished ) );
			}
            		
			float timeInterpol = uptime;
			// Each half restarts the interpolation clock. At uptime 0.7, timeInterpol is 0.7 - 0.5
			// = 0.2, measured against a half duration of 0.5.
			if( uptime >= m_AnimDuration / 2.0f )
			{
				timeInterpol = uptime - m_AnimDuration / 2.0f;
			}
            		
			float scaleCoef = m_MaxScale - m_MinScale;
			
			float  finalScaleCoef = InterpolationUtility.Interpol( InterpolationUtility.Equations.BounceEaseOut, timeInterpol, 0, scaleCoef, m_AnimDuration / 2 );
           		float  gScale = m_MinScale + finalScaleCoef;
           		
           		if( uptime >= m_AnimDuration / 2.0f )
           		{
           			// The second half mirrors the first: with scaleCoef 0.3 the scale starts from
           			// 1.3 and the interpolated amount is subtracted from it.
           			gScale = m_MaxScale - finalScaleCoef;
           		}
            		
           		elementCharacter.SetGlobalScale( new Vector2( gScale, gScale ) );
           		elementCharacter.SetEyeScale( new Vector2( gScale, gScale ) );

           		elementCharacter.SetPupilPos( Vector2.zero );
		}

		public override void End()
		{
			base.End();
			
			elementCharacter.SetGlobalScale( Vector2.one );
			elementCharacter.SetEyeScale( Vector2.one );
		}


		private readonly float 	m_MaxScale = 1.3f;
		private readonly float 	m_MinScale = 1f;
		private readonly float  m_AnimDuration = 1.0f;
		private float			m_StartAnimTime;
		
	}
}
