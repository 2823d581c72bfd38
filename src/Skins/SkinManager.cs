using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Skins.Day;
using TalreLin.Geometry.Skins.Mario;
using TalreLin.Geometry.Skins.Mondrian;
using TalreLin.Geometry.Skins.Nigth;
using TalreLin.Geometry.Skins.Picmin;
using TalreLin.Geometry.Skins.Porte;

namespace TalreLin.Geometry.Skins
{
	/// <summary>
	/// Holds the current style ("Day", "Night", "Mario", "Picmin", "Mondrian" or "Porte") and
	/// makes the skins of that style. Elements take a new skin from the factories when they are
	/// built; a point rebuilds its skin when the style changes. An unknown style uses the Day skins.
	/// Angles have only the Night skin, and the styles without their own length skin use the Night
	/// one.
	/// </summary>
	public class SkinManager
	{
		public enum EditorDisplayMode
		{
			Normal,
			Draw,
			Rubber
		}

		private static SkinManager		m_Instance;

		public static SkinManager Instance
		{
			get { return m_Instance ?? (m_Instance = new SkinManager()); }
		}

		private string					m_Style = "Day";
		private SkinBackGroundBase		m_SkinBackGround;
		private EditorDisplayMode		m_EditorDisplayMode = EditorDisplayMode.Normal;

		public string GetStyle()
		{
			return m_Style;
		}

		/// <summary>
		/// A new style brings its background, loaded now; the same style keeps the current one.
		/// </summary>
		public void SetStyle(string _Style)
		{
			if (_Style == m_Style && m_SkinBackGround != null)
				return;
			m_Style = _Style;
			m_SkinBackGround = CreateSkinBackGround();
			m_SkinBackGround.LoadBackGround();
		}

		public bool IsMondrianStyle()
		{
			return m_Style == "Mondrian";
		}

		/// <summary>
		/// Loads the background again, for example for a new chapter's landscape.
		/// </summary>
		public void UpdateBackground()
		{
			GetSkinBackGround().LoadBackGround();
		}

		/// <summary>
		/// Mode of the editor tool in use: drawing, erasing or neither.
		/// </summary>
		public void SetEditorDisplayMode(EditorDisplayMode _Mode)
		{
			m_EditorDisplayMode = _Mode;
		}

		public SkinBackGroundBase GetSkinBackGround()
		{
			if (m_SkinBackGround == null)
			{
				m_SkinBackGround = CreateSkinBackGround();
				m_SkinBackGround.LoadBackGround();
			}
			return m_SkinBackGround;
		}

		//************************************************
		//
		//	Factories
		//
		//************************************************
		public SkinEltBase GetNewSkinLine()
		{
			switch (m_Style)
			{
				case "Night":
				case "Porte":
					return new SkinNightLine(null);
				case "Mario":
					return new SkinMarioLine(null);
				case "Picmin":
					return new SkinPicminLine(null);
				case "Mondrian":
					return new SkinMondrianLine(null);
				default:
					return new SkinDayLine(null);
			}
		}

		public SkinEltBase GetNewSkinAngle()
		{
			return new SkinNightAngle(null);
		}

		public SkinEltBase GetNewSkinLength()
		{
			switch (m_Style)
			{
				case "Mario":
				case "Picmin":
					return new SkinPicminLength(null);
				case "Night":
				case "Porte":
				case "Mondrian":
					return new SkinNightLength(null);
				default:
					return new SkinDayLength(null);
			}
		}

		public SkinEltBase GetNewSkinPnt()
		{
			switch (m_Style)
			{
				case "Night":
				case "Porte":
					return new SkinNightPnt(null);
				case "Mario":
					return new SkinMarioPnt(null);
				case "Picmin":
					return new SkinPicminPnt(null);
				case "Mondrian":
					return new SkinMondrianPnt(null);
				default:
					return new SkinDayPnt(null);
			}
		}

		private SkinBackGroundBase CreateSkinBackGround()
		{
			switch (m_Style)
			{
				case "Night":
					return new SkinNightBackGround();
				case "Mario":
					return new SkinMarioBackGround();
				case "Picmin":
					return new SkinPicminBackGround();
				case "Mondrian":
					return new SkinMondrianBackGround();
				case "Porte":
					return new SkinPorteBackGround();
				default:
					return new SkinDayBackGround();
			}
		}
	}
}
