/*
 * Runs CharacterAnimMacDanse as its main animation and goes to Sleeping on OnGoIdle.
 */
using TalreLin.Geometry.Core.Elements.Characters.Anim;

namespace TalreLin.Geometry.Core.Elements.Characters.Behaviour
{
	public class CharacterBehaviourDanceMac : CharacterBehaviourState
	{
		public CharacterBehaviourDanceMac()
		{
			m_MainAnim = new CharacterAnimMacDanse();
    
			AddTransition( BehaviorEvent.Name.OnGoIdle, CharacterBehaviour.StateName.Sleeping );
		}

	}
}
