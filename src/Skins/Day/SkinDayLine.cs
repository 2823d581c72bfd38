/*
 * Line skin that picks one of several shared materials from the element's state, and rescales its
 * stroke width against the GUI zoom on each draw. SetSkinInfoFromState sets the base width and
 * flags whether it changed. Draw then runs the base particle-line drawing, and UpdateWidth divides
 * the base width by the zoom, raising m_WidthHasChanged whenever the result differs from the
 * current width.
 */
using TalreLin.Geometry.Core.Actions;
using TalreLin.Geometry.Core.Display;
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Utilities;
using TalreLin.Geometry.Skins.Picmin;
using UnityEngine;

using TalreLin.Geometry.Skins.Fx;

namespace TalreLin.Geometry.Skins.Day
{
	public class SkinDayLine : SkinLineBase
	{

		/// <summary>
		/// The materials are static, so every instance shares one set, loaded by the first
		/// constructor call.
		/// </summary>
		private static	Material	m_MatBrancheMorte;
		private static	Material	m_MatBrancheVivante;
		private static	Material	m_MatBrancheVivanteFeuilles;
		private static	Material	m_MatSnake;

        public bool m_Done;
        /// <summary>
        /// Unzoomed width; UpdateWidth derives m_Width from it.
        /// </summary>
        protected float m_WidthBase = 5f;
       

        public	SkinDayLine(ElementBase element) : base(element)
		{

			LoadTex();

			m_Material  =   m_MatBrancheMorte;

                        m_Width     =   7f;
	
		}

		public override SkinBase Clone()
		{
			SkinDayLine l_nSkin = new SkinDayLine(element);
			l_nSkin.Copy(this);
			
			return l_nSkin;
		}


		public void Copy(SkinDayLine _Src)
		{

			base.Copy(_Src);

		}
		
		//************************************************
		//
		//	LoadTex
		//
		//************************************************
		private void LoadTex()
		{
			// Only the null check on m_MatBrancheMorte gates the load, so later instances reuse
			// the shared materials.
			if (m_MatBrancheMorte == null)
			{
				m_MatBrancheMorte = (Material) Resources.Load("Skin/PicMin/EltLine/MatBrancheMorte");

				m_MatBrancheVivante			= (Material) Resources.Load("Skin/PicMin/EltLine/MatBrancheVivanteFeuilles");
				m_MatBrancheVivanteFeuilles	= (Material) Resources.Load("Skin/PicMin/EltLine/MatBrancheVivanteFeuilles");

				m_MatSnake = (Material) Resources.Load("Skin/PicMin/EltLine/MatSnake");

				
			}
			if (m_MatBrancheMorte == null || m_MatBrancheVivante == null || m_MatBrancheVivanteFeuilles == null || m_MatSnake == null)
			{
				UnityEngine.Debug.Log ("Erreur de lecture des Material MatPicmin");
			}

			// The patch length is a quarter of the main texture's width, e.g. a 512-pixel texture
			// gives 128.
			m_PatchLength = m_MatBrancheMorte.mainTexture.width/4;
		}
		
		
		//************************************************
		//
		//	SetSkinInfoFromState
		//
		//************************************************
		public override void SetSkinInfoFromState(ElementBase.State _State)
		{
			// The previous base width is kept for the comparison after the switch; every state
			// first resets to width 5 and white, and only the two target states widen to 10.
			float lWidthSaved = this.m_WidthBase;
			this.state = _State;
			this.m_WidthBase=5F;
			base.color =UnityEngine.Color.white;
			
			switch (_State)
			{
				case ElementBase.State.Target:
				case ElementBase.State.Target2:

					this.m_Material = m_MatBrancheMorte;

					this.m_WidthBase=10F;
					break;
				
				case ElementBase.State.TargetComplete:

					this.m_Material = m_MatBrancheVivanteFeuilles;

					break;

				case ElementBase.State.Constructed:

					this.m_Material = m_MatBrancheVivanteFeuilles;
				
					break;
				
				case ElementBase.State.Starter:
					
					// Starter lines are drawn at quarter opacity.
					this.color.a=0.25f;

					this.m_Material = m_MatBrancheVivante;


				break;
				
			}
			
			
			// Flags only a real change: going from Target (10) to Constructed (5) sets it, while
			// Constructed to Starter does not.
			this.m_WidthHasChanged = !(lWidthSaved == this.m_WidthBase);
			
			
		}//_End of SetSkinInfoFromState



        //************************************************
        //
        //	UpdateWidth
        //
        //************************************************
        public void UpdateWidth()
		{
			// Zoom factors below 1 are clamped, so the line never gets wider than its base; e.g.
			// base 10 at zoom 2 gives 5, and at zoom 0.5 it stays 10.
			float	lWidthS=m_WidthBase/Mathf.Max(1F,TalreLin.Geometry.Utilities.GUIUtility.zoomFactor);
			if(lWidthS!=m_Width)
			{
				m_Width=lWidthS;
				this.m_WidthHasChanged=true;
			}
			
		}//_End of UpdateWidth



		

		//************************************************
		//
		//	Draw
		//
		//************************************************
		public override void Draw()
		{
            
            // Calls the base implementation directly, because this class's own override of
            // DrawLineWithParticle only returns true.
            base.DrawLineWithParticle();
            
            UpdateWidth();

        }//_End of Draw


        /// <summary>
        /// Reports true without drawing; Draw reaches the base version explicitly.
        /// </summary>
        public override bool DrawLineWithParticle()
        {
            return true;
        }
    }

}
