/*
 * Shows an eye texture centred on a circle element while the circle passes a context check against
 * the current context elements, or when forced, and lets the player rotate it by dragging.
 * StartAction builds a serie that grows the eye with an elastic ease, then runs a delegate that
 * repeats the context check, then shrinks the eye to zero. Each update turns mouse drag events
 * into a rotation angle around the circle centre, recentres the rectangles, and advances the
 * serie. OnGUI draws the eye rotated by that angle until the serie ends.
 */
using TalreLin.Geometry.Actions;
using TalreLin.Geometry.Core.Combos;
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Input;
using TalreLin.Geometry.Utilities;
using UnityEngine;
using GUIUtility = TalreLin.Geometry.Utilities.GUIUtility;

namespace TalreLin.Geometry.Core.Actions
{
	public class ActionEyesCircle : ActionBase
	{
		private ActionSerie m_ActS;

		private readonly ElementCircle m_Circle;

		private readonly Vector2 m_DirDecal = Vector2.zero;

		private bool m_DoAction;

		private bool m_DragEnd;

		public bool m_ForceAction = false;

		private float m_RotAngle;

		private Rect m_RctEye = new Rect(0f, 0f, 0f, 0f);

		private Rect m_RctPupil = new Rect(0f, 0f, 0f, 0f);

		private float m_StartRotAngle;

		private Texture2D m_TexEye;

		private Texture2D m_TexPupil;

		public ActionEyesCircle(ElementCircle _circle)
		{
			m_Circle = _circle;
		}

		public override void StartAction()
		{
			m_TexEye = (Texture2D)Resources.Load("Images/cruciforme");
			m_TexPupil = (Texture2D)Resources.Load("Images/CirclePupil");
			// Full eye size is radius / 3.5, so a radius of 70 gives 20 units.
			float num = m_Circle.m_Radius / 3.5f;
			// m_ForceAction only has an effect here if it is set before StartAction.
			m_DoAction = (ElementBase.EltListComparaison(_listIsTheSame: false, ComboManager.instance.contextManager.currentContextElements, m_Circle) || m_ForceAction);
			if (m_DoAction)
			{
				m_ActS = new ActionSerie();
				ActionInterpolate ActIF = new ActionInterpolate(InterpolationUtility.Equations.ElasticEaseOut, 0.1f, num, 0.25f);
				ActIF.updateValueCallback += delegate
				{
					m_RctEye.width = (m_RctEye.height = ActIF.GetValue());
					m_RctPupil.width = (m_RctPupil.height = ActIF.GetValue());
				};
				m_ActS.AddAction(ActIF);
				ActionDelegate ActD = new ActionDelegate();
				ActD.DoActionEvent += delegate
				{
					if (!m_ForceAction && !ElementBase.EltListComparaison(_listIsTheSame: false, ComboManager.instance.contextManager.currentContextElements, m_Circle))
					{
						return false;
					}
					return true;
				};
				m_ActS.AddAction(ActD);
				ActionInterpolate ActIF2 = new ActionInterpolate(InterpolationUtility.Equations.QuadEaseOut, num, 0f, 0.2f);
				ActIF2.updateValueCallback += delegate
				{
					m_RctEye.width = (m_RctEye.height = ActIF2.GetValue());
					m_RctPupil.width = (m_RctPupil.height = ActIF2.GetValue());
				};
				m_ActS.AddAction(ActIF2);
				m_ActS.StartAction();
			}
		}

		public override bool Update_LL()
		{
			if (!m_DoAction || m_ActS == null)
			{
				EndAction();
				return false;
			}
			// Cursor offset from the circle centre in real coordinates; its Atan2 is the cursor's
			// angle in radians.
			Vector2 vector = MouseController.Instance.m_CurrentEvt.m_RealPos - m_Circle.m_Center;
			if (MouseController.Instance.m_DoEmit && MouseController.Instance.m_CurrentEvt.m_Type == MouseController.Type.DragStart)
			{
				// After an earlier drag, the rotation already applied is subtracted from the start
				// angle, so the eye continues from where it was left.
				if (!m_DragEnd)
				{
					m_StartRotAngle = Mathf.Atan2(vector.y, vector.x);
				}
				else
				{
					m_StartRotAngle = Mathf.Atan2(vector.y, vector.x);
					m_StartRotAngle -= m_RotAngle;
				}
			}
			else if (MouseController.Instance.m_DoEmit && MouseController.Instance.m_CurrentEvt.m_Type == MouseController.Type.DragMove)
			{
				m_RotAngle = Mathf.Atan2(vector.y, vector.x);
				// Rotation is the cursor's angle change since the drag start; for example, a start
				// of 0.5 and a cursor at 1.2 give 0.7 radians.
				m_RotAngle = Mathf.DeltaAngle(m_StartRotAngle, m_RotAngle);
			}
			else if (MouseController.Instance.m_DoEmit && MouseController.Instance.m_CurrentEvt.m_Type == MouseController.Type.DragEnd)
			{
				m_DragEnd = true;
				m_StartRotAngle = m_RotAngle;
			}
			// Rectangles are recentred every frame so the eye follows the circle; the pupil offset
			// m_DirDecal is fixed at zero.
			m_RctEye.x = m_Circle.m_Center.x - m_RctEye.width / 2f;
			m_RctEye.y = m_Circle.m_Center.y - m_RctEye.height / 2f;
			m_RctPupil.x = m_Circle.m_Center.x - m_RctPupil.width / 2f;
			m_RctPupil.y = m_Circle.m_Center.y - m_RctPupil.height / 2f;
			m_RctPupil.x += m_DirDecal.x;
			m_RctPupil.y += m_DirDecal.y;
			// When the serie finishes, m_DoAction goes false, and the next Update_LL or OnGUI call
			// ends the action.
			m_DoAction = m_ActS.Update_LL();
			return true;
		}

		public override void EndAction()
		{
		}

		public override bool OnGUI()
		{
			if (!m_DoAction)
			{
				EndAction();
				return false;
			}
			if (m_TexEye != null)
			{
				Rect rect = GUIUtility.AdaptRealToScreen(m_RctEye);
				// RotateAroundPivot takes degrees, so the radian angle is scaled by 57.29578. The
				// rotation is undone after drawing so later GUI calls are not rotated.
				UnityEngine.GUIUtility.RotateAroundPivot(m_RotAngle * 57.29578f, rect.center);
				GUI.DrawTexture(rect, m_TexEye);
				UnityEngine.GUIUtility.RotateAroundPivot((0f - m_RotAngle) * 57.29578f, rect.center);
			}
			return true;
		}

		/// <summary>
		/// Aborting also aborts and drops the serie, so the next Update_LL ends the action.
		/// </summary>
		public override void Abort()
		{
			if (m_ActS != null)
			{
				m_ActS.Abort();
				m_ActS = null;
			}
			m_DoAction = false;
			base.Abort();
		}
	}
}
