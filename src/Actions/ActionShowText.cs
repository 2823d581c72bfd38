/*
 * Draws a localized text label for a fixed duration; the label can move and fade between key
 * positions and can type itself letter by letter. Key positions are PosTarget entries with time
 * offsets. Update_LL picks the segment for the elapsed time and blends position and alpha, and
 * OnGUI draws a box centred on the result and scaled to the screen. Both return false once
 * m_HowLong seconds have passed since StartAction, and only Update_LL moves the label.
 */
using System;
using System.Collections.Generic;
using TalreLin.Geometry.Display;
using TalreLin.Geometry.Localization;
using TalreLin.Geometry.Utilities;
using UnityEngine;
using GUIUtility = TalreLin.Geometry.Utilities.GUIUtility;

namespace TalreLin.Geometry.Actions
{
	public class ActionShowText : ActionBase
	{
		private string m_Text;

		private Vector2 m_Pos;

		private Color m_TextColor;

		private float m_Alpha;

		private float m_HowLong;

		private float m_StartTime;

		/// <summary>
		/// Used as a rotation angle in degrees for RotateAroundPivot, applied around the top-left
		/// corner of the screen box.
		/// </summary>
		public float m_TexteAlpha;

		private bool m_UseTextMgr = true;

		private int m_SkinSize;

		private bool m_LetterByLetter = true;

		private float m_NbLetterPerSec = 30f;

		private TextAnchor m_Anchor = TextAnchor.MiddleCenter;

		private string m_StyleName = "Basic";

		/// <summary>
		/// Default box size; the Rect constructor replaces it.
		/// </summary>
		private readonly float m_Width = 500f;

		private readonly float m_Height = 300f;

		private readonly List<PosTarget> targetPositions = new List<PosTarget>();

		public ActionShowText(Vector2 _Pos, int _SkinSize, string _Text, float _HowLong, Color _TextColor, bool _LetterByLetter = true, string _StyleName = "Basic")
		{
			this.Create(_Pos, _SkinSize, _Text, _HowLong, _TextColor);
			this.m_LetterByLetter = _LetterByLetter;
			this.m_StyleName = _StyleName;
		}

		/// <summary>
		/// Passes Color.clear, so the current GUI.color is used, and replaces the end key so the
		/// text slides from the start to the end over _HowLong.
		/// </summary>
		public ActionShowText(Vector2 _StartPos, Vector2 _EndPos, int _SkinSize, string _Text, float _HowLong, string _StyleName = "Basic")
		{
			this.Create(_StartPos, _SkinSize, _Text, _HowLong, Color.clear);
			PosTarget value = new PosTarget(_EndPos, _HowLong, 1f);
			this.targetPositions[1] = value;
			this.m_StyleName = _StyleName;
		}

		public ActionShowText(Rect _Rect, int _SkinSize, string _Text, float _HowLong, Color _TextColor, bool _LetterByLetter = true, string _StyleName = "Basic")
		{
			Vector2 vector = new Vector2(_Rect.x, _Rect.y);
			this.m_Width = _Rect.width;
			this.m_Height = _Rect.height;
			this.Create(vector, _SkinSize, _Text, _HowLong, _TextColor);
			this.m_LetterByLetter = _LetterByLetter;
			this.m_StyleName = _StyleName;
		}

		/// <summary>
		/// Always leaves two keys: the start position at time 0 and the same position at _HowLong,
		/// so the text stays still unless a key is replaced.
		/// </summary>
		private void Create(Vector2 _Pos, int _SkinSize, string _Text, float _HowLong, Color _TextColor)
		{
			this.m_Pos = _Pos;
			this.m_Alpha = 1f;
			this.m_Text = _Text;
			this.m_HowLong = _HowLong;
			this.m_TextColor = _TextColor;
			this.m_SkinSize = _SkinSize;
			this.targetPositions.Clear();
			PosTarget value = new PosTarget(_Pos, 0f, 1f);
			this.targetPositions.Add(value);
			value = new PosTarget(_Pos, _HowLong, 1f);
			this.targetPositions.Add(value);
		}

