/*
 * Holds named IMGUI styles and draws labels with them. The font size comes either from a fixed
 * table scaled to screen width or from a search for the largest size whose wrapped text fits the
 * rect. Zenject calls Initialize, which registers the styles and publishes the static Instance,
 * and Dispose clears them. GUILabel changes the current style's color and alignment for one draw.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace TalreLin.Geometry.Display
{
	using TalreLin.Geometry.Utilities;
	using TalreLin.Geometry.Localization;

	public class FontManager : IInitializable, IDisposable
	{
		public void Initialize()
		{
			Instance = this;
			baseStyle = new GUIStyle
			{
				font = Resources.Load("Images/SplashScreen/Grandstander-Bold") as Font,
				wordWrap = true
			};
			styleMap.Add("Basic", baseStyle);
			var slappyStyle = new GUIStyle
			{
				font = Resources.Load("Images/SplashScreen/Grandstander-Bold") as Font,
				wordWrap = true
			};
			styleMap.Add("Slappy", slappyStyle);
			currentStyle = baseStyle;
		}

		public void Dispose()
		{
			Instance = null;
			styleMap.Clear();
			baseStyle = null;
			currentStyle = null;
		}

		public static FontManager Instance { get; private set; }

		public void SetStyle(string _StyleName)
		{
			// This indexer throws KeyNotFoundException for any name other than the registered
			// "Basic" and "Slappy".
			currentStyle = styleMap[_StyleName];
		}
		public void SetDefaultStyle()
		{
			SetStyle("Basic");
			
		}

		private int GetFixedSize(int _id)
		{
			// Sizes are 1-based and clamped: 1 gives 16, 3 gives 48, 9 gives 80, and 0 or less
			// gives 16.
			_id = Mathf.Max(Mathf.Min(_id - 1, fixedSize.Length -1), 0);
			return fixedSize[_id];
		}

		public void GUILabel(Rect _rct, string _content, int _size = 0, TextAnchor _Anchor = TextAnchor.UpperLeft, bool _IsLocalized = false, bool _UseFixedSize = true)
		{
			GUILabel(_rct,_content, Color.white, _size, _Anchor, _IsLocalized, _UseFixedSize);
		}

		public void GUILabel(Rect _rct, string _content, Color _color, int _size = 0, TextAnchor _Anchor = TextAnchor.UpperLeft, bool _IsLocalized = false, bool _UseFixedSize = true)
		{
			if (_IsLocalized)
			{
				_content = TextManager.Get(_content);
			}
			Color prev = currentStyle.normal.textColor;
			currentStyle.alignment= _Anchor;
			currentStyle.normal.textColor = _color;
			TextAnchor previousAnchor = currentStyle.alignment;
			// A positive size selects a table or raw size scaled to the screen. Zero or less fits
			// the text to the rect instead.
			if (_size > 0)
			{
				int fontSize = _size;
				if (_UseFixedSize)
				{
					fontSize = GetFixedSize(_size);
				}

				StandardToScreen(ref currentStyle, fontSize);
			}
			else
			{

				FitFontWithRect(ref currentStyle, _rct, _content);
			}

			GUI.Label(_rct, _content, currentStyle);
			currentStyle.normal.textColor = prev;
			currentStyle.alignment = previousAnchor;
		}

		public enum Type
		{
			Title,
			Tuto
		}

		private readonly Dictionary<string, GUIStyle> styleMap = new Dictionary<string, GUIStyle>();
		private GUIStyle baseStyle;
		private GUIStyle currentStyle;
		private readonly int[] fixedSize = {16, 24, 48, 80};

		private void FitFontWithRect(ref GUIStyle _Gst, Rect _rct, string _txt,  int _min = 0, int _max = 128)
		{
			_rct = _rct.ZoomRect (0.98f);
			float Width = _rct.width;
			float Height = _rct.height;
			int pmin = _min;
			int pmax = _max;
			int mid = (int)((pmin + pmax)/ 2.0f);
			_Gst.fontSize = mid;
			GUIContent gc = new GUIContent(_txt);
			// This is a binary search on font size. If the wrapped height at the rect's width is
			// below the rect's height, the lower bound rises, otherwise the upper bound falls,
			// until the bounds are within 2. Starting from 0..128, the first probe is 64; if it
			// fits, the range becomes 64..128 and the next probe is 96.
			while (Mathf.Abs(pmin - pmax) > 2)
			{
				mid = (int)((pmin + pmax)/ 2.0f);
				_Gst.fontSize = mid;

				if (_Gst.CalcHeight(gc,Width) < Height)
				{
					pmin = mid;
				}
				else
				{
					pmax = mid;
				}
			}
			mid = (int)((pmin + pmax)/ 2.0f);
			_Gst.fontSize = mid;
		}

		private static void StandardToScreen(ref GUIStyle style , int sizeStandard)
		{
			style.fontSize = Mathf.RoundToInt(sizeStandard * GUIUtility.AdaptScreenWidthFactor());
		}
	}
}
