using System.Collections.Generic;
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Skins.Fx;
using UnityEngine;

namespace TalreLin.Geometry.Skins
{
	/// <summary>
	/// Skin of one element: its colour, width and material, and the mesh behaviour that shows it.
	/// The mesh behaviour calls Update every frame, which pushes the colour to the mesh when it
	/// changed. Subclasses map the element state to their own look in SetSkinInfoFromState.
	/// </summary>
	public class SkinEltBase : SkinBase
	{
		public ElementBase					element;
		public Color						color = Color.white;
		public ElementBase.State			state;
		protected Material					m_Material;
		protected float						m_Width = ElementBase.m_BaseWidth;
		// -1 stretches the texture once over the whole ribbon.
		protected float						m_PatchLength = -1f;
		public bool							m_WidthHasChanged;
		public bool							m_ForceRecomputeMesh;
		// A constructed element fades down once its mesh is created, see ShapeManager.
		public bool							m_DoDecreaseOpacity = true;
		public SkinMeshEltBaseBehaviour		m_SkinFxMeshBehaviour;

		private float						m_WidthMeshFactor = 1f;
		private Color						m_ColorApplied;
		private Material					m_MatApplied;

		public SkinEltBase(ElementBase element)
		{
			this.element = element;
		}

		public override SkinBase Clone()
		{
			SkinEltBase l_nSkin = new SkinEltBase(element);
			l_nSkin.Copy(this);
			return l_nSkin;
		}

		/// <summary>
		/// The mesh behaviour is not copied: the clone builds its own mesh.
		/// </summary>
		public override void Copy(SkinBase _Src)
		{
			base.Copy(_Src);
			SkinEltBase lSrc = (SkinEltBase)_Src;
			color = lSrc.color;
			state = lSrc.state;
			m_Material = lSrc.m_Material;
			m_Width = lSrc.m_Width;
			m_PatchLength = lSrc.m_PatchLength;
			m_WidthMeshFactor = lSrc.m_WidthMeshFactor;
			m_DoDecreaseOpacity = lSrc.m_DoDecreaseOpacity;
		}

		//************************************************
		//
		//	Virtuals
		//
		//************************************************
		/// <summary>
		/// Only keeps the state: the colour set from outside (SetSkinColor, highlights) stays.
		/// </summary>
		public virtual void SetSkinInfoFromState(ElementBase.State _State)
		{
			state = _State;
		}

		public virtual List<Vector2> GetLPntShape()
		{
			if (element == null)
				return new List<Vector2>();
			return element.GetPntShape();
		}

		public virtual float GetWidth()
		{
			return m_Width;
		}

		/// <summary>
		/// Number of frames stacked in the material's texture atlas; 1 means no atlas.
		/// </summary>
		public virtual int GetNbAtlasLine()
		{
			return 1;
		}

		/// <summary>
		/// Atlas frames shown per second.
		/// </summary>
		public virtual float GetAtlasSpeed()
		{
			return 0f;
		}

		/// <summary>
		/// The mesh shows while the element is drawn: Draw refreshes the element's time stamp.
		/// </summary>
		public virtual bool IsVisible()
		{
			return element != null && element.IsShowMesh();
		}

		public virtual void Reset()
		{
			Kill();
			m_WidthMeshFactor = 1f;
			m_WidthHasChanged = false;
			m_ForceRecomputeMesh = false;
		}

		/// <summary>
		/// True once after a width change or a forced recompute.
		/// </summary>
		public virtual bool UpdateNeedRecomputeLPnt()
		{
			bool lNeed = m_WidthHasChanged || m_ForceRecomputeMesh;
			m_WidthHasChanged = false;
			m_ForceRecomputeMesh = false;
			return lNeed;
		}

		/// <summary>
		/// Called each frame by the mesh behaviour of _GO: the colour goes to the mesh material when
		/// it or the material changed, and an atlas material shows its current frame.
		/// </summary>
		public virtual void Update(GameObject _GO)
		{
			Renderer lRenderer = _GO.GetComponent<Renderer>();
			if (lRenderer == null || lRenderer.material == null)
				return;

			Material lMat = lRenderer.material;
			if (lMat != m_MatApplied || color != m_ColorApplied)
			{
				lMat.SetColor("_Color", color);
				m_MatApplied = lMat;
				m_ColorApplied = color;
			}

			int lNbLine = GetNbAtlasLine();
			if (lNbLine > 1)
			{
				int lLine = (int)(Time.time * GetAtlasSpeed()) % lNbLine;
				lMat.mainTextureScale = new Vector2(1f, 1f / lNbLine);
				lMat.mainTextureOffset = new Vector2(0f, 1f - (lLine + 1f) / lNbLine);
			}
		}

		//************************************************
		//
		//	Accessors
		//
		//************************************************
		public void SetColor(Color _Col)
		{
			color = _Col;
		}

		public Color GetColor()
		{
			return color;
		}

		public void SetColorA(float _Alpha)
		{
			color.a = _Alpha;
		}

		public float GetColorA()
		{
			return color.a;
		}

		public void SetMaterial(Material _Mat)
		{
			m_Material = _Mat;
		}

		public Material GetMaterial()
		{
			return m_Material;
		}

		public float GetPatchLength()
		{
			return m_PatchLength;
		}

		public void SetWidth(float _Width)
		{
			if (m_Width != _Width)
			{
				m_Width = _Width;
				m_WidthHasChanged = true;
			}
		}

		public float GetWidthMeshFactor()
		{
			return m_WidthMeshFactor;
		}

		/// <summary>
		/// Thickens the mesh without touching the skin width; the mesh is rebuilt on change.
		/// </summary>
		public void SetWidthMeshFactor(float _Factor)
		{
			if (m_WidthMeshFactor != _Factor)
			{
				m_WidthMeshFactor = _Factor;
				m_ForceRecomputeMesh = true;
			}
		}

		/// <summary>
		/// Destroys the mesh that shows this skin.
		/// </summary>
		public void Kill()
		{
			if (m_SkinFxMeshBehaviour != null)
			{
				Object.Destroy(m_SkinFxMeshBehaviour.gameObject);
				m_SkinFxMeshBehaviour = null;
			}
			m_MatApplied = null;
		}

		/// <summary>
		/// Depth of the mesh: a lower layer is drawn over a higher one.
		/// </summary>
		public void SetEltMeshLayer(float _Layer)
		{
			if (m_SkinFxMeshBehaviour == null)
				return;
			Transform lTransform = m_SkinFxMeshBehaviour.transform;
			Vector3 lPos = lTransform.localPosition;
			lPos.z = _Layer;
			lTransform.localPosition = lPos;
		}
	}
}
