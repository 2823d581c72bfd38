/*
 * Plays a selection pulse on a length or angle element. It snaps the element's width or scale up
 * and eases it back over m_SelectDuration, can draw a thunder beam from the current context
 * shape's face centre to the element, and highlights the element, all inside one ActionParallel.
 * StartAction builds and starts that parallel, and Update_LL drives it until it finishes, then
 * resets the width through EndAction. RestartSelection aborts the running actions before
 * rebuilding them and moving this action to the top of m_Root.
 */
using TalreLin.Geometry.Actions;
using TalreLin.Geometry.Core.Combos;
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Core.Elements.Shapes;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Utilities;
using System;
using UnityEngine;

namespace TalreLin.Geometry.Core.Actions.ActCombo
{
	public class ActCbSelectLength : ActCbSelectBase
	{
		private ActionParallel m_ActP;

		private ActionSerie m_ActS;

		public bool m_DoAction;

		private readonly ElementBase element;

		private Vector3 m_AngleScale = Vector3.zero;

		private Transform m_EltTransform;

		private readonly float m_coef = 1f;

		public ActCbSelectLength(ElementBase _ELt, float _TimeLength, float _coef = 1f)
		{
			element = _ELt;
			m_SelectDuration = _TimeLength;
			m_coef = _coef;
		}

		private void SetEltTransform()
		{
			if (element != null && element.m_SkinBase != null && element.m_SkinBase.m_SkinFxMeshBehaviour != null)
			{
				m_EltTransform = element.m_SkinBase.m_SkinFxMeshBehaviour.transform;
			}
		}

