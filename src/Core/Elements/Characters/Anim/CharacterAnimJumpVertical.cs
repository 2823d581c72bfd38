/*
 * Plays one randomized hop from the character's current centre. Start draws the square root of the
 * height uniformly between √5 and √80 and then squares it, which favours low jumps. It scales the
 * sideways drift, up to ±10, by height / 80 and sets the duration to √height / 15. Update moves
 * the character along an up-and-down arc while drifting sideways. Once the duration has elapsed,
 * it places the character at the landing point and sends OnJumpMoveDone.
 */
using TalreLin.Geometry.Core.Elements.Characters.Behaviour;
using TalreLin.Geometry.Utilities;
using UnityEngine;

namespace TalreLin.Geometry.Core.Elements.Characters.Anim
{
    public class CharacterAnimJumpVertical : CharacterAnimBase
    {
        private readonly float m_JumpHeightMin = 5;
        private readonly float m_JumpHeightMax = 80;
        private readonly float m_JumpWidthMax = 10;

        private float m_JumpDuration = 0.5f;
        private float m_JumpHeight = 100;
        private float m_JumpWidth = 100;
        private Vector2 m_StartPos = Vector2.zero;
        private float m_StartAnimTime = 0;
        private bool m_IsStarted;

        public override void End()
        {
            base.End();

            // Clearing the flag stops Update until the next Start.
            m_IsStarted = false;
        }

        public override void Start()
        {
            base.Start();

            m_StartAnimTime = Time.time;
            m_StartPos = m_Behavior.GetCharacter().GetCenter();
            // For example, a height of 64 gives a duration of 8 / 15 ≈ 0.53 s and a drift of at
            // most ±8.
            m_JumpHeight = UnityEngine.Random.Range(Mathf.Sqrt(m_JumpHeightMin), Mathf.Sqrt(m_JumpHeightMax));
            m_JumpHeight *= m_JumpHeight;
            m_JumpWidth = UnityEngine.Random.Range(-m_JumpWidthMax, m_JumpWidthMax) * m_JumpHeight / m_JumpHeightMax;
            m_JumpDuration = Mathf.Sqrt(m_JumpHeight) / 15;

            m_IsStarted = true;
        }

        public override void Update()
        {
            // Waits for Start and initialization, and stops once the animation has finished.
            if (m_IsFinished || !m_IsInitialized || !m_IsStarted)
                return;

            float deltaTime = Time.time - m_StartAnimTime;

            if (deltaTime < m_JumpDuration)
            {
                // PingPong over half the duration rises and then falls back to 0, so the height
                // returns to 0 at landing.
                float timePingPong = Mathf.PingPong(deltaTime, m_JumpDuration / 2);

                float y = InterpolationUtility.Interpol((deltaTime < m_JumpDuration) ? InterpolationUtility.Equations.QuadEaseOut : InterpolationUtility.Equations.QuadEaseIn, timePingPong, 0, m_JumpHeight, m_JumpDuration / 2);
                float x = InterpolationUtility.Interpol(InterpolationUtility.Equations.QuadEaseInOut, deltaTime, 0, m_JumpWidth, m_JumpDuration);

                // The height is subtracted, so the jump moves toward negative y.
                Vector2 addPos = new Vector2(x, -y);
                Vector2 newPos = m_StartPos + addPos;
                elementCharacter.SetPosition(newPos);
            }
            else
            {
                elementCharacter.SetPosition(m_StartPos + new Vector2(m_JumpWidth, 0));
                elementCharacter.GetBehavior().SendEvent(new BehaviorEvent(BehaviorEvent.Name.OnJumpMoveDone));
            }
        }
    }
}
