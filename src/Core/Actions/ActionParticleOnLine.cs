/*
 * Shows two particle effects that spread from the point on a cargo line nearest the mouse toward
 * the line's two endpoints over m_TimeLength seconds. The constructor copies the line's support
 * endpoints and loads the circle prefab once into a static field that all instances share.
 * StartAction projects the mouse position onto the line and spawns both particles there. Update_LL
 * moves them every frame and returns false once the time is up, and EndAction destroys both.
 */
using System;
using UnityEngine;
using TalreLin.Geometry.Input;
using TalreLin.Geometry.Utilities;

namespace TalreLin.Geometry.Core.Actions
{
	public class ActionParticleOnLine : TalreLin.Geometry.Actions.ActionBase
	{
		public ActionParticleOnLine(TalreLin.Geometry.Core.Elements.ElementCargoLine _Line)
		{
			// With a null line the endpoints stay at (0,0) and the prefab is not loaded here.
			if (_Line == null)
			{
				return;
			}
			this.m_P1 = _Line.GetLineSupport().m_P1;
			this.m_P2 = _Line.GetLineSupport().m_P2;
			if (ActionParticleOnLine.PrefabCircle == null)
			{
				ActionParticleOnLine.PrefabCircle = UnityEngine.Resources.Load<UnityEngine.GameObject>("Skin/ShapesHead/SelectionCercle2");
			}
		}

		private void CreateParticle(ref UnityEngine.GameObject _Part, UnityEngine.Vector2 _where)
		{
			_Part = UnityEngine.Object.Instantiate<UnityEngine.GameObject>(ActionParticleOnLine.PrefabCircle);
			// Particle speed and size are multiplied by the current zoom factor so the effect
			// keeps its proportions at the present zoom.
			_Part.GetComponent<ParticleSystem>().startSpeed = _Part.GetComponent<ParticleSystem>().startSpeed * TalreLin.Geometry.Utilities.GUIUtility.zoomFactor;
			_Part.GetComponent<ParticleSystem>().startSize = _Part.GetComponent<ParticleSystem>().startSize * TalreLin.Geometry.Utilities.GUIUtility.zoomFactor;
			_Part.transform.position = TalreLin.Geometry.Utilities.GUIUtility.V2RealToV3Cam(_where);
			var scale = 0.0625f * TalreLin.Geometry.Utilities.GUIUtility.zoomFactor;
			// For example, at zoom 1 on a 16:9 screen the scale is 0.0625 * 1.778 * 0.75 ≈ 0.083.
			scale *= ((float)Screen.width / (float)Screen.height) * 0.75f;
			_Part.transform.localScale = new Vector3(scale, scale, scale);
			_Part.transform.parent = GameObject.Find("Shapes").transform;
		}

		public override void StartAction()
		{
			this.m_PStart = MouseController.Instance.m_CurrentEvt.m_RealPos;
			this.m_PStart = TalreLin.Geometry.Core.Elements.ElementFunction.PntProjectedOnLine(this.m_PStart, this.m_P1, this.m_P2);
			this.StartTime = Time.time;
			this.CreateParticle(ref this.m_ParticleLine, this.WhereIsPart(0f, 0));
			this.CreateParticle(ref this.m_ParticleLine2, this.WhereIsPart(0f, 1));
		}

		/// <summary>
		/// t runs from 0 to 1: at 0 both particles sit at m_PStart, at 0.5 halfway, and at 1 on an
		/// endpoint. A positive which heads toward m_P1; otherwise the particle heads toward m_P2.
		/// </summary>
		private Vector2 WhereIsPart(float t, int which)
		{
			if (which > 0)
			{
				return this.m_PStart + (this.m_P1 - this.m_PStart) * t;
			}
			return this.m_PStart + (this.m_P2 - this.m_PStart) * t;
		}

		public override bool Update_LL()
		{
			// Progress is the elapsed fraction of m_TimeLength (3 s by default), so 1.5 s gives
			// 0.5. It is not clamped before positioning.
			float num = (Time.time - this.StartTime) / this.m_TimeLength;
			this.m_ParticleLine.transform.position = TalreLin.Geometry.Utilities.GUIUtility.V2RealToV3Cam(this.WhereIsPart(num, 0));
			this.m_ParticleLine2.transform.position = TalreLin.Geometry.Utilities.GUIUtility.V2RealToV3Cam(this.WhereIsPart(num, 1));
			return Time.time - this.StartTime < this.m_TimeLength;
		}

		public override void EndAction()
		{
			UnityEngine.Object.Destroy(this.m_ParticleLine);
			UnityEngine.Object.Destroy(this.m_ParticleLine2);
		}

		public static GameObject PrefabCircle;

		private readonly Vector2 m_P1;

		private readonly Vector2 m_P2;

		private readonly float m_TimeLength = 3f;

		private GameObject m_ParticleLine;

		private GameObject m_ParticleLine2;

		private Vector2 m_PStart;

		private float StartTime;
	}
}
