/*
 * Blinks an element's skin alpha with a chain of 0.35 s linear interpolations. Lines and circles
 * blink their skin colour alpha; areas blink the alpha of their effect mesh. m_Count sets how many
 * half-blinks are built, and -1 makes Update_LL rebuild the chain by calling StartAction again
 * each time it runs out. EndAction aborts the chain and resets the skin to white with alpha 0.25.
 */
using TalreLin.Geometry.Actions;
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Utilities;
using UnityEngine;

namespace TalreLin.Geometry.Core.Actions
{
	public class ActionHighLightElt : ActionBase
	{
		public ElementBase element;
		public Color m_Color = Color.white;
		private ActionSerie m_ActS;
		private int m_Count;
		private bool m_DoAction;

		public ActionHighLightElt(ElementBase element, int _count = 5)
		{
			this.element = element;
			m_Count = _count;
		}

		public override void StartAction()
		{
			element.SetSkinColor(m_Color);
			m_ActS = new ActionSerie();
			m_DoAction = true;
			// A count of -1 builds one full blink (0→1, 1→0) per pass of the loop.
			int blinkSteps = m_Count == -1 ? 2 : m_Count;

			if (element is ElementLineBase || element is ElementCircle)
			{
				for (int i = 0; i < blinkSteps; i++)
				{
					// Even steps go 0→1 and odd steps go 1→0. With the default count of 5, the
					// alpha ends at 1, because step 4 runs 0→1.
					var ActI = new ActionInterpolate(InterpolationUtility.Equations.Linear, i % 2, (i + 1) % 2, 0.35f);
					ActI.updateValueCallback += () => element.m_SkinBase.SetColorA(ActI.GetValue());
					m_ActS.AddAction(ActI);
				}
				// Constructed and unconstructed elements get one more fade, from 1 down to 0.15.
				if (element.GetState() == ElementBase.State.Constructed || element.GetState() == ElementBase.State.Unconstructed)
				{
					var ActI = new ActionInterpolate(InterpolationUtility.Equations.Linear, 1f, 0.15f, 0.35f);
					ActI.updateValueCallback += () => element.m_SkinBase.SetColorA(ActI.GetValue());
					m_ActS.AddAction(ActI);
				}
			}
			else if (element is ElementArea)
			{
				for (int i = 0; i < blinkSteps; i++)
				{
					var ActI = new ActionInterpolate(InterpolationUtility.Equations.Linear, i % 2, (i + 1) % 2, 0.35f);
					ActI.updateValueCallback += () => element.m_SkinBase.m_SkinFxMeshBehaviour.SetColorAlpha(ActI.GetValue());
					m_ActS.AddAction(ActI);
				}
				// The start value is read once, here, before any blink step has run. The last step
				// moves the effect-mesh alpha back to the skin's own alpha.
				var ActIF = new ActionInterpolate(InterpolationUtility.Equations.Linear, element.m_SkinBase.m_SkinFxMeshBehaviour.GetColorAlpha(), element.m_SkinBase.GetColorA(), 0.35f);
				ActIF.updateValueCallback += () => element.m_SkinBase.m_SkinFxMeshBehaviour.SetColorAlpha(ActIF.GetValue());
				m_ActS.AddAction(ActIF);
			}

			m_ActS.StartAction();
		}

		public override bool Update_LL()
		{
			if (!m_DoAction)
			{
				EndAction();
				return false;
			}

			m_DoAction = m_ActS.Update_LL();
			// In looping mode, a finished chain is rebuilt instead of ending the action. Update_LL
			// still returns true on the frame the chain ends; false comes on the next call,
			// through the m_DoAction check above.
			if (!m_DoAction && m_Count == -1)
			{
				m_DoAction = true;
				StartAction();
			}

			return true;
		}

		public override void EndAction()
		{
			if (element != null)
			{
				m_ActS.Abort();
				Color color = Color.white; 
				color.a = 0.25f;
				element.SetSkinColor(Color.white);
				element.m_SkinBase.SetColorA(0.25f);
			}
		}

		public override void Abort()
		{
			EndAction();

			base.Abort();
		}

		public void Stop()
		{
			m_DoAction = false;
			// With m_Count at zero, a later StartAction builds no blink steps.
			m_Count = 0;

			EndAction();
		}
	}
}
