/*
 * Moves the pupils from centre to the offset m_Pos, holds them there, and brings them back,
 * repeating. Subclasses set m_Pos after base Start; SetPos can set it too. The first Center lasts
 * 3 s. After that, Center and both glides last 0.5 s and the hold at m_Pos lasts 3 s, so later
 * cycles take 4.5 s. End recentres the pupils.
 */
using TalreLin.Geometry.Core.Elements.Characters.Behaviour;
using TalreLin.Geometry.Utilities;
using UnityEngine;

namespace TalreLin.Geometry.Core.Elements.Characters.Anim
{
    public class CharacterAnimLookPos : CharacterAnimBase
    {
        private readonly float m_EyeIdleDuration = 3;
        private readonly float m_EyeMovingDuration = 0.5f;

        private enum MvtState
        {
            Center = 0,
            CenterToPos,
            Pos,
            UpToCenter,
            NbStates
        }

        private MvtState m_CrtState;
        private float m_StartAnimTime;
        private float m_AnimDuration;
        private int m_NbMoveToCenter;
        /// <summary>
        /// Left at zero unless set, in which case the pupils never leave the centre; Start does not
        /// reset it.
        /// </summary>
        protected Vector2 m_Pos = Vector2.zero;

        /// <summary>
        /// For the subclasses shown here, a value set before Start is overwritten by their Start.
        /// </summary>
        public void SetPos(Vector2 _Pos)
        {
            m_Pos = _Pos;
        }

        public override void Start()
        {
            base.Start();

            m_StartAnimTime = Time.time;
            m_AnimDuration = m_EyeIdleDuration;
            m_CrtState = MvtState.Center;
            m_NbMoveToCenter = 0;
        }

        /// <summary>
        /// Recentres the pupils so the gaze does not stay off-centre after the animation ends.
        /// </summary>
        public override void End()
        {
            base.End();

            elementCharacter.SetPupilPos(Vector2.zero);
        }

        public override void Update()
        {
            if (m_IsFinished)
                return;

            float deltaTime = Time.time - m_StartAnimTime;

            if (deltaTime >= m_AnimDuration)
            {
                m_StartAnimTime = Time.time;
                deltaTime = 0;

                int nexStateInt = ((int)m_CrtState) + 1;
                if (nexStateInt == (int)MvtState.NbStates)
                    nexStateInt = (int)MvtState.Center;
                m_CrtState = (MvtState)nexStateInt;

                // Only the hold at m_Pos uses the 3 s length; every later phase, including Center,
                // uses 0.5 s.
                if (m_CrtState == MvtState.Pos)
                    m_AnimDuration = m_EyeIdleDuration;
                else
                    m_AnimDuration = m_EyeMovingDuration;

                if (m_CrtState == MvtState.Center)
                    m_NbMoveToCenter++;

                // While the count is 1, OnEyeMoveDone is sent at four phase changes, from the
                // first return to Center until the next one.
                if (m_NbMoveToCenter == 1)
                    elementCharacter.GetBehavior().SendEvent(new BehaviorEvent(BehaviorEvent.Name.OnEyeMoveDone));
            }

            float currDeltaTime = deltaTime;
            float deltaInterpol = 0;

            if (m_CrtState != MvtState.Center && m_CrtState != MvtState.Pos)
                deltaInterpol = InterpolationUtility.Interpol(InterpolationUtility.Equations.QuadEaseOut, currDeltaTime, 0.0f, 1.0f, m_AnimDuration);

            switch (m_CrtState)
            {
                case MvtState.Center:
                    elementCharacter.SetPupilPos(Vector2.zero);
                    break;

                case MvtState.CenterToPos:
                    // For example, with m_Pos (1,-1) and an eased value e, the pupil sits at
                    // (e,-e).
                    elementCharacter.SetPupilPos(m_Pos * deltaInterpol);
                    break;

                case MvtState.Pos:
                    elementCharacter.SetPupilPos(m_Pos);
                    break;

                case MvtState.UpToCenter:
                    elementCharacter.SetPupilPos(m_Pos * (1 - deltaInterpol));
                    break;
            }
        }
    }
}
