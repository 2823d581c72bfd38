/*
 * Fills a 3D math card from a TutorialBank.EvoInfo. SetInfo loads the character, symbol and shield
 * textures from Resources and sizes the two image quads to their texture aspect ratio. It then
 * writes localized labels through TextManager and the raw property counts. Every serialized field
 * except m_Back must be assigned, since SetInfo dereferences all the others.
 */
using UnityEngine;
using TalreLin.Geometry.Localization;
using TalreLin.Geometry.Core.Tutorials;

namespace TalreLin.Geometry.Menus.Polydex
{
	public class MathCard : MonoBehaviour 
	{
		public GameObject 	m_Back 			= null;
		public GameObject 	m_Shape 		= null;
		public GameObject 	m_Point 		= null;
		public GameObject 	m_Char 			= null;
		public TextMesh 	m_Family		= null;
		public TextMesh 	m_Latin			= null;
		public TextMesh 	m_Math			= null;
		public TextMesh 	m_Symbole		= null;
		public TextMesh 	m_NbrEqualSide		= null;
		public TextMesh 	m_NbrAngleRight		= null;
		public TextMesh 	m_NbrParraSide		= null;
		public TextMesh 	m_NbrEqualAngle		= null;
		public TextMesh 	m_EqualSide		= null;
		public TextMesh 	m_AngleRight	= null;
		public TextMesh 	m_ParraSide		= null;
		public TextMesh 	m_EqualAngle	= null;
		public TextMesh 	m_PntFight		= null;

		
		public void SetInfo(TutorialBank.EvoInfo _evInf)
		{
			// Load image characters
			Texture2D		texChar = (Texture2D)Resources.Load(_evInf.m_CharTexPath);
			m_Char.GetComponent<Renderer>().material.mainTexture = texChar;
			// Height stays 7 on z and width is 7 times the aspect ratio, so a 200 by 100 texture
			// gives x = 14. A missing resource leaves texChar null and the ratio line throws.
			Vector3 charScale = new Vector3(7, 1, 7);
			float charRatio = (float)texChar.width / (float)texChar.height;
			charScale.x *= charRatio;
			m_Char.transform.localScale = charScale;
			
			// Load image symbol
			Texture2D		texSymbol = (Texture2D)Resources.Load(_evInf.m_SymboleTexPath);
			m_Shape.GetComponent<Renderer>().material.mainTexture = texSymbol;
			// Same aspect scaling as the character, from a 7.5 base.
			Vector3 symbolScale = new Vector3(7.5f, 1, 7.5f);
			float symbolRatio = (float)texSymbol.width / (float)texSymbol.height;
			symbolScale.x *= symbolRatio;
			m_Shape.transform.localScale = symbolScale;
			
			m_Point.GetComponent<Renderer>().material.mainTexture = (Texture2D)Resources.Load(_evInf.m_ShieldValuePath);
			// Only the prefix is localized; the family string is appended as stored.
			m_Family.text = TextManager.Get("Polydex.Familly") + " : " + _evInf.m_FamillyStr;
			m_Latin.text = TextManager.Get(_evInf.m_Name).ToUpper();
			m_Math.text = TextManager.Get(_evInf.m_MathName);
			m_Symbole.text = TextManager.Get("CardMath.Symbol").ToUpper();
			m_EqualSide.text = TextManager.Get("CardMath.EqualSide");
			m_AngleRight.text = TextManager.Get("CardMath.AngleRight");
			m_ParraSide.text = TextManager.Get("CardMath.ParraSide");
			m_EqualAngle.text = TextManager.Get("CardMath.EqualAngle");
			m_PntFight.text = TextManager.Get("CardMath.PntFight");
			
			// Counts are shown as plain numbers, not localized text.
			m_NbrEqualSide.text = _evInf.m_NbrEqualSide.ToString();
			m_NbrAngleRight.text = _evInf.m_NbrAngleRight.ToString();
			m_NbrParraSide.text = _evInf.m_NbrParraSide.ToString();
			m_NbrEqualAngle.text = _evInf.m_NbrEqualAngle.ToString();
		}
	}
}
