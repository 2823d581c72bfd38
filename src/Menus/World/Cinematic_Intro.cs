/*
 * Runs the intro cinematic through its own ActionManager, ticked each frame. Init resets the
 * camera, hides the "Shepherd" object, queues the action series built by m_CamSettings and
 * force-stops ambient audio. Stop clears the play flags, moves the main camera to the world map's
 * first chapter target and lets the ambient weather timeline start.
 */
using UnityEngine;

using TalreLin.Geometry.Actions;
using TalreLin.Geometry.Audio;

using TalreLin.Geometry.Core;
using TalreLin.Geometry.Core.Progression;

namespace TalreLin.Geometry.Menus.World
{
	public class Cinematic_Intro : MonoBehaviour
	{
		public Cinematic_Shoot m_CamSettings;
		public static bool AutoPlay = true;
		public Camera m_Camera;
		public static Cinematic_Intro Instance;
		GameObject World, Tower, Shepherd;
		public static bool Force;
		public bool IsPlaying = false;
		public ActionManager MActionManager = new ActionManager();
		void Start()
		{
			// Instance is assigned in Start, so Init, Stop and other scripts can use it only after
			// this object's Start has run.
			Instance = this;
		}
		
		public void Stop()
		{
			AutoPlay = false;
			Force = false;
			IsPlaying = false;
			Camera.main.transform.position = (ScBase.m_ScBaseInst as ScWorldMap).m_ChapterSelect.LTarget[0].transform.position;
			
			AudioAmbientManager.Instance.GetAmbientMeteoTimeline.startAfterCinematic = true; //we can effectively start it
		}
		
		public void Init()
		{
			//reset camera pos
			m_Camera.transform.position = Vector3.zero;
			
			World = GameObject.Find("World");
			Tower = GameObject.Find("Tower");
			Shepherd = GameObject.Find("Shepherd");
			Shepherd.SetActive(false);
			
			Create(); 
			IsPlaying = true;
			AudioAmbientManager.Instance.ForceStop();
		}
		
		void Create()
		{
			ActionSerie Actions = new ActionSerie();
			
			m_CamSettings.Init();
			MActionManager.Add(m_CamSettings.m_ActionSerie);
		}		
		
		// Update is called once per frame
		void Update()
		{
			MActionManager.Update();
		}
	}
}
