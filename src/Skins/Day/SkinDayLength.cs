/*
 * Day variant of the night length skin that adds no behaviour of its own; Clone builds a fresh
 * instance on the same element, then copies state through the base Copy.
 */
using TalreLin.Geometry.Core.Display;
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Skins.Nigth;
using TalreLin.Geometry.Skins.Fx;
using TalreLin.Geometry.Skins.Picmin;
using UnityEngine;

namespace TalreLin.Geometry.Skins.Day
{
	public class SkinDayLength : SkinNightLength
	{



        
		public SkinDayLength(ElementBase element) : base(element) { }

		public override SkinBase Clone()
		{
			SkinDayLength l_nSkin = new SkinDayLength(element);
			l_nSkin.Copy(this);
			return l_nSkin;
		}		

		public void Copy(SkinLengthBase _Src)
		{

			base.Copy(_Src);
			
		}
	}

}
