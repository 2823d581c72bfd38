/*
 * Runs CharacterAnimGrow as its main animation and returns to Idle on OnGoIdle.
 */
using TalreLin.Geometry.Core.Elements.Characters.Anim;

namespace TalreLin.Geometry.Core.Elements.Characters.Behaviour
{
	public class CharacterBehaviourStateTouched : CharacterBehaviourState
	{
		public CharacterBehaviourStateTouched()
		{
			m_MainAnim = new CharacterAnimGrow();
    
			AddTransition( BehaviorEvent.Name.OnGoIdle, CharacterBehaviour.StateName.Idle );
		}

	}
}
