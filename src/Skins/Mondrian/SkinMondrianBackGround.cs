/*
 * Loads the Mondrian foreground and background textures. It builds one GUIRect per foreground
 * texture and gives the background texture to the fade manager. m_TexForeGround and
 * m_TexForeGround2 must load, because their sizes are read straight away.
 */
using UnityEngine;
using TalreLin.Geometry.Display;


namespace TalreLin.Geometry.Skins.Mondrian
{
	public class SkinMondrianBackGround: SkinBackGroundBase
	{
		//##########################################
		//OVERRIDES : SkinBackGroundBase Interface
		//##########################################
		public override void LoadBackGround()
		{
			m_TexForeGround = (Texture2D)Resources.Load("Skin/Mondrian/Fond/foreground1");
			
			m_TexForeGround2 = (Texture2D)Resources.Load("Skin/Mondrian/Fond/foreground2");

			m_TexBackGround = (Texture2D)Resources.Load("Skin/Mondrian/Fond/fond");
			m_TexBackGround2 = (Texture2D)Resources.Load("Skin/Mondrian/Fond/fondCache");

			// The two foregrounds use opposite anchors, (0,1) and (1,0), with offsets of half the
			// texture size and mirrored signs; a 512x256 texture gives an offset of (256,-128).
			m_GUIRct1 = new GUIRect(new Vector2(0,1),new Vector2(m_TexForeGround.width,m_TexForeGround.height),new Vector2(m_TexForeGround.width/2f,-m_TexForeGround.height/2f));
			m_GUIRct2 = new GUIRect(new Vector2(1,0),new Vector2(m_TexForeGround2.width,m_TexForeGround2.height),new Vector2(-m_TexForeGround2.width/2f,m_TexForeGround2.height/2f));

			Geometry.Utilities.MonoSingleton<Menus.Loading.FadeLevelManager>.Instance.SetTexture(m_TexBackGround);
		}
	}
}
