/*
 * Plays a selection highlight on a macaron. A glow texture is drawn through an HSV material whose
 * "_FactorAlpha" fades from 1 to 0 over 3 s. At the same time, the macaron's m_FxZoom x springs
 * from 1.3 to 1 and y eases from 1.15 to 1. All of these run in one parallel action, which
 * Update_LL steps and OnGUI draws. If a context is defined, its first element is a shape, and its
 * filtered elements include this macaron, a thunder beam runs from the shape's face centre to the
 * macaron. EndAction sends OnInteractDone to the macaron's character behaviour, if it has one.
 */
using TalreLin.Geometry.Actions;
using TalreLin.Geometry.Core.Combos;
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Core.Elements.Shapes;
using TalreLin.Geometry.Display;
using TalreLin.Geometry.Utilities;
using UnityEngine;

namespace TalreLin.Geometry.Core.Actions
{
	public class ActionHighlightMacaron : ActCombo.ActCbSelectBase
	{
		private readonly ElementMacaron element;
		private ActionParallel m_ActP = new ActionParallel();
		private ActionSerie m_LongestSerie;
		private Material m_MatGlow;
		public bool m_DoAction = true;
		protected float m_StartTime;
		private Texture2D m_TxtGlow;

		public ActionHighlightMacaron(ElementMacaron _GO)
		{
			element = _GO;
		}

		public override void StartAction()
		{
			// The parallel action is recreated here, before SetupScale adds to it, so a second
			// StartAction does not stack old steps.
			m_ActP = new ActionParallel();
			m_StartTime = Time.time;
			m_TxtGlow = (Texture2D)Resources.Load("Skin/ShapesHead/inZeGame/ParalleleGLOW");
			// This material must exist before the first "_FactorAlpha" step runs.
			m_MatGlow = new HSV().CreateHSVMaterial();

			SetupScale();
			// Because of short-circuit evaluation, currentContextElements[0] is read only when
			// contextDefine is true.
			if (ComboManager.instance.contextManager.contextDefine && ComboManager.instance.contextManager.currentContextElements[0] is ElementShapeBase
				&& ComboManager.instance.contextManager.filteredElements.Contains(element))
			{
				Vector2 pnt1 = (ComboManager.instance.contextManager.currentContextElements[0] as ElementShapeBase).GetFaceRct().center;
				Vector2 pnt2 = element.m_Pnt;

				ActionThunder ActTh = new ActionThunder(pnt1, pnt2, 3);
				ActTh.SetFadeOut(true, 0.3f);
				ActTh.SetSnapAlpha(0f);
				ActTh.m_PlaySound = false;
				// Both the beam and the snap take their tint from the macaron's HSV at full alpha.
				// The snap's alpha is set to 0 and the beam fades out over 0.3 s without sound.
				ActTh.SetBeamTintColor(ActionThunder.GetColorRGBFromHSV(element.m_HSV, 1f), false);
				ActTh.SetSnapTintColor(ActionThunder.GetColorRGBFromHSV(element.m_HSV, 1f), false);

				var actd = new ActionDelegate();
				float deltaX0 = Random.Range(-0.1f, 0.1f);
				float deltaY0 = Random.Range(-0.1f, 0.1f);
				float deltaX1 = Random.Range(-0.1f, 0.1f);
				float deltaY1 = Random.Range(-0.1f, 0.1f);
				// Whenever the delegate runs, it moves the beam's end to the macaron's current
				// m_Pnt, so the beam follows the macaron if it moves.
				actd.DoActionEvent += () =>
				{
					ActTh.SetPnt2(element.m_Pnt);
					return true;
				};
				m_ActP.AddAction(actd);
				m_ActP.AddAction(ActTh);
			}

			m_ActP.StartAction();
		}

		public void SetupScale()
		{
			// ActIF4 sits inside a series that is added to m_ActP last. ActIF5 and ActIF6 go into
			// m_ActP directly. All three last 3 s.
			var ActS = new ActionSerie();
			var ActIF4 = new ActionInterpolate(InterpolationUtility.Equations.ElasticEaseOut, 1.3f, 1f, 3f);
			ActIF4.updateValueCallback += () =>
			{
				element.m_FxZoom.x = ActIF4.GetValue();
			};
			ActS.AddAction(ActIF4);
			var ActIF5 = new ActionInterpolate(InterpolationUtility.Equations.QuadEaseOut, 1.15f, 1f, 3f);
			ActIF5.updateValueCallback += () =>
			{
				element.m_FxZoom.y = ActIF5.GetValue();
			};
			m_ActP.AddAction(ActIF5);
			var ActIF6 = new ActionInterpolate(InterpolationUtility.Equations.QuadEaseIn, 1f, 0f, 3f);
			ActIF6.updateValueCallback += () =>
			{
				m_MatGlow.SetFloat("_FactorAlpha", ActIF6.GetValue());
			};
			m_ActP.AddAction(ActIF6);

			m_ActP.AddAction(ActS);
		}

		public override void RestartSelection()
		{
			// Only the timestamp is reset; the interpolations that are already running are not
			// restarted.
			m_StartTime = Time.time;
		}

		public override bool OnGUI()
		{
			if (m_DoAction)
			{
				if (element.m_Angle != 0f)
				{
					// The GUI matrix is rotated about the screen-space centre of m_Rct before
					// drawing and rotated back afterwards, so only the glow is drawn rotated.
					UnityEngine.GUIUtility.RotateAroundPivot(element.m_Angle, TalreLin.Geometry.Utilities.GUIUtility.AdaptRealToScreen(element.m_Rct.center));
				}
				Rect NewRect = TalreLin.Geometry.Utilities.GUIUtility.AdaptRealToScreen(element.GetDrawRect());
				// If the texture did not load, the glow is skipped, but the parallel action's own
				// drawing still happens.
				if (m_TxtGlow)
				{
					Graphics.DrawTexture(NewRect, m_TxtGlow, m_MatGlow);
				}
				if (element.m_Angle != 0f)
				{
					UnityEngine.GUIUtility.RotateAroundPivot(-element.m_Angle, TalreLin.Geometry.Utilities.GUIUtility.AdaptRealToScreen(element.m_Rct.center));
				}

				if ((m_DoAction) && (m_ActP != null))
				{
					m_ActP.OnGUI();
				}
			}

			return true;
		}

		public override bool Update_LL()
		{
			// m_ActP is null after Abort, so this branch ends the action on its next update.
			if ((!m_DoAction) || (m_ActP == null))
			{
				EndAction();
				return false;
			}

			// True is still returned on the frame the parallel action finishes; EndAction and
			// false come on the next call.
			m_DoAction = m_ActP.Update_LL();

			return true;
		}

		public override void EndAction()
		{
			if (element != null)
			{
				if (element.GetCharacter() != null)
				{
					element.GetCharacter().GetBehavior().SendEvent(new Elements.Characters.Behaviour.BehaviorEvent(Elements.Characters.Behaviour.BehaviorEvent.Name.OnInteractDone), null);
				}
			}
		}

		public override void Abort()
		{
			m_DoAction = false;
			if (m_ActP != null)
			{
				m_ActP.Abort();
				m_ActP = null;
			}

			base.Abort();
		}
	}
}
