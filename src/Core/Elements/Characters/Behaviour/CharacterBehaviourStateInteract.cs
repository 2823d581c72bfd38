/*
 * Interaction state: plays the one-second bounce as its main animation, and goes to Sleeping on
 * OnFallAsleep.
 */
using TalreLin.Geometry.Core.Elements.Characters.Anim;

namespace TalreLin.Geometry.Core.Elements.Characters.Behaviour
{
	public class CharacterBehaviourStateInteract  : CharacterBehaviourState
	{

		public CharacterBehaviourStateInteract()
		{
			m_MainAnim = new CharacterAnimBigBoing();		
			
			// AddTransition keeps only the first target for an event, so OnBoingFinished leads to
			// Idle and the next two lines add nothing.
			AddTransition( BehaviorEvent.Name.OnBoingFinished, CharacterBehaviour.StateName.Idle );
			AddTransition( BehaviorEvent.Name.OnBoingFinished, CharacterBehaviour.StateName.JumpToPos );
			AddTransition( BehaviorEvent.Name.OnBoingFinished, CharacterBehaviour.StateName.Sleeping );
			
			AddTransition( BehaviorEvent.Name.OnFallAsleep, CharacterBehaviour.StateName.Sleeping );
			
		}
	}

}
