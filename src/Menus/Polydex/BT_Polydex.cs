/*
 * Drives the book button for the Polydex. It links itself to the level's Polydex once
 * LevelController exposes one, pulses its scale after Pop, swaps book textures on request, and
 * forwards clicks to the Polydex while that Polydex is active.
 */
using UnityEngine;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Utilities;

namespace TalreLin.Geometry.Menus.Polydex
{
	public class BT_Polydex : MonoBehaviour
	{
		public static BT_Polydex 	Instance;
		public GameObject 			m_IDCardPrefab = null;
		public Texture2D 			m_TexBookOpen	= null;
		public Texture2D 			m_TexBookClose	= null;
		
		private Vector3				OriScale 	= Vector3.zero;

		private Polydex 			m_Polydex;
		
		/// <summary>
		/// Time.time of the last Pop; 0 means idle.
		/// </summary>
		float StartTime = 0.0f;

		void Start()
		{
			Instance = this;	
			OriScale = transform.localScale;
		}

		void Update()
		{
			// Called every frame because the Polydex may appear after this object starts; once it
			// is cached this does nothing.
			InitPolydex();
			if(StartTime != 0.0f)
			{
				// The pulse lasts two seconds and mirrors at its midpoint: one second after Pop
				// time is 0.5, and at 1.5 s it is 0.75, which becomes 0.25.
				float time = (Time.time - StartTime) /2.0f;
				if(time > 1)
				{
					StartTime = 0.0f;
				}
				if(time > 0.5f)
				{
					time = 1.0f - time;
				}
				
				float factor = 0.0f;
				factor = InterpolationUtility.BounceEaseInOut( time, 1.0f, 0.5f, 1.0f);
				
				transform.localScale = OriScale * factor;
			} else {
				transform.localScale = OriScale;			
			}
		}
		
		public void Pop()
		{
			StartTime = Time.time;
		}
		public void UnPop()
		{
			StartTime = 0.0f;
		}




	    void OnLevelWasLoaded()
		{
			InitPolydex();
		}
		
		private void InitPolydex()
		{
		    if (m_Polydex == null 
			&& LevelController.instance != null 
			&& LevelController.instance.Polydex != null)
			{
				m_Polydex = LevelController.instance.Polydex;
				m_Polydex.SetPolydexButton(this);
			}			
		}
		
		public void SetOpenTexture()
		{
		    GetComponent<Renderer>().material.mainTexture = m_TexBookOpen;
		}

		public void SetCloseTexture()
		{			
			GetComponent<Renderer>().material.mainTexture = m_TexBookClose;
		}
		
		/// ClickOnBook.
		public void Click()
		{	
			UnPop();
			if(m_Polydex == null)
			    InitPolydex();
			if(m_Polydex != null && m_Polydex.m_IsActive == true)
			    m_Polydex.OnClickBtPolydex();
		}
	}
}
