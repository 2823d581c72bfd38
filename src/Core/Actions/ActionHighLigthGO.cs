/*
 * Blinks the alpha of a GameObject material's "_Color" with ten 0.35 s linear steps, which is five
 * full blinks in 3.5 s. While the object still exists, the chain is rebuilt each time it finishes.
 * Once Unity reports the object destroyed, m_DoAction is cleared and the next Update_LL returns
 * false.
 */
using TalreLin.Geometry.Actions;
using TalreLin.Geometry.Utilities;
using UnityEngine;

namespace TalreLin.Geometry.Core.Actions
{
	public class ActionHighLigthGO : ActionBase
	{
		private readonly GameObject m_GO;
		private ActionSerie m_ActS;
		private bool m_DoAction;

		public ActionHighLigthGO(GameObject _GO)
		{
			m_GO = _GO;
		}

		private void InitActS()
		{
			m_ActS = new ActionSerie();
			for (var i = 0; i < 10; i++)
			{
				var ActI = new ActionInterpolate(InterpolationUtility.Equations.Linear, i % 2, (i + 1) % 2, 0.35f);
				ActI.updateValueCallback += () =>
				{
					if (m_GO != null)
					{
						// The current colour is read back on every step, so only the alpha changes
						// and the RGB values stay as they are.
						var objcolor = m_GO.GetComponent<Renderer>().material.GetColor("_Color");
						objcolor.a = ActI.GetValue();
						m_GO.GetComponent<Renderer>().material.SetColor("_Color", objcolor);
					}
				};
				m_ActS.AddAction(ActI);
			}

			m_ActS.StartAction();
		}

		public override void StartAction()
		{
			m_DoAction = true;
			InitActS();
		}

		public override bool Update_LL()
		{
			if (!m_DoAction)
			{
				EndAction();
				return false;
			}

			m_DoAction = m_ActS.Update_LL();
			if (!m_DoAction && m_GO != null)
			{
				m_DoAction = true;
				InitActS();
			}
			// This check runs after the rebuild, so a destroyed object stops the loop even when
			// the chain has just finished.
			if (m_GO == null)
				m_DoAction = false;
			return true;
		}

		public override void EndAction()
		{
		}
	}
}
