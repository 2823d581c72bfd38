/*
 * Draws a texture through a material for a set duration, while interpolating position, zoom and
 * alpha between PosTarget keys, with optional easing, ping-pong looping or circular motion. Every
 * constructor goes through Create, which builds two keys (start at time 0, end at the movement
 * duration) and the material, and some constructors then edit the end key. Update_LL advances time
 * and recomputes the state, and OnGUI builds the screen rectangle, applies the tint and optional
 * rotation, and draws. EndAction clears the texture, after which both return false.
 */
using System.Collections.Generic;
using TalreLin.Geometry.Utilities;
using UnityEngine;
using GUIUtility = TalreLin.Geometry.Utilities.GUIUtility;

namespace TalreLin.Geometry.Actions
{
	public class ActionShowTexture : ActionBase
	{
		private Texture2D m_Tex;

		public Vector2 m_Pos;

		public Vector2 m_Zoom;

		private Color m_TextColor;

		private float m_Alpha;

		private float m_StartTime;

		private float m_MvtDuration;

		/// <summary>
		/// Equals the end key's time, i.e. one movement duration.
		/// </summary>
		public float m_TotalDuration;

		private readonly bool m_IsPingPong;

		public InterpolationUtility.Equations m_InterpolEq;

		private float m_RotAngle;

		private bool m_RotOnCenter = true;

		public bool m_DoPosCenteredZoom;

		public bool m_DoAdaptToScreen = true;

		public List<PosTarget> m_LPosTarget = new List<PosTarget>();

		/// <summary>
		/// Half the sweep: ComputeRot turns through 2 × this many radians, so the default is a full
		/// turn.
		/// </summary>
		private readonly float m_CircleAngle = 3.1415927f;

		private readonly bool m_IsCircleMotion;

		private readonly float m_CircleRadius;

		private readonly float m_StartAngle;

		private readonly Vector2 m_CenterPos = Vector2.zero;

		private Material m_TexMat;

		/// <summary>
		/// Whole texture in normalized source coordinates.
		/// </summary>
		private readonly Rect m_ImgSrcRect = new Rect(0f, 0f, 1f, 1f);

		public ActionShowTexture(Vector2 _Pos, Vector2 _Zoom, Texture2D _Tex, float _MvtDuration)
		{
			this.Create(_Pos, _Pos, _Zoom, _Tex, _MvtDuration, Color.clear);
		}

		public ActionShowTexture(Vector2 _Pos, Vector2 _Zoom, Texture2D _Tex, float _MvtDuration, Color _TextColor)
		{
			this.Create(_Pos, _Pos, _Zoom, _Tex, _MvtDuration, _TextColor);
		}

		public ActionShowTexture(Rect _Where, Texture2D _Tex, float _MvtDuration, Color _TextColor)
		{
			Vector2 position = new Vector2(_Where.x, _Where.y);
			// Zoom maps the texture onto the rectangle, e.g. a 200-wide rectangle and a 100-pixel
			// texture give x zoom 2.
			Vector2 _Zoom = new Vector2(_Where.width / (float)_Tex.width, _Where.height / (float)_Tex.height);
			this.Create(position, position, _Zoom, _Tex, _MvtDuration, _TextColor);
		}

		public ActionShowTexture(Rect _WhereStart, Rect _WhereEnd, Texture2D _Tex, float _MvtDuration, Color _TextColor)
		{
			Vector2 startPosition = new Vector2(_WhereStart.x, _WhereStart.y);
			Vector2 zoom = new Vector2(_WhereStart.width / (float)_Tex.width, _WhereStart.height / (float)_Tex.height);
			this.Create(startPosition, startPosition, zoom, _Tex, _MvtDuration, _TextColor);
			// The end key is set after Create, so both position and zoom animate between the two
			// rectangles.
			this.m_LPosTarget[this.m_LPosTarget.Count - 1].position = new Vector2(_WhereEnd.x, _WhereEnd.y);
			this.m_LPosTarget[this.m_LPosTarget.Count - 1].zoom = new Vector2(_WhereEnd.width / (float)_Tex.width, _WhereEnd.height / (float)_Tex.height);
		}

		public ActionShowTexture(Vector2 _StartPos, Vector2 _EndPos, Vector2 _Zoom, Texture2D _Tex, float _MvtDuration, bool _IsPingPong = false)
		{
			this.Create(_StartPos, _EndPos, _Zoom, _Tex, _MvtDuration, Color.clear);
			this.m_IsPingPong = _IsPingPong;
		}

