/*
 * Animates one light streak drawn with IMGUI that slides along a swipe direction while it
 * stretches, tints and fades, and plays a swish or miss sound. StartAction runs three
 * interpolations in parallel, and their callbacks write m_Coeff, m_ColorValue and m_AlphaValue.
 * Update_LL advances them, and OnGUI reads those fields to draw. A miss gives a shorter slide, a
 * red tint, faster thinning and a longer hold.
 */
using UnityEngine;
using TalreLin.Geometry.Utilities;
using TalreLin.Geometry.Actions;
using TalreLin.Geometry.Audio;
using GUIUtility = TalreLin.Geometry.Utilities.GUIUtility;

namespace TalreLin.Geometry.Core.Actions.ActCombo                
{
public class ActionSwipeOnLine : ActionBase
	{
		private readonly Vector2 m_Direction = Vector2.zero;
		private readonly Vector2 m_StartPnt = Vector2.zero;
		private ActionParallel m_ActPara;
		private float m_AlphaValue;
		private readonly float m_Angle;
		private float m_ColorValue;
		private float m_Coeff = 1f;
		private float m_Distance;
		public bool m_DoAction;
		private readonly Texture2D m_Gfx_LineLight;
		private readonly bool m_Success;

		public ActionSwipeOnLine(Vector2 _pntStart, Vector2 _direction, bool _success)
		{
			m_StartPnt = _pntStart;
			m_Direction = _direction;
			m_Success = _success;
			// Converts the direction's angle from radians to degrees for RotateAroundPivot.
			m_Angle = Mathf.Atan2(m_Direction.y, m_Direction.x) * 57.29578f;
			m_Gfx_LineLight = Resources.Load<Texture2D>("Images/Fx/lumiere");
		}

		private ActionBase SetupMove()
		{
			m_Distance = 100f;
			var scalePath = 3f;
			if (!m_Success)
			{
				scalePath = 1.7f;
			}

			// m_Coeff eases from 1 to 300 on success, or to 170 on a miss, over 0.7 s. OnGUI draws
			// at m_StartPnt + m_Direction * (100 - m_Coeff), so the streak goes from 99 times
			// m_Direction to -200 times it (or -70 on a miss).
			var actionMove = new ActionInterpolate(InterpolationUtility.Equations.CubicEaseOut, 1f, m_Distance * scalePath, 0.7f);
			actionMove.updateValueCallback += delegate
			{
				m_Coeff = actionMove.GetValue();
			};
			return actionMove;
		}

		private ActionBase SetupColor()
		{
			var destValue = 0f;
			if (!m_Success)
			{
				destValue = 1f;
			}

			// On a miss m_ColorValue reaches 1, which removes green and blue and leaves red. On
			// success it stays 0, which is white.
			var actionMove = new ActionInterpolate(InterpolationUtility.Equations.CubicEaseIn, 0f, destValue, 0.4f);
			actionMove.updateValueCallback += delegate
			{
				m_ColorValue = actionMove.GetValue();
			};
			return actionMove;
		}

		private ActionBase SetupAlpha()
		{
			// Fades in over 0.1 s, holds for 0.3 s (0.8 s on a miss), then fades out over 0.3 s,
			// so the visible span is 0.7 s or 1.2 s.
			var actionSerie = new ActionSerie();
			var durationStep = 0.3f;
			var actionMove01 = new ActionInterpolate(InterpolationUtility.Equations.CubicEaseIn, 0f, 1f, 0.1f);
			actionMove01.updateValueCallback += delegate
			{
				m_AlphaValue = actionMove01.GetValue();
			};
			actionSerie.AddAction(actionMove01);
			if (!m_Success)
			{
				durationStep = 0.8f;
			}

			var actionMove02 = new ActionInterpolate(InterpolationUtility.Equations.Linear, 1f, 1f, durationStep);
			actionMove02.updateValueCallback += delegate
			{
				m_AlphaValue = actionMove02.GetValue();
			};
			actionSerie.AddAction(actionMove02);
			var actionMove03 = new ActionInterpolate(InterpolationUtility.Equations.Linear, 1f, 0f, 0.3f);
			actionMove03.updateValueCallback += delegate
			{
				m_AlphaValue = actionMove03.GetValue();
			};
			actionSerie.AddAction(actionMove03);
			return actionSerie;
		}

		private void DrawLine(Vector2 _Position, float _Angle)
		{
			var num = 1f;
			if (!m_Success)
			{
				num = 1.5f;
			}

			_Position = GUIUtility.AdaptRealToScreen(_Position);
			// Width grows by m_Coeff while height shrinks by m_Coeff/10 (m_Coeff/6.67 on a miss),
			// floored at 1 before zoom. For example, m_Coeff 300 widens the streak by 300 and
			// narrows it by 30.
			var size = new Vector2((m_Gfx_LineLight.width + m_Coeff) * GUIUtility.zoomFactor, Mathf.Max(m_Gfx_LineLight.height - m_Coeff / (10f / num), 1f) * GUIUtility.zoomFactor);
			var position = new Rect(_Position.x - size.x / 2f, _Position.y - size.y / 2f, size.x, size.y);
			// Rotation and tint are global GUI state, so the matrix is saved and both are restored
			// after drawing to leave later GUI calls unaffected.
			var matrix = GUI.matrix;
			UnityEngine.GUIUtility.RotateAroundPivot(_Angle, _Position);
			GUI.color = new Color(1f, 1f - m_ColorValue, 1f - m_ColorValue, m_AlphaValue);
			GUI.DrawTexture(position, m_Gfx_LineLight);
			GUI.matrix = matrix;
			GUI.color = new Color(1f, 1f, 1f, 1f);
		}

		public override void StartAction()
		{
			m_ActPara = new ActionParallel();
			m_ActPara.AddAction(SetupMove());
			m_ActPara.AddAction(SetupColor());
			m_ActPara.AddAction(SetupAlpha());
			m_ActPara.StartAction();
			m_DoAction = true;
			var text = "Sounds/Gameplay/Swish";
			if (!m_Success)
			{
				text = "Sounds/Gameplay/Morphing-Miss";
			}

			AudioManager.PlayClip2D(text, 1f, false);
		}

		public override bool Update_LL()
		{
			if (!m_DoAction)
			{
				EndAction();
				return false;
			}

			// Drawing continues while the parallel group's Update_LL returns true, and the next
			// call after it returns false ends the action.
			m_DoAction = m_ActPara.Update_LL();
			return true;
		}

		public override bool OnGUI()
		{
			// OnGUI and Update_LL both end the action once m_DoAction is false, whichever runs
			// first.
			if (!m_DoAction)
			{
				EndAction();
				return false;
			}

			DrawLine(m_StartPnt + m_Direction * (m_Distance - m_Coeff), m_Angle);
			return true;
		}

		public override void EndAction()
		{
		}
	}
}
