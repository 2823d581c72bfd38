/*
 * Skip button for the intro cinematic, visible and clickable only while the cinematic plays. A
 * click, or releasing Escape, plays a click sound, hides its renderers, stops the cinematic,
 * renders one frame and loads the world map. While a party game runs, a click ends that game
 * instead, and the anchor moves to the top-left corner.
 */
using UnityEngine;
using TalreLin.Geometry.Audio;

using TalreLin.Geometry.Display;

namespace TalreLin.Geometry.Menus.World
{
	public class BT_SkipCinematic : MonoBehaviour 
	{
		GUIAnchor anchor;
		void Start()
		{
			anchor = GetComponent<GUIAnchor>();
		}
		
		void OnMouseUpAsButton()
		{
			if(PartyGame.isRunning)
			{
				PartyGame.Instance.EndGame();
				return;
			}
			AudioManager.PlayClip2D("Sounds/Menu/Click_BACK");
			
			foreach(Renderer r in GetComponentsInChildren<Renderer>())
				r.enabled = false;

			Cinematic_Intro.Instance.Stop();
			Camera.main.Render();
			
			Application.LoadLevel("ScWorldMap");
		}
		
		void Update()
		{
			GetComponent<Renderer>().enabled = Cinematic_Intro.Instance.IsPlaying;
			GetComponent<Collider>().enabled = Cinematic_Intro.Instance.IsPlaying;
			
			
			if(anchor != null)
			{
				if(PartyGame.isRunning)
				{
					anchor.m_ViewportPosition = new Vector3(0.1f,0.9f,1);
				}
				else
				{
					anchor.m_ViewportPosition = new Vector3(0.9f,0.07f,1);
				}
			}
			// Interruption avec échap
			if(Cinematic_Intro.Instance.IsPlaying && UnityEngine.Input.GetKeyUp(KeyCode.Escape))
			{
				OnMouseUpAsButton();
			}
		}
	}
}
