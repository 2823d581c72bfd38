/*
 * Maps integer group ids to one of ten named colors, each with an HSV value and a material built
 * from that value. Both lookup tables are static and are filled by FillColorDictionary, which the
 * constructor runs. The instance group methods reduce an id with GetColorEnumFromGroup and then
 * read those static tables. The static getters dereference the tables directly, so an instance
 * must exist before they are called.
 */
using UnityEngine;
using System.Collections.Generic;
namespace TalreLin.Geometry.Display
{
	public class ColorManager
	{
		public enum ColorEnumHSV  			//Do not change value ordering (in direct correspondance below hue groups)
		{
			beige=0,
			rouge,
			orange,
			sable,
			vin,
			jaune,
			bleu,

			vert,
			turquoise,
			gris,


			/// <summary>
			/// NbColors counts the ten real colors and is the modulus for group ids, so Undefined,
			/// which comes after it, is never produced by that reduction.
			/// </summary>
			NbColors,Undefined
		}
		private static Dictionary<ColorEnumHSV, Material> m_DMaterialByValuesHSV;
		private static Dictionary<ColorEnumHSV, HSV> m_KEnum_VHSV;
		public static ColorManager m_Inst;
		public ColorManager()
		{
			m_Inst = this;
			FillColorDictionary();
		}
		public static void Init()
		{
			m_Inst = new ColorManager();
			m_Inst.FillColorDictionary();
		}
		private void FillColorDictionary()
		{
			m_KEnum_VHSV = new Dictionary<ColorEnumHSV, HSV>()
			{
				{ColorEnumHSV.beige,   new HSV(0,0,0)},
				{ColorEnumHSV.rouge,    new HSV(-25,42,9)},
				{ColorEnumHSV.orange,   new HSV(-111,36,-5)},
				{ColorEnumHSV.sable,    new HSV(15,70,-25)},
				{ColorEnumHSV.vin,      new HSV(105,41,-16)},
				{ColorEnumHSV.jaune,    new HSV(-158,70,2)},
				{ColorEnumHSV.bleu,     new HSV(150,30,0)},

				{ColorEnumHSV.vert,      new HSV(44,44,-30)},
				{ColorEnumHSV.turquoise,      new HSV(-15,-44,-8)},
				{ColorEnumHSV.gris,     new HSV(-66,93,-19)},

				{ColorEnumHSV.Undefined, new HSV(0,0,-100)}
			};
			// The Undefined material is built from beige's HSV, not from the HSV stored for
			// Undefined.
			m_DMaterialByValuesHSV = new Dictionary<ColorEnumHSV, Material>()
			{
				{ColorEnumHSV.beige,m_KEnum_VHSV[ColorEnumHSV.beige].CreateHSVMaterial()},
				{ColorEnumHSV.rouge,m_KEnum_VHSV[ColorEnumHSV.rouge].CreateHSVMaterial()},
				{ColorEnumHSV.orange,m_KEnum_VHSV[ColorEnumHSV.orange].CreateHSVMaterial()},
				{ColorEnumHSV.sable,m_KEnum_VHSV[ColorEnumHSV.sable].CreateHSVMaterial()},
				{ColorEnumHSV.vin,m_KEnum_VHSV[ColorEnumHSV.vin].CreateHSVMaterial()},
				{ColorEnumHSV.jaune,m_KEnum_VHSV[ColorEnumHSV.jaune].CreateHSVMaterial()},
				{ColorEnumHSV.bleu,m_KEnum_VHSV[ColorEnumHSV.bleu].CreateHSVMaterial()},
				{ColorEnumHSV.vert,m_KEnum_VHSV[ColorEnumHSV.vert].CreateHSVMaterial()},
				{ColorEnumHSV.turquoise,m_KEnum_VHSV[ColorEnumHSV.turquoise].CreateHSVMaterial()},
				{ColorEnumHSV.gris,m_KEnum_VHSV[ColorEnumHSV.gris].CreateHSVMaterial()},
				{ColorEnumHSV.Undefined,m_KEnum_VHSV[ColorEnumHSV.beige].CreateHSVMaterial()}

			};
		}
		public static HSV GetColorHSV(ColorEnumHSV _ColEnum)
		{
			if (m_KEnum_VHSV.ContainsKey(_ColEnum))	return m_KEnum_VHSV[_ColEnum];
			else return new HSV();
		}
		/// <summary>
		/// A key with no material, such as NbColors or a cast out-of-range value, falls back to
		/// beige instead of throwing.
		/// </summary>
		public static Material GetMaterial(ColorEnumHSV _ColEnum)
		{
			if (m_DMaterialByValuesHSV.ContainsKey(_ColEnum))	return m_DMaterialByValuesHSV[_ColEnum];
			else return  m_DMaterialByValuesHSV[ColorEnumHSV.beige];
		}
		// Gets//
		public ColorEnumHSV GetColorEnumFromGroup(int _G)
		{
			// Group -1 is beige, and other ids wrap: 13 gives 13 % 10 = 3, which is sable. Other
			// negative ids stay negative, so -3 is no key. GetColorHSV then returns a default HSV
			// and GetMaterial returns beige.
			if (_G == -1) return ColorEnumHSV.beige;
			return (ColorEnumHSV)(_G%((int)ColorEnumHSV.NbColors));
		}
		public HSV GetHSVFromGroup(int _G)
		{
			return GetColorHSV(GetColorEnumFromGroup(_G));
		}
		public Material GetMaterialFromGroup(int _G)
		{
		 	return  GetMaterial(GetColorEnumFromGroup(_G));
		}
		public Color GetColorFromGroup(int _group){
			return GetHSVFromGroup(_group).ComputeRGB(0.8f);
		}
	}
}