		/// <summary>
		/// A radius of 0 leaves circle motion off, and the texture moves in a straight line from
		/// start to end.
		/// </summary>
		public ActionShowTexture(Vector2 _StartPos, Vector2 _EndPos, Vector2 _CenterPos, float _Radius, float _Angle, float _StartAngle, Vector2 _Zoom, Texture2D _Tex, float _MvtDuration, bool _IsPingPong = false)
		{
			if (_Radius != 0f)
			{
				this.m_IsCircleMotion = true;
				this.m_CircleRadius = _Radius;
				this.m_CircleAngle = _Angle;
				this.m_StartAngle = _StartAngle;
				this.m_CenterPos = _CenterPos;
			}
			this.Create(_StartPos, _EndPos, _Zoom, _Tex, _MvtDuration, Color.clear);
			this.m_IsPingPong = _IsPingPong;
		}

		public ActionShowTexture(Vector2 _Pos, Vector2 _Zoom, float _StartAlpha, float _EndAlpha, Texture2D _Tex, float _MvtDuration, bool _IsPingPong = false)
		{
			this.Create(_Pos, _Pos, _Zoom, _Tex, _MvtDuration, Color.clear);
			this.m_LPosTarget[0].alpha = _StartAlpha;
			this.m_Alpha = _StartAlpha;
			this.m_LPosTarget[this.m_LPosTarget.Count - 1].alpha = _EndAlpha;
			this.m_IsPingPong = _IsPingPong;
		}

		public void SetAlphaValues(float _StartAlpha, float _EndAlpha)
		{
			this.m_LPosTarget[0].alpha = _StartAlpha;
			this.m_LPosTarget[this.m_LPosTarget.Count - 1].alpha = _EndAlpha;
		}

		/// <summary>
		/// Both keys get the same zoom, so zoom stays constant unless a constructor edits the end
		/// key.
		/// </summary>
		protected void Create(Vector2 _Pos, Vector2 _EndPos, Vector2 _Zoom, Texture2D _Tex, float _MvtDuration, Color _TextColor)
		{
			this.m_Pos = _Pos;
			this.m_Zoom = _Zoom;
			this.m_Alpha = 1f;
			this.m_Tex = _Tex;
			this.m_TextColor = _TextColor;
			this.m_MvtDuration = _MvtDuration;
			this.m_LPosTarget.Clear();
			PosTarget value = new PosTarget(_Pos, this.m_Zoom, 0f, this.m_Alpha, 0f, false);
			this.m_LPosTarget.Add(value);
			this.m_TotalDuration = 0f;
			this.m_TotalDuration += _MvtDuration;
			value = new PosTarget(_EndPos, this.m_Zoom, this.m_TotalDuration, this.m_Alpha, 0f, false);
			this.m_LPosTarget.Add(value);
			this.LoadTexture();
		}

		private void LoadTexture()
		{
			// The shader is looked up by name, and each action builds its own material.
			this.m_TexMat = new Material(Shader.Find("Anims/Shader/ActionShowTextureBlend"));
			this.m_TexMat.mainTexture = this.m_Tex;
		}

		/// <summary>
		/// Replaces the whole first key object rather than editing only its position.
		/// </summary>
		public void SetStartingPos(Vector2 _P)
		{
			PosTarget value = new PosTarget(_P, 0f, 1f);
			this.m_LPosTarget[0] = value;
			this.m_Pos = _P;
		}

		public void ComputeInter(ref int _iSeg, ref float _InterT, float _T)
		{
			// Elapsed time is first eased by InterpolationUtility.Interpol using m_InterpolEq, and
			// the segment lookup works on that eased time.
			float num = InterpolationUtility.Interpol(this.m_InterpolEq, _T - this.m_StartTime, 0f, this.m_TotalDuration, this.m_TotalDuration);
			_iSeg = 0;
			for (int i = 1; i < this.m_LPosTarget.Count - 1; i++)
			{
				if (this.m_LPosTarget[i].time < num)
				{
					_iSeg = i;
				}
			}
			_InterT = (num - this.m_LPosTarget[_iSeg].time) / (this.m_LPosTarget[_iSeg + 1].time - this.m_LPosTarget[_iSeg].time);
			_InterT = MathUtility.AsPercent(_InterT);
		}

