/*
 * Mondrian point skin that draws one texture per element state in a fixed 44-unit square scaled by
 * the zoom. SetState_LL picks the texture after the base class has stored the state. Draw keeps
 * one RealRect and moves it to the current position on every call. The static textures are
 * reloaded by every constructor.
 */
using UnityEngine;
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Core.Actions;
using TalreLin.Geometry.Core.Levels;

namespace TalreLin.Geometry.Skins.Mondrian
{
	public class SkinMondrianPnt : SkinPntBase
	{
		//##########################################
		//PUBLIC
		//##########################################
		public Texture2D 						m_TxtPnt;

		public static Texture2D					m_TxtPntStarter;
		public static Texture2D					m_TxtPntConstruit;
		public static Texture2D					m_TxtPntObjectif;
		public static Texture2D					m_TxtPntObjectifComplete;
		public static Texture2D					m_TxtPntSelection;
		public static Texture2D					m_TxtPntSnap;		

		private Geometry.Display.RealRect		m_RRect;

		public SkinMondrianPnt(ElementBase element):
			base(element)
		{
			// The static textures are reloaded each time a point skin is constructed, and all
			// instances share them.
			LoadTex();
		}

		public override SkinBase Clone()
		{
			SkinMondrianPnt	Ret = new SkinMondrianPnt(element);
			Ret.Copy(this);
			return Ret;
		}

		//##########################################
		//PRIVATE
		//##########################################
		public override void LoadTex	()
		{
			m_TxtPntStarter							= (Texture2D)Resources.Load("Images/Construction/PointStarter");
			m_TxtPntConstruit						= (Texture2D)Resources.Load("Images/Construction/PointConstruit");
			m_TxtPntObjectif						= (Texture2D)Resources.Load("Images/Construction/PointTarget");
			m_TxtPntObjectifComplete				= (Texture2D)Resources.Load("Images/Construction/PointTargetcOMPLETE");
			m_TxtPntSelection						= (Texture2D)Resources.Load("Images/Construction/PointSelected");
			// The snap texture uses the same resource as the selection texture.
			m_TxtPntSnap							= (Texture2D)Resources.Load("Images/Construction/PointSelected");
		}
		public override void SetState_LL(ElementBase.State _State, bool _IsStoned, SkinPntBase.VisualState _VisualState)
		{
			base.SetState_LL(_State, _IsStoned, _VisualState);
			// A stoned point shows the selection texture whatever its state.
			if(m_IsStoned)
			{
				m_TxtPnt = m_TxtPntSelection;
				return;
			}
			// A state not listed here leaves m_TxtPnt unchanged, and it stays null if no state was
			// ever set.
			switch (m_SkinState)
			{
			case ElementBase.State.Starter:
				m_TxtPnt = m_TxtPntStarter;
				break;
			case ElementBase.State.Target:
			case ElementBase.State.Target2:
				m_TxtPnt = m_TxtPntObjectif;
				break;
			case ElementBase.State.TargetComplete:
				m_TxtPnt = m_TxtPntObjectifComplete;
				break;
			case ElementBase.State.Constructed:
				m_TxtPnt = m_TxtPntConstruit;
				break;
			}
		}
		//##########################################
		//OVERRIDES : SkinBase Interface
		//##########################################
		public override void	Draw(Vector2 _RealPos, Vector2 _Zoom)
		{
			// A zoom of (0.5, 0.5) gives a 22x22 square centred on the point.
			float X = 44 *_Zoom.x;//_Zoom et px UI
			float Y = 44 *_Zoom.y;
			if(m_RRect == null)
			{
				// The RealRect is created once and only moved on later draws.
				m_RRect = new Geometry.Display.RealRect(new Rect(_RealPos.x - X/2,_RealPos.y - Y/2,X,Y));
			}
			m_RRect.SetOriginRect(new Rect(_RealPos.x - X/2,_RealPos.y - Y/2,X,Y));
			GUI.DrawTexture(m_RRect.ScreenRect, m_TxtPnt);	
		}
	}
}
