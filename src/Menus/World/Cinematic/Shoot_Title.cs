/*
 * Queues the title shot: a step that runs the base shot setup when it starts, then a linear camera
 * move between the first and second "Pos" markers over the shot duration.
 */
using TalreLin.Geometry.Actions;
using UnityEngine;

namespace TalreLin.Geometry.Menus.World.Cinematic
{
	public class Shoot_Title : Cinematic_Shoot
	{
		public ActionInterpolatePosition aip;

		public override void Init()
		{
			Debug.Log("init");
			aip = new ActionInterpolatePosition(Cinematic_Intro.Instance.MActionManager,Cinematic_Intro.Instance.m_Camera.gameObject,findPos("Pos",1),findPos("Pos",2),m_Duration,Utilities.InterpolationUtility.Equations.Linear,true);
			ActionDelegate aD = new ActionDelegate();
			aD.StartActionEvent += base.Init;
			m_ActionSerie.AddAction(aD);
			m_ActionSerie.AddAction(aip);
		}
	}
}
