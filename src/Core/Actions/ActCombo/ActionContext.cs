/*
 * Keeps the elements of the current combo context visibly selected for as long as it runs.
 * DefineActionFromElt turns each shape, circle, line or cargo line into highlight actions, marks
 * shape segments as contextible, and spawns particle effects and circle helpers. Init wraps the
 * result in an ActionSerie. Update_LL calls Init again whenever the serie finishes, so the
 * highlight loops until no element yields an action. EndAction and Abort both tear down the circle
 * mesh and the particles, and EndAction also returns the segments to the constructed state.
 */
using System;
using System.Collections.Generic;
using TalreLin.Geometry.Actions;
using TalreLin.Geometry.Core.Combos;
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Core.Elements.Characters;
using TalreLin.Geometry.Core.Elements.Shapes;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Skins.Nigth;
using TalreLin.Geometry.Utilities;
using UnityEngine;
using GUIUtility = TalreLin.Geometry.Utilities.GUIUtility;

namespace TalreLin.Geometry.Core.Actions.ActCombo
{
	public class ActionContext : ActionBase
	{
		public static GameObject PrefabCircle;

		public static GameObject PrefabLine;

		private ActionSerie m_ActS;

		private GameObject m_CircleMesh;

		public bool m_DoAction;

		/// <summary>
		/// Holds the segments switched to the contextible state, so that EndAction can restore
		/// them.
		/// </summary>
		private readonly List<ElementBase> m_LEltFeeCloclo;

		public List<ElementBase> m_LElt;

		private GameObject m_ParticleCircle;

		private List<GameObject> m_ParticleLine;

		public ActionContext(List<ElementBase> _LElt)
		{
			m_LEltFeeCloclo = new List<ElementBase>();
			m_LElt = _LElt;
			Init();
		}

		/// <summary>
		/// Destroys any previous line particles before rebuilding, because SetParticlesOnShapes
		/// appends to the list. Returns false and aborts when no element produced an action.
		/// </summary>
		public bool Init()
		{
			m_ActS = new ActionSerie();
			if (m_ParticleLine != null)
			{
				for (int i = 0; i < m_ParticleLine.Count; i++)
				{
					UnityEngine.Object.Destroy(m_ParticleLine[i]);
				}
				m_ParticleLine = null;
			}
			ActionBase action = DefineActionFromElt(m_LElt);
			if (action != null)
			{
				m_DoAction = true;
				m_ActS.AddAction(action);
				m_ActS.StartAction();
				return true;
			}
			m_DoAction = false;
			Abort();
			return false;
		}

		public override void StartAction()
		{
			if (m_DoAction && m_ActS != null)
			{
				m_ActS.StartAction();
			}
		}

		public void SetParticleOnCircle(ElementCircle circle)
		{
			if (PrefabCircle == null)
			{
				PrefabCircle = Resources.Load<GameObject>("Skin/ShapesHead/SelectionCercle");
			}
			m_ParticleCircle = UnityEngine.Object.Instantiate<GameObject>(PrefabCircle);
			// Particle speed and size follow the zoom factor.
			m_ParticleCircle.GetComponent<ParticleSystem>().startSpeed *= GUIUtility.zoomFactor;
			m_ParticleCircle.GetComponent<ParticleSystem>().startSize *= GUIUtility.zoomFactor;
			m_ParticleCircle.transform.position = GUIUtility.V2RealToV3Cam(circle.m_Center);
			// The scale is the on-screen radius divided by 40, corrected by the aspect ratio. For
			// example, a radius of 80 at zoom 1 on a 16:9 screen gives 80/40 × 1.778 × 0.75, about
			// 2.67.
			float scale = circle.m_Radius * GUIUtility.zoomFactor;
			scale /= 40f;
			scale *= (float)Screen.width / (float)Screen.height * 0.75f;
			m_ParticleCircle.transform.localScale = new Vector3(scale, scale, scale);
			m_ParticleCircle.transform.parent = GameObject.Find("Shapes").transform;
		}

		public void SetParticlesOnShapes(ElementShapeBase _Shape)
		{
			if (PrefabLine == null)
			{
				PrefabLine = Resources.Load<GameObject>("Skin/ShapesHead/SelectionLigne");
			}
			List<Vector2> pntShape = _Shape.GetPntShape();
			if (m_ParticleLine == null)
			{
				m_ParticleLine = new List<GameObject>();
			}
			// Fewer than two points form no edge, so nothing is spawned.
			if (pntShape.Count < 2)
			{
				return;
			}
			for (int i = 0; i < pntShape.Count; i++)
			{
				// The modulo wraps the index so the last point joins back to the first, which
				// gives one particle line per edge.
				Vector2 vector = pntShape[i] - pntShape[(i + 1) % pntShape.Count];
				Vector2 middle = (pntShape[i] + pntShape[(i + 1) % pntShape.Count]) / 2f;
				// The y component is negated before Atan2, and the result is converted to degrees
				// for the z rotation.
				float z = Mathf.Atan2(-vector.y, vector.x) * 57.29578f;
				m_ParticleLine.Add(UnityEngine.Object.Instantiate<GameObject>(PrefabLine));
				m_ParticleLine[m_ParticleLine.Count - 1].transform.position = GUIUtility.V2RealToV3Cam(middle);
				// The scale is the edge length times the zoom, divided by 40. For example, a
				// 120-unit edge at zoom 1 scales to 3.
				float scale = vector.magnitude * GUIUtility.zoomFactor;
				scale /= 40f;
				Vector3 euler = new Vector3(0f, 0f, z);
				m_ParticleLine[m_ParticleLine.Count - 1].transform.localScale = new Vector3(scale, scale, scale);
				m_ParticleLine[m_ParticleLine.Count - 1].transform.localRotation = Quaternion.Euler(euler);
				m_ParticleLine[m_ParticleLine.Count - 1].transform.parent = GameObject.Find("Shapes").transform;
			}
		}

