/*
 * Builds the eye shot, whose content depends on whether the app status manager reports the video
 * feature as enabled. The first queued step runs the base shot setup when it starts and, with
 * video on, also plays the movie's VideoPlayer. With video off, the movie object and the audio
 * source are switched off instead. Three timelines then run in parallel: a wait of the shot
 * duration, a linear camera move between the "Pos" markers, and a wait of the video duration. The
 * first and third timelines each end by activating the window.
 */
using TalreLin.Geometry.App;
using TalreLin.Geometry.Actions;
using UnityEngine;
using UnityEngine.Video;
using Zenject;

namespace TalreLin.Geometry.Menus.World.Cinematic
{
	public class Shoot_Eye : Cinematic_Shoot
	{
		public ActionInterpolatePosition aip;
		public ActionParallel ap;

		public GameObject Eye;
		public GameObject Window;
		public GameObject Movie;
		private VideoPlayer videoPlayer;
		
		private float m_VideoDuration = 32f;
		
		[Inject]
		private AppStatusManager appStatusManager;

		public override void Init()
		{
			if (appStatusManager.VideoFeatureEnabled())
			{
				ActionDelegate aD = new ActionDelegate();
				aD.StartActionEvent += delegate
				{
					base.Init();
					videoPlayer = Movie.GetComponent<VideoPlayer>();
					videoPlayer.Play();
				};
				m_ActionSerie.AddAction(aD);
				GetComponent<AudioSource>().enabled = true;
				m_VideoDuration = 32f;
			}
			else
			{
				// ShowWindow reads this value when Init builds it, so it has to be set first. Zero
				// makes that wait end at once, so the window appears as soon as the parallel block
				// starts.
				m_VideoDuration = 0f;
				ActionDelegate aD = new ActionDelegate();
				aD.StartActionEvent += delegate
				{
					base.Init();
				};
				m_ActionSerie.AddAction(aD);
				Movie.SetActive(false);
				GetComponent<AudioSource>().enabled = false;
			}

			ap = new ActionParallel();
			ap.AddAction(EyeTimeLine());
			ap.AddAction(CameraTimeLine());
			ap.AddAction(ShowWindow());
			m_ActionSerie.AddAction(ap);
		}

		private ActionSerie ShowWindow()
		{
			ActionSerie s = new ActionSerie();
			s.AddAction(new ActionWait(m_VideoDuration));
			ActionDelegate aD = new ActionDelegate();
			aD.StartActionEvent += delegate
			{
				Window.SetActive(true);
			};
			s.AddAction(aD);
			return s;
		}

		private ActionSerie EyeTimeLine()
		{
			ActionSerie s = new ActionSerie();
			s.AddAction(new ActionWait(m_Duration));
			ActionDelegate aD = new ActionDelegate();
			aD.StartActionEvent += delegate
			{
				Window.SetActive(true);
			};
			s.AddAction(aD);
			return s;
		}

		private ActionSerie CameraTimeLine()
		{
			ActionSerie s = new ActionSerie();
			aip = new ActionInterpolatePosition(Cinematic_Intro.Instance.MActionManager,Cinematic_Intro.Instance.m_Camera.gameObject,findPos("Pos",1),findPos("Pos",2),m_Duration,Utilities.InterpolationUtility.Equations.Linear,true);
			s.AddAction(aip);
			return s;
		}
	}
}
