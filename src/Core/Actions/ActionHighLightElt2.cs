/*
 * Highlights an element, or each existing sub-line of a cargo line. Each one is put into the
 * Contextible state, widened to m_WidthContextible, and its alpha is faded up: skin alpha from
 * 0.25 to 1 for most elements, material "_FactorAlpha" from 1 to 1.5 for shapes. With a finite
 * duration, each highlight waits and then fades back. With the default -1, the action never
 * finishes on its own and runs until Stop. m_LEltFeeCloclo remembers the elements changed in
 * StartAction, so EndAction can set them back to Constructed, a zoom-scaled width and alpha 0.25.
 */
using System.Collections.Generic;
using TalreLin.Geometry.Actions;
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Core.Elements.Shapes;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Utilities;
using UnityEngine;

namespace TalreLin.Geometry.Core.Actions
{
	public class ActionHighLightElt2 : ActionBase
	{
		/// <summary>
		/// Static, so every instance uses the same highlight width.
		/// </summary>
		public static float m_WidthContextible = 8f;
		public ElementBase element;
		public Color m_Color = Color.white;
		public float m_Duration = 1f;
		private List<ElementBase> m_LEltFeeCloclo;
		private ActionSerie m_ActS;
		private bool m_DoAction;
		private float m_SaveData;

		public ActionHighLightElt2(ElementBase element, float _duration = -1f)
		{
			this.element = element;
			m_Duration = _duration;
		}

		public override void StartAction()
		{
			// Baseline alpha of 0.25. It is the start and end of the non-shape fades and the value
			// ResetSkin restores.
			m_SaveData = 0.25f;
			element.SetSkinColor(m_Color);
			m_LEltFeeCloclo = new List<ElementBase>();
			m_ActS = new ActionSerie();
			m_DoAction = true;

			if (element is ElementCargoLine)
			{
				List<ElementLineBase> LSubElement = (element as ElementCargoLine).GetLSubExistingElt<ElementLineBase>();
				// Sub-lines are highlighted in parallel, and null entries are skipped both here
				// and in EndAction.
				ActionParallel ActP = new ActionParallel();
				for (int i = 0; i < LSubElement.Count; i++)
				{
					if (LSubElement[i] != null)
					{
						ActP.AddAction(GetHightLightAct(LSubElement[i]));
						LSubElement[i].SetState(ElementBase.State.Contextible, true);
						LSubElement[i].m_SkinBase.SetWidth(m_WidthContextible);
						m_LEltFeeCloclo.Add(LSubElement[i]);
					}
				}
				m_ActS.AddAction(ActP);
			}
			else
			{
				m_ActS.AddAction(GetHightLightAct(element));
				element.SetState(ElementBase.State.Contextible, true);
				element.m_SkinBase.SetWidth(m_WidthContextible);

				m_LEltFeeCloclo.Add(element);
			}

			m_ActS.StartAction();
		}

		private ActionSerie GetHightLightAct(ElementBase element)
		{
			var ActS = new ActionSerie();
			if (element is ElementShapeBase)
			{
				ActionInterpolate ActI = new ActionInterpolate(InterpolationUtility.Equations.Linear, 1f, 1.5f, 0.5f);
				ActI.updateValueCallback += () =>
				{
					// The element is looked up through the graph manager on every step. The write
					// only happens once the effect mesh exists.
					ElementBase elt = LevelController.instance.elementGraphManager.FindIfEltAlreadyExistAndGetElt(element, true);
					if ((elt != null) && (elt.m_SkinBase.m_SkinFxMeshBehaviour != null) && (elt.m_SkinBase.m_SkinFxMeshBehaviour.m_ObjectIsCreated))
					{
						elt.m_SkinBase.m_SkinFxMeshBehaviour.gameObject.GetComponent<Renderer>().material.SetFloat("_FactorAlpha", ActI.GetValue());
					}
				};

				ActS.AddAction(ActI);
				// Without a duration there is no fade-back, so the shape stays at 1.5 until
				// ResetSkin.
				if (m_Duration != -1f)
				{
					ActS.AddAction(new ActionWait(m_Duration));
					var ActIFinal = new ActionInterpolate(InterpolationUtility.Equations.Linear, 1.5f, 1f, 0.35f);
					ActIFinal.updateValueCallback += () =>
					{
						if ((element.m_SkinBase.m_SkinFxMeshBehaviour != null) && (element.m_SkinBase.m_SkinFxMeshBehaviour.m_ObjectIsCreated))
						{
							element.m_SkinBase.m_SkinFxMeshBehaviour.gameObject.GetComponent<Renderer>().material.SetFloat("_FactorAlpha", ActIFinal.GetValue());
						}
					};
				ActS.AddAction(ActIFinal);
				}
			}
			else
			{
				// For example, with a duration of 1, one series runs 0.1 s up to 1, waits 1 s,
				// then takes 0.35 s back to 0.25, for 1.45 s in total.
				ActionInterpolate ActI = new ActionInterpolate(InterpolationUtility.Equations.Linear, m_SaveData, 1f, 0.1f);
				ActI.updateValueCallback += () => element.m_SkinBase.SetColorA(ActI.GetValue());
				ActS.AddAction(ActI);
				if (m_Duration != -1f)
				{
					ActS.AddAction(new ActionWait(m_Duration));
					var ActIFinal = new ActionInterpolate(InterpolationUtility.Equations.Linear, 1f, m_SaveData, 0.35f);
					ActIFinal.updateValueCallback += () => element.m_SkinBase.SetColorA(ActIFinal.GetValue());
					ActS.AddAction(ActIFinal);
				}
			}
			return ActS;
		}

