/*
 * Grows the character from scale 1.0 to 1.2 over half a second with a quadratic ease-out, then
 * holds that scale. Start records the start time. Each Update clamps the elapsed time, applies one
 * factor to both the body and the eyes, and recentres the pupils.
 */
using TalreLin.Geometry.Utilities;
using UnityEngine;

namespace TalreLin.Geometry.Core.Elements.Characters.Anim
{
    public class CharacterAnimGrow : CharacterAnimBase
    {
        private readonly float m_MaxScale = 1.2f;
        private readonly float m_MinScale = 1.0f;
        private readonly float m_AnimDuration = 0.5f;
        private float m_StartAnimTime = 0;

        public override void Start()
        {
            base.Start();

            m_StartAnimTime = Time.time;
        }

        public override void Update()
        {
            float deltaTime = Time.time - m_StartAnimTime;

            // Clamping keeps the scale at 1.0 + 0.2 = 1.2 once 0.5 s have passed.
            if (deltaTime >= m_AnimDuration)
                deltaTime = m_AnimDuration;

            float remainingAmplitude = m_MaxScale - m_MinScale;
            float anim = InterpolationUtility.Interpol(InterpolationUtility.Equations.QuadEaseOut, deltaTime, 0, remainingAmplitude, m_AnimDuration);

            float animEnd = m_MinScale + anim;
            elementCharacter.SetGlobalScale(new Vector2(animEnd, animEnd));
            elementCharacter.SetEyeScale(new Vector2(animEnd, animEnd));
            elementCharacter.SetPupilPos(Vector2.zero);
        }
    }
}
