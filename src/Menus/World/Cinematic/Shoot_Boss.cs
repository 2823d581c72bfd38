/*
 * Builds the boss shot's action series. Its first step runs the base shot setup only when the step
 * starts, not while Init runs. A parallel block follows it with two timelines. One interpolates
 * the fog's tint between half grey and fully transparent over three seconds with quad easing. The
 * other moves the intro camera linearly from the first to the second "Pos" marker over the shot
 * duration.
 */
using TalreLin.Geometry.Actions;
using TalreLin.Geometry.Menus;
using TalreLin.Geometry.Utilities;
using UnityEngine;

namespace TalreLin.Geometry.Menus.World.Cinematic
{
	public class Shoot_Boss : Cinematic_Shoot
	{
		public ActionInterpolatePosition aip;
		public ActionParallel ap;

		public GameObject Fog;

		public override void Init()
		{
			ActionDelegate aD = new ActionDelegate();
			aD.StartActionEvent += base.Init;
			m_ActionSerie.AddAction(aD);
			ap = new ActionParallel();
			ap.AddAction(EyeTimeLine());
			ap.AddAction(CameraTimeLine());
			m_ActionSerie.AddAction(ap);
		}

		private ActionSerie EyeTimeLine()
		{
			ActionSerie s = new ActionSerie();
			ActionInterpolateTintColor aITC = new ActionInterpolateTintColor(Cinematic_Intro.Instance.MActionManager,Fog,new Color(0.5f,0.5f,0.5f,0.5f),new Color(0f,0f,0f,0f),3f,InterpolationUtility.Equations.QuadEaseInOut);
			s.AddAction(aITC);
			return s;
		}

		private ActionSerie CameraTimeLine()
		{
			ActionSerie s = new ActionSerie();
			aip = new ActionInterpolatePosition(Cinematic_Intro.Instance.MActionManager,Cinematic_Intro.Instance.m_Camera.gameObject,findPos("Pos",1),findPos("Pos",2),m_Duration,InterpolationUtility.Equations.Linear,true);
			s.AddAction(aip);
			return s;
		}
	}
}
