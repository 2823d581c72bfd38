/*
 * Draws a texture centered on a point that spins, grows and fades out over m_Duration seconds.
 * Update_LL only reports whether time remains, while OnGUI derives the size, angle and alpha from
 * the elapsed time on each frame.
 */
using UnityEngine;
using TalreLin.Geometry.Utilities;

namespace TalreLin.Geometry.Core.Actions
{
	public class ActionWhirlpool : TalreLin.Geometry.Actions.ActionBase
	{
		public ActionWhirlpool(UnityEngine.Vector2 Center)
		{
			this.m_Center = Center;
			this.InitTex();
		}

		private void InitTex()
		{
			this.m_Tex = (UnityEngine.Resources.Load("Skin/Picmin/Fx/hypno") as UnityEngine.Texture2D);
		}

		public override void StartAction()
		{
			this.m_StartTime = UnityEngine.Time.time;
		}

		public override bool Update_LL()
		{
			return UnityEngine.Time.time - this.m_StartTime < this.m_Duration;
		}

		public override bool OnGUI()
		{
			float num = Time.time - this.m_StartTime;
			if (num >= this.m_Duration)
			{
				return false;
			}
			if (this.m_Tex == null)
			{
				// The texture is reloaded if it is missing when drawing.
				this.InitTex();
			}
			// Size grows linearly from m_StartSize and is divided by the zoom factor. At 0.45 s it
			// is 30 + 200*0.45 = 120 before that division.
			float num2 = (this.m_StartSize + this.m_SpeedExpand * num) / TalreLin.Geometry.Utilities.GUIUtility.zoomFactor;
			// The angle is in degrees, so 300 per second gives 270 degrees by the 0.9 s end.
			float num3 = this.m_SpeedRotate * num;
			Rect rect = TalreLin.Geometry.Utilities.GUIUtility.AdaptRealToScreen(new Rect(this.m_Center.x - num2 / 2f, this.m_Center.y - num2 / 2f, num2, num2));
			// Both the rotation and GUI.color are undone after drawing, so GUI drawing done later
			// is not rotated or tinted.
			UnityEngine.GUIUtility.RotateAroundPivot(num3, rect.center);
			Color color = GUI.color;
			// Alpha eases from 1 toward 0 across the duration, starting at 1 with a change of -1.
			this.m_Color.a = InterpolationUtility.QuadEaseInOut(num, 1f, -1f, this.m_Duration);
			GUI.color = this.m_Color;
			GUI.DrawTexture(rect, this.m_Tex);
			UnityEngine.GUIUtility.RotateAroundPivot(-num3, rect.center);
			GUI.color = color;
			return true;
		}

		public UnityEngine.Color m_Color = UnityEngine.Color.white;

		public UnityEngine.Vector2 m_Center = UnityEngine.Vector2.zero;

		public float m_Duration = 0.9f;

		public float m_SpeedExpand = 200f;

		public float m_SpeedRotate = 300f;

		public float m_StartSize = 30f;

		public float m_StartTime;

		private UnityEngine.Texture2D m_Tex;
	}
}
