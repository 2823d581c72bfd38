/*
 * MonoBehaviour that mirrors a skin onto the Renderer of its GameObject each frame. SetSkin links
 * the skin both ways and sets the initial renderer state, and must run before the first Update
 * because Update_LL uses the skin without a null check. Each frame the renderer is enabled to
 * match IsVisible and the skin updates the object. For visible skins, the skin's material is
 * assigned only when it changed. The colour helpers read and write the material's _Color property.
 */
using UnityEngine;
using TalreLin.Geometry.Core.Actions;
using TalreLin.Geometry.Core.Display;
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Skins;
using TalreLin.Geometry.Skins.Nigth;
using TalreLin.Geometry.Utilities;
using TalreLin.Geometry.Display;
using TalreLin.Geometry.Audio;


namespace TalreLin.Geometry.Skins.Fx
{
	public class SkinMeshEltBaseBehaviour : MonoBehaviour
	{

		#region Member
		//************************************************
		//
		//	Member Datas
		//
		//************************************************

		protected Color m_ColorPrec = Color.cyan;
		public	SkinEltBase			m_SkinLB;
		public	ScreenManager.RATIO	m_Ratio;
		protected Material			m_MatPrec;
		protected bool				m_VisiblePrec;
		protected string			m_SkinStylePrec;
		public	bool				m_ObjectIsCreated;
      

        #endregion

        #region Mono


        private void Start()
		{
			m_Ratio = ScreenManager.m_Ratio;

			m_SkinStylePrec	=	SkinManager.Instance.GetStyle();

			m_ObjectIsCreated=true;
		}//_End of SkinMeshEltBaseBehaviour Start

		//************************************************
		//
		//	Update
		//
		//************************************************
		private void Update()
		{

            Update_LL();

		}//_End of SkinMeshEltBaseBehaviour Update


		#endregion


		public virtual void Update_LL()
		{

			bool lIsVisible = m_SkinLB.IsVisible();

			// Enabled is written only when it differs from the skin's visibility.
			if (this.gameObject.GetComponent<Renderer>().enabled != lIsVisible)
			{
				this.gameObject.GetComponent<Renderer>().enabled = lIsVisible;
			}


			// The skin gets its update even when hidden; only the material step is skipped.
			m_SkinLB.Update( this.gameObject);
			if(lIsVisible==false) return;

			Material	lMat = m_SkinLB.GetMaterial();

			// m_MatPrec caches the last assigned material, so the renderer's material is set once
			// per change rather than every frame.
			if(m_MatPrec != lMat)
			{
				this.GetComponent<Renderer>().material = lMat;
				m_MatPrec = lMat;
			}


		}//_End of SkinMeshEltBaseBehaviour Update_LL

		public virtual void SetSkin(SkinEltBase _sklb)
		{
			if(_sklb != null)
			{
				m_SkinLB = _sklb;
				this.gameObject.GetComponent<Renderer>().enabled = m_SkinLB.IsVisible();
				// The back-reference lets the skin reach this behaviour.
				m_SkinLB.m_SkinFxMeshBehaviour = this;
				m_ColorPrec = Color.cyan;
			}
			
		}


		/// <summary>
		/// Accessing Renderer.material gives this renderer its own material instance, so colour
		/// changes do not affect other objects that share the material.
		/// </summary>
		public void SetColor(Color _col)
		{
			if(this.gameObject == null)
				return;
                this.gameObject.GetComponent<Renderer>().material.SetColor("_Color",_col);

		}


		public void SetColorAlpha(float _alpha)
		{
			if(this.gameObject == null)
				return;
			// Reading the colour and writing it back changes only alpha and keeps the other
			// channels.
			Color col = this.gameObject.GetComponent<Renderer>().material.GetColor("_Color");
			col.a = _alpha;
			this.gameObject.GetComponent<Renderer>().material.SetColor("_Color",col);
			
		}
		
		public	float	GetColorAlpha()
		{
			// Returns 0 when the GameObject is gone.
			if(this.gameObject == null)
				return 0F;
			return this.gameObject.GetComponent<Renderer>().material.GetColor("_Color").a;
		}

	}//_End of SkinMeshEltBaseBehaviour
}//_End of namespace TalreLin.Geometry.Skins.Fx
