/*
 * A two-answer popup whose text, answer objects and background are hidden in Awake. Open and Close
 * show or hide them together, and each raises its event. PopupPositiv and PopupNegativ relay
 * clicks to ClickPositiv and ClickNegativ, which raise the matching events. Only the negative
 * answer also makes ComboManager's input manager skip its next frame.
 */
using UnityEngine;
using TalreLin.Geometry.Localization;
using TalreLin.Geometry.Core.Combos;

namespace TalreLin.Geometry.Menus.Popups
{
	public  class Popup : MonoBehaviour
	{
		public delegate void EventPopup();

		public string 		m_YourText 		= "";
		public bool 		m_Localised 	= false;

		public TextMesh 	m_TextMesh 		= null;
		public GameObject 	m_PositivAnswer = null;
		public GameObject 	m_NegativAnswer = null;
		public GameObject 	m_BackGround 	= null;

		private bool 		m_IsOpen 	= false;
		
		public event EventPopup m_EvtOpen;
		public event EventPopup m_EvtClose;
		public event EventPopup m_EvtOnClickPositiv;
		public event EventPopup m_EvtOnClickNegativ;
		
		
		
		void Awake()
		{					    
			// All four references must be set in the inspector; a null one throws here.
			m_TextMesh.gameObject.SetActive(false);
			m_PositivAnswer.SetActive(false);
			m_NegativAnswer.SetActive(false);
			m_BackGround.SetActive(false);
		}
		
		public void Open()
		{		
			m_TextMesh.gameObject.SetActive(true);
			m_PositivAnswer.SetActive(true);
			m_NegativAnswer.SetActive(true);
			m_BackGround.SetActive(true);
			m_IsOpen = true;

			if(m_EvtOpen != null)
			{
				m_EvtOpen();
			} 
		}
		
		public void Close()
		{			
			m_TextMesh.gameObject.SetActive(false);
			m_PositivAnswer.SetActive(false);
			m_NegativAnswer.SetActive(false);
			m_BackGround.SetActive(false);
			m_IsOpen = false;
			
			if(m_EvtClose != null)
			{
				m_EvtClose();
			} 
		}		
		
		public bool GetIsopen()
		{
			return m_IsOpen;
		}
		
		void Start()
		{
		    SetText(m_YourText, m_Localised);

		}
		
		public void SetText(string _txt, bool _localised)	
		{	
			// Null keeps the previous text, but the localization flag is still replaced.
			if(_txt != null)
			{
				m_YourText = _txt;
			}
			m_Localised = _localised;
			 
			string textToApply = "";
			if(m_Localised)
			{
				// When localized, the stored text is a TextManager key.
				textToApply = TextManager.Get(m_YourText);
			} else{
				textToApply = m_YourText;
			}
			
			m_TextMesh.text = textToApply;


		}
		
		public void ClickPositiv()
		{
			if(m_EvtOnClickPositiv != null)
			{
				m_EvtOnClickPositiv();
			}
		}
		
		public void ClickNegativ()
		{
			if(m_EvtOnClickNegativ != null)
			{
				m_EvtOnClickNegativ();
			}
			ComboManager.instance.inputManager.skipNextFrame = true; 
		}
	}
}
