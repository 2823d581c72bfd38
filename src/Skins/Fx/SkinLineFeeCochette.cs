/*
 * Free-standing line skin with no element, whose shape is a list of points set directly: either a
 * two-point segment or a circle sampled in one-degree steps. Visibility is a flag toggled by
 * SetVisible, and while it is set UpdateNeedRecomputeLPnt asks for the shape to be recomputed.
 * SetStateValid swaps between two shared materials, the width is fixed at 10 scaled by zoom, and
 * Reset rebuilds the ribbon mesh through ShapeManager.
 */
using System.Collections.Generic;
using TalreLin.Geometry.Core.Display;
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Utilities;
using UnityEngine;


namespace TalreLin.Geometry.Skins.Fx
{
	public class SkinLineFeeCochette : SkinLineBase
	{
		/// <summary>
		/// Shared by all instances, and reloaded by each constructor call.
		/// </summary>
		private static	Material	m_MatFee;
		private static	Material	m_MatFeeFat;
		private			bool		m_IsVisible;
		private readonly List<Vector2> m_LPnt;

        public SkinLineFeeCochette() : base(null)
		{

			this.m_Width = 10f;

            LoadTex();

			this.m_Material = SkinLineFeeCochette.m_MatFee;
			base.color=Color.white;
            m_LPnt = new List<Vector2>();
        }//_End of SkinLineFeeCochette Constructor

        //----------------------------------------------------------------------------
        //								ACCESSORS
        //----------------------------------------------------------------------------

        public override List<Vector2> GetLPntShape()
        {
            // Never returns an empty list: two zero points are added first, so consumers always
            // get at least a segment.
            if(m_LPnt.Count == 0)
            {
                m_LPnt.Add(Vector2.zero);
                m_LPnt.Add(Vector2.zero);
            }
            
            return m_LPnt;
        }

        public override SkinBase Clone()
		{
			SkinLineFeeCochette l_nSkin = new SkinLineFeeCochette();
			l_nSkin.Copy(this);
			
			return l_nSkin;
		}


		//************************************************
		//
		//	LoadTex
		//
		//************************************************
		private void LoadTex()
		{

		
			SkinLineFeeCochette.m_MatFee = (Material)Resources.Load("Skin/PicMin/EltLine/MatFeeClochette");
			SkinLineFeeCochette.m_MatFeeFat = (Material)Resources.Load("Skin/PicMin/EltLine/MatFeeClochetteFat");
			
			if (SkinLineFeeCochette.m_MatFee == null || SkinLineFeeCochette.m_MatFeeFat == null)
			{
				UnityEngine.Debug.Log ("Erreur de lecture des Material MatPicmin");
			}

			// The patch length equals the full texture width.
			this.m_PatchLength=SkinLineFeeCochette.m_MatFee.mainTexture.width;
			
		}



		/// <summary>
		/// State changes leave this skin untouched; its look is driven by SetStateValid and
		/// SetVisible instead.
		/// </summary>
		public override void SetSkinInfoFromState(ElementBase.State _State)
		{

        }


        public void SetStateValid(bool _b)
        {
            if (_b)
                this.m_Material = m_MatFeeFat;
            else
                this.m_Material = m_MatFee;
        }



		public override float GetWidth()
		{
			
			// Zoom below 1 is clamped, so the width never exceeds 10; e.g. zoom 4 gives 2.5.
			return (10f)/Mathf.Max(1F,TalreLin.Geometry.Utilities.GUIUtility.zoomFactor); 
        }


		//************************************************
		//
		//	GetNbAtlasLine
		//
		//************************************************
		public override int GetNbAtlasLine()
		{
			return 25;
		}




		//************************************************
		//
		//	IsVisible
		//
		//************************************************
		public override bool IsVisible()
		{
			return m_IsVisible;
		}


        public override void Reset()
        {
            base.Reset();

            // After the base reset, the ribbon mesh is rebuilt from this skin's current points.
            TalreLin.Geometry.Core.Display.ShapeManager.Instance.CreateRibbonMeshFromSkin(this);
        }



        //************************************************
        //
        //	SetVisible
        //
        //************************************************
        public void SetVisible(bool _V)
		{
			m_IsVisible= _V;

        }//_End of SetVisible



        public void SetPoints(Vector2 _V1, Vector2 _V2)
        {
            this.m_LPnt.Clear();
            this.m_LPnt.Add(_V1);
            this.m_LPnt.Add(_V2);
        }


        //************************************************
        //
        //	SetPointsFromCircle
        //
        //************************************************
        public void SetPointsFromCircle(Vector2 _center, Vector2 _firstPoint)
        {
            m_LPnt.Clear();

            Vector2 pos = Vector2.zero;
            // The radius and starting angle both come from the first point, so the circle starts
            // exactly there.
            Vector2 originPos = _firstPoint - _center;
            float startAngle = Mathf.Atan2(originPos.y, originPos.x);

            // One-degree steps in radians give about 360 points, the last lying about one degree
            // before the first.
            for(float ang = 0f; ang < 360f * Mathf.Deg2Rad; ang += 1f * Mathf.Deg2Rad)
            {
                pos.x = _center.x + Mathf.Cos(startAngle + ang) * originPos.magnitude;
                pos.y = _center.y + Mathf.Sin(startAngle + ang) * originPos.magnitude;

                m_LPnt.Add(pos);
            }
        }

        public override bool UpdateNeedRecomputeLPnt()
        {
            // The shape is recomputed only while the skin is visible.
            return m_IsVisible;
        }

        /// <summary>
        /// Does nothing, so the mesh behaviour's per-frame call leaves this skin unchanged.
        /// </summary>
        public override void Update(GameObject _GO)
        {
        }
    }
}
