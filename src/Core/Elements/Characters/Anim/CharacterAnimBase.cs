/*
 * Shared base for character animations. Init binds the animation to a behaviour and its character.
 * Start clears m_IsFinished and End sets it, and subclass Update methods check it before doing any
 * work; Update does nothing here.
 */
using TalreLin.Geometry.Core.Elements.Characters.Behaviour;

namespace TalreLin.Geometry.Core.Elements.Characters.Anim
{
	public class CharacterAnimBase
	{
		public virtual void Init( CharacterBehaviour _Behavior )
		{
			m_Behavior = _Behavior;

			elementCharacter = m_Behavior.GetCharacter();

			m_IsInitialized = true;
		}

		public virtual 	void	Start()
		{
			m_IsFinished = false;	
		}

		public virtual 	void	End()	
		{ 
			m_IsFinished = true;	
		}

		public virtual 	void	Update() {}
		
		protected CharacterBehaviour	m_Behavior;
		
		protected ElementCharacterBase	elementCharacter;

		protected bool					m_IsFinished;

		protected bool					m_IsInitialized;
	}
}
