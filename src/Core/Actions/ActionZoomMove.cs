/*
 * Animates the global zoom factor, the zoom position, or both, linearly over a duration. The first
 * constructor interpolates both. The second interpolates zoom only and keeps the position taken
 * from GUIUtility at construction, and the third interpolates position only and keeps the current
 * zoom factor. Interpolators a constructor does not create stay null. Update_LL advances whichever
 * interpolators exist and writes their values into GUIUtility every frame.
 */
using UnityEngine;

namespace TalreLin.Geometry.Core.Actions
{
	public class ActionZoomMove : TalreLin.Geometry.Actions.ActionBase
	{
		public ActionZoomMove(float _ZStart, float _ZEnd, UnityEngine.Vector2 _PosStart, UnityEngine.Vector2 _PosEnd, float _duration = 1f)
		{
			this.m_ZoomStart = _ZStart;
			this.m_ZoomEnd = _ZEnd;
			this.m_PosStart = _PosStart;
			this.m_PosEnd = _PosEnd;
			this.m_Duration = _duration;
			this.m_ActInterPos = new TalreLin.Geometry.Actions.ActionInterpolateVec(TalreLin.Geometry.Utilities.InterpolationUtility.Equations.Linear, this.m_PosStart, this.m_PosEnd, this.m_Duration, null);
			this.m_ActInterZoom = new TalreLin.Geometry.Actions.ActionInterpolate(TalreLin.Geometry.Utilities.InterpolationUtility.Equations.Linear, this.m_ZoomStart, this.m_ZoomEnd, this.m_Duration, null);
		}

		public ActionZoomMove(float _ZStart, float _ZEnd, float _duration = 1f)
		{
			this.m_ZoomStart = _ZStart;
			this.m_ZoomEnd = _ZEnd;
			// The fixed position is read when the action is constructed, not when it starts.
			this.m_PosStart = (this.m_PosEnd = TalreLin.Geometry.Utilities.GUIUtility.zoomPosition);
			this.m_Duration = _duration;
			this.m_ActInterZoom = new TalreLin.Geometry.Actions.ActionInterpolate(TalreLin.Geometry.Utilities.InterpolationUtility.Equations.Linear, this.m_ZoomStart, this.m_ZoomEnd, this.m_Duration, null);
		}

		public ActionZoomMove(UnityEngine.Vector2 _PosStart, UnityEngine.Vector2 _PosEnd, float _duration = 1f)
		{
			this.m_PosStart = _PosStart;
			this.m_PosEnd = _PosEnd;
			this.m_ZoomStart = (this.m_ZoomEnd = TalreLin.Geometry.Utilities.GUIUtility.zoomFactor);
			this.m_Duration = _duration;
			this.m_ActInterPos = new TalreLin.Geometry.Actions.ActionInterpolateVec(TalreLin.Geometry.Utilities.InterpolationUtility.Equations.Linear, this.m_PosStart, this.m_PosEnd, this.m_Duration, null);
		}

		public override void StartAction()
		{
			this.m_DoAction = true;
			if (this.m_ActInterPos != null)
			{
				this.m_ActInterPos.StartAction();
			}
			if (this.m_ActInterZoom != null)
			{
				this.m_ActInterZoom.StartAction();
			}
		}

		public override bool Update_LL()
		{
			// The action returns false one frame after the interpolators finish, calling the empty
			// EndAction at that point.
			if (!this.m_DoAction)
			{
				this.EndAction();
				return false;
			}
			// When both interpolators exist, the position result overwrites the zoom result; they
			// share m_Duration, so both normally finish on the same frame.
			this.m_DoAction = ((this.m_ActInterZoom != null) ? this.m_ActInterZoom.Update_LL() : this.m_DoAction);
			this.m_DoAction = ((this.m_ActInterPos != null) ? this.m_ActInterPos.Update_LL() : this.m_DoAction);
			if (this.m_ActInterPos != null)
			{
				// Values are written even on the frame the interpolators finish, so the end values
				// are applied before the action stops.
				TalreLin.Geometry.Utilities.GUIUtility.zoomPosition = this.m_ActInterPos.GetValue();
			}
			if (this.m_ActInterZoom != null)
			{
				TalreLin.Geometry.Utilities.GUIUtility.zoomFactor = this.m_ActInterZoom.GetValue();
			}
			return true;
		}

		public override void EndAction()
		{
		}

		private readonly TalreLin.Geometry.Actions.ActionInterpolateVec m_ActInterPos;

		private readonly TalreLin.Geometry.Actions.ActionInterpolate m_ActInterZoom;

		public bool m_DoAction;

		private readonly float m_Duration = 1f;

		private readonly UnityEngine.Vector2 m_PosEnd = UnityEngine.Vector2.zero;

		private readonly UnityEngine.Vector2 m_PosStart = UnityEngine.Vector2.zero;

		private readonly float m_ZoomEnd = 1f;

		private readonly float m_ZoomStart = 1f;
	}
}
