/*
 * Shows the saved difficulty by enabling one of three meshes and a localized label, and applies
 * changes sent by DifficultyButtonItem. Each frame it hides every renderer and collider under its
 * parent while a party game is timed or running, while the intro cinematic plays, after a chapter
 * has just finished, or while progression is not loaded yet.
 */
using UnityEngine;
using TalreLin.Geometry.Core.Progression;
using TalreLin.Geometry.Audio;
using TalreLin.Geometry.Menus.World;
using TalreLin.Geometry.Localization;

namespace TalreLin.Geometry.Menus.ProfileSettings
{
	public class DifficultyButton : MonoBehaviour 
	{
		public GameObject m_MeshHard	= null;
		public GameObject m_MeshNormal  = null;
		public GameObject m_MeshEasy	= null;
		public TextMesh m_BtChange      = null;

		public bool m_BtIsOnTower = false;


		void Start()
		{
			Refresh();
		}


		void Update()
		{
			bool renderState = true;
			if( (PartyGame.Instance) && (PartyGame.Instance.m_Timestart != 0))
			{
				renderState = false;
			}
			if(Cinematic_Intro.Instance && Cinematic_Intro.Instance.IsPlaying)
			{
				renderState = false;
			}
			if(PartyGame.isRunning)
			{
				renderState = false;
			}
			if( ScWorldMap.JustFinishChapter )
			{
				renderState = false;
			}
			// If we're in Start progression is not initialize so we need to prevent it from calling Progression.Instance = null
			if ( ProgressionStatusManager.Instance == null )
			{
				renderState = false;
			}

			// Covers the parent and everything under it, including this object and its sibling
			// items.
			var renderers = transform.parent.GetComponentsInChildren<Renderer>();
			foreach( var renderer in renderers )
			{
				renderer.GetComponent<Renderer>().enabled = renderState;
			}

			var colliders = transform.parent.GetComponentsInChildren<Collider>();
			foreach( var collider in colliders )
			{
				collider.GetComponent<Collider>().enabled = renderState;
			}
		
			// Refresh reads ProgressionStatusManager.Instance, so it only runs when that check
			// passed.
			if( renderState )
				Refresh();
		}

		public void ChangeMode(Difficulty _diff)
		{
			// Picking the current difficulty does nothing: no sound, no save and no reload.
			if( ProgressionStatusManager.Instance.Status.Difficulty == _diff )
			{
				return ;
			}	
			Cinematic_Intro.AutoPlay = false;
			AudioManager.PlayClip2D("Std/Sound/Ting");
			ProgressionStatusManager.Instance.Status.Difficulty = _diff;
			RefreshAndSave();

			if(m_BtIsOnTower)
			{
				// From the tower, a change also reloads the ScWorldMap scene.
				ScBase.m_ScBaseInst.LoadLevel("ScWorldMap", true);
			}
		}

		public void Refresh()
		{			
			switch( ProgressionStatusManager.Instance.Status.Difficulty )
			{
			case Difficulty.Easy:
				m_MeshHard.GetComponent<Renderer>().enabled 	= false;
				m_MeshNormal.GetComponent<Renderer>().enabled 	= false;
				m_MeshEasy.GetComponent<Renderer>().enabled 	= true;
				m_BtChange.text 								= TextManager.Get("Profile.Easy");
				break;
			case Difficulty.Normal:
				m_MeshHard.GetComponent<Renderer>().enabled 	= false;
				m_MeshNormal.GetComponent<Renderer>().enabled 	= true;
				m_MeshEasy.GetComponent<Renderer>().enabled 	= false;
				m_BtChange.text 								= TextManager.Get("Profile.Normal");
				break;
			case Difficulty.Hard:
				m_MeshHard.GetComponent<Renderer>().enabled 	= true;
				m_MeshNormal.GetComponent<Renderer>().enabled 	= false;
				m_MeshEasy.GetComponent<Renderer>().enabled 	= false;
				m_BtChange.text 								= TextManager.Get("Profile.Hard");
				break;
				
			// Any other value leaves the meshes and label as they were.
			default:
				return ;
			}
		}

		private void RefreshAndSave()
		{
			Refresh();
			// The status is saved right after the new difficulty is shown.
			ProgressionStatusManager.Instance.Save();
		}
	}
}
