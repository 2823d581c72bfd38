/*
 * Runs the About screen: a credits column that scrolls upward on its own, plus buttons for
 * sharing, the privacy policy, the EULA and a logo link. InternalAwake sizes the column to the
 * right half of the reference iPad screen and loads the logo texture. InternalStart finds the
 * button objects and scales them to the screen. InternalUpdate moves the scroll offset and handles
 * presses, and InternalOnGUI redraws the credits and button labels every frame. The credits layout
 * is rebuilt top to bottom on each draw from fixed spacings, and the total height recorded on the
 * first draw decides when the scroll wraps.
 */
using UnityEngine;

using TalreLin.LegacyGUIElements;

using TalreLin.Geometry.Analytics;
using TalreLin.Geometry.App;
using TalreLin.Geometry.Input;
using TalreLin.Geometry.Localization;
using TalreLin.Geometry.Menus.Intro;
using TalreLin.Geometry.Social;
using TalreLin.Geometry.Utilities;
using GUIUtility = TalreLin.Geometry.Utilities.GUIUtility;

namespace TalreLin.Geometry.Menus.About
{
	public class AboutMenu : ScBase
	{
		public GameObject 	m_Share;
		
		public GameObject 	m_Privacy;
		public GameObject	m_EULA;
		
		public GameObject m_VALROVIA;
		
		/// <summary>
		/// Layout and scroll values are in reference-screen units; AdaptToScreenR converts them to
		/// screen pixels when drawing.
		/// </summary>
		private float 		m_CreditsPosX;
		private float 		m_CreditsWidth;
		private float 		m_CreditsScrollY;
		private float 		m_CurScrollSpeed;
		private float 		m_CreditsPosMax;
		private float 		m_CreditsCurPosY;
		
		private Texture2D	m_TexVALROVIALogo;
		
		
		private readonly float m_ScrollSpeed = 50.0f;
		private readonly float m_CatSpacing = 100.0f;
		private readonly float m_FirstNameSpacing = 60.0f;
		private readonly float m_NameSpacing = 40.0f;
        
        /// <summary>
        /// Replaced by half the reference screen height in InternalAwake, before the first draw.
        /// </summary>
        private float m_CreditsStartPosY = 300.0f;

        /// <summary>
        /// Scales the found object's pixel inset to the actual screen size. Returns null with no
        /// changes when no object has the name; the later uses in InternalStart and InternalUpdate
        /// assume each object exists.
        /// </summary>
        private GameObject FindObject(string name)
		{
			GameObject go = GameObject.Find(name);
			
			if(go != null)
			{
				go.GetComponent<GUITextureReplacement>().pixelInset = GUIUtility.AdaptToScreenR(go.GetComponent<GUITextureReplacement>().pixelInset);
			}
			
			return go;
		}

		protected override void InternalAwake()
		{
			base.InternalAwake();
			
			m_CreditsWidth = GUIUtility.IpadScreen.x / 2.0f;
			m_CreditsPosX = GUIUtility.IpadScreen.x - m_CreditsWidth;
			
			m_TexVALROVIALogo = Resources.Load("Std/Tex/Com/valrovia") as Texture2D;
            m_CreditsStartPosY = GUIUtility.IpadScreen.y / 2.0f;
        }

		protected override void InternalStart()
		{
			base.InternalStart();
			
			ScBase.FindAndAdaptToScreenR("Background");
			ScBase.FindAndAdaptToScreenR("Background2");
			
			FindObject("Rate");
			
			m_Share = FindObject("Share");
			// Share is hidden when Facebook sharing is not offered for this version;
			// InternalUpdate and InternalOnGUI repeat the same check before handling or drawing
			// it.
			m_Share.SetActive(Facebook.CanFeatureFacebookShare(appStatusManager.IsSchoolVersion()));
				
			m_Privacy = FindObject("Privacy");
			m_EULA = FindObject("EULA");
			
			m_VALROVIA = FindObject("VALROVIA");
			
			FindObject("Version");
		}
		
