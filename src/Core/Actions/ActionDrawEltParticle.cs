/*
 * Runs a particle effect along an element's shape. StartAction converts the element's shape points
 * to screen space, ordered by the sign of the direction argument, and passes them with the
 * duration to an inner ActionParticlesMagic. Update_LL forwards to that inner action until it
 * reports completion. The position and particle accessors pass straight through to it, so
 * StartAction must run before they are called.
 */
using System.Collections.Generic;
using TalreLin.Geometry.Actions;
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Utilities;
using UnityEngine;
using GUIUtility = TalreLin.Geometry.Utilities.GUIUtility;

namespace TalreLin.Geometry.Core.Actions
{
	public class ActionDrawEltParticle : ActionBase
	{
		private ActionParticlesMagic m_ActP;

		private readonly float m_Duration = 1f;

		private readonly ElementBase element;

		private readonly int m_Sens;

		private List<Vector2> m_LPnt;

		public ActionDrawEltParticle(ElementBase element, float _duration, int _sens)
		{
			m_Duration = _duration;
			this.element = element;
			m_Sens = _sens;
		}

		public override void StartAction()
		{
			m_LPnt = GetPntTransformed(element, m_Sens);
			if (m_LPnt != null)
			{
				m_ActP = new ActionParticlesMagic(m_LPnt, m_Duration);
				m_ActP.StartAction();
			}
		}

		public override bool Update_LL()
		{
			if (m_ActP == null)
			{
				// This branch is reached only if StartAction never created the inner action.
				Debug.Log(element.GetType() + "  return null Point shape list");
				return false;
			}
			if (!m_ActP.Update_LL())
			{
				m_ActP.EndAction();
				EndAction();
				return false;
			}
			return true;
		}

		private List<Vector2> GetPntTransformed(ElementBase element, int _sens)
		{
			List<Vector2> pntShape = element.GetPntShape();
			List<Vector2> list = new List<Vector2>();
			if (pntShape != null)
			{
				// A positive direction walks indices upward from 0; a negative one starts at the
				// last index and steps down, so three points with −1 give indices 2, 1, 0.
				for (int i = ((_sens > 0) ? 0 : (pntShape.Count - 1)); i < pntShape.Count && i >= 0; i += (int)Mathf.Sign(_sens))
				{
					list.Add(GUIUtility.AdaptRealToScreen(pntShape[i]));
				}
			}
			return list;
		}

		public Vector2 GetRealPos()
		{
			return m_ActP.GetRealPos();
		}

		public Vector2 GetRealPosPrec()
		{
			return m_ActP.GetRealPosPrec();
		}

		public Vector2 GetScreenPos()
		{
			return m_ActP.GetScreenPos();
		}

		public void SetParticle(bool _b)
		{
			m_ActP.SetParticle(_b);
		}
	}
}
