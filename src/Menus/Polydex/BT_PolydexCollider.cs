/*
 * Relays clicks to a BT_Polydex, with its collider enabled only while its first child is active.
 */
using UnityEngine;
using TalreLin.Geometry.Core.Levels;

namespace TalreLin.Geometry.Menus.Polydex
{
	public class BT_PolydexCollider : MonoBehaviour
	{
	    public BT_Polydex m_BtPoly;
	
		void Update()
		{
			GetComponent<Collider>().enabled = transform.GetChild(0).gameObject.activeInHierarchy;
		}
		
		
		void OnMouseUpAsButton()
		{
		    m_BtPoly.Click();
		}
	}
}
