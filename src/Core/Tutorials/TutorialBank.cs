/*
 * Holds a static catalogue of badge and evolution entries for the tutorials and looks entries up
 * by tutorial name or rule name. Both lists live in static fields shared by every instance and are
 * filled lazily: badges on the first call that runs InitBadgesInfoIfNecessary, evolution entries
 * on the first GetEvoInfo call. Each entry stores a tutorial's type name as a string, and GetTuto
 * turns such a name back into a new TutoControl instance. Image paths are built by joining a base
 * path with a suffix, and display text is stored as dotted "Polydex." strings made from a short
 * code.
 */
using UnityEngine;
using System.Collections.Generic;

namespace TalreLin.Geometry.Core.Tutorials
	{
	public class TutorialBank
	{
		/// <summary>
		/// One badge card. It holds display strings, image paths, a stored position, and up to two
		/// tutorial names and two rule names that the static lookups compare against.
		/// </summary>
		public class BadgeInfo
		{
			/// <summary>
			/// Entries built in this class use only Triangle, Quad and Power; Evolution and Goal
			/// are never assigned here.
			/// </summary>
			public enum Category { Evolution = 0, Triangle, Quad, Power, Goal };

			/// <summary>
			/// Only the entry stored in m_UltimateBadgeInfo sets this to true in this class, so it
			/// tells that one entry apart from the others in m_LBadgeInfo.
			/// </summary>
			public bool m_IsUltimate;

			/// <summary>
			/// Sets the base path read by GetFullPath and GetFullPathSelected; the suffix is added
			/// only when those methods are called, so a later change to m_IsRecto still takes
			/// effect.
			/// </summary>
			public void SetTexPath(string _path)
			{
				m_TexPath = _path;
			}

			/// <summary>
			/// Adds "_NORMAL" when m_IsRecto is true and "_RECIP" otherwise. For example, base
			/// "Images/Polydex/Triangles/TRI" gives "Images/Polydex/Triangles/TRI_NORMAL". Every
			/// entry built in this class leaves m_IsRecto true.
			/// </summary>
			public string GetFullPath()
			{
				string Res = m_TexPath + "_NORMAL";
				if (!m_IsRecto)
					Res = m_TexPath + "_RECIP";
				return Res;
			}

			/// <summary>
			/// Same choice as GetFullPath, with "_select" placed before the suffix. Base
			/// "Images/Polydex/Quads/QUAD" with m_IsRecto true gives
			/// "Images/Polydex/Quads/QUAD_select_NORMAL".
			/// </summary>
			public string GetFullPathSelected()
			{
				string Res = m_TexPath + "_select_NORMAL";
				if (!m_IsRecto)
					Res = m_TexPath + "_select_RECIP";
				return Res;
			}

			/// <summary>
			/// These defaults remain only on fields that a builder method does not overwrite.
			/// GetBadgeInfoTxt always replaces m_Name and m_Description.
			/// </summary>
			public string m_Name = "New Power";
			public Category m_Category = Category.Power;
			public string m_Description = "Please add badge info in TutoBk...";
			/// <summary>
			/// When false, both path getters switch from the "_NORMAL" suffix to "_RECIP".
			/// </summary>
			public bool m_IsRecto = true;
			/// <summary>
			/// Filled only when GetBadgeInfoTxt is called with _DoReciprocal true. Otherwise it
			/// stays empty.
			/// </summary>
			public string m_VersoName = "";
			/// <summary>
			/// Stored per entry and never read in this class.
			/// </summary>
			public Vector2 m_Pos = Vector2.zero;
			public string m_CardTexPath = "Images/Polydex/Triangles/Cards/TRI_scalen";
			public string m_BadgeTexPath = "Images/Polydex/Triangles/Badges/TRI_scalen";
			/// <summary>
			/// Private, so it can be changed only through SetTexPath. All three builder methods set
			/// it to a per-category base path.
			/// </summary>
			string m_TexPath = "Images/Polydex/Triangles/TRI";
			/// <summary>
			/// GetBadgeInfo compares the tutorial name fields. GetBadgeFromRuleName compares the
			/// rule name fields. No builder here sets m_Tuto2, so it stays empty on every entry.
			/// </summary>
			public string m_Tuto1 = "";
			public string m_Tuto2 = "";
			public string m_Rule1 = "";
			public string m_Rule2 = "";
		}

		/// <summary>
		/// Set only at the end of CreatePowerBadges, so it stays null until the badge list has been
		/// built. The same object is also added to m_LBadgeInfo, so a change made through either
		/// reference shows in both.
		/// </summary>
		static BadgeInfo m_UltimateBadgeInfo = null;
		/// <summary>
		/// An empty list is treated as "not yet built". No code here clears the list, so it is
		/// built at most once through InitBadgesInfoIfNecessary.
		/// </summary>
		static List<BadgeInfo> m_LBadgeInfo = new List<BadgeInfo>();
		/// <summary>
		/// Has no setup of its own. All catalogue state is static and shared across instances.
		/// </summary>
		public TutorialBank()
		{
		}

		/// <summary>
		/// The call order sets the list order: triangle, then quad, then power badges, with the
		/// ultimate badge last. Lookups that return the first match depend on this order.
		/// </summary>
		protected static void CreateBadgeInfoList()
		{
			CreateTriangleBadges();
			CreateQuadBadges();
			CreatePowerBadges();
		}

		/// <summary>
		/// Builds the name and description strings from one code. For example, "Iso_Length" gives
		/// "Polydex.Iso_Length_Name" and "Polydex.Iso_Length_Description". With _DoReciprocal true,
		/// m_VersoName becomes "Polydex.Reciprocal_Iso_Length_Name", which matches the m_Name built
		/// for the "Reciprocal_Iso_Length" entry that follows it. The passed object is modified in
		/// place.
		/// </summary>
		static void GetBadgeInfoTxt(ref BadgeInfo _BInfo, string _Code, bool _DoReciprocal = false)
		{
			_BInfo.m_Name = "Polydex." + _Code + "_Name";
			_BInfo.m_Description = "Polydex." + _Code + "_Description";
			if (_DoReciprocal)
				_BInfo.m_VersoName = "Polydex.Reciprocal_" + _Code + "_Name";
		}

		/// <summary>
		/// Filled on the first GetEvoInfo call. An empty count means it has not been built yet.
		/// </summary>
		static List<EvoInfo> m_LEvoInfo = new List<EvoInfo>();
		/// <summary>
		/// One evolution stage of a shape family. It holds image paths, layout offsets, a tutorial
		/// name to match on, and counts of equal sides, right angles, parallel side pairs and equal
		/// angles.
		/// </summary>
		public class EvoInfo
		{
			public string m_Name = "";
			public string m_FamillyStr = "";
			public string m_CharTexPath = "";
			public string m_SymboleTexPath = "";
			public string m_ShieldValuePath = "";
			public Vector2 m_CenterPos = Vector2.zero;
			public Vector2 m_ShieldOffPos = Vector2.zero;
			/// <summary>
			/// Used unless an entry overrides it. Every entry that sets m_IsNameOnRight to false
			/// also sets its own m_LineOffPos.
			/// </summary>
			public Vector2 m_LineOffPos = new Vector2(4, 18);
			public bool m_IsNameOnRight = true;
			public string m_MathName = "";
			public string m_Tuto = "";
			public int m_NbrEqualSide, m_NbrAngleRight, m_NbrParraSide,m_NbrEqualAngle;
		}
		/// <summary>
		/// Builds three image paths from the family code and stage index, and records the code as
		/// the family string. The value is padded to three digits with "000": 3 becomes "POLY_003",
		/// 30 becomes "POLY_030" and 800 stays "POLY_800". Code "TRI" with index 2 gives
		/// ".../Chars/POLY_TRI2" and ".../Shapes/POLY_TRI2".
		/// </summary>
		private static void GetEvolutionInfo(ref EvoInfo _Info, string _Code, int _Index, int _Value)
		{
			_Info.m_CharTexPath = "Images/Polydex/Evolution/Chars/POLY_" + _Code + _Index.ToString();
			_Info.m_FamillyStr = _Code;
			_Info.m_ShieldValuePath = "Images/Polydex/Evolution/Values/POLY_" + _Value.ToString("000");
			_Info.m_SymboleTexPath = "Images/Polydex/Evolution/Shapes/POLY_" + _Code + _Index.ToString();
		}
		/// <summary>
		/// Adds ten entries in a fixed order: four triangle stages, then six quadrilateral stages.
		/// Each m_Tuto is the type name that GetEvoInfo matches against. Each stage reuses the
		/// local variable only after assigning it a fresh EvoInfo, so every list slot refers to a
		/// separate object.
		/// </summary>
		static void CreateEvoInfoList()
		{
			EvoInfo Info = new EvoInfo();
			Info.m_Name = "Polydex.Triangulum";
			GetEvolutionInfo(ref Info, "TRI", 1, 3);
			Info.m_CenterPos = new Vector2(290f, 207f);
			Info.m_ShieldOffPos = new Vector2(12f, -60f);
			Info.m_Tuto = typeof(TutoDrawTriangle).Name;
			Info.m_MathName = "Shape.Tri";
			// A plain triangle has no special properties, so all four counts are zero. The later
			// stages raise them, for example isosceles to 2 equal sides and 2 equal angles.
			Info.m_NbrEqualSide = 0; Info.m_NbrAngleRight = 0; Info.m_NbrParraSide = 0; Info.m_NbrEqualAngle = 0;
			m_LEvoInfo.Add(Info);

			Info = new EvoInfo();
			Info.m_Name = "Polydex.Isosceles";
			GetEvolutionInfo(ref Info, "TRI", 2, 30);
			Info.m_CenterPos = new Vector2(371f, 299f);
			Info.m_ShieldOffPos = new Vector2(25f, -58f);
			Info.m_Tuto = typeof(TutoCreateTriangleIso).Name;
			Info.m_MathName = "Shape.TriIso";
			Info.m_NbrEqualSide = 2; Info.m_NbrAngleRight = 0; Info.m_NbrParraSide = 0; Info.m_NbrEqualAngle = 2;
			m_LEvoInfo.Add(Info);

			Info = new EvoInfo();
			Info.m_Name = "Polydex.Aequilaterus";
			GetEvolutionInfo(ref Info, "TRI", 3, 100);
			Info.m_CenterPos = new Vector2(382f, 433f);
			Info.m_ShieldOffPos = new Vector2(24f, -55f);
			Info.m_Tuto = typeof(TutoCreateEquil).Name;
			Info.m_MathName = "Shape.TriEquil";
			Info.m_NbrEqualSide = 3; Info.m_NbrAngleRight = 0; Info.m_NbrParraSide = 0; Info.m_NbrEqualAngle = 3;
			m_LEvoInfo.Add(Info);

			Info = new EvoInfo();
			Info.m_Name = "Polydex.TriRectus";
			GetEvolutionInfo(ref Info, "TRI", 4, 100);
			Info.m_CenterPos = new Vector2(207f, 430f);
			Info.m_ShieldOffPos = new Vector2(10f, -64f);
			// This entry and the later ones that set m_IsNameOnRight false give a negative x line
			// offset along with the left-side name.
			Info.m_LineOffPos = new Vector2(-136f, 8f);
			Info.m_Tuto = typeof(TutoTriRect).Name;
			Info.m_IsNameOnRight = false;
			Info.m_MathName = "Shape.TriRct";
			Info.m_NbrEqualSide = 0; Info.m_NbrAngleRight = 1; Info.m_NbrParraSide = 0; Info.m_NbrEqualAngle = 0;
			m_LEvoInfo.Add(Info);

			Info = new EvoInfo();
			Info.m_Name = "Polydex.Quadrilaterum";
			GetEvolutionInfo(ref Info, "QUA", 1, 4);
			Info.m_CenterPos = new Vector2(730f, 210f);
			Info.m_ShieldOffPos = new Vector2(20f, -75f);
			Info.m_Tuto = typeof(TutoDrawQuad).Name;
			Info.m_MathName = "Shape.Quad";
			Info.m_NbrEqualSide = 0; Info.m_NbrAngleRight = 0; Info.m_NbrParraSide = 0; Info.m_NbrEqualAngle = 0;
			m_LEvoInfo.Add(Info);

			Info = new EvoInfo();
			Info.m_Name = "Polydex.Trapezium";
			GetEvolutionInfo(ref Info, "QUA", 2, 40);
			Info.m_CenterPos = new Vector2(732f, 315f);
			Info.m_ShieldOffPos = new Vector2(23f, -65f);
			Info.m_Tuto = typeof(TutoCreateTrapeze).Name;
			Info.m_MathName = "Shape.Trap";
			Info.m_NbrEqualSide = 0; Info.m_NbrAngleRight = 0; Info.m_NbrParraSide = 1; Info.m_NbrEqualAngle = 0;
			m_LEvoInfo.Add(Info);

			Info = new EvoInfo();
			Info.m_Name = "Polydex.Parallelogrammum";
			GetEvolutionInfo(ref Info, "QUA", 3, 100);
			Info.m_CenterPos = new Vector2(731f, 428f);
			Info.m_ShieldOffPos = new Vector2(15f, -70f);
			Info.m_Tuto = typeof(TutoCreateParallelogram).Name;
			Info.m_MathName = "Shape.Parra";
			Info.m_NbrEqualSide = 0; Info.m_NbrAngleRight = 0; Info.m_NbrParraSide = 2; Info.m_NbrEqualAngle = 0;
			m_LEvoInfo.Add(Info);

			Info = new EvoInfo();
			Info.m_Name = "Polydex.Rhombus";
			// Index 5 is used here and index 4 for the next entry, so list order and image index
			// differ for these two. GetEvoInfo matches on m_Tuto, not on position.
			GetEvolutionInfo(ref Info, "QUA", 5, 300);
			Info.m_CenterPos = new Vector2(585f, 535f);
			Info.m_ShieldOffPos = new Vector2(34f, -68f);
			Info.m_LineOffPos = new Vector2(-185f, 75f);
			Info.m_Tuto = typeof(TutoPopupLosange).Name;
			Info.m_IsNameOnRight = false;
			Info.m_MathName = "Shape.Loz";
			Info.m_NbrEqualSide = 4; Info.m_NbrAngleRight = 0; Info.m_NbrParraSide = 2; Info.m_NbrEqualAngle = 0;
			m_LEvoInfo.Add(Info);

			Info = new EvoInfo();
			Info.m_Name = "Polydex.Rectangulum";
			GetEvolutionInfo(ref Info, "QUA", 4, 400);
			Info.m_CenterPos = new Vector2(888f, 538f);
			Info.m_ShieldOffPos = new Vector2(20f, -68f);
			Info.m_LineOffPos = new Vector2(-185f, 75f);
			Info.m_Tuto = typeof(TutoPopupRect).Name;
			Info.m_IsNameOnRight = false;
			Info.m_MathName = "Shape.Rect";
			Info.m_NbrEqualSide = 0; Info.m_NbrAngleRight = 4; Info.m_NbrParraSide = 2; Info.m_NbrEqualAngle = 4;
			m_LEvoInfo.Add(Info);

			Info = new EvoInfo();
			Info.m_Name = "Polydex.Quadratum";
			GetEvolutionInfo(ref Info, "QUA", 6, 800);
			Info.m_CenterPos = new Vector2(735f, 653f);
			Info.m_ShieldOffPos = new Vector2(40f, -43f);
			Info.m_LineOffPos = new Vector2(-195f, 45f);
			Info.m_Tuto = typeof(TutoPopupSquare).Name;
			Info.m_IsNameOnRight = false;
			Info.m_MathName = "Shape.Sqr";
			// The square has the highest count in each of the four fields: 4 equal sides, 4 right
			// angles, 2 parallel pairs and 4 equal angles.
			Info.m_NbrEqualSide = 4; Info.m_NbrAngleRight = 4; Info.m_NbrParraSide = 2; Info.m_NbrEqualAngle = 4;
			m_LEvoInfo.Add(Info);
		}

		/// <summary>
		/// Adds eleven triangle badges: a base badge, then five direct and reciprocal pairs. Each
		/// reciprocal entry comes right after its direct badge on the same y, with an x about 54
		/// larger (for example 248 and 302). Reciprocal entries call GetBadgeInfoTxt with
		/// _DoReciprocal false and point to image paths ending in "_RECIP".
		/// </summary>
		protected static void CreateTriangleBadges()
		{
			BadgeInfo bi = new BadgeInfo();
			// The default _DoReciprocal of false leaves m_VersoName empty for the base badge.
			GetBadgeInfoTxt(ref bi, "TriBase_Points");
			bi.m_Category = BadgeInfo.Category.Triangle;
			bi.SetTexPath("Images/Polydex/Triangles/TRI");
			bi.m_CardTexPath = "Images/Polydex/Triangles/Cards/TRI_scalen";
			bi.m_BadgeTexPath = "Images/Polydex/Triangles/Badges/TRI_scalen";
			bi.m_Pos = new Vector2(132f, 392f);
			bi.m_Tuto1 = typeof(TutoDrawTriangle).Name;
			bi.m_Rule1 = "TriBase_Points";
			m_LBadgeInfo.Add(bi);

			bi = new BadgeInfo();
			GetBadgeInfoTxt(ref bi, "Iso_Length", true);
			bi.m_Category = BadgeInfo.Category.Triangle;
			bi.SetTexPath("Images/Polydex/Triangles/TRI");
			bi.m_CardTexPath = "Images/Polydex/Triangles/Cards/TRI_iso_longueur";
			bi.m_BadgeTexPath = "Images/Polydex/Triangles/Badges/TRI_iso_longueur";
			bi.m_Pos = new Vector2(248f, 272f);
			bi.m_Tuto1 = typeof(TutoCreateTriangleIso).Name;
			bi.m_Rule1 = "Iso_Length";
			m_LBadgeInfo.Add(bi);

			bi = new BadgeInfo();
			GetBadgeInfoTxt(ref bi, "Reciprocal_Iso_Length", false);
			bi.m_Category = BadgeInfo.Category.Triangle;
			bi.SetTexPath("Images/Polydex/Triangles/TRI");
			bi.m_CardTexPath = "Images/Polydex/Triangles/Cards/TRI_iso_longueur_RECIP";
			bi.m_BadgeTexPath = "Images/Polydex/Triangles/Badges/TRI_iso_longueur_RECIP";
			bi.m_Pos = new Vector2(302f, 272f);
			bi.m_Tuto1 = typeof(TutoDbleClickOnTriangle).Name;
			// This rule name is also used by the Reciprocal_Iso_Angle entry below, so
			// GetBadgeFromRuleName returns this earlier entry for it.
			bi.m_Rule1 = "Reciprocal_EltShapeTriIso";
			m_LBadgeInfo.Add(bi);

			bi = new BadgeInfo();
			GetBadgeInfoTxt(ref bi, "Iso_Angle", true);
			bi.m_Category = BadgeInfo.Category.Triangle;
			bi.SetTexPath("Images/Polydex/Triangles/TRI");
			bi.m_CardTexPath = "Images/Polydex/Triangles/Cards/TRI_iso_angle";
			bi.m_BadgeTexPath = "Images/Polydex/Triangles/Badges/TRI_iso_angle";
			bi.m_Pos = new Vector2(248f, 371f);
			bi.m_Tuto1 = typeof(TutoCbAngleToEquil).Name;
			bi.m_Rule1 = "Iso_Angle";
			m_LBadgeInfo.Add(bi);

			bi = new BadgeInfo();
			GetBadgeInfoTxt(ref bi, "Reciprocal_Iso_Angle", false);
			bi.m_Category = BadgeInfo.Category.Triangle;
			bi.SetTexPath("Images/Polydex/Triangles/TRI");
			bi.m_CardTexPath = "Images/Polydex/Triangles/Cards/TRI_iso_angle_RECIP";
			bi.m_BadgeTexPath = "Images/Polydex/Triangles/Badges/TRI_iso_angle_RECIP";
			bi.m_Pos = new Vector2(303f, 371f);
			// The rule is assigned before the tutorial here, unlike the other entries. The order
			// of these two assignments does not affect the result.
			bi.m_Rule1 = "Reciprocal_EltShapeTriIso";
			bi.m_Tuto1 = typeof(TutoDbleClickOnTriEquil).Name;
			m_LBadgeInfo.Add(bi);

			bi = new BadgeInfo();
			GetBadgeInfoTxt(ref bi, "Equil_Length", true);
			bi.m_Category = BadgeInfo.Category.Triangle;
			bi.SetTexPath("Images/Polydex/Triangles/TRI");
			bi.m_CardTexPath = "Images/Polydex/Triangles/Cards/TRI_equi_longueur";
			bi.m_BadgeTexPath = "Images/Polydex/Triangles/Badges/TRI_equi_longueur";
			bi.m_Pos = new Vector2(449f, 272f);
			bi.m_Tuto1 = typeof(TutoCreateEquil).Name;
			bi.m_Rule1 = "Equil_Length";
			m_LBadgeInfo.Add(bi);

			bi = new BadgeInfo();
			GetBadgeInfoTxt(ref bi, "Reciprocal_Equil_Length", false);
			bi.m_Category = BadgeInfo.Category.Triangle;
			bi.SetTexPath("Images/Polydex/Triangles/TRI");
			bi.m_CardTexPath = "Images/Polydex/Triangles/Cards/TRI_equi_longueur_RECIP";
			bi.m_BadgeTexPath = "Images/Polydex/Triangles/Badges/TRI_equi_longueur_RECIP";
			bi.m_Pos = new Vector2(502f, 272f);
			bi.m_Tuto1 = typeof(TutoDbleClickOnTriangle).Name;
			// Shared with the Reciprocal_Equil_Angle entry, so a rule-name lookup returns this
			// one, since it comes first in the list.
			bi.m_Rule1 = "Reciprocal_EltShapeTriEquil";
			m_LBadgeInfo.Add(bi);

			bi = new BadgeInfo();
			GetBadgeInfoTxt(ref bi, "Equil_Angle", true);
			bi.m_Category = BadgeInfo.Category.Triangle;
			bi.SetTexPath("Images/Polydex/Triangles/TRI");
			bi.m_CardTexPath = "Images/Polydex/Triangles/Cards/TRI_equi_angle";
			bi.m_BadgeTexPath = "Images/Polydex/Triangles/Badges/TRI_equi_angle";
			bi.m_Pos = new Vector2(449f, 371f);
			bi.m_Tuto1 = typeof(TutoCbAngleToEquil).Name;
			bi.m_Rule1 = "Equil_Angle";
			m_LBadgeInfo.Add(bi);

			bi = new BadgeInfo();
			GetBadgeInfoTxt(ref bi, "Reciprocal_Equil_Angle", false);
			bi.m_Category = BadgeInfo.Category.Triangle;
			bi.SetTexPath("Images/Polydex/Triangles/TRI");
			bi.m_CardTexPath = "Images/Polydex/Triangles/Cards/TRI_equi_angle_RECIP";
			bi.m_BadgeTexPath = "Images/Polydex/Triangles/Badges/TRI_equi_angle_RECIP";
			bi.m_Pos = new Vector2(502f, 371f);
			bi.m_Tuto1 = typeof(TutoDbleClickOnTriEquil).Name;
			bi.m_Rule1 = "Reciprocal_EltShapeTriEquil";
			m_LBadgeInfo.Add(bi);

			bi = new BadgeInfo();
			GetBadgeInfoTxt(ref bi, "TriRect_Angle", true);
			bi.m_Category = BadgeInfo.Category.Triangle;
			bi.SetTexPath("Images/Polydex/Triangles/TRI");
			bi.m_CardTexPath = "Images/Polydex/Triangles/Cards/TRI_rect";
			bi.m_BadgeTexPath = "Images/Polydex/Triangles/Badges/TRI_rect";
			bi.m_Pos = new Vector2(235f, 535f);
			bi.m_Tuto1 = typeof(TutoTriRect).Name;
			bi.m_Rule1 = "TriRect_Angle";
			m_LBadgeInfo.Add(bi);

			bi = new BadgeInfo();
			GetBadgeInfoTxt(ref bi, "Reciprocal_TriRect_Angle", false);
			bi.m_Category = BadgeInfo.Category.Triangle;
			bi.SetTexPath("Images/Polydex/Triangles/TRI");
			bi.m_CardTexPath = "Images/Polydex/Triangles/Cards/TRI_rect_RECIP";
			bi.m_BadgeTexPath = "Images/Polydex/Triangles/Badges/TRI_rect_RECIP";
			bi.m_Pos = new Vector2(291f, 535f);
			bi.m_Tuto1 = typeof(TutoTriRect).Name;
			bi.m_Rule1 = "Reciprocal_EltShapeTriRect";
			m_LBadgeInfo.Add(bi);
		}

		/// <summary>
		/// Adds eleven quad badges in the same pattern: a base badge, then direct and reciprocal
		/// pairs. The square's direct badge is the only entry in the catalogue with two rule names.
		/// </summary>
		protected static void CreateQuadBadges()
		{
			BadgeInfo bi = new BadgeInfo();
			GetBadgeInfoTxt(ref bi, "QuadBase_Points");
			bi.m_Category = BadgeInfo.Category.Quad;
			bi.SetTexPath("Images/Polydex/Quads/QUAD");
			bi.m_CardTexPath = "Images/Polydex/Quads/Cards/QUAD_quelco";
			bi.m_BadgeTexPath = "Images/Polydex/Quads/Badges/QUA_quelcon";
			bi.m_Pos = new Vector2(280f, 140f);
			bi.m_Tuto1 = typeof(TutoDrawQuad).Name;
			bi.m_Rule1 = "QuadBase_Points";
			m_LBadgeInfo.Add(bi);

			bi = new BadgeInfo();
			GetBadgeInfoTxt(ref bi, "Trapez", true);
			bi.m_Category = BadgeInfo.Category.Quad;
			bi.SetTexPath("Images/Polydex/Quads/QUAD");
			bi.m_CardTexPath = "Images/Polydex/Quads/Cards/QUAD_trapez";
			bi.m_BadgeTexPath = "Images/Polydex/Quads/Badges/trapez";
			bi.m_Pos = new Vector2(255f, 258f);
			bi.m_Tuto1 = typeof(TutoCreateTrapeze).Name;
			// The rule name differs from the code passed to GetBadgeInfoTxt ("Trapez" against
			// "Trapez_Macaron"). GetBadgeFromRuleName compares only the rule fields, so a lookup
			// by "Trapez" would not find this badge.
			bi.m_Rule1 = "Trapez_Macaron";
			m_LBadgeInfo.Add(bi);

			bi = new BadgeInfo();
			GetBadgeInfoTxt(ref bi, "Reciprocal_Trapez", false);
			bi.m_Category = BadgeInfo.Category.Quad;
			bi.SetTexPath("Images/Polydex/Quads/QUAD");
			bi.m_CardTexPath = "Images/Polydex/Quads/Cards/QUAD_trapez_RECIP";
			bi.m_BadgeTexPath = "Images/Polydex/Quads/Badges/trapez_RECIP";
			bi.m_Pos = new Vector2(307f, 258f);
			bi.m_Tuto1 = typeof(TutoCreateTrapeze).Name;
			bi.m_Rule1 = "Reciprocal_EltShapeQuadTrapeze";
			m_LBadgeInfo.Add(bi);

			bi = new BadgeInfo();
			GetBadgeInfoTxt(ref bi, "Parallelogramme", true);
			bi.m_Category = BadgeInfo.Category.Quad;
			bi.SetTexPath("Images/Polydex/Quads/QUAD");
			bi.m_CardTexPath = "Images/Polydex/Quads/Cards/QUAD_parallello";
			bi.m_BadgeTexPath = "Images/Polydex/Quads/Badges/Parralello";
			bi.m_Pos = new Vector2(255f, 383f);
			bi.m_Tuto1 = typeof(TutoCreateParallelogram).Name;
			bi.m_Rule1 = "Parallelogramme_Macaron";
			m_LBadgeInfo.Add(bi);

			bi = new BadgeInfo();
			GetBadgeInfoTxt(ref bi, "Reciprocal_Parallelogramme", false);
			bi.m_Category = BadgeInfo.Category.Quad;
			bi.SetTexPath("Images/Polydex/Quads/QUAD");
			bi.m_CardTexPath = "Images/Polydex/Quads/Cards/QUAD_parallello_RECIP";
			bi.m_BadgeTexPath = "Images/Polydex/Quads/Badges/Parralello_RECIP";
			bi.m_Pos = new Vector2(307f, 383f);
			bi.m_Tuto1 = typeof(TutoDbleClickOnParallelogram).Name;
			bi.m_Rule1 = "Reciprocal_EltShapeQuadParallelogram";
			m_LBadgeInfo.Add(bi);

			bi = new BadgeInfo();
			GetBadgeInfoTxt(ref bi, "Rectangle_Angle", true);
			bi.m_Category = BadgeInfo.Category.Quad;
			bi.SetTexPath("Images/Polydex/Quads/QUAD");
			bi.m_CardTexPath = "Images/Polydex/Quads/Cards/QUAD_rect";
			bi.m_BadgeTexPath = "Images/Polydex/Quads/Badges/Rectangl";
			bi.m_Pos = new Vector2(158f, 515f);
			bi.m_Tuto1 = typeof(TutoPopupRect).Name;
			bi.m_Rule1 = "Rectangle_Angle";
			m_LBadgeInfo.Add(bi);

			bi = new BadgeInfo();
			GetBadgeInfoTxt(ref bi, "Reciprocal_Rectangle_Angle", false);
			bi.m_Category = BadgeInfo.Category.Quad;
			bi.SetTexPath("Images/Polydex/Quads/QUAD");
			bi.m_CardTexPath = "Images/Polydex/Quads/Cards/QUAD_rect_RECIP";
			bi.m_BadgeTexPath = "Images/Polydex/Quads/Badges/Rectangl_RECIP";
			// The x coordinate is written as an int and converted to float by the Vector2
			// constructor.
			bi.m_Pos = new Vector2(212, 515f);
			bi.m_Tuto1 = typeof(TutoDbleClickOnRectangle).Name;
			bi.m_Rule1 = "Reciprocal_EltShapeQuadRect";
			m_LBadgeInfo.Add(bi);

			bi = new BadgeInfo();
			GetBadgeInfoTxt(ref bi, "Diam_Length", true);
			bi.m_Category = BadgeInfo.Category.Quad;
			bi.SetTexPath("Images/Polydex/Quads/QUAD");
			bi.m_CardTexPath = "Images/Polydex/Quads/Cards/QUAD_losange";
			bi.m_BadgeTexPath = "Images/Polydex/Quads/Badges/Lozange";
			bi.m_Pos = new Vector2(350f, 515f);
			bi.m_Tuto1 = typeof(TutoPopupLosange).Name;
			bi.m_Rule1 = "Diam_Length";
			m_LBadgeInfo.Add(bi);

			bi = new BadgeInfo();
			GetBadgeInfoTxt(ref bi, "Reciprocal_Diam_Length", false);
			bi.m_Category = BadgeInfo.Category.Quad;
			bi.SetTexPath("Images/Polydex/Quads/QUAD");
			bi.m_CardTexPath = "Images/Polydex/Quads/Cards/QUAD_losange_RECIP";
			bi.m_BadgeTexPath = "Images/Polydex/Quads/Badges/Lozange_RECIP";
			bi.m_Pos = new Vector2(405f, 515f);
			bi.m_Tuto1 = typeof(TutoDbleClickOnLozenge).Name;
			bi.m_Rule1 = "Reciprocal_EltShapeQuadDiamond";
			m_LBadgeInfo.Add(bi);

			bi = new BadgeInfo();
			GetBadgeInfoTxt(ref bi, "Square", true);
			bi.m_Category = BadgeInfo.Category.Quad;
			bi.SetTexPath("Images/Polydex/Quads/QUAD");
			bi.m_CardTexPath = "Images/Polydex/Quads/Cards/QUAD_carre_long";
			bi.m_BadgeTexPath = "Images/Polydex/Quads/Badges/Carre";
			bi.m_Pos = new Vector2(256f, 635f);
			bi.m_Tuto1 = typeof(TutoPopupSquare).Name;
			// With both rules set, GetBadgeFromRuleName returns this badge for either
			// "Square_Angle" or "Square_Length".
			bi.m_Rule1 = "Square_Angle";
			bi.m_Rule2 = "Square_Length";
			m_LBadgeInfo.Add(bi);

			bi = new BadgeInfo();
			GetBadgeInfoTxt(ref bi, "Reciprocal_Square", false);
			bi.m_Category = BadgeInfo.Category.Quad;
			bi.SetTexPath("Images/Polydex/Quads/QUAD");
			bi.m_CardTexPath = "Images/Polydex/Quads/Cards/QUAD_carre_long_RECIP";
			bi.m_BadgeTexPath = "Images/Polydex/Quads/Badges/Carre_RECIP";
			bi.m_Pos = new Vector2(304f, 635f);
			bi.m_Tuto1 = typeof(TutoPopupSquare).Name;
			bi.m_Rule1 = "Reciprocal_EltShapeQuadSquare";
			m_LBadgeInfo.Add(bi);
		}

		/// <summary>
		/// Adds six power badges, none with a reciprocal name, then creates the ultimate badge.
		/// This method must run last in CreateBadgeInfoList, because it is the only place that
		/// assigns m_UltimateBadgeInfo.
		/// </summary>
		protected static void CreatePowerBadges()
		{
			BadgeInfo bi = new BadgeInfo();
			GetBadgeInfoTxt(ref bi, "CircleSnake", false);
			bi.m_Category = BadgeInfo.Category.Power;
			bi.SetTexPath("Images/Polydex/Powers/POW");
			bi.m_CardTexPath = "Images/Polydex/Powers/Cards/Pow_CIRCLE";
			bi.m_BadgeTexPath = "Images/Polydex/Powers/Badges/Circle";
			bi.m_Pos = new Vector2(165f, 245f);
			bi.m_Tuto1 = typeof(TutoCbCircleToLength).Name;
			bi.m_Rule1 = "CircleSnake";
			m_LBadgeInfo.Add(bi);

			bi = new BadgeInfo();
			GetBadgeInfoTxt(ref bi, "AngleOppose", false);
			bi.m_Category = BadgeInfo.Category.Power;
			bi.SetTexPath("Images/Polydex/Powers/POW");
			bi.m_CardTexPath = "Images/Polydex/Powers/Cards/Pow_OPPOSITE";
			bi.m_BadgeTexPath = "Images/Polydex/Powers/Badges/Opposite";
			bi.m_Pos = new Vector2(312f, 245f);
			bi.m_Tuto1 = typeof(TutoCbAngleOpposite).Name;
			bi.m_Rule1 = "AngleOppose";
			m_LBadgeInfo.Add(bi);

			bi = new BadgeInfo();
			GetBadgeInfoTxt(ref bi, "AngleOppose90", false);
			bi.m_Category = BadgeInfo.Category.Power;
			bi.SetTexPath("Images/Polydex/Powers/POW");
			bi.m_CardTexPath = "Images/Polydex/Powers/Cards/Pow_RIGHTangles";
			bi.m_BadgeTexPath = "Images/Polydex/Powers/Badges/Right";
			bi.m_Pos = new Vector2(459f, 245f);
			bi.m_Tuto1 = typeof(TutoPopupOppositeAngle90).Name;
			bi.m_Rule1 = "AngleOppose90";
			m_LBadgeInfo.Add(bi);

			bi = new BadgeInfo();
			GetBadgeInfoTxt(ref bi, "AngleAlterneInterne", false);
			bi.m_Category = BadgeInfo.Category.Power;
			bi.SetTexPath("Images/Polydex/Powers/POW");
			bi.m_CardTexPath = "Images/Polydex/Powers/Cards/Pow_CORRESPONDING";
			bi.m_BadgeTexPath = "Images/Polydex/Powers/Badges/Corresp";
			bi.m_Pos = new Vector2(165f, 411f);
			bi.m_Tuto1 = typeof(TutoCbAngleAltInt).Name;
			bi.m_Rule1 = "AngleAlterneInterne";
			m_LBadgeInfo.Add(bi);

			bi = new BadgeInfo();
			GetBadgeInfoTxt(ref bi, "Reciprocal_AngleAlterneInterne", false);
			bi.m_Category = BadgeInfo.Category.Power;
			bi.SetTexPath("Images/Polydex/Powers/POW");
			bi.m_CardTexPath = "Images/Polydex/Powers/Cards/Pow_CORRESPONDINGrecip";
			bi.m_BadgeTexPath = "Images/Polydex/Powers/Badges/Corresp_RECIP";
			bi.m_Pos = new Vector2(312f, 411f);
			bi.m_Tuto1 = typeof(TutoInverseAltInt).Name;
			bi.m_Rule1 = "Reciprocal_AngleAlterneInterne";
			m_LBadgeInfo.Add(bi);

			bi = new BadgeInfo();
			GetBadgeInfoTxt(ref bi, "FusionMacaron", false);
			bi.m_Category = BadgeInfo.Category.Power;
			bi.SetTexPath("Images/Polydex/Powers/POW");
			bi.m_CardTexPath = "Images/Polydex/Powers/Cards/Pow_PARALLEL";
			bi.m_BadgeTexPath = "Images/Polydex/Powers/Badges/Parallel";
			bi.m_Pos = new Vector2(459f, 411f);
			bi.m_Tuto1 = typeof(TutoParalleleFusion).Name;
			bi.m_Rule1 = "FusionMacaron";
			m_LBadgeInfo.Add(bi);

			// No tutorial or rule name is set, so this entry keeps empty m_Tuto1 and m_Rule1. It
			// is reached through GetUltimateBadgeInfo, or by a lookup with an empty string.
			m_UltimateBadgeInfo = new BadgeInfo();
			GetBadgeInfoTxt(ref m_UltimateBadgeInfo, "UltimateBadge", false);
			m_UltimateBadgeInfo.m_Category = BadgeInfo.Category.Power;
			m_UltimateBadgeInfo.SetTexPath("Images/Polydex/Powers/POW");
			m_UltimateBadgeInfo.m_CardTexPath = "Images/CARDZ";
			m_UltimateBadgeInfo.m_BadgeTexPath = "Images/Polydex/SUPERpiece";
			m_UltimateBadgeInfo.m_Pos = new Vector2(312f, 568f);
			m_UltimateBadgeInfo.m_IsUltimate = true;
			m_LBadgeInfo.Add(m_UltimateBadgeInfo);
		}

		/// <summary>
		/// Builds the badge list first when needed, so the result is not null once building has
		/// finished.
		/// </summary>
		public static BadgeInfo GetUltimateBadgeInfo()
		{
			InitBadgesInfoIfNecessary();
			return m_UltimateBadgeInfo;
		}

		/// <summary>
		/// Only the badge list is built here. The evolution list has its own check inside
		/// GetEvoInfo.
		/// </summary>
		static void InitBadgesInfoIfNecessary()
		{
			if (m_LBadgeInfo.Count == 0)
			{
				CreateBadgeInfoList();
			}
		}

		/// <summary>
		/// Returns the first entry whose m_Tuto equals the given name, or null when none matches.
		/// For example, typeof(TutoTriRect).Name returns the "Polydex.TriRectus" entry.
		/// </summary>
		public static EvoInfo GetEvoInfo(string _TutoName)
		{
			if (m_LEvoInfo.Count == 0)
			{
				CreateEvoInfoList();
			}

			for (int a = 0; a < m_LEvoInfo.Count; a++)
			{
				EvoInfo Info = m_LEvoInfo[a];
				if (Info.m_Tuto == _TutoName)
					return Info;
			}
			return null;
		}

		/// <summary>
		/// Always returns a new list, empty when nothing matches. An entry is added when either
		/// tutorial field equals the name, and the Contains checks keep an entry from being added
		/// twice when both fields match. Order follows the catalogue. Because every m_Tuto2 here is
		/// empty, an empty name returns every badge.
		/// </summary>
		public static List<BadgeInfo> GetBadgeInfo(string _TutoName)
		{
			InitBadgesInfoIfNecessary();
			List<BadgeInfo> Res = new List<BadgeInfo>();
			for (int a = 0; a < m_LBadgeInfo.Count; a++)
			{
				BadgeInfo Info = m_LBadgeInfo[a];
				if (Info.m_Tuto1 == _TutoName && !(Res.Contains(Info)))
					Res.Add(Info);
				if (Info.m_Tuto2 == _TutoName && !(Res.Contains(Info)))
					Res.Add(Info);
			}
			return Res;
		}

		/// <summary>
		/// Returns the first badge's path, which is always the "_NORMAL" form here. For example,
		/// TutoTriRect matches the TriRect_Angle badge and its reciprocal, and returns
		/// "Images/Polydex/Triangles/TRI_NORMAL". If nothing matches, it logs the name and returns
		/// an empty string.
		/// </summary>
		public static string GetBadgeTexPath(string _TutoName)
		{
			List<BadgeInfo> LInfo = GetBadgeInfo(_TutoName);
			if ((LInfo == null) || (LInfo.Count == 0))
			{
				Debug.Log("Tuto has no Badge: " + _TutoName);
				return "";
			}
			return LInfo[0].GetFullPath();
		}

		/// <summary>
		/// Compares the name with each tutorial type name in turn and returns a new instance of the
		/// first match. Each call creates a new object. An unknown name, including null, logs a
		/// warning and returns a new TutoFindIt, so the result is never null.
		/// </summary>
		public TutoControl GetTuto(string _Name)
		{
			if (_Name == typeof(TutoMaximizePt).Name)
				return new TutoMaximizePt();
			else if (_Name == typeof(TutoSegmentLine).Name)
				return new TutoSegmentLine();
			else if (_Name == typeof(TutoTriangleLine).Name)
				return new TutoTriangleLine();
			else if (_Name == typeof(TutoCreatePoint).Name)
				return new TutoCreatePoint();
			else if (_Name == typeof(TutoRlLineHalf).Name)
				return new TutoRlLineHalf();
			else if (_Name == typeof(TutoRlCircle).Name)
				return new TutoRlCircle();
			else if (_Name == typeof(TutoCbSnake).Name)
				return new TutoCbSnake();
			else if (_Name == typeof(TutoCbCircleToSnake).Name)
				return new TutoCbCircleToSnake();
			else if (_Name == typeof(TutoCbSnakeToEquil).Name)
				return new TutoCbSnakeToEquil();
			else if (_Name == typeof(TutoCbAngle).Name)
				return new TutoCbAngle();
			else if (_Name == typeof(TutoCbAngleToEquil).Name)
				return new TutoCbAngleToEquil();
			else if (_Name == typeof(TutoCbAngleOpposite).Name)
				return new TutoCbAngleOpposite();
			else if (_Name == typeof(TutoDrawTriangle).Name)
				return new TutoDrawTriangle();
			else if (_Name == typeof(TutoDrawQuad).Name)
				return new TutoDrawQuad();
			else if (_Name == "TutoCreateTriangleIso")
				return new TutoCreateTriangleIso();
			else if (_Name == typeof(TutoCbCircleToLength).Name)
				return new TutoCbCircleToLength();
			else if (_Name == typeof(TutoCbAngleAltInt).Name)
				return new TutoCbAngleAltInt();
			else if (_Name == typeof(TutoDbleClickOnTriangle).Name)
				return new TutoDbleClickOnTriangle();
			else if (_Name == typeof(TutoDbleClickOnTriEquil).Name)
				return new TutoDbleClickOnTriEquil();
			else if (_Name == typeof(TutoCreateParallelogram).Name)
				return new TutoCreateParallelogram();
			else if (_Name == typeof(TutoCreateTrapeze).Name)
				return new TutoCreateTrapeze();
			else if (_Name == typeof(TutoDbleClickOnParallelogram).Name)
				return new TutoDbleClickOnParallelogram();
			else if (_Name == typeof(TutoInverseAltInt).Name)
				return new TutoInverseAltInt();
			else if (_Name == typeof(TutoParalleleFusion).Name)
				return new TutoParalleleFusion();
			else if (_Name == typeof(TutoDbleClickOnLozenge).Name)
				return new TutoDbleClickOnLozenge();
			else if (_Name == typeof(TutoPopupLosange).Name)
				return new TutoPopupLosange();
			else if (_Name == typeof(TutoPopupRect).Name)
				return new TutoPopupRect();
			else if (_Name == typeof(TutoPopupSquare).Name)
				return new TutoPopupSquare();
			else if (_Name == typeof(TutoPopupOppositeAngle90).Name)
				return new TutoPopupOppositeAngle90();
			else if (_Name == typeof(TutoDbleClickOnRectangle).Name)
				return new TutoDbleClickOnRectangle();
			else if (_Name == typeof(TutoCreateEquil).Name)
				return new TutoCreateEquil();
			else if (_Name == typeof(TutoTriRect).Name)
				return new TutoTriRect();
			else if (_Name == typeof(TutoPinch).Name)
				return new TutoPinch();
			else if (_Name == typeof(TutoTranslate).Name)
				return new TutoTranslate();

			// Every branch above returns, so this is reached only when no name matched.
			Debug.LogWarning("Tuto (" + _Name + ") not found");
			return new TutoFindIt();
		}

		/// <summary>
		/// Returns the first entry whose m_Rule1 or m_Rule2 equals the name, or null. This method
		/// does not call InitBadgesInfoIfNecessary, so it finds nothing until another lookup has
		/// built the list. For "Reciprocal_EltShapeTriIso", it returns the Reciprocal_Iso_Length
		/// badge, because that badge comes before Reciprocal_Iso_Angle.
		/// </summary>
		public static BadgeInfo GetBadgeFromRuleName(string _ruleName)
		{
			for (int a = 0; a < m_LBadgeInfo.Count; a++)
			{
				if (m_LBadgeInfo[a].m_Rule1 == _ruleName || m_LBadgeInfo[a].m_Rule2 == _ruleName)
				{
					return m_LBadgeInfo[a];
				}
			}
			return null;
		}
	}
}