		public void ComputePos(float _T)
		{
			int num = 0;
			float percent = 0f;
			this.ComputeInter(ref num, ref percent, _T);
			// Circle motion replaces only the position; alpha and zoom still come from the keys.
			if (true == this.m_IsCircleMotion)
			{
				this.ComputeRot(_T);
			}
			else
			{
				this.m_Pos = this.m_LPosTarget[num].position * (1f - percent) + this.m_LPosTarget[num + 1].position * percent;
			}
			this.m_Alpha = this.m_LPosTarget[num].alpha * (1f - percent) + this.m_LPosTarget[num + 1].alpha * percent;
			this.m_Zoom = this.m_LPosTarget[num].zoom * (1f - percent) + this.m_LPosTarget[num + 1].zoom * percent;
			// Rotation and pivot choice jump from key to key instead of being blended.
			this.m_RotAngle = this.m_LPosTarget[num].angleRotation;
			this.m_RotOnCenter = this.m_LPosTarget[num].rotateArountCenter;
		}

		public void ComputeRot(float _T)
		{
			float num = _T - this.m_StartTime;
			// Uses raw elapsed time, not the eased value. Example: angle π, start 0, halfway
			// through gives π radians, so the position is (center.x − r, center.y); y is
			// subtracted because GUI y grows downward.
			float num2 = Mathf.Min(1f, num / this.m_MvtDuration) * 2f * this.m_CircleAngle + this.m_StartAngle;
			this.m_Pos.x = this.m_CenterPos.x + Mathf.Cos(num2) * this.m_CircleRadius;
			this.m_Pos.y = this.m_CenterPos.y - Mathf.Sin(num2) * this.m_CircleRadius;
		}

		public override void StartAction()
		{
			this.m_StartTime = Time.time;
		}

		public override void EndAction()
		{
			this.m_Tex = null;
		}

		public override bool Update_LL()
		{
			if (this.m_Tex == null)
			{
				return false;
			}
			if (Time.time - this.m_StartTime >= this.m_TotalDuration)
			{
				if (this.m_IsPingPong)
				{
					// Ping-pong swaps the first and last keys and restarts the clock, so the next
					// pass runs backwards over the same duration.
					this.m_StartTime = Time.time;
					int index = this.m_LPosTarget.Count - 1;
					PosTarget value = this.m_LPosTarget[0];
					this.m_LPosTarget[0] = this.m_LPosTarget[index];
					this.m_LPosTarget[index] = value;
					this.m_LPosTarget[0].time = 0f;
					this.m_LPosTarget[index].time = this.m_MvtDuration;
					this.m_Pos = this.m_LPosTarget[0].position;
					this.m_Alpha = this.m_LPosTarget[0].alpha;
					this.m_Zoom = this.m_LPosTarget[0].zoom;
				}
				else
				{
					return false;
				}
			}
			this.ComputePos(Time.time);
			return true;
		}

		public override bool OnGUI()
		{
			if (this.m_Tex == null)
			{
				return false;
			}
			Rect position = default(Rect);
			// Centred zoom puts m_Pos at the middle of the rectangle; otherwise m_Pos is its
			// top-left corner.
			if (this.m_DoPosCenteredZoom)
			{
				position.width = (float)this.m_Tex.width * this.m_Zoom.x;
				position.height = (float)this.m_Tex.height * this.m_Zoom.y;
				position.x = this.m_Pos.x - position.width / 2f;
				position.y = this.m_Pos.y - position.height / 2f;
			}
			else
			{
				position.x = this.m_Pos.x;
				position.y = this.m_Pos.y;
				position.width = (float)this.m_Tex.width * this.m_Zoom.x;
				position.height = (float)this.m_Tex.height * this.m_Zoom.y;
			}
			if (this.m_DoAdaptToScreen)
			{
				position = GUIUtility.AdaptToScreenR(position, false);
			}
			// GUI.color is saved here and restored after drawing.
			Color color = GUI.color;
			Color color2 = GUI.color;
			if (this.m_TextColor != Color.clear)
			{
				color2 = this.m_TextColor;
			}
			color2.a = this.m_Alpha;
			GUI.color = color2;
			// Graphics.DrawTexture draws with the material, so the tint is also passed through its
			// _Color.
			this.m_TexMat.SetColor("_Color", color2);
			Vector2 _Pivot = new Vector2(position.x, position.y);
			// The pivot is the top-left corner unless the current key asks to rotate around the
			// centre.
			if (this.m_RotOnCenter)
			{
				_Pivot = position.center;
			}
			if (this.m_RotAngle != 0f)
			{
				UnityEngine.GUIUtility.RotateAroundPivot(this.m_RotAngle, _Pivot);
			}
			Graphics.DrawTexture(position, this.m_Tex, this.m_ImgSrcRect, 0, 0, 0, 0, this.m_TexMat);
			if (this.m_RotAngle != 0f)
			{
				UnityEngine.GUIUtility.RotateAroundPivot(-this.m_RotAngle, _Pivot);
			}
			GUI.color = color;
			return true;
		}
	}
}
