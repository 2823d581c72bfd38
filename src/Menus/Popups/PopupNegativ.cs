/*
 * Forwards clicks on this object to the linked Popup's negative answer.
 */
using UnityEngine;
using TalreLin.Geometry.Localization;

namespace TalreLin.Geometry.Menus.Popups
{
	public class PopupNegativ : MonoBehaviour 
	{
	    public Popup m_Popup;
		
		void OnMouseUpAsButton()
		{	
		    m_Popup.ClickNegativ();
		}
	}
}