		public override void StartAction()
		{
			m_DoAction = true;
			m_ActP = new ActionParallel();
			m_ActS = new ActionSerie();
			int num = 1;
			float num2 = 1f;
			// The peak factor is 1.2 for angles and 1.5 for lengths, and both start from a base
			// factor of 1.
			float num3 = (element is ElementAngleBase) ? 1.2f : 1.5f;
			SetEltTransform();
			// num is 1, so the loop adds one rise and one fall. The decrement at the end of the
			// loop only matters if num grows: each later pulse would then peak 0.1 lower, but
			// never below 1.1.
			for (int i = 0; i < num; i++)
			{
				// The rise takes 0.01 seconds, so the element snaps to its peak and the m_SelectDuration
				// duration is spent easing back down.
				ActionInterpolate ActIntS = new ActionInterpolate(InterpolationUtility.Equations.CubicEaseOut, num2, num3, 0.01f);
				// For a length, the width factor is scaled by m_coef. For an angle, the transform
				// is scaled uniformly. If the angle's transform was not available yet, the
				// callback retries SetEltTransform so that later frames can scale it. The fall
				// callback below follows the same rules.
				ActIntS.updateValueCallback += delegate
				{
					if (element is ElementLength)
					{
						element.m_SkinBase.SetWidthMeshFactor(ActIntS.GetValue() * m_coef);
					}
					else if (element is ElementAngleBase && m_EltTransform != null)
					{
						m_AngleScale.x = (m_AngleScale.y = (m_AngleScale.z = ActIntS.GetValue() * m_coef));
						m_EltTransform.localScale = m_AngleScale;
					}
					else if (element is ElementAngleBase)
					{
						SetEltTransform();
					}
				};
				ActionInterpolate ActIntE = new ActionInterpolate(InterpolationUtility.Equations.CubicEaseIn, num3, num2, m_SelectDuration);
				ActIntE.updateValueCallback += delegate
				{
					if (element is ElementLength)
					{
						element.m_SkinBase.SetWidthMeshFactor(ActIntE.GetValue() * m_coef);
					}
					else if (element is ElementAngleBase && m_EltTransform != null)
					{
						m_AngleScale.x = (m_AngleScale.y = (m_AngleScale.z = ActIntE.GetValue() * m_coef));
						m_EltTransform.localScale = m_AngleScale;
					}
					else if (element is ElementAngleBase)
					{
						SetEltTransform();
					}
				};
				m_ActS.AddAction(ActIntS);
				m_ActS.AddAction(ActIntE);
				num3 -= 0.1f;
				num3 = Mathf.Max(1.1f, num3);
			}
			m_ActP.AddAction(m_ActS);
			// The beam needs a defined context whose first element is a shape. The centre of that
			// shape's face rectangle is the beam origin, and the length's midpoint is the target.
			if (element is ElementLength && ComboManager.instance.contextManager.contextDefine && ComboManager.instance.contextManager.currentContextElements[0] is ElementShapeBase)
			{
				Vector2 shapeCenter = ((ElementShapeBase)ComboManager.instance.contextManager.currentContextElements[0]).GetFaceRct().center;
				Vector2 Pt = ((ElementLength)element).m_P1;
				Vector2 Pd = ((ElementLength)element).m_P2;
				Vector2 va = (Pt - Pd).normalized;
				float Dist = (Pt - Pd).magnitude;
				ActionThunder ActTh = new ActionThunder(shapeCenter, (Pt + Pd) / 2f, m_SelectDuration);
				ActTh.SetFadeOut(true, 0.3f);
				ActTh.SetSnapAlpha(0f);
				ActTh.m_PlaySound = false;
				ActTh.SetBeamTintColor(ActionThunder.GetColorRGBFromHSV(element.m_HSV, 1f), false);
				ActTh.SetSnapTintColor(ActionThunder.GetColorRGBFromHSV(element.m_HSV, 1f), false);
				ActionDelegate actionDelegate = new ActionDelegate();
				float RandomTempo11 = UnityEngine.Random.Range(-0.1f, 0.1f);
				// The second tempo is quartered, so the slow wave's rate stays near 0.33 while the
				// fast wave's rate varies between 0.9 and 1.1.
				float RandomTempo12 = UnityEngine.Random.Range(-0.1f, 0.1f) * 0.25f;
				float RandomTempo21 = UnityEngine.Random.Range(-0.1f, 0.1f);
				float RandomTempo22 = UnityEngine.Random.Range(-0.1f, 0.1f);
				// Each frame the beam end moves along the segment's direction around its midpoint.
				// The offset is a sum of two cosines divided by 5, so it is at most 0.4, and it is
				// multiplied by half the length. For example, a length of 10 lets the end swing up
				// to 2 units to either side. Returning the beam's own running flag ends this
				// delegate together with the beam.
				actionDelegate.DoActionEvent += delegate
				{
					float time = UnityEngine.Time.time * 10f;
					float offset = (Mathf.Cos(time * (1f + RandomTempo11)) + Mathf.Cos(time * (0.33f + RandomTempo12))) / 5f;
					ActTh.SetPnt2((Pt + Pd) / 2f + va * offset * (Dist / 2f));
					return ActTh.GetDoAction();
				};
				m_ActP.AddAction(ActTh);
				m_ActP.AddAction(actionDelegate);
			}
			else if (element is ElementAngleBase && ComboManager.instance.contextManager.contextDefine && ComboManager.instance.contextManager.currentContextElements[0] is ElementShapeBase)
			{
				ActionThunder ActTh2 = new ActionThunder(((ElementShapeBase)ComboManager.instance.contextManager.currentContextElements[0]).GetFaceRct().center, ((ElementAngleBase)element).m_Pnt, m_SelectDuration);
				ActTh2.SetFadeOut(true, 0.3f);
				ActTh2.SetSnapAlpha(0f);
				ActTh2.m_PlaySound = false;
				ActTh2.SetBeamTintColor(ActionThunder.GetColorRGBFromHSV(((ElementAngleBase)element).GetHSVAngle(), 1f), false);
				ActTh2.SetSnapTintColor(ActionThunder.GetColorRGBFromHSV(((ElementAngleBase)element).GetHSVAngle(), 1f), false);
				m_ActP.AddAction(ActTh2);
			}
			// The highlight runs alongside the pulse for half of m_SelectDuration.
			m_ActP.AddAction(new ActionHightLightLengthOrAngle(element, m_SelectDuration / 2f));
			m_ActP.StartAction();
		}

		/// <summary>
		/// When the parallel reports that it is done, or when it was cancelled to null, the flag is
		/// cleared and the width is reset before returning false.
		/// </summary>
		public override bool Update_LL()
		{
			if (m_ActP == null || !m_ActP.Update_LL())
			{
				m_DoAction = false;
				EndAction();
				return false;
			}
			return true;
		}

		public override void EndAction()
		{
			// Restores the neutral width factor of 1 that the pulse changed. The angle's transform
			// scale is not touched here.
			if (element != null)
			{
				element.m_SkinBase.SetWidthMeshFactor(1f);
			}
		}

		public override bool OnGUI()
		{
			if (m_DoAction && m_ActP != null)
			{
				m_ActP.OnGUI();
			}
			return true;
		}

		/// <summary>
		/// Aborts and drops both action containers, so a restart does not leave the old pulse
		/// running alongside the new one.
		/// </summary>
		private void CancelAction()
		{
			if (m_ActP != null)
			{
				m_ActP.Abort();
				m_ActP = null;
			}
			if (m_ActS != null)
			{
				m_ActS.Abort();
				m_ActS = null;
			}
		}

		public override void Abort()
		{
			CancelAction();
			base.Abort();
		}

		public override void RestartSelection()
		{
			CancelAction();
			StartAction();
			m_Root.PutOnTop(this);
		}
	}
}
