/*
 * Moves the pupils through a repeating cycle: centre, glide right, hold right, glide back, glide
 * left, hold left, glide back. Centre lasts 3 s and every other phase lasts 0.5 s, so a full cycle
 * takes 6 s. Update advances the phase when its time runs out and restarts the timer. In glide
 * phases it places the pupil by a 0 to 1 quadratic ease-out; in hold phases it uses fixed
 * positions.
 */
using TalreLin.Geometry.Core.Elements.Characters.Behaviour;
using TalreLin.Geometry.Utilities;
using UnityEngine;

namespace TalreLin.Geometry.Core.Elements.Characters.Anim
{
    public class CharacterAnimLookLeftAndRight : CharacterAnimBase
    {
        private readonly float m_EyeIdleDuration = 3;
        private readonly float m_EyeMovingDuration = 0.5f;

        /// <summary>
        /// Phases follow declaration order; the next phase is the current value plus one, wrapping
        /// from NbStates back to Center.
        /// </summary>
        private enum MvtState
        {
            Center = 0,
            CenterToRight,
            Right,
            RightToCenter,
            CenterToLeft,
            Left,
            LeftToCenter,
            NbStates
        }

        private MvtState m_CrtState;

        private float m_StartAnimTime;
        private float m_AnimDuration;
        private bool m_IsMovingRight = true;
        /// <summary>
        /// Counts entries into Center since Start; the Center phase at Start is not counted.
        /// </summary>
        int m_NbMoveToCenter;

        public override void Start()
        {
            m_StartAnimTime = Time.time;

            m_AnimDuration = m_EyeIdleDuration;
            m_IsMovingRight = true;
            m_CrtState = MvtState.Center;

            m_NbMoveToCenter = 0;
        }

        public override void Update()
        {
            float deltaTime = Time.time - m_StartAnimTime;

            // Any time over the phase length is dropped, because the next phase starts from 0.
            if (deltaTime >= m_AnimDuration)
            {
                m_StartAnimTime = Time.time;
                deltaTime = 0;

                m_IsMovingRight = !m_IsMovingRight;

                int nexStateInt = ((int)m_CrtState) + 1;
                if (nexStateInt == (int)MvtState.NbStates)
                    nexStateInt = (int)MvtState.Center;
                m_CrtState = (MvtState)nexStateInt;

                // The count becomes 1 on the first return to Center. While it stays 1, every phase
                // change sends OnEyeMoveDone, seven times in all, until the next Center raises it
                // to 2.
                if (m_CrtState == MvtState.Center)
                {
                    m_AnimDuration = m_EyeIdleDuration;
                    m_NbMoveToCenter++;
                }
                else
                    m_AnimDuration = m_EyeMovingDuration;

                // If it's the first time the character moves to the center
                if (m_NbMoveToCenter == 1)
                    elementCharacter.GetBehavior().SendEvent(new BehaviorEvent(BehaviorEvent.Name.OnEyeMoveDone));
            }

            float currDeltaTime = deltaTime;
            float deltaInterpol = 0;

            // Only glide phases use the eased value; RightToCenter, for example, starts at x = 1
            // and reaches 0 when the eased value reaches 1.
            if (m_CrtState != MvtState.Center &&
                m_CrtState != MvtState.Right &&
                m_CrtState != MvtState.Left)
                deltaInterpol = InterpolationUtility.Interpol(InterpolationUtility.Equations.QuadEaseOut, currDeltaTime, 0.0f, 1.0f, m_AnimDuration);

            switch (m_CrtState)
            {
                case MvtState.Center:
                    elementCharacter.SetPupilPos(Vector2.zero);
                    break;

                case MvtState.CenterToRight:
                    elementCharacter.SetPupilPos(new Vector2(deltaInterpol, 0));
                    break;

                case MvtState.Right:
                    elementCharacter.SetPupilPos(new Vector2(1, 0));
                    break;

                case MvtState.RightToCenter:
                    elementCharacter.SetPupilPos(new Vector2(1 - deltaInterpol, 0));
                    break;

                case MvtState.CenterToLeft:
                    elementCharacter.SetPupilPos(new Vector2(-deltaInterpol, 0));
                    break;

                case MvtState.Left:
                    elementCharacter.SetPupilPos(new Vector2(-1, 0));
                    break;

                case MvtState.LeftToCenter:
                    elementCharacter.SetPupilPos(new Vector2(-1 + deltaInterpol, 0));
                    break;
            }
        }
    }
}
