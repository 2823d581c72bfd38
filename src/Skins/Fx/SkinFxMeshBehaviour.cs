/*
 * Unity component that keeps an FxTrail ribbon mesh and its Renderer in step with the skin held in
 * m_SkinLB. SetSkin binds the skin, registers this behaviour on it, sets visibility and builds the
 * mesh once. Later, each Update_LL runs the base update, runs Init once the skin has an element,
 * then lets UpdateValue sync visibility, update the skin and rebuild the mesh when the skin asks
 * for it. Awake must run before SetSkin, because SetSkin uses m_Renderer and ComputeMesh uses
 * m_Trail.
 */
using UnityEngine;
using TalreLin.Geometry.Display;

using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Core.Elements;
using System.Collections.Generic;

namespace TalreLin.Geometry.Skins.Fx
{
	public class SkinFxMeshBehaviour 	: SkinMeshEltBaseBehaviour
	{
		//##########################################
		//Prive
		//##########################################
		private bool			m_CanRecompute = true;

		//##########################################
		//Public
		//##########################################
		public FxTrail			m_Trail;

		private Renderer		m_Renderer;
		private bool			m_Init;
		
		//##########################################
		//Function
		//##########################################
		void 	Awake()
		{

			m_Trail = GetComponent<FxTrail>();
			m_Renderer = gameObject.GetComponent<Renderer>();
		}
		void	Init()
		{
			m_Init = true;
			// Line-base and circle elements never rebuild from UpdateValue, so their mesh changes
			// only through SetSkin or a direct ComputeMesh call.
			if (m_SkinLB.element is ElementLineBase || m_SkinLB.element is ElementCircle)
			{
				m_CanRecompute = false;
			}
		}

		void 	UpdateValue()
		{
			
			// check visiblité
			bool v = m_SkinLB.IsVisible();
			// The renderer is written only when visibility actually changes.
			if (m_Renderer.enabled != v){
				m_Renderer.enabled = v;
			}

			
			
			//Mise a jour du skin pour les couleurs gérées dans updatevvis
			m_SkinLB.Update(gameObject);
			
			if (m_CanRecompute)
			{
				if (m_SkinLB.UpdateNeedRecomputeLPnt())
				{
					ComputeMesh();
				}
			}
		}
		
		public override void	Update_LL()
		{
			base.Update_LL();
			// A missing or hidden skin skips Init and UpdateValue for this frame.
			if (m_SkinLB == null || m_SkinLB.IsVisible()==false)
				return;
			{
				if (m_SkinLB!=null)
				{
					if(m_Init == false && m_SkinLB.element != null)
					{
						Init();
					}
					UpdateValue();
				}
			}
		}
		public void	ComputeMesh()
		{
			
			// Ribbon width is the skin width scaled by its mesh factor, so a width of 7 with a
			// factor of 2 gives 14.
			m_Trail.m_Width		= m_SkinLB.GetWidth()*m_SkinLB.GetWidthMeshFactor();
			m_Trail.m_PatchLength = m_SkinLB.GetPatchLength();

			List<Vector2> l = m_SkinLB.GetLPntShape();
			m_Trail.SetLPnt(l);
			m_Trail.CreateRibbonMesh();
		}
		public override void SetSkin(SkinEltBase _sklb)
		{
			if (_sklb != null)
			{
				m_SkinLB = _sklb;
				m_Renderer.enabled = m_SkinLB.IsVisible();
				m_SkinLB.m_SkinFxMeshBehaviour = this;

				ComputeMesh();	
			}	
		}


	}
}
