using UnityEngine;
using TalreLin.Geometry.Utilities;
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Display;

namespace TalreLin.Geometry.Skins.Mario
{
	/// <summary>
	/// Cette classe est le squelin d un LineBase :
	/// - _SkinBase etant le skin de l elements, Attention ElementLineBase doit posseder ce squelton
	/// - il gere la représantation. Cette classe récupere ces info depuis _SkinBase
	/// </summary>
	public class SkinMarioLine: SkinLineBase
	{
		//##########################################
		//STATIC
		//##########################################
		private static Material	m_MatBrancheMorte;
		/// <summary>
		/// Static materials are shared by every Mario line and loaded once by LoadTex.
		/// </summary>
		private static Material	m_MatBrancheVivante;
		private static Material	m_MatBrancheVivanteFeuilles;
		private static Material	m_MatSnake;

		public bool				m_Done = false;

		/// <summary>
		/// This is the thickness before zoom and is chosen by state. UpdateWidth divides it by the
		/// zoom factor.
		/// </summary>
		protected float			m_WidthBase = 5;

		//##########################################
		//PUBLIC
		//##########################################
		public SkinMarioLine(ElementBase element):
			base(element)
		{
			//On load les Material une seul fois.
			LoadTex();

			// The line starts on the dead-branch material until a state picks another.
			m_Material = m_MatBrancheMorte;
			m_Width = 7;
		}

		public override SkinBase Clone()
		{
			SkinMarioLine	Ret = new SkinMarioLine(element);
			Ret.Copy(this);
			return Ret;
		}

		public void Copy(SkinMarioLine _Src)
		{
			base.Copy(_Src);
		}

		//##########################################
		//PRIVATE
		//##########################################
		private void	LoadTex()
		{
			//On load les Material une seul fois.
			if (m_MatBrancheMorte ==null)
			{
				// These load only while the first material is null, so later instances reuse the
				// static references.
				m_MatBrancheMorte					= (Material)Resources.Load("Skin/PicMin/EltLine/MatBrancheMorte");
				m_MatBrancheVivante					= (Material)Resources.Load("Skin/PicMin/EltLine/MatBrancheVivanteFeuilles");
				m_MatBrancheVivanteFeuilles			= (Material)Resources.Load("Skin/PicMin/EltLine/MatBrancheVivanteFeuilles");
				m_MatSnake							= (Material)Resources.Load("Skin/PicMin/EltLine/MatSnake");
			}
			// A missing asset is only logged. The next line still reads the dead-branch texture
			// width.
			if (m_MatBrancheMorte ==null || m_MatBrancheVivante ==null || m_MatBrancheVivanteFeuilles ==null || m_MatSnake==null)
			{
				Debug.Log("Erreur de lecture des Material MatPicmin");
			}

			// Patch length is a quarter of the texture width, so 512 pixels gives 128.
			m_PatchLength			= m_MatBrancheMorte.mainTexture.width/4;
		}

		/// <summary>
		/// Width and colour are reset on every call. States not listed keep the current material.
		/// </summary>
		public override void	SetSkinInfoFromState(ElementBase.State _State)
		{
			//On garde l epaisseur de base
			float OldWidthBase	= m_WidthBase;
			state 				= _State;
			m_WidthBase 		= 5;
			color 				= Color.white;

			switch(_State)
			{
				case ElementBase.State.Target:
				case ElementBase.State.Target2:
					m_Material = m_MatBrancheMorte;
					// Target lines are drawn twice as thick as the base, 10 against 5.
					m_WidthBase = 10 ;
					break;
				case ElementBase.State.TargetComplete :
					//La branche est bien vivante
					m_Material					= m_MatBrancheVivanteFeuilles;
					break;
				case ElementBase.State.Constructed:
					//La branche est vivante mais pas dans la bonne direction
					m_Material					= m_MatBrancheVivanteFeuilles;
					break;
				case ElementBase.State.Starter:
					//La ligne est vivante mais pas assez
					color.a						= 0.25f;
					// Starter lines are white at quarter alpha.
					m_Material					= m_MatBrancheVivante;
					break;
			}
			//Si l epaisseur change on update skinTrail
			m_WidthHasChanged = (OldWidthBase!=m_WidthBase);
		}
		public void UpdateWidth()
		{
			// Zoom factors below 1 are clamped, so base 10 at zoom 2 gives 5, and the width never
			// grows past the base.
			float width = m_WidthBase/Mathf.Max(1,Geometry.Utilities.GUIUtility.zoomFactor);
			if (width!=m_Width){
				m_Width = width;
				m_WidthHasChanged = true;
			}
		}

		override public void Draw()
		{
			// The width is refreshed before the base draw, so a zoom change applies in the same
			// frame.
			base.DrawLineWithParticle();
			UpdateWidth();
			//drawLine ne peux pas etre mis car on utilise les trail

			base.Draw();
		}

		//##########################################
		//OVERRIDES
		//##########################################
		override public bool	DrawLineWithParticle()
		{
			// Tells callers that this line is drawn through the trail path.
			return true;
		}
	}
}
