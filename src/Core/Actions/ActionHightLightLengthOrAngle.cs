/*
 * Pulses an element's effect-mesh material "_DecalValue". It jumps from the element's HSV value
 * divided by 100 up to 1 in 0.01 s, then falls back linearly over m_Duration. For example, v = 40
 * goes from 0.4 to 1 and back to 0.4 over one second. EndAction writes the starting value again,
 * so the shader ends at v / 100 even if the fall was cut short.
 */
using TalreLin.Geometry.Actions;
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Utilities;
using UnityEngine;

namespace TalreLin.Geometry.Core.Actions
{
	public class ActionHightLightLengthOrAngle : ActionBase
	{
		private readonly float m_Duration = 1f;
		private readonly ElementBase element;
		private ActionInterpolate m_ActInte0;
		private ActionInterpolate m_ActInte1;
		private ActionSerie m_ActS;
		public bool m_DoAction;
		private float m_EndValue;
		private float m_StartValue;

		public ActionHightLightLengthOrAngle(ElementBase element, float _duration = 1f)
		{
			this.element = element;
			m_Duration = _duration;
		}

		public override void StartAction()
		{
			// The value is divided by 100 before it is used as the interpolation endpoint.
			m_StartValue = element.m_HSV.v / 100;
			m_EndValue = 1f;
			m_DoAction = true;
			m_ActS = new ActionSerie();

			m_ActInte0 = new ActionInterpolate(InterpolationUtility.Equations.Linear, m_StartValue, m_EndValue, 0.01f);
			m_ActInte0.updateValueCallback += () =>
			{
				// Both steps skip the write while the element or its effect mesh is missing.
				if (element != null && element.m_SkinBase.m_SkinFxMeshBehaviour != null)
				{
					element.m_SkinBase.m_SkinFxMeshBehaviour.gameObject.GetComponent<Renderer>()
				.material.SetFloat("_DecalValue", m_ActInte0.GetValue());
				}
			};
			m_ActInte1 = new ActionInterpolate(InterpolationUtility.Equations.Linear, m_EndValue, m_StartValue, m_Duration);
			m_ActInte1.updateValueCallback += () =>
			{
				if (element != null && element.m_SkinBase.m_SkinFxMeshBehaviour != null)
				{
					element.m_SkinBase.m_SkinFxMeshBehaviour.gameObject.GetComponent<Renderer>()
				.material.SetFloat("_DecalValue", m_ActInte1.GetValue());
				}
			};

			m_ActS.AddAction(m_ActInte0);
			m_ActS.AddAction(m_ActInte1);
			m_ActS.StartAction();
		}

		public override bool Update_LL()
		{
			// After Abort, m_ActS is null, so the next Update_LL ends the action and calls
			// EndAction.
			if ((m_ActS == null) || (!m_ActS.Update_LL()))
			{
				m_DoAction = false;

				EndAction();
				return false;
			}

			return true;
		}

		public override void EndAction()
		{
			if (element != null && element.m_SkinBase.m_SkinFxMeshBehaviour != null)
			{
				// The value is recomputed from the current HSV here, not taken from m_StartValue.
				element.m_SkinBase.m_SkinFxMeshBehaviour.gameObject.GetComponent<Renderer>()
					.material.SetFloat("_DecalValue", element.m_HSV.v / 100);
			}
		}

		public override void Abort()
		{
			// Setting the series to null makes the next Update_LL end the action.
			if (m_ActS != null)
			{
				m_ActS.Abort();
				m_ActS = null;
			}

			base.Abort();
		}
	}
}
