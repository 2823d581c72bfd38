/*
 * Immediate-mode drawing helpers for OnGUI that tint a lazily loaded white texture through
 * GUI.color to draw points, rectangles, lines and circles. Each helper restores the previous
 * GUI.color afterwards.
 */
using UnityEngine;

namespace TalreLin.Geometry.Display
{
	public class GUIDraw{
		
		private static Texture2D m_TexWhite;
		
		private static void InitTex(){	
			m_TexWhite = (Texture2D) Resources.Load ("Std/Tex/Simple/White64");
		}
		public static void DrawPnt(Vector2 _Where,float _Width, Color _col){
			if (m_TexWhite == null) InitTex();
			Rect _Rct = new Rect(_Where.x - _Width/2, _Where.y - _Width/2,_Width,_Width);
			Color _PrevCol = GUI.color;
			GUI.color = _col;
			GUI.DrawTexture(_Rct,m_TexWhite);
			GUI.color = _PrevCol;
		}

		public static void DrawRect(Rect _R, Color _col){
			if (m_TexWhite == null) InitTex();
			Color _PrevCol = GUI.color;
			GUI.color = _col;
			GUI.DrawTexture(_R,m_TexWhite);
			GUI.color = _PrevCol;
		}
		
		public static void DrawLine(Vector2 _P1, Vector2 _P2,float _Width, Color _col){
			if (m_TexWhite == null) InitTex();
			float _Len = Vector2.Distance(_P1,_P2);
			float _Angle = Mathf.Atan2(_P2.y - _P1.y, _P2.x - _P1.x)*180/Mathf.PI;
			// The bar starts half a width behind P1 and runs half a width past P2. It is rotated
			// about P1 to the line's angle, and the GUI matrix is rotated back after drawing.
			Rect _Rct = new Rect (_P1.x - _Width/2,_P1.y - _Width/2, _Len+_Width,_Width);
			if (_Angle != 0)
				GUIUtility.RotateAroundPivot(_Angle,_P1);
			Color _PrevCol = GUI.color;
			GUI.color = _col;
			GUI.DrawTexture(_Rct,m_TexWhite);
			if (_Angle != 0)
				GUIUtility.RotateAroundPivot(-_Angle,_P1);
			GUI.color = _PrevCol;
		}
		
		public static void DrawCircle(Vector2 _Center, float _Radius, float _Width, Color _Color)
		{
			// There is one segment per unit of radius, rounded up, so a radius of 10.2 gives 11.
			// The loop visits NbSeg+1 points, so the last point equals the first and the circle
			// closes.
			int NbSeg = Mathf.CeilToInt(_Radius);
			Vector2 _P0 = new Vector2();
			for (int i=0; i<NbSeg+1; i++)
			{
				Vector2 _P1;
				float _X = Mathf.Cos(i * Mathf.PI * 2 / NbSeg);
				float _Y = Mathf.Sin(i * Mathf.PI * 2 / NbSeg);
				_P1.x = _Center.x + _X*_Radius;
				_P1.y = _Center.y + _Y*_Radius;
				if (i > 0)
				{
					DrawLine(_P0, _P1, _Width, _Color);
				}
				_P0 = _P1;
			}
		}
	}

}