		protected override void InternalUpdate()
		{
			// A press anywhere on the screen pauses the credits; releasing resumes scrolling at 50
			// units per second.
			if(MouseFinger.TestButton(new Rect(0, 0, Screen.width, Screen.height)))
			{
				m_CurScrollSpeed = 0.0f;
			}
			else
			{
				m_CurScrollSpeed = m_ScrollSpeed;
			}
			
			m_CreditsScrollY -= m_CurScrollSpeed * Time.deltaTime;
			
			// m_CreditsPosMax stays zero until the first draw, so the wrap test is skipped until
			// then. Once the whole list has scrolled past, the offset restarts at half the screen
			// height.
			if(m_CreditsPosMax != 0.0f && m_CreditsScrollY <= -m_CreditsPosMax)
			{
				m_CreditsScrollY = GUIUtility.IpadScreen.y / 2.0f;
			}

			if(Facebook.CanFeatureFacebookShare(appStatusManager.IsSchoolVersion()) && MouseFinger.TestButtonDown(m_Share.GetComponent<GUITextureReplacement>()))
			{
				PlayClickButtonSound();

                Facebook.OpenFacebookShare("YOUR_FACEBOOK_APP_ID", "http://edugameapp.example/", "", "", "", "", "http://www.edugameapp.example/fbresponse.php");
			}

			// Each link button plays the click sound and then opens its page through
			// ScIntro.OpenUrl.
			if(MouseFinger.TestButtonDown(m_Privacy.GetComponent<GUITextureReplacement>()))
			{
				PlayClickButtonSound();
				ScIntro.OpenUrl("http://edugame.example/privacy-policy", "TalreLin", true);				
			}
			
			if(MouseFinger.TestButtonDown(m_EULA.GetComponent<GUITextureReplacement>()))
			{
				PlayClickButtonSound();
				ScIntro.OpenUrl("http://edugame.example/privacy-policy", "TalreLin", true);
			}
			
			if(MouseFinger.TestButtonDown(m_VALROVIA.GetComponent<GUITextureReplacement>()))
			{
				PlayClickButtonSound();
				ScIntro.OpenUrl("http://edugame.example/", "TalreLin", true);				
			}
		}
		
		protected override void InternalOnGUI()
		{
			if(IsLeavingScene())
			{
				return;
			}

			DrawScrollingCredits();
			
 			GUIUtility.DrawButtonText(fontManager, m_VALROVIA, "About.wwtkcom", Vector2.zero, Vector2.zero, 2.0f, true);

			if(Facebook.CanFeatureFacebookShare(appStatusManager.IsSchoolVersion()))
			{
 				GUIUtility.DrawButtonText(fontManager, m_Share, "Share", new Vector2(0, -20), new Vector2(100, 30), 0.0f, true);
			}

			GUIUtility.DrawButtonText(fontManager, m_Privacy, "About.Privacy", Vector2.zero, Vector2.zero, -2.0f, true);
			GUIUtility.DrawButtonText(fontManager, m_EULA, "About.EULA", Vector2.zero, Vector2.zero, 2.0f, true);
		}
		
