/*
 * Fades a GameObject's material "_FactorAlpha" from 0 up to 0.5 over 0.3 s with a cubic ease-in.
 * SetupAlpha builds the interpolation inside a series and hands that series to the level's action
 * manager. Update_LL also steps the same series and returns false once the series reports it has
 * finished.
 */
using TalreLin.Geometry.Actions;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Utilities;
using UnityEngine;

namespace TalreLin.Geometry.Core.Actions
{
	public class ActionHSVAlphaFadeIn : ActionBase
	{
		public bool m_DoAction = true;
		private readonly GameObject m_GO;
		private ActionSerie m_LongestSerie;
		protected float m_StartTime;

		public ActionHSVAlphaFadeIn(GameObject _GO)
		{
			m_GO = _GO;
		}

		public override void StartAction()
		{
			base.StartAction();
			m_StartTime = Time.time;
			SetupAlpha();
		}

		public void SetupAlpha()
		{
			m_LongestSerie = new ActionSerie();
			var ActIF4 = new ActionInterpolate(InterpolationUtility.Equations.CubicEaseIn, 0f, 0.5f, 0.3f);
			ActIF4.updateValueCallback += () =>
			{
				// The object may be destroyed while the fade is running, so each step checks it
				// before writing to the material.
				if (m_GO != null)
					m_GO.GetComponent<Renderer>().material.SetFloat("_FactorAlpha", ActIF4.GetValue());
			};
			m_LongestSerie.AddAction(ActIF4);

			LevelController.instance.actionManager.Add(m_LongestSerie);
		}

		public override bool Update_LL()
		{
			// Ending depends only on the series result; m_StartTime is recorded but not read here.
			m_DoAction = m_LongestSerie.Update_LL();
			if (!m_DoAction)
			{
				EndAction();
				return false;
			}
			return true;
		}
	}
}
