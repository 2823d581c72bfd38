/*
 * Gives a quadrilateral its face: the shape goes to the base constructor, then the eye width,
 * three textures and the behaviour states are set up, and the face starts in Sleeping. The
 * parameter takes any ElementShapeQuadBase, not one kind of quad.
 */
using TalreLin.Geometry.Core.Elements.Characters.Behaviour;
using TalreLin.Geometry.Core.Elements.Shapes;
using UnityEngine;

namespace TalreLin.Geometry.Core.Elements.Characters
{
    /// <summary>
    /// Quadrilateral face, loaded from the Quad folder. It shares the Diamond states and starts asleep.
    /// </summary>
    public class ElementCharacterQuad : ElementCharacterBase
    {
        public ElementCharacterQuad(ElementShapeQuadBase elementQuad) : base(elementQuad)
        {
            m_EyeWidth = 8;

            // Folder for the three loads below; Resources.Load gives null for a file missing from
            // it.
            m_AssetPath = "Skin/ShapesHead/inZeGame/Quad/";
            m_TexBody = Resources.Load<Texture2D>(m_AssetPath + "Body");
            m_TexEye = Resources.Load<Texture2D>(m_AssetPath + "Eye");
            m_TexPupil = Resources.Load<Texture2D>(m_AssetPath + "Pupil");

            m_Behavior.AddState(CharacterBehaviour.StateName.Sleeping, new CharacterBehaviourStateSleep());
            m_Behavior.AddState(CharacterBehaviour.StateName.Idle, new CharacterBehaviourStateIdle());
            m_Behavior.AddState(CharacterBehaviour.StateName.Interact, new CharacterBehaviourStateInteract());
            m_Behavior.AddState(CharacterBehaviour.StateName.JumpToPos, new CharacterBehaviourStateJumpToPos());
            m_Behavior.AddState(CharacterBehaviour.StateName.JumpWin, new CharacterBehaviourStateJumpWin());

            // Comes after the AddState calls, so Sleeping is already registered.
            m_Behavior.GoToState(CharacterBehaviour.StateName.Sleeping);
        }

    }
}