		/// <summary>
		/// Lays out items top to bottom from m_CreditsStartPosY, adding each item's spacing before
		/// drawing it, while m_CreditsScrollY shifts everything. Example: the version line is at
		/// start, "created by" at start+30, the logo at start+130, the first category at start+280,
		/// its first name at start+340 and the next name at start+380.
		/// </summary>
		private void DrawScrollingCredits()
		{
			m_CreditsCurPosY = m_CreditsStartPosY;
		
			fontManager.GUILabel(GUIUtility.AdaptToScreenR(new Rect(m_CreditsPosX, m_CreditsScrollY + m_CreditsCurPosY, m_CreditsWidth, 30.0f))
				, "version: " + appStatusManager.GetFullDisplayVersionNumber()
				, 0, TextAnchor.MiddleCenter, false, true);
			
			m_CreditsCurPosY += 30.0f;

			fontManager.GUILabel(GUIUtility.AdaptToScreenR(new Rect(m_CreditsPosX, m_CreditsScrollY + m_CreditsCurPosY, m_CreditsWidth, 30.0f))
				, "created by"
				, 0, TextAnchor.MiddleCenter, false, true);
			
			m_CreditsCurPosY += m_CatSpacing;
			
			GUI.DrawTexture(GUIUtility.AdaptToScreenR(new Rect(m_CreditsPosX+m_CreditsWidth/2-m_TexVALROVIALogo.width/2.0f, m_CreditsScrollY + m_CreditsCurPosY, m_TexVALROVIALogo.width, m_TexVALROVIALogo.height))
				, m_TexVALROVIALogo);
			
			m_CreditsCurPosY += 50.0f;

			DrawCreditsCategory("Game & Level Design");
			DrawCreditsName("Alex Morgan", true);
			DrawCreditsName("Sam Carter");
			DrawCreditsName("Jordan Ellis");

			DrawCreditsCategory("Project Management");
			DrawCreditsName("Chris Walker", true);

			DrawCreditsCategory("Programming");
			DrawCreditsName("Taylor Reed", true);
			DrawCreditsName("Robin Hayes");
			DrawCreditsName("Casey Brooks");
			DrawCreditsName("Jamie Porter");

			DrawCreditsCategory("Graphic Design");
			DrawCreditsName("Dana Price", true);
			DrawCreditsName("Morgan Blake");
			DrawCreditsName("Riley Quinn");
			DrawCreditsName("Avery Stone");
			
			DrawCreditsCategory("Sound Design");
			DrawCreditsName("Drew Parker", true);
			
			DrawCreditsCategory("Headquarters");
			DrawCreditsName("Cameron Lane", true);
			DrawCreditsName("Parker Grey");
			DrawCreditsName("Kelly Shaw");
			DrawCreditsName("Jesse Ward");
			DrawCreditsName("Quinn Harper");
			DrawCreditsName("Logan Hart");
			DrawCreditsName("Rowan Bell");
			
			DrawCreditsCategory("Beta Test");
			DrawCreditsName("Taylor Reed", true);
			DrawCreditsName("Skyler James");
			
			DrawCreditsCategory("Special Thanks");
			DrawCreditsName("Emery Cole, Norsk Filminstitutt");
			DrawCreditsName("Pupils of the Majorstua Skole");
            DrawCreditsName("Isart Digital");
            DrawCreditsName("Bibliothèque Vaclav Havel");
			
			// The total height plus a 50-unit margin is stored only on the first draw, so later
			// layout changes do not move the wrap point.
			if(m_CreditsPosMax == 0.0f)
			{
				m_CreditsPosMax = m_CreditsCurPosY + 50.0f;
			}
		}
		
		private void DrawCreditsCategory(string _Name)
		{
			m_CreditsCurPosY += m_CatSpacing;

			fontManager.GUILabel(GUIUtility.AdaptToScreenR(new Rect(m_CreditsPosX, m_CreditsScrollY + m_CreditsCurPosY, m_CreditsWidth, 30.0f))
				, _Name
				, 0, TextAnchor.MiddleCenter, false, true);
		}
		
		/// <summary>
		/// The first name in a category gets 60 units of spacing; later names get 40.
		/// </summary>
		private void DrawCreditsName(string _Name, bool _IsFirstName = false)
		{
			m_CreditsCurPosY += _IsFirstName ? m_FirstNameSpacing : m_NameSpacing;
			
			fontManager.GUILabel(GUIUtility.AdaptToScreenR(new Rect(m_CreditsPosX, m_CreditsScrollY + m_CreditsCurPosY, m_CreditsWidth, 20.0f))
				, _Name
				, 0, TextAnchor.MiddleCenter, false, true);
		}
	}
}
