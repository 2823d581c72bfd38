/*
 * Raises and lowers three pillars with chained actions on a private ActionManager ticked each
 * Update. StartAppears runs three linear height tweens in parallel and then sets m_RockReady.
 * StartDisappears clears m_RockReady at once, runs the reverse tweens, and then sets m_RockHide.
 * An earthquake sound is queued with each.
 */
using UnityEngine;

using TalreLin.Geometry.Actions;
using TalreLin.Geometry.Utilities;

namespace TalreLin.Geometry.Menus.World
{
	public class ColumnController : MonoBehaviour 
	{
		private ActionManager mActManager;
		public GameObject m_PillierGauche;
		public GameObject m_PillierCentre;
		public GameObject m_PillierDroite;
		public bool m_RockHide = true;
		
		public bool m_RockReady = false;
		
		void	Awake()
		{
			// Fixes the column's own position and puts each pillar at its lowered height, which
			// matches the start values used by StartAppears.
			transform.localPosition = new Vector3(4,-49,17);
			
			mActManager = new ActionManager();
			
			// POSITIONS INIT
			SetGoYLocalPos(m_PillierGauche,-3);//17
			SetGoYLocalPos(m_PillierCentre,3);//13
			SetGoYLocalPos(m_PillierDroite,0);//15
			
			m_RockReady = false;
		}
		
		void SetGoYLocalPos(GameObject _go,float _yV)
		{
			Vector3 t = _go.transform.localPosition;
			t.y = _yV;
			_go.transform.localPosition = t;
		}
		
		
		/// <summary>
		/// m_RockHide is cleared at once, but the delegate follows the parallel step in the series,
		/// so m_RockReady turns true only after that step completes.
		/// </summary>
		public void	StartAppears()
		{
			m_RockHide = false;
			ActionSerie ActS = new ActionSerie();
			
			ActionParallel ActP = new ActionParallel();
			
			ActionInterpolate ActintG = new ActionInterpolate(InterpolationUtility.Equations.Linear,-3,17,1.2f);
			// Each tween writes its current value into one pillar's local y through its update
			// callback; for example, the left pillar goes from -3 to 17 over 1.2.
			ActintG.updateValueCallback += () => SetGoYLocalPos(m_PillierGauche,ActintG.GetValue());
			
			// The centre pillar rises alongside the others.
			ActionInterpolate ActintC = new ActionInterpolate(InterpolationUtility.Equations.Linear,3,13,0.50f);
			ActintC.updateValueCallback += () => SetGoYLocalPos(m_PillierCentre,ActintC.GetValue());
			
			ActionInterpolate ActintD = new ActionInterpolate(InterpolationUtility.Equations.Linear,0,15,0.8f);
			ActintD.updateValueCallback += () => SetGoYLocalPos(m_PillierDroite,ActintD.GetValue());
			ActionPlaySound ActSoundE = new ActionPlaySound("Sounds/Sound_EarthQuake");
			
			
			ActionSerie ActD = new ActionSerie();
			
			ActP.AddAction(ActintG);
			ActP.AddAction(ActintC);
			ActP.AddAction(ActintD);
			
			ActionDelegate ActStart = new ActionDelegate();
			ActStart.StartActionEvent += () => { m_RockReady = true; };
			
			ActS.AddAction(ActP);
			ActS.AddAction(ActStart);
			
			mActManager.Add(ActS);
			// The sound is added as its own manager entry, not inside the series.
			mActManager.Add(ActSoundE);
			
		}
		
		public void	StartDisappears()
		{
			ActionSerie ActS = new ActionSerie();
			// m_RockReady is cleared before lowering starts; m_RockHide is set only once the
			// parallel lowering step finishes.
			m_RockReady =  false;
			
			ActionParallel ActP = new ActionParallel();
			
			ActionInterpolate ActintG = new ActionInterpolate(InterpolationUtility.Equations.Linear,17,-3,1.3f);
			ActintG.updateValueCallback += () => SetGoYLocalPos(m_PillierGauche,ActintG.GetValue());
			
			ActionInterpolate ActintC = new ActionInterpolate(InterpolationUtility.Equations.Linear,13,3,0.4f);
			ActintC.updateValueCallback += () => SetGoYLocalPos(m_PillierCentre,ActintC.GetValue());
			
			ActionInterpolate ActintD = new ActionInterpolate(InterpolationUtility.Equations.Linear,15,0,0.9f);
			ActintD.updateValueCallback += () => SetGoYLocalPos(m_PillierDroite,ActintD.GetValue());
			
			ActionPlaySound ActSoundE = new ActionPlaySound("Sounds/Sound_EarthQuake");

			ActP.AddAction(ActintG);
			ActP.AddAction(ActintC);
			ActP.AddAction(ActintD);
			
			ActionDelegate ActStart = new ActionDelegate();
			ActStart.StartActionEvent += () => { m_RockHide = true; };
			
			ActS.AddAction(ActP);
			ActS.AddAction(ActStart);
			
			mActManager.Add(ActS);
			mActManager.Add(ActSoundE);
			
		}
		
		void	Update()
		{
			if(mActManager != null)
				mActManager.Update();
		}
	}
}
