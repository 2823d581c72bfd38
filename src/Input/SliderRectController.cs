using UnityEngine;
using TalreLin.Geometry.Utilities;
using GUIUtility = TalreLin.Geometry.Utilities.GUIUtility;

namespace TalreLin.Geometry.Input
{
	/// <summary>
	/// A strip of the standard screen whose row of elements the pointer drags sideways. Each Update
	/// tells computePositionCallback where the row starts (its left edge, at the strip's middle
	/// height) and the strip's rect, both in standard pixels; Draw leaves the drawing to
	/// drawCallback.
	/// </summary>
	public class SliderRectController
	{
		public delegate void ComputePosition(Vector2 _Pos, Rect _Rct);
		public delegate void DrawFunc();

		public event ComputePosition computePositionCallback;
		public event DrawFunc drawCallback;

		private readonly MouseController m_Mouse;
		private Rect m_Rect;
		private float m_RowWidth;
		private float m_Offset;
		private float m_StartOffset;
		private bool m_IsDragging;

		public SliderRectController(MouseController _Mouse)
		{
			m_Mouse = _Mouse;
		}

		/// <summary>
		/// _Pos is the strip's centre as a fraction of the screen and _Size its size; the row holds
		/// _NbElt elements of _EltSize, _Inter apart.
		/// </summary>
		public void Init(Vector2 _Pos, Vector2 _Size, int _NbElt, Vector2 _EltSize, Vector2 _Inter)
		{
			m_Rect = new Rect(Vector2.Scale(_Pos, GUIUtility.RefScreen) - _Size / 2, _Size);
			m_RowWidth = _NbElt * (_EltSize.x + _Inter.x) - _Inter.x;
			m_Offset = 0;
			m_IsDragging = false;
		}

		public void Update()
		{
			MouseController.Evt evt = m_Mouse.m_CurrentEvt;

			// A drag moves the row only if it started on the strip; the row follows the pointer
			// from where it was pressed.
			if (evt.m_State == MouseController.State.Draging)
			{
				if (!m_IsDragging && m_Rect.AdaptToScreenR().Contains(evt.m_MouseStartPos))
				{
					m_IsDragging = true;
					m_StartOffset = m_Offset;
				}
				if (m_IsDragging)
					m_Offset = m_StartOffset + (evt.m_MousePos - evt.m_MouseStartPos).AdaptScreenToIpad().x;
			}
			else
			{
				m_IsDragging = false;
			}

			// The row's ends cannot come inside the strip; a row narrower than the strip stays at
			// its left edge.
			m_Offset = Mathf.Clamp(m_Offset, Mathf.Min(0, m_Rect.width - m_RowWidth), 0);

			if (computePositionCallback != null)
				computePositionCallback(new Vector2(m_Rect.x + m_Offset, m_Rect.center.y), m_Rect);
		}

		public void Draw()
		{
			if (drawCallback != null)
				drawCallback();
		}
	}
}
