using UnityEngine;
using TalreLin.Geometry.Utilities;
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Display;

namespace TalreLin.Geometry.Skins.Nigth
{
	/// <summary>
	/// Cette classe est le squelin d un LineBase :
	/// - _SkinBase etant le skin de l elements, Attention ElementLineBase doit posseder ce squelton
	/// - il gere la représantation. Cette classe récupere ces info depuis _SkinBase
	/// </summary>
	public class SkinNightLine : SkinLineBase
	{
		//##########################################
		//STATIC
		//##########################################
		private static Material	m_MatBrancheMorte;
		/// <summary>
		/// Static materials are shared by every night line. LoadTex fills them once, and it checks
		/// only whether the dead-branch material is still null.
		/// </summary>
		private static Material	m_MatBrancheVivante;
		private static Material	m_MatBrancheVivanteFeuilles;
		private static Material	m_MatSnake;
		private static Material	m_MatContextible;

		public bool				m_Done = false;

		/// <summary>
		/// This is the thickness before zoom and is chosen by state. UpdateWidth divides it by the
		/// zoom factor to get m_Width.
		/// </summary>
		protected float			m_WidthBase = 5;

		//##########################################
		//PUBLIC
		//##########################################
		public SkinNightLine(ElementBase element):
			base(element)
		{
			//On load les Material une seul fois.
			LoadTex();

			// The line starts on the dead-branch material until SetSkinInfoFromState picks one for
			// its state.
			m_Material = m_MatBrancheMorte;
			m_Width = 7;
		}

		/// <summary>
		/// Builds a new skin for the same element, then copies the base fields across.
		/// </summary>
		public override SkinBase Clone()
		{
			SkinNightLine	Ret = new SkinNightLine(element);
			Ret.Copy(this);
			return Ret;
		}

		public void Copy(SkinNightLine _Src)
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
				m_MatContextible					= (Material)Resources.Load("Skin/PicMin/EltLine/MatContextible");

				// The first night line to load its materials also sets up the shared line
				// materials in MaterialManager, once.
				if(MaterialManager.Instance.m_IsInit==false)
				{
					InitMaterialMgr();
				}
			}
			// A missing asset is only logged. The next line still reads the dead-branch texture
			// width.
			if (m_MatBrancheMorte ==null || m_MatBrancheVivante ==null || m_MatBrancheVivanteFeuilles ==null || m_MatSnake==null)
			{
				Debug.Log("Erreur de lecture des Material MatPicmin");
			}

			// Patch length is a quarter of the texture width, so a 512-pixel texture gives 128.
			m_PatchLength			= m_MatBrancheMorte.mainTexture.width/4;
		}
		void	InitMaterialMgr()
		{
			// These are instantiated copies, so the atlas and colour settings below change the
			// copies and not the loaded assets.
			MaterialManager.Instance.m_MatStarter 		= new MaterialManager.MatLine(Object.Instantiate(m_MatBrancheVivanteFeuilles));
			MaterialManager.Instance.m_Constructed 		= new MaterialManager.MatLine(Object.Instantiate(m_MatBrancheVivanteFeuilles));	
			MaterialManager.Instance.m_Contextible 		= new MaterialManager.MatLine(Object.Instantiate(m_MatContextible));	

			MaterialManager.Instance.m_Constructed.atlasSpeed	= 30;
			MaterialManager.Instance.m_MatStarter.atlasSpeed	= 30;
			MaterialManager.Instance.m_Contextible.atlasSpeed	= 25;

			MaterialManager.Instance.m_Constructed.nbAtlasLine 	= 56;
			MaterialManager.Instance.m_MatStarter.nbAtlasLine	= 56;
			MaterialManager.Instance.m_Contextible.nbAtlasLine 	= 48;

			// Alpha 0.25 draws starter and constructed lines faintly, while contextible lines stay
			// opaque.
			MaterialManager.Instance.m_Constructed.SetColor(new Color(1,1,1,0.25f));
			MaterialManager.Instance.m_MatStarter.SetColor(new Color(1,1,1,0.25f));
			MaterialManager.Instance.m_Contextible.SetColor(new Color(1,1,1,1));

			// This is set last, so later LoadTex calls skip the setup.
			MaterialManager.Instance.m_IsInit = true;
		}

		/// <summary>
		/// Width and colour are reset on every call, then the state overrides them. States not
		/// listed keep the current material.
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
					m_PatchLength			= m_MatBrancheMorte.mainTexture.width/4;
					break;
				case ElementBase.State.Contextible:
					//La ligne est vivante mais pas assez
					m_Material					= m_MatContextible;
					m_PatchLength				= m_MatBrancheMorte.mainTexture.width/4;
					m_PatchLength				= m_MatContextible.mainTexture.width;					
					// The final material is the shared MaterialManager copy, not the loaded asset.
					m_Material					= MaterialManager.Instance.m_Contextible.material;
					break;
				case ElementBase.State.TargetComplete :
					//La branche est bien vivante
					m_Material					= m_MatBrancheVivanteFeuilles;
					m_PatchLength				= m_MatBrancheMorte.mainTexture.width/4;
					break;
				case ElementBase.State.Constructed:
					//La branche est vivante mais pas dans la bonne direction
					m_PatchLength				= m_MatBrancheMorte.mainTexture.width/4;
					m_Material					= MaterialManager.Instance.m_Constructed.material;

					break;
				case ElementBase.State.Starter:
					//La ligne est vivante mais pas assez
					color.a						= 0.25f;
					m_PatchLength				= m_MatBrancheMorte.mainTexture.width/4;
					m_Material					= MaterialManager.Instance.m_MatStarter.material;
					break;
			}
			//Si l epaisseur change on update skinTrail
			m_WidthHasChanged = (OldWidthBase!=m_WidthBase);
		}
		public void UpdateWidth()
		{
			// Zoom factors below 1 are clamped, so a line is never wider than its base. For
			// example, base 10 at zoom 2 gives 5.
			float width = m_WidthBase/Mathf.Max(1,Geometry.Utilities.GUIUtility.zoomFactor);
			// The flag is raised only on a real change, so the trail is rebuilt only when needed.
			if (width!=m_Width){
				m_Width = width;
				m_WidthHasChanged = true;
			}
		}

		override public void Draw()
		{
			//drawLine ne peux pas etre mis car on utilise les trail
			base.Draw();
			// Width is refreshed after drawing, so a zoom change shows from the next frame.
			UpdateWidth();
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
