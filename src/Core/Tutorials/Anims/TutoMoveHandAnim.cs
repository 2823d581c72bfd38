/*
 * Plays a tutorial cue in which a hand or mouse icon moves along a straight line or a circular
 * arc. An optional translucent card can follow the same path, and an optional swipe trail can be
 * drawn behind the icon. PrepareAction picks the icon from m_HandState, queues the card and icon
 * through the base class's AddTexture methods, and then lets base.PrepareAction turn them into
 * actions. The trail is started there at the icon's position, fed a new point on every Update_LL,
 * and ended in EndAction unless m_KeepCreatedSwipeTrail keeps it open.
 */
using TalreLin.Geometry.Core.Display;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Display;
using TalreLin.Geometry.Input;
using TalreLin.Geometry.Utilities;
using UnityEngine;

namespace TalreLin.Geometry.Core.Tutorials.Anims
{
    public class TutoMoveHandAnim : TutoShowTexture
    {
        private Vector2 m_SwipeTrailOffset = new Vector2(32, 32);

        public HandState m_HandState;
        public Vector2 m_StartPos = Vector2.zero;
        public Vector2 m_EndPos = Vector2.zero;
        public Vector2 m_CenterPos = Vector2.zero;
        public float m_CircleRadius;
        public float m_CircleAngle = Mathf.PI;
        public float m_StartAngle;
        public float m_IdlePhase1Duration;
        public float m_MvtPhase2Duration = 1;
        public float m_IdlePhase3Duration;
        public Vector2 m_TexOffsetPos = Vector2.zero;
        public Texture2D m_TexCard;
        public bool m_HasSwipeTrail;
        public bool m_KeepCreatedSwipeTrail;
        public SwipeTrail m_SwipeTrail;

        public TutoMoveHandAnim()
        {
        }

        public override void PrepareAction()
        {
            // The point icon is the fallback for any state not listed in the switch.
            var handTex = "Std/Tex/Tuto/HandPoint";

            switch (m_HandState)
            {
                case HandState.Point:
                    handTex = "Std/Tex/Tuto/HandPoint";
                    break;
                case HandState.Drag:
                    handTex = "Std/Tex/Tuto/HandDrag";
                    break;
                case HandState.Click:
                    handTex = "Std/Tex/Tuto/HandClick";
                    break;
                case HandState.PinchIn:
                    handTex = "Std/Tex/Tuto/MouseScroll1";
                    break;
                case HandState.PinchOut:
                    handTex = "Std/Tex/Tuto/MouseScroll2";
                    break;
                case HandState.TranslateStart:
                    handTex = "Std/Tex/Tuto/RightClickOff";
                    break;
                case HandState.TranslateMove:
                    handTex = "Std/Tex/Tuto/RightClickOn";
                    break;
            }

            var handTexture = (Texture2D) Resources.Load(handTex);

            // Empties earlier queued items and actions so that repeated preparation does not stack
            // textures.
            Clear();

            if (m_TexCard != null)
            {
                AddTexture(m_StartPos + m_TexOffsetPos, m_EndPos + m_TexOffsetPos, m_MvtPhase2Duration, m_TexCard, 0f, m_IdlePhase1Duration, m_IdlePhase3Duration);
                // Alpha stays near 0.3 throughout. Because the two values differ, a card whose
                // start and end positions match still takes the fade branch of
                // PrepareActionTexture rather than the static one, unless circle motion is on.
                var card = (m_LTexture[m_LTexture.Count - 1]);
                card.m_StartAlpha = 0.3f;
                card.m_EndAlpha = 0.31f;
            }

            // A nonzero radius sets the base class's m_IsCircleMotion, which switches every queued
            // texture, the card included, to the circular action. Only the icon positions receive
            // m_TutoHandOffset.
            if (m_CircleRadius != 0.0f)
            {
                AddTextureMoveCircle(m_StartPos + m_TutoHandOffset, m_EndPos + m_TutoHandOffset, m_CenterPos + m_TutoHandOffset,
                                     m_CircleRadius, m_CircleAngle, m_StartAngle, m_MvtPhase2Duration,
                                     handTexture, 0f, m_IdlePhase1Duration, m_IdlePhase3Duration);
            }
            else
            {
                AddTexture(m_StartPos + m_TutoHandOffset, m_EndPos + m_TutoHandOffset, m_MvtPhase2Duration, handTexture,
                                     0f, m_IdlePhase1Duration, m_IdlePhase3Duration);
            }

            // The icon is queued after the card, so after this call m_CurrentActionShowTexture is
            // the icon's action and the trail follows the icon.
            base.PrepareAction();

            if (m_HasSwipeTrail)
            {
                var startPos = m_CurrentActionShowTexture.m_Pos + m_SwipeTrailOffset;

                // With m_KeepCreatedSwipeTrail set, an existing trail is reused and keeps growing
                // across calls instead of being replaced.
                if (m_SwipeTrail == null || !m_KeepCreatedSwipeTrail)
                {
                    m_SwipeTrail = new SwipeTrail(12);
                    m_SwipeTrail.DragStart(global::TalreLin.Geometry.Utilities.GUIUtility.AdaptToScreen(startPos, false), false);
                }
            }
        }

        public override bool Update_LL()
        {
            if (m_HasSwipeTrail && m_SwipeTrail != null)
            {
                // Sends the icon's current position, with the same offset and screen adaptation as
                // the start point, so the trail tracks the moving icon each frame.
                var endPos = m_CurrentActionShowTexture.m_Pos + m_SwipeTrailOffset;
                m_SwipeTrail.DragUpdate(null, global::TalreLin.Geometry.Utilities.GUIUtility.AdaptToScreen(endPos, false));
            }

            return base.Update_LL();
        }

        /// <summary>
        /// A kept trail is not ended here, and DestroyTrail does not destroy it either.
        /// </summary>
        public override void EndAction()
        {
            if (m_SwipeTrail != null && !m_KeepCreatedSwipeTrail)
                m_SwipeTrail.DragEnd();

            base.EndAction();
        }

        public void DestroyTrail()
        {
            if (m_SwipeTrail != null && !m_KeepCreatedSwipeTrail)
                m_SwipeTrail.DestroyTrail();
        }
    }
}
