/*
 * Vertical scroller over a list of target objects. Whenever no press is held, the camera eases
 * toward LTarget[Target], and the start and end scrolling callbacks fire when its height gap to
 * the target crosses 0.5. While a press is held, mouse or touch input drags the camera. On
 * release, a quick long swipe moves one target up or down; otherwise the nearest target is chosen.
 * Input is skipped while the world map's fake screen collider is enabled or a party game runs.
 */
using UnityEngine;
using TalreLin.Geometry.Audio;
using System;

namespace TalreLin.Geometry.Menus.World
{
	public class ChapterSelect : MonoBehaviour 
	{
		Vector3 LastMousePosition = Vector3.zero;
		Vector3 CurrentMousePosition = Vector3.zero;
		public System.Collections.Generic.List<GameObject> LTarget  = new System.Collections.Generic.List<GameObject>();//TARGET
		
		public float ScrollSpeed = 10 ;
		public Action m_ActStartScrolling;
		public Action m_ActEndScrolling;
		
		public GameObject BG;
		
		public int Target = 0;
		bool hold = false;
		
		float Timestamp_ClickDown=0;
		Vector2 ClickDownPos;
		
		public bool m_IsScrolling;
		
		void Update()
		{
			Target = Mathf.Clamp(Target,0,LTarget.Count - 1);
			
			if(!hold)
			{
				// Exponential smoothing: each frame covers 1/ScrollSpeed of the remaining gap, so
				// with 10 the camera closes 10% of the distance per frame.
				Camera.main.transform.position = (Camera.main.transform.position * ( ScrollSpeed - 1 ) + LTarget[Target].transform.position ) / ScrollSpeed ;
			}
			
			// While a press is held and scrolling is already on, the flag is not recomputed, so it
			// stays true until release.
			if(!hold || !m_IsScrolling)
			{
				bool lastScrolling = m_IsScrolling;
				m_IsScrolling = Mathf.Abs(Camera.main.transform.position.y - LTarget[Target].transform.position.y) > 0.5f;
				if(m_IsScrolling && !lastScrolling && m_ActStartScrolling != null)
				{
					m_ActStartScrolling();
				}
				else if(!m_IsScrolling & lastScrolling && m_ActEndScrolling != null)
				{
					m_ActEndScrolling();
				}
			}
			
			if((ScBase.m_ScBaseInst as ScWorldMap).m_FakeScreen.GetComponent<Collider>().enabled)
				return;
			
			if(PartyGame.isRunning)
				return;
			
			if( UnityEngine.Input.GetMouseButtonDown(0))
			{
				MDown();
			}
			if( UnityEngine.Input.GetMouseButtonUp(0))
			{
				MUp();
			}
			if( UnityEngine.Input.GetMouseButton(0))
			{
				MDrag();
			}
		}
		
		void MDown()
		{
			hold = true;
			
			Timestamp_ClickDown = Time.time;
			
			// With two or more touches, the first touch stands in for the pointer; MUp and MDrag
			// use the same rule.
			if(UnityEngine.Input.touchCount >= 2)
			{
				ClickDownPos = UnityEngine.Input.touches[0].position;
			}
			else
			{
				ClickDownPos = (Vector2)UnityEngine.Input.mousePosition;
			}
		}
		
		public int findNearestTarget(Vector3 p)
		{
			int iTargetNearest = 0;
			float dMin = Vector3.Distance(p,LTarget[0].transform.position);
			for(int i=0 ; i < LTarget.Count ; i++)
			{
				float d = Vector3.Distance(p,LTarget[i].transform.position);
				if(d < dMin)
				{
					dMin = d;
					iTargetNearest =i;
				}
			}
			return iTargetNearest;
		}
		
		void MUp()
		{
			float timeClapsed = Time.time - Timestamp_ClickDown; 
			Vector3 ClickUpPos = Vector3.zero;
			
			if(UnityEngine.Input.touchCount >= 2)
			{
				ClickUpPos = UnityEngine.Input.touches[0].position;
			}
			else
			{
				ClickUpPos = UnityEngine.Input.mousePosition;
			}
			
			Vector3 realUpPos = Camera.main.ScreenToWorldPoint(ClickUpPos);
			Vector3 realDownPos = Camera.main.ScreenToWorldPoint(ClickDownPos);
			
			
			
			// A swipe must last under 0.5 s and span over 7 world units. Pressing higher on screen
			// than the release point (dragging downward) advances Target by one; the opposite drag
			// goes back one.
			if(timeClapsed < 0.5f && Vector3.Distance(realUpPos,realDownPos) > 7 ) 
			{
				// Fast move
				
				// TARGET CHANGE
				if(ClickDownPos.y >  ClickUpPos.y)
				{
					Target  += 1;
				}
				else
				{
					Target -= 1;
				}
				
				ScrollSpeed = 10;
				
				// Target Limiter
				Target = Mathf.Clamp(Target,0,LTarget.Count - 1);
				
				if(AudioAmbientManager.Instance != null)
				{
					AudioAmbientManager.Instance.OnFloorChanged(Target);
				}
			}
			else// Goto nearest normal target
			{
				Target = findNearestTarget(Camera.main.transform.position);
			}
			
			LastMousePosition = Vector3.zero;
			hold = false;
		}
		
		void MDrag()
		{
			Vector3 ClickPos = Vector3.zero;
			
			if(UnityEngine.Input.touchCount >= 2)
			{
				ClickPos = UnityEngine.Input.touches[0].position;
			}
			else
			{
				ClickPos = UnityEngine.Input.mousePosition;
			}
			
			CurrentMousePosition = Camera.main.ScreenToWorldPoint(ClickPos) - Camera.main.transform.position;
			
			// LastMousePosition is reset to zero on release, so the first drag frame yields a zero
			// displacement instead of a jump.
			if(LastMousePosition == Vector3.zero)
			{
				LastMousePosition =CurrentMousePosition;
			}
			
			Vector3 Deplacement = CurrentMousePosition - LastMousePosition;
			
			// Horizontal motion is damped to 20% and depth is dropped, so dragging mostly moves
			// the camera vertically.
			Deplacement.x *=0.2f;
			
			Deplacement.z = 0;
			
			// Past the last target, vertical drag is slowed to 40%; below the first target,
			// vertical motion is stopped entirely.
			if(LTarget[LTarget.Count-1].transform.position.y < (Camera.main.transform.position - Deplacement).y)
			{
				Deplacement.y *=0.4f;
			}
			
			if(LTarget[0].transform.position.y> (Camera.main.transform.position - Deplacement).y)
			{
				Deplacement.y = 0;
			}
			
			Camera.main.transform.position -= Deplacement;
			
			LastMousePosition = CurrentMousePosition;
		}
	}
}
