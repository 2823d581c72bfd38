/*
 * Face for a quad shape. It loads body, eye and pupil textures from its own resource folder, uses
 * an eye radius of 8, registers sleeping, idle, interact, jump-to-position and jump-win behaviour
 * states, and enters the sleeping state.
 */
using TalreLin.Geometry.Core.Elements.Characters.Behaviour;
using TalreLin.Geometry.Core.Elements.Shapes;
using UnityEngine;

namespace TalreLin.Geometry.Core.Elements.Characters
{
    public class ElementCharacterDiamond : ElementCharacterBase
    {
        public ElementCharacterDiamond(ElementShapeQuadBase elementEquil) : base(elementEquil)
        {
            m_EyeWidth = 8;

            m_AssetPath = "Skin/ShapesHead/inZeGame/Diamond/";
            m_TexBody = Resources.Load<Texture2D>(m_AssetPath + "Body");
            m_TexEye = Resources.Load<Texture2D>(m_AssetPath + "Eye");
            m_TexPupil = Resources.Load<Texture2D>(m_AssetPath + "Pupil");

            // A missing texture is only logged here. Init and InitHUD read each texture's width
            // and so need all three.
            if (m_TexBody == null)
                Debug.LogWarning("couldn't load body texture at " + m_AssetPath + "Body");
            if (m_TexEye == null)
                Debug.LogWarning("couldn't load eye texture at " + m_AssetPath + "Eye");
            if (m_TexPupil == null)
                Debug.LogWarning("couldn't load pupil texture at " + m_AssetPath + "Pupil");

            m_Behavior.AddState(CharacterBehaviour.StateName.Sleeping, new CharacterBehaviourStateSleep());
            m_Behavior.AddState(CharacterBehaviour.StateName.Idle, new CharacterBehaviourStateIdle());
            m_Behavior.AddState(CharacterBehaviour.StateName.Interact, new CharacterBehaviourStateInteract());
            m_Behavior.AddState(CharacterBehaviour.StateName.JumpToPos, new CharacterBehaviourStateJumpToPos());
            m_Behavior.AddState(CharacterBehaviour.StateName.JumpWin, new CharacterBehaviourStateJumpWin());

            m_Behavior.GoToState(CharacterBehaviour.StateName.Sleeping);
        }

    }
}
