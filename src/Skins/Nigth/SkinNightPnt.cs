/*
 * Night point skin that draws one texture at a size that shrinks with the GUI zoom factor. Nothing
 * is drawn while m_ShowPnt is false.
 */
using UnityEngine;
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Utilities;
using TalreLin.Geometry.Display;

namespace TalreLin.Geometry.Skins.Nigth
{
	public class SkinNightPnt : SkinPntBase
	{
		//##########################################
		//PUBLIC
		//##########################################
		public Texture2D 						m_TxtPnt;

		RealRect								m_RRect;

		public SkinNightPnt(ElementBase element):
			base(element)
		{
			LoadTex();
		}

		public override void SetState (ElementBase.State _State)
		{
			base.SetState (_State);
		}

		public override SkinBase Clone()
		{
			SkinNightPnt	Ret = new SkinNightPnt(element);
			Ret.Copy(this);
			return Ret;
		}
		//##########################################
		//PRIVATE
		//##########################################
		public override void LoadTex	()
		{
			m_TxtPnt = (Texture2D) Resources.Load("Skin/Night/pointNuit");
		}
		//##########################################
		//OVERRIDES : SkinBase Interface
		//##########################################
		public override void	Draw(Vector2 _RealPos, Vector2 _Zoom)
		{
			if (!m_ShowPnt)
				return;
			//taille RealRect
			float X = 13/Mathf.Max(1,Geometry.Utilities.GUIUtility.zoomFactor)*_Zoom.x;
			float Y = 13/Mathf.Max(1,Geometry.Utilities.GUIUtility.zoomFactor)*_Zoom.y;
			if(m_RRect == null)
			{
				m_RRect = new RealRect(new Rect(_RealPos.x - X/2,_RealPos.y - Y/2,X,Y));
			}
			// The drawn rectangle is twice X by Y around the point: with zoomFactor 1 and zoom 1,
			// X is 13 and the square is 26 wide. The smaller rectangle created above is replaced
			// here on every draw.
			m_RRect.SetOriginRect(new Rect(_RealPos.x - X,_RealPos.y - Y,X*2,Y*2));
			GUI.DrawTexture(m_RRect.ScreenRect, m_TxtPnt);		
		}
	}
}
