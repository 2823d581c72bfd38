using UnityEngine;
using TalreLin.Geometry.Utilities;

namespace TalreLin.Geometry.Display
{
	/// <summary>
	/// A colour as a shift of hue (h, in degrees), chroma (s) and value (v, -100 to 100), the
	/// values the HSV shader takes as _DecalHue, _DecalChroma and _DecalValue (v / 100).
	/// </summary>
	public class HSV
	{
		public float h;
		public float s;
		public float v;

		public HSV()
		{
		}

		public HSV(float _h, float _s, float _v)
		{
			h = _h;
			s = _s;
			v = _v;
		}

		public HSV(HSV _Src) : this(_Src.h, _Src.s, _Src.v)
		{
		}

		/// <summary>
		/// The colour at hue h, saturation s percent and brightness _Value, darkened or brightened
		/// by v percent: (0, 0, 0) is grey, and a v of -100 is black.
		/// </summary>
		public Color ComputeRGB(float _Value)
		{
			float hue = Mathf.Repeat(h, 360f) / 60f;
			float sat = Mathf.Clamp01(s / 100f);
			float val = Mathf.Clamp01(_Value * (1f + v / 100f));

			// Standard hue sextants: r, g and b each follow the hue around the colour wheel.
			float r = Mathf.Clamp01(Mathf.Abs(hue - 3f) - 1f);
			float g = Mathf.Clamp01(2f - Mathf.Abs(hue - 2f));
			float b = Mathf.Clamp01(2f - Mathf.Abs(hue - 4f));

			return new Color(val * (1f - sat + sat * r), val * (1f - sat + sat * g), val * (1f - sat + sat * b), 1f);
		}

		public Material CreateHSVMaterial()
		{
			Material mat = CreateHSVMaterial(h, s);
			mat.SetFloat("_DecalValue", v / 100f);
			return mat;
		}

		public static Material CreateHSVMaterial(float _h, float _s)
		{
			Material mat = new Material(Shader.Find("HSV"));
			mat.SetFloat("_DecalHue", _h);
			mat.SetFloat("_DecalChroma", _s);
			return mat;
		}

		public bool AreSameHSV(HSV _Other)
		{
			return EqualityUtility.AreSameHSV(this, _Other);
		}
	}
}
