/*
 * Fades a GameObject's material "_FactorAlpha" from 1 down to 0 over 0.3 s with a cubic ease-in,
 * then destroys the object. SetupAlpha builds the interpolation inside a series registered with
 * the level's action manager. Update_LL steps that series and calls EndAction when it finishes.
 */
using TalreLin.Geometry.Actions;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Utilities;
using UnityEngine;

namespace TalreLin.Geometry.Core.Actions
{
	public class ActionHSVAlphaFadeOut : ActionBase
	{
		public bool m_DoAction = true;
		private readonly GameObject m_GO;
		private ActionSerie m_LongestSerie;
		protected float m_StartTime;

		public ActionHSVAlphaFadeOut(GameObject _GO)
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
			var ActIF4 = new ActionInterpolate(InterpolationUtility.Equations.CubicEaseIn, 1f, 0f, 0.3f);
			ActIF4.updateValueCallback += () =>
			{
				// The null check skips material writes once the object is gone.
				if (m_GO != null)
					m_GO.GetComponent<Renderer>().material.SetFloat("_FactorAlpha", ActIF4.GetValue());
			};
			m_LongestSerie.AddAction(ActIF4);

			LevelController.instance.actionManager.Add(m_LongestSerie);
		}

		public override void EndAction()
		{
			base.EndAction();
			// The object is destroyed only when the fade ends through Update_LL or through an
			// explicit EndAction call.
			Object.Destroy(m_GO);
		}

		public override bool Update_LL()
		{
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
