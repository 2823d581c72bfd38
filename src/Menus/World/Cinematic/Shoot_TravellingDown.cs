/*
 * Queues the travelling-down shot: a step that runs the base shot setup when it starts, then a
 * parallel block holding a single timeline, a linear camera move from the first to the second
 * "Pos" marker over the shot duration.
 */
using TalreLin.Geometry.Actions;

namespace TalreLin.Geometry.Menus.World.Cinematic
{
	public class Shoot_TravellingDown : Cinematic_Shoot
	{
		public ActionInterpolatePosition aip;
		public ActionParallel ap;

		public override void Init()
		{
			ActionDelegate aD = new ActionDelegate();
			aD.StartActionEvent += base.Init;
			m_ActionSerie.AddAction(aD);
			ap = new ActionParallel();
			ap.AddAction(CameraTimeLine());
			m_ActionSerie.AddAction(ap);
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
