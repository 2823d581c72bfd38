/*
 * This state has no main animation and stays current until OnInteractDone takes the character back
 * to Idle.
 */
using TalreLin.Geometry.Core.Elements.Characters.Anim;

namespace TalreLin.Geometry.Core.Elements.Characters.Behaviour
{
	public class CharacterBehaviourStateInteractMac : CharacterBehaviourState
	{
		public CharacterBehaviourStateInteractMac()
		{
			m_MainAnim = null;

			AddTransition(BehaviorEvent.Name.OnInteractDone, CharacterBehaviour.StateName.Idle);
		}

	}
}
