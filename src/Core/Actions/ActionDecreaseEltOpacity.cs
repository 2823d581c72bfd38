/*
 * Fades a line or circle element's skin alpha along an exponential decay from the element's
 * creation time toward a floor of 0.15. It stops once the alpha is about at that floor, or when
 * the alpha differs from the value it wrote on the previous frame.
 */
using TalreLin.Geometry.Actions;
using TalreLin.Geometry.Core.Combos;
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Display;
using TalreLin.Geometry.Input;
using TalreLin.Geometry.Utilities;
using UnityEngine;

namespace TalreLin.Geometry.Core.Actions
{
	public class ActionDecreaseEltOpacity : ActionBase
	{
		private float m_Prec = -1f;

		private bool m_DoAction = false;

		public ElementBase element;

		public ActionDecreaseEltOpacity(ElementBase element)
		{
			this.element = element;
		}

		public override void StartAction()
		{
			if (element != null && (element is ElementLineBase || element is ElementCircle))
			{
				m_DoAction = true;
			}
		}

		public override bool Update_LL()
		{
			if (!m_DoAction)
			{
				EndAction();
				return false;
			}
			// With t seconds since creation, alpha = 0.15 + 0.85·e^(−t/1.5); for example, t = 1.5
			// gives about 0.46.
			float num = 0.15f + 0.85f * Mathf.Exp((0f - (Time.time - element.m_TimeOfCreation)) / 1.5f);
			// An alpha that no longer matches last frame's written value ends the fade without
			// writing.
			if (m_Prec != -1f && element.m_SkinBase.GetColorA() != m_Prec)
			{
				m_DoAction = false;
				return false;
			}
			element.m_SkinBase.SetColorA(num);
			m_DoAction = num > 0.151f;
			m_Prec = num;
			return true;
		}

		public override void EndAction()
		{
		}
	}
}
