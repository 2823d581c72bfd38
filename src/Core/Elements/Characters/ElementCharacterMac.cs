/*
 * Face for a macaron whose body rect is taken from the element's draw rect on every Update instead
 * of Init's square. The eye, pupil and pivot are recomputed after it each time, and the pivot is
 * the body center rather than a lowered gravity point. Behind the body it draws a wing rotated
 * from the orientation. The wing flaps at intervals of two to five seconds, with timing offset by
 * the element's group id.
 */
using TalreLin.Geometry.Core.Elements.Characters.Behaviour;
using TalreLin.Geometry.Core.Elements.Shapes;
using TalreLin.Geometry.Utilities;
using UnityEngine;

namespace TalreLin.Geometry.Core.Elements.Characters
{
    public class ElementCharacterMac : ElementCharacterBase
    {
        private readonly Texture2D m_TexWing;

        public ElementCharacterMac(ElementMacaron elementMac) : base(elementMac)
        {
            m_EyeWidth = 8;

            m_AssetPath = "Skin/ShapesHead/inZeGame/Macaron/";
            m_TexBody = Resources.Load<Texture2D>(m_AssetPath + "Body");
            m_TexEye = Resources.Load<Texture2D>(m_AssetPath + "Eye");
            m_TexPupil = Resources.Load<Texture2D>(m_AssetPath + "Pupil");

            // The Sleeping slot holds an idle state object, and the constructor enters that slot
            // at the end.
            m_Behavior.AddState(CharacterBehaviour.StateName.Sleeping, new CharacterBehaviourStateIdle());
            m_Behavior.AddState(CharacterBehaviour.StateName.DanceMac, new CharacterBehaviourDanceMac());
            m_Behavior.AddState(CharacterBehaviour.StateName.Interact, new CharacterBehaviourStateInteractMac());
            m_Behavior.GoToState(CharacterBehaviour.StateName.Sleeping);

            m_TexWing = Resources.Load<Texture2D>(m_AssetPath + "Aile");

            m_GroupID = elementMac.m_GroupID;
        }

        public override void Init(Vector2 _Center, float _Size)
        {
            base.Init(_Center, _Size);
            m_BodyGravity = m_RBody.center;
        }

        protected override void ComputeGravityCenter()
        {
            m_BodyGravity = m_RBody.center;
        }

        private void ComputeBodyRect()
        {
            m_RBody = (element as ElementMacaron).GetDrawRect();
            m_SizeRatio = m_RBody.width / m_TexBody.width;
        }

        public override bool Update()
        {
            if (!base.Update())
            {
                return false;
            }
            // After initialisation the eye is centered on the refreshed body rect rather than on
            // m_Center.
            ComputeBodyRect();
            ComputeEyeRect(m_RBody.center);
            ComputePupilRect();
            ComputeGravityCenter();

            return true;
        }

        private float m_TimeToFlap;
        private readonly int m_GroupID;
        private float m_TimeLengthToFlap = 1f;

        protected override void DrawBehind()
        {
            if ((m_TexWing) == null)
                return;

            // Pivot sur le body
            var pivot = m_RBody.center.AdaptRealToScreen();

            // Decal angle pour dessiner aile
            var rot = Mathf.Repeat(m_Orientation + 90, 180) + 90f;

            // rot lies in [90, 270): an orientation of 0 gives 180, 100 gives 100, and -90 gives
            // 90.
            if (rot != 0)
            {
                UnityEngine.GUIUtility.RotateAroundPivot(rot, pivot);
            }

            var matrixBeforeScale = GUI.matrix;
            UnityEngine.GUIUtility.ScaleAroundPivot(m_BodyScale, pivot);
            Rect tmpRect = m_RBody;
            tmpRect.width = m_RBody.width / 3;
            // The wing is a third as wide as the body and keeps the texture's aspect: a 120-wide
            // body and a 64x32 wing texture give 40x20.
            tmpRect.height = tmpRect.width * m_TexWing.height / m_TexWing.width;

            // Inside the window that ends at m_TimeToFlap, the width swings between 0.2 and 1.0 of
            // itself. Once that window has passed, the next end moves 2 to 5 s later with a length
            // of 0.4 to 0.8 s. Only one step is added per drawn frame, so a long gap is caught up
            // over several frames.
            if (Time.time > m_TimeToFlap - m_TimeLengthToFlap)
            {
                if (Time.time < m_TimeToFlap)
                {
                    tmpRect.width *= 0.6f + 0.4f * Mathf.Cos(Time.time * 30f);
                }
                else
                {
                    m_TimeToFlap += 3.5f + 1.5f * Mathf.Cos(m_GroupID + Time.time);
                    m_TimeLengthToFlap = 0.6f + 0.2f * Mathf.Cos(2 * m_GroupID + Time.time);
                }
            }

            // The top-left corner goes at the body center, so after rotation the wing extends out
            // from the pivot.
            tmpRect.x = m_RBody.center.x;
            tmpRect.y = m_RBody.center.y;
            tmpRect = tmpRect.AdaptRealToScreen();
            Graphics.DrawTexture(tmpRect, m_TexWing, m_Material);
            // Restores the matrix from before the body scale, and the rotation is then undone, as
            // Draw expects of DrawBehind.
            GUI.matrix = matrixBeforeScale;

            if (rot != 0)
            {
                UnityEngine.GUIUtility.RotateAroundPivot(-rot, pivot);
            }
        }
    }
}
