/*
 * Loads this skin's three textures from Resources and places the goal backdrop at the bottom-left
 * of the reference screen. It builds a centred GUIRect sized to the foreground texture, and hands
 * the background texture to the fade manager when one exists.
 */
using UnityEngine;
using TalreLin.Geometry.Skins.Picmin;
using TalreLin.Geometry.Display;
using TalreLin.Geometry.Utilities;
using TalreLin.Geometry.Menus.Loading;

namespace TalreLin.Geometry.Skins.Day
{
	public class			SkinDayBackGround : SkinPicminBackGround
	{


	//************************************************
	//
	//	LoadBackGround
	//
	//************************************************
	public override void 	LoadBackGround()
	{
		m_TexGoalBackGround = (Texture2D) Resources.Load("Skin/Night/GoalBg");
		m_TexForeGround = (Texture2D) Resources.Load("Skin/Night/PremierPlanJour");
		m_TexBackGround = (Texture2D) Resources.Load("Skin/Night/fondJour");
		
		
		float lSx=m_TexGoalBackGround.width;
		float lSy=m_TexGoalBackGround.height;
		// The rect starts 10 units left of the origin and extends 5 units below the reference
		// screen's bottom; e.g. with RefScreen.y 768 and a 100-high texture, y is 673.
		m_RectGoalBackGround = new Rect(-10f,TalreLin.Geometry.Utilities.GUIUtility.RefScreen.y-lSy+5,lSx,lSy);
		
		
		if(m_TexForeGround != null)
		{
			m_GUIRct1	=	new GUIRect(new Vector2(0,0),new Vector2(m_TexForeGround.width,m_TexForeGround.height),new Vector2(m_TexForeGround.width/2.0f,m_TexForeGround.height/2.0f));
		}

		if (FadeLevelManager.Instance != null)
			FadeLevelManager.Instance.SetTexture(m_TexBackGround);
	}

	}

}//_End of TalreLin.Geometry.Skins.Day
