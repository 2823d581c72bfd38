/*
 * Squashes and stretches the character for as long as it runs. The x scale is 1.3 plus, and the y
 * scale 1.3 minus, an eased amount of up to 0.06, so the two axes stay balanced around 1.3. It
 * never sends an event.
 */
using TalreLin.Geometry.Core.Elements.Characters.Behaviour;
using TalreLin.Geometry.Utilities;
using UnityEngine;


namespace TalreLin.Geometry.Core.Elements.Characters.Anim
{
	public class CharacterAnimBreath : CharacterAnimBase
	{
		public override void Start()
		{
			base.Start();
			
			m_StartAnimTime = Time.time;
		}
		
		public override void End()
		{
			base.End();	
    	}

		public override void Update()
		{
			if( m_IsFinished ) return;
			
			float uptime = Time.time - m_StartAnimTime;

            // Mathf.PingPong folds elapsed time into 0..0.6 and back, so uptime 0.9 gives time
            // 0.3; one full squash-and-stretch cycle lasts 1.2 seconds.
            float time = Mathf.PingPong(uptime, m_AnimDuration);
            float scaleCoef = m_MaxDanceScale - 1f;
			
			float finalScaleCoef = InterpolationUtility.Interpol( InterpolationUtility.Equations.QuadEaseInOut, time, 0, scaleCoef, m_AnimDuration );
           	float xScale = m_GrowScale + finalScaleCoef;
           	float yScale = m_GrowScale - finalScaleCoef;
            		
            elementCharacter.SetGlobalScale( new Vector2( xScale, yScale ) );
		}


		private readonly float 	m_MaxDanceScale = 1.06f;
		private readonly float 	m_GrowScale = 1.3f; 
		
		private readonly float  m_AnimDuration = 0.6f;
		private float			m_StartAnimTime;
	}
}
