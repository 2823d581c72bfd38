/*
 * Sleeping state: plays the AnimAsleep eye sequence. OnTouched goes to Idle and OnJumpToPos starts
 * the jump.
 */
using TalreLin.Geometry.Core.Elements.Characters.Anim;

namespace TalreLin.Geometry.Core.Elements.Characters.Behaviour
{
	public class CharacterBehaviourStateSleep : CharacterBehaviourState
	{
		public CharacterBehaviourStateSleep()
		{
			m_MainAnim = new CharacterAnimAsleep();
			
			AddTransition( BehaviorEvent.Name.OnTouched, CharacterBehaviour.StateName.Idle );
			// Going to Sleeping while already Sleeping ends and restarts this state, so the eye
			// animation replays from its first frame.
			AddTransition( BehaviorEvent.Name.OnFallAsleep , CharacterBehaviour.StateName.Sleeping );
			AddTransition( BehaviorEvent.Name.OnJumpToPos, CharacterBehaviour.StateName.JumpToPos );
		}

	}
}
