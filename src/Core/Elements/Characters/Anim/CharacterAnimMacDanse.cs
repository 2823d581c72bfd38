/*
 * Makes the character pulse in a squash-and-stretch dance around a base scale of 2. A ping-pong
 * timer over 0.4 s drives a quadratic ease-in-out offset between 0 and 0.5. The offset is added to
 * the width and subtracted from the height, so one grows as the other shrinks.
 */
using TalreLin.Geometry.Utilities;
using UnityEngine;

namespace TalreLin.Geometry.Core.Elements.Characters.Anim
{
    public class CharacterAnimMacDanse : CharacterAnimBase
    {
        private readonly float m_MaxDanceScale = 1.5f;
        private readonly float m_GrowScale = 2f;
        private readonly float m_AnimDuration = 0.4f;
        private float m_StartAnimTime = 0;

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
            if (m_IsFinished)
                return;

            // PingPong rises from 0 to 0.4 and falls back, so one full beat lasts 0.8 s.
            float deltaTime = Mathf.PingPong(Time.time - m_StartAnimTime, m_AnimDuration);
            float remainingAmplitude = m_MaxDanceScale - 1.0f;
            float anim = InterpolationUtility.Interpol(InterpolationUtility.Equations.QuadEaseInOut, deltaTime, 0, remainingAmplitude, m_AnimDuration);

            // At the peak the offset is 0.5, giving a scale of (2.5, 1.5); at the start the scale
            // is (2, 2).
            float animEnd = m_GrowScale + anim;
            float animEnd2 = m_GrowScale - anim;
            elementCharacter.SetGlobalScale(new Vector2(animEnd, animEnd2));
        }
    }
}
