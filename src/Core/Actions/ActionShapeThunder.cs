/*
 * Plays a looping four-frame lightning animation over a shape's character body. The constructor
 * loads the sprite sheet and cuts it into normalized frame rects. Update_LL advances the frame
 * index on a fixed interval, and OnGUI draws the current frame inside the character's body rect
 * under the character's scale. The animation runs until Abort clears the running flag, and
 * EndAction does nothing.
 */
using TalreLin.Geometry.Actions;
using TalreLin.Geometry.Audio;
using TalreLin.Geometry.Debugging;
using TalreLin.Geometry.Utilities;
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Core.Elements.Shapes;

using UnityEngine;

using TalreLin.Geometry.Core.Elements.Characters;

using System.Collections.Generic;



namespace TalreLin.Geometry.Core.Actions
{
    public class ActionShapeThunder : ActionBase
    {

        public ElementShapeBase m_Shape;

        private bool m_DoAction;

        /// <summary>
        /// The sheet holds four frames laid out as two rows of two columns.
        /// </summary>
        private readonly int m_ImgCnt = 4;
        private readonly int m_NbrLigne = 2;
        private readonly int m_NbrCol = 2;

        private readonly Texture2D m_TexThunder;

        private readonly List<Rect> m_LTexAnimRect;

        private float m_LastTexAnimDate = 0;

        /// <summary>
        /// Seconds between frame advances.
        /// </summary>
        private readonly float m_TexAnimFrameDuration = 0.07f;

        private int m_CurTexAnimIndex = 0;

        private float m_Angle = 0;

        private Vector2 m_Pt1 = Vector2.zero;
        private Vector2 m_Pt2 = Vector2.zero;

        private Rect m_RctFace = new Rect(0, 0, 0, 0);

        private readonly Rect m_SubRct = new Rect(0, 0, 0, 0);


		public ActionShapeThunder(ElementShapeBase _shape)
        {
			this.m_TexThunder = (Texture2D)Resources.Load("Skin/ShapesHead/inZeGame/TriangleIso/Eclair"); 


			this.m_Shape = _shape;
			this.m_SubRct.width = this.m_TexThunder.width / this.m_ImgCnt;
			this.m_SubRct.height = this.m_TexThunder.height;

            m_LTexAnimRect = new List<Rect>();

            m_LTexAnimRect.Clear();

            // In normalized texture coordinates, each frame covers half the sheet's width and half
            // its height.
            float wInc = 1.0f / m_NbrCol;
            float hInc = 1.0f / m_NbrLigne;

            int currentLigne = 0;
            int currentCol = 0;

            for (int i = 0; i < m_ImgCnt; i++)
            {
                // The loop moves to the next row every m_NbrCol frames, and i=0 is excluded so the
                // first row starts at zero. Traced, frames 0 to 3 get origins (0,0), (0.5,0),
                // (0,0.5) and (0.5,0.5), each 0.5 by 0.5.
                if (i != 0 && i % m_NbrCol == 0)
                {
                    currentLigne++;
                    currentCol = 0;
                }

                m_LTexAnimRect.Add(new Rect(currentCol * wInc, currentLigne * hInc, wInc, hInc));

                currentCol++;
            }
        }

		public ElementShapeBase GetShape(){return this.m_Shape;}

		public override void StartAction()
		{
			this.m_DoAction=true;
			this.m_RctFace=m_Shape.GetFaceRct();
		}
		

		override public bool Update_LL()
		{
			// m_DoAction is false before StartAction and after Abort, so the action ends itself on
			// the next tick.
			if(m_DoAction==false)
			{
				EndAction();
				return false;
			}

            // Once more than 0.07 s has passed, it advances at most one frame per call, so at a
            // low frame rate the animation slows down rather than skipping frames.
            if (Time.time - m_LastTexAnimDate > m_TexAnimFrameDuration)
            {
                m_LastTexAnimDate = Time.time;
                m_CurTexAnimIndex++;

                // Wrapping 3 back to 0 keeps the index within m_LTexAnimRect.
                if (m_CurTexAnimIndex == m_ImgCnt)
                {
                    m_CurTexAnimIndex = 0;
                }
            }

			return true;

		}
		override public void EndAction()
		{
		}
	
		override public bool OnGUI()
		{
			BugFix.FailIf(m_Shape == null, "null m_Shape");
			BugFix.FailIf(m_Shape.GetCharacter() == null, "null m_Shape.GetCharacter()");

            if (m_Shape != null)
            {
	            // The GUI matrix is saved before scaling and restored after the draw, so later GUI
	            // calls are drawn unscaled.
	            Matrix4x4 rMat = GUI.matrix;
	            Vector2 pivot = m_Shape.GetCharacter().GetBodyPivot ();
	            Vector2 scale = m_Shape.GetCharacter().GetGlobalScale() ;
	            // A zero scale is skipped, because scaling around the pivot by zero would collapse
	            // the drawing.
	            if(scale != Vector2.zero)
	            {
		            UnityEngine.GUIUtility.ScaleAroundPivot( scale, pivot);
	            }


                // The body rect passes through AdaptRealToScreen, and the current frame's rect
                // selects one quarter of the sheet. The four zero borders turn off
                // border-preserving stretching.
                Graphics.DrawTexture(TalreLin.Geometry.Utilities.GUIUtility.AdaptRealToScreen(m_Shape.GetCharacter().m_RBody), m_TexThunder, m_LTexAnimRect[m_CurTexAnimIndex], 0, 0, 0, 0);

				GUI.matrix=rMat;
			}


		// Returns true whether or not the shape was present.
		return true;
		}
	
		override public void Abort()
		{
			m_DoAction = false;
			base.Abort ();
		}
	}
}