		public override bool Update_LL()
		{
			if (!m_DoAction)
			{
				EndAction();
				return false;
			}

			m_DoAction = m_ActS.Update_LL();
			// With -1, m_DoAction is forced back to true, so only Stop can end the action. With a
			// finite duration, false is returned on the call after the series ends.
			if (m_Duration == -1f)
			{
				if (!m_DoAction)
				{
					m_DoAction = true;
				}
			}

			return true;
		}

		public override void EndAction()
		{
			if (element != null)
			{
				if (element is ElementCargoLine)
				{
					var LSubElement = (element as ElementCargoLine).GetLSubExistingElt<ElementLineBase>();
					for (var i = 0; i < LSubElement.Count; i++)
					{
						if (LSubElement[i] != null)
						{
							ResetSkin(LSubElement[i]);
						}
					}
				}
				else
				{
					ResetSkin(element);
				}

				if (m_LEltFeeCloclo != null)
				{
					for (int j = 0; j < m_LEltFeeCloclo.Count; j++)
					{
						m_LEltFeeCloclo[j].SetState(ElementBase.State.Constructed, true);
						// Base width 10 divided by the zoom factor, which is clamped to at least
						// 1. A zoom of 2 gives 5; a zoom of 0.5 gives 10.
						m_LEltFeeCloclo[j].m_SkinBase.SetWidth(10f / Mathf.Max(1f, TalreLin.Geometry.Utilities.GUIUtility.zoomFactor));
						m_LEltFeeCloclo[j].m_SkinBase.SetColorA(0.25f);
					}
				}
			}
		}

		private void ResetSkin(ElementBase element)
		{
			if (element is ElementShapeBase)
			{
				var Elt = LevelController.instance.elementGraphManager.FindIfEltAlreadyExistAndGetElt(element, true);
				// This 2.5→1 fade over 0.25 s is handed to the level action manager, so it keeps
				// running after this action has ended. Elt is looked up once, when the fade is
				// created.
				var ActI = new ActionInterpolate(InterpolationUtility.Equations.Linear, 2.5f, 1f, 0.25f);
				ActI.updateValueCallback += () =>
				{
					if ((Elt != null) && (Elt.m_SkinBase.m_SkinFxMeshBehaviour != null) && (Elt.m_SkinBase.m_SkinFxMeshBehaviour.m_ObjectIsCreated))
					{
						Elt.m_SkinBase.m_SkinFxMeshBehaviour.gameObject.GetComponent<Renderer>().material.SetFloat("_FactorAlpha", ActI.GetValue());
					}
				};
				LevelController.instance.actionManager.Add(ActI);
			}
			else
			{
				Color color = Color.white;
				color.a = m_SaveData;
				element.SetSkinColor(color);
				element.m_SkinBase.SetColorA(m_SaveData);
			}
		}

		public override void Abort()
		{
			// Abort stops the series only. State, width and alpha are restored only in EndAction,
			// which is reached through Stop or Update_LL.
			m_ActS.Abort();
			base.Abort();
		}

		public void Stop()
		{
			// Clearing m_DoAction makes the next Update_LL call EndAction and return false.
			m_DoAction = false;
			EndAction();
		}
	}
}