		private ActionBase DefineActionFromElt(List<ElementBase> _LElt)
		{
			ActionParallel actionParallel = new ActionParallel();
			int count = 0;
			for (int i = 0; i < _LElt.Count; i++)
			{
				ActionBase actionBase = null;
				if (_LElt[i] is ElementShapeBase)
				{
					ElementCharacterManager.Instance.ShowCharacterOnTop(_LElt[i]);
					ActionParallel actionParallel2 = new ActionParallel();
					actionParallel2.AddAction(new ActionShapeBoing((ElementShapeBase)_LElt[i]));
					actionParallel2.AddAction(new ActionHighLightElt2((ElementShapeBase)_LElt[i], -1f));
					actionBase = actionParallel2;
					// Each segment of the shape is set contextible, widened to the contextible
					// width and recorded so it can be restored later.
					List<ElementLineSegment> listSegment = ((ElementShapeBase)_LElt[i]).GetListSegment();
					for (int j = 0; j < listSegment.Count; j++)
					{
						listSegment[j].SetState(ElementBase.State.Contextible, true);
						listSegment[j].m_SkinBase.SetWidth(ActionHighLightElt2.m_WidthContextible);
						m_LEltFeeCloclo.Add(listSegment[j]);
					}
					SetParticlesOnShapes((ElementShapeBase)_LElt[i]);
				}
				else if (_LElt[i] is ElementCircle || _LElt[i] is ElementLineBase || _LElt[i] is ElementCargoLine)
				{
					actionBase = new ActionHighLightElt2(_LElt[i], -1f);
					// Only the first circle gets the mesh, the particles and the added eye and
					// particle actions, because m_CircleMesh stays set after that.
					if (_LElt[i] is ElementCircle && m_CircleMesh == null)
					{
						ElementCircle circle = (ElementCircle)_LElt[i];
						m_CircleMesh = ComboInputCircleSnake.CreateCircleMesh((Vector3)circle.m_Center, circle.m_Radius, _LElt[i].m_HSV);
						SetParticleOnCircle((ElementCircle)_LElt[i]);
						LevelController.instance.actionManager.Add(new ActionEyesCircle((ElementCircle)_LElt[i]));
						LevelController.instance.actionManager.Add(new ActionParticleAroundCircle((ElementCircle)_LElt[i]));
					}
					// The cargo line particle action is added only when the cargo line is the sole
					// context element.
					if (_LElt[i] is ElementCargoLine && _LElt.Count == 1)
					{
						LevelController.instance.actionManager.Add(new ActionParticleOnLine((ElementCargoLine)_LElt[i]));
					}
				}
				if (actionBase != null)
				{
					actionParallel.AddAction(actionBase);
					count++;
				}
			}
			// When no element is supported, this returns null, which makes Init abort.
			if (count <= 0)
			{
				return null;
			}
			return actionParallel;
		}

		public override bool Update_LL()
		{
			// When the serie ends, Init rebuilds it from the same m_LElt so the highlight repeats.
			// The action stops only when Init finds nothing to run.
			m_DoAction = m_ActS.Update_LL();
			if (!m_DoAction)
			{
				if (Init())
				{
					StartAction();
				}
				else
				{
					return false;
				}
			}
			return true;
		}

		public override void EndAction()
		{
			if (m_CircleMesh != null)
			{
				LevelController.instance.actionManager.Add(new ActionHSVAlphaFadeOut(m_CircleMesh));
				UnityEngine.Object.Destroy(m_ParticleCircle);
			}
			if (m_ParticleLine != null)
			{
				for (int i = 0; i < m_ParticleLine.Count; i++)
				{
					UnityEngine.Object.Destroy(m_ParticleLine[i]);
				}
				m_ParticleLine.Clear();
				m_ParticleLine = null;
			}
			if (m_LEltFeeCloclo != null)
			{
				for (int j = 0; j < m_LEltFeeCloclo.Count; j++)
				{
					m_LEltFeeCloclo[j].SetState(ElementBase.State.Constructed, true);
					// Segments go back to the constructed state with alpha 0.25 and a width of 10
					// divided by the zoom factor, where the divisor is never less than 1.
					m_LEltFeeCloclo[j].m_SkinBase.SetWidth(10f / Mathf.Max(1f, GUIUtility.zoomFactor));
					m_LEltFeeCloclo[j].m_SkinBase.SetColorA(0.25f);
				}
			}
		}

		public override void Abort()
		{
			// Unlike EndAction, Abort leaves the segments in their contextible state.
			if (m_CircleMesh != null)
			{
				LevelController.instance.actionManager.Add(new ActionHSVAlphaFadeOut(m_CircleMesh));
				UnityEngine.Object.Destroy(m_ParticleCircle);
			}
			if (m_ParticleLine != null)
			{
				for (int i = 0; i < m_ParticleLine.Count; i++)
				{
					UnityEngine.Object.Destroy(m_ParticleLine[i]);
				}
				m_ParticleLine.Clear();
				m_ParticleLine = null;
			}
			m_ActS.Abort();
			base.Abort();
		}
	}
}