		public void SetStartingPos(Vector2 _P)
		{
			PosTarget value = new PosTarget(_P, 0f, 1f);
			this.targetPositions[0] = value;
			this.m_Pos = _P;
		}

		/// <summary>
		/// The segment is the last inner key whose time is before the elapsed time, and the
		/// fraction is taken within it. Example: keys at 0 and 2 with 0.5 s elapsed give segment 0
		/// and fraction 0.25, which is then passed through MathUtility.AsPercent.
		/// </summary>
		public void ComputeInter(ref int _iSeg, ref float _InterT, float _T)
		{
			float num = _T - this.m_StartTime;
			_iSeg = 0;
			// With only two keys this loop does not run and the segment stays 0.
			for (int i = 1; i < this.targetPositions.Count - 1; i++)
			{
				if (this.targetPositions[i].time < num)
				{
					_iSeg = i;
				}
			}
			_InterT = (num - this.targetPositions[_iSeg].time) / (this.targetPositions[_iSeg + 1].time - this.targetPositions[_iSeg].time);
			_InterT = MathUtility.AsPercent(_InterT);
		}

		public void ComputePos(float _T)
		{
			int num = 0;
			float _InterT = 0f;
			this.ComputeInter(ref num, ref _InterT, _T);
			// Linear blend: a fraction of 0.25 from (0,0) to (100,0) gives (25,0).
			this.m_Pos = this.targetPositions[num].position * (1f - _InterT) + this.targetPositions[num + 1].position * _InterT;
			this.m_Alpha = this.targetPositions[num].alpha * (1f - _InterT) + this.targetPositions[num + 1].alpha * _InterT;
		}

		public override void StartAction()
		{
			this.m_StartTime = Time.time;
		}

		public override bool Update_LL()
		{
			if (Time.time - this.m_StartTime >= this.m_HowLong)
			{
				return false;
			}
			this.ComputePos(Time.time);
			return true;
		}

		public override bool OnGUI()
		{
			if (Time.time - this.m_StartTime >= this.m_HowLong)
			{
				return false;
			}
			Rect position = default(Rect);
			position.x = this.m_Pos.x - this.m_Width / 2f;
			position.y = this.m_Pos.y - this.m_Height / 2f;
			position.width = this.m_Width;
			position.height = this.m_Height;
			Color color = GUI.color;
			// Color.clear stands for "keep GUI.color"; the interpolated alpha overrides the alpha
			// in either case.
			if (this.m_TextColor != Color.clear)
			{
				color = this.m_TextColor;
			}
			color.a = this.m_Alpha;
			string text = this.m_Text;
			if (this.m_UseTextMgr)
			{
				text = TextManager.Get(this.m_Text, Array.Empty<object>());
			}
			int num = 0;
			if (this.m_LetterByLetter)
			{
				// Example: 30 letters per second after 0.5 s shows 15 characters; once the count
				// reaches the length, the full string is shown.
				num = (int)(this.m_NbLetterPerSec * (Time.time - this.m_StartTime));
				if (num >= 0 && num < text.Length)
				{
					text = text.Substring(0, num);
				}
			}
			Rect r = GUIUtility.AdaptToScreenR(position, false);
			Vector2 zero = new Vector2(r.x, r.y);
			if (this.m_TexteAlpha != 0f)
			{
				UnityEngine.GUIUtility.RotateAroundPivot(this.m_TexteAlpha, zero);
			}
			FontManager.Instance.SetStyle(this.m_StyleName);
			FontManager.Instance.GUILabel(r, text, color, this.m_SkinSize, this.m_Anchor, false, true);
			if (this.m_TexteAlpha != 0f)
			{
				// The rotation is undone right after the label so that later GUI drawing is not
				// rotated.
				UnityEngine.GUIUtility.RotateAroundPivot(-this.m_TexteAlpha, zero);
			}
			FontManager.Instance.SetDefaultStyle();
			return true;
		}
	}
}
