/*
 * Makes a shape's character react to being touched, and keeps running while the character stays in
 * the touched state. The event is sent from StartAction if the character already exists, or
 * otherwise from the first Update_LL that finds one. In both cases it is sent only when the
 * character and the shape are both drawn.
 */
using TalreLin.Geometry.Actions;
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Core.Elements.Characters.Behaviour;
using TalreLin.Geometry.Core.Elements.Shapes;

namespace TalreLin.Geometry.Core.Actions.ActCombo
{
	public class ActionShapeBoing : ActionBase
	{
		public bool m_DoAction;

		public ElementShapeBase elementShape;

		private bool m_CharacterCreated;

		public ActionShapeBoing(ElementShapeBase _eltshape)
		{
			elementShape = _eltshape;
		}

		public override void StartAction()
		{
			if (elementShape.GetCharacter() != null)
			{
				if (elementShape.m_DrawCharacter && elementShape.m_DrawElt)
				{
					elementShape.GetCharacter().GetBehavior().SendEvent(new BehaviorEvent(BehaviorEvent.Name.OnTouched), null);
				}
				m_DoAction = true;
				m_CharacterCreated = true;
			}
		}

		public override bool Update_LL()
		{
			// Until a character appears, the action keeps waiting and returns true.
			if (!m_CharacterCreated)
			{
				if (elementShape.GetCharacter() != null)
				{
					if (elementShape.m_DrawCharacter && elementShape.m_DrawElt)
					{
						elementShape.GetCharacter().GetBehavior().SendEvent(new BehaviorEvent(BehaviorEvent.Name.OnTouched), null);
					}
					m_DoAction = true;
					m_CharacterCreated = true;
				}
			}
			else
			{
				// The state is read after this check, so the action ends one update after the
				// character leaves the touched state.
				if (!m_DoAction)
				{
					EndAction();
					return false;
				}
				CharacterBehaviourState currentState = elementShape.GetCharacter().GetBehavior().GetCurrentState();
				m_DoAction = (currentState is CharacterBehaviourStateTouched);
			}
			return true;
		}

		public override void EndAction()
		{
		}
	}
}
