using TalreLin.Geometry.Display;
using UnityEngine;

namespace TalreLin.Geometry.Skins
{
	/// <summary>
	/// Background of a style. DrawBackGround runs before the elements: the background over the
	/// whole screen. DrawBackGroundMask runs after them: the mask, the two foregrounds and the
	/// goal panel. Each style fills the textures and rects in LoadBackGround.
	/// </summary>
	public class SkinBackGroundBase
	{
		// Debug switch for both draws.
		public static bool		m_DrawBackGround = true;

		protected Texture2D		m_TexForeGround;
		protected Texture2D		m_TexBackGround;
		protected Texture2D		m_TexForeGround2;
		protected Texture2D		m_TexBackGround2;
		protected Texture2D		m_TexGoalBackGround;

		protected GUIRect		m_GUIRct1;
		protected GUIRect		m_GUIRct2;

		// Goal panel, in standard screen coordinates; ComboGoalManager lays the goals out in it.
		protected Rect			m_RectGoalBackGround;

		public Rect RectGoalBackGround
		{
			get { return m_RectGoalBackGround; }
		}

		public Texture2D GetTexBackGround()
		{
			return m_TexBackGround;
		}

		public virtual void LoadBackGround()
		{
		}

		public virtual void DrawBackGround()
		{
			if (!m_DrawBackGround || m_TexBackGround == null)
				return;
			GUI.DrawTexture(new Rect(0f, 0f, Screen.width, Screen.height), m_TexBackGround);
		}

		public virtual void DrawBackGroundMask()
		{
			if (!m_DrawBackGround)
				return;
			if (m_TexBackGround2 != null)
				GUI.DrawTexture(new Rect(0f, 0f, Screen.width, Screen.height), m_TexBackGround2);
			if (m_TexForeGround != null && m_GUIRct1 != null)
				GUI.DrawTexture(m_GUIRct1.ScreenRect, m_TexForeGround);
			if (m_TexForeGround2 != null && m_GUIRct2 != null)
				GUI.DrawTexture(m_GUIRct2.ScreenRect, m_TexForeGround2);
			if (m_TexGoalBackGround != null)
				GUI.DrawTexture(TalreLin.Geometry.Utilities.GUIUtility.AdaptToScreenR(m_RectGoalBackGround), m_TexGoalBackGround);
		}
	}
}
