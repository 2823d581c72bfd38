/*
 * Animates a segment that sweeps from a start length onto a destination length sharing an endpoint
 * with it. The constructor takes the shared point as the pivot and clones the start length as the
 * moving segment. It also picks the free endpoint of each length, measures the angle between them
 * and chooses a random easing curve. Each Update_LL rotates the free start endpoint about the
 * pivot by the eased angle and writes it into the clone. OnGUI draws the clone, and EndAction
 * shows the destination length and bumps the collision counter.
 */
using System;
using System.Collections.Generic;
using TalreLin.Geometry.Actions;
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Skins.Nigth;
using TalreLin.Geometry.Utilities;
using UnityEngine;

namespace TalreLin.Geometry.Core.Actions.ActCombo
{
	public class ActCbSweepLength : ActCbSelectBase
	{
		public static float m_Duration = 0.666f;

		private bool EndActionDone;

		private readonly float m_Angle;

		private float m_CrtAngle;

		private readonly ElementLength m_DestLength;

		private readonly Vector2 m_DestLenPt = Vector2.zero;

		private readonly InterpolationUtility.Equations m_InterpType;

		/// <summary>
		/// One of these easing curves is drawn at random for each sweep.
		/// </summary>
		private static readonly InterpolationUtility.Equations[] m_InterpFctType = new InterpolationUtility.Equations[]
		{
			InterpolationUtility.Equations.BounceEaseOut,
			InterpolationUtility.Equations.CubicEaseIn,
			InterpolationUtility.Equations.CubicEaseOut,
			InterpolationUtility.Equations.QuadEaseIn,
			InterpolationUtility.Equations.ExpoEaseOut
		};

		private readonly bool m_IsSweepLenPivotP1 = true;

		private Vector2 m_MovingPt = Vector2.zero;

		private readonly Vector2 m_PivotPos = Vector2.zero;

		private ElementLength m_SweepingLength;

		private readonly Vector2 m_StartLenPt = Vector2.zero;

		public ActCbSweepLength(ElementLength _StartLength, ElementLength _DestLength)
		{
			m_DestLength = _DestLength;
			m_SelectDuration = m_Duration;
			List<Vector2> startPoints = new List<Vector2>();
			startPoints.Add(_StartLength.m_P1);
			startPoints.Add(_StartLength.m_P2);
			List<Vector2> destPoints = new List<Vector2>();
			destPoints.Add(m_DestLength.m_P1);
			destPoints.Add(m_DestLength.m_P2);
			bool found = false;
			m_PivotPos = startPoints[0];
			// Checks every pair of start and destination endpoints with a 0.001 tolerance and
			// stops at the first match. If there is no match, the constructor aborts and no clone
			// is made.
			for (int i = 0; i < startPoints.Count && !found; i++)
			{
				Vector2 startPt = startPoints[i];
				for (int j = 0; j < destPoints.Count && !found; j++)
				{
					Vector2 destPt = destPoints[j];
					if (EqualityUtility.AreSamePoint(startPt, destPt, 0.001f))
					{
						m_PivotPos = new Vector2(startPt.x, startPt.y);
						found = true;
					}
				}
			}
			if (!found)
			{
				Debug.LogWarning("couldn't find a common point for animation pivot");
				Abort();
				return;
			}
			m_SweepingLength = (ElementLength)_StartLength.Clone();
			m_SweepingLength.m_DrawCollision = false;
			// Records which end of the clone sits on the pivot, so that Update_LL moves the other
			// end.
			m_IsSweepLenPivotP1 = EqualityUtility.AreSamePoint(m_SweepingLength.m_P1, m_PivotPos, 0.001f);
			m_StartLenPt = _StartLength.m_P1;
			if (EqualityUtility.AreSamePoint(m_PivotPos, _StartLength.m_P1, 0.001f))
			{
				m_StartLenPt = _StartLength.m_P2;
			}
			m_DestLenPt = _DestLength.m_P1;
			if (EqualityUtility.AreSamePoint(m_PivotPos, _DestLength.m_P1, 0.001f))
			{
				m_DestLenPt = _DestLength.m_P2;
			}
			Vector2 startDir = m_PivotPos - m_StartLenPt;
			Vector2 destDir = m_PivotPos - m_DestLenPt;
			// This is the sweep angle from the start direction to the destination direction.
			// Update_LL treats it as degrees when converting it with the degrees-to-radians
			// factor.
			m_Angle = MathUtility.GetAngle(startDir, destDir, true);
			m_MovingPt = m_StartLenPt;
			m_SelectStartTime = Time.time;
			m_InterpType = GetRandomInterpFctType();
		}

		public override void StartAction()
		{
			base.StartAction();
			EndActionDone = false;
		}

		private InterpolationUtility.Equations GetRandomInterpFctType()
		{
			int index = UnityEngine.Random.Range(0, m_InterpFctType.Length);
			return m_InterpFctType[index];
		}

		public override void EndAction()
		{
			// The guard stops the destination reveal and the collision counter bump from repeating
			// if EndAction is called again.
			if (!EndActionDone)
			{
				EndActionDone = true;
				m_DestLength.m_DrawElt = true;
				LevelController.instance.elementGraphManager.elementColorCollisionManager.m_ComputeCollision++;
				ActionSerie actionSerie = new ActionSerie();
				actionSerie.AddAction(new ActionWait(0.5f));
				ActionDelegate actionDelegate = new ActionDelegate();
				actionDelegate.StartActionEvent += delegate
				{
					m_SweepingLength.m_DrawElt = false;
					m_SweepingLength = null;
				};
				LevelController.instance.actionManager.Add(actionSerie);
			}
		}

		public override bool Update_LL()
		{
			if (TimerHasFinish())
			{
				EndAction();
				return false;
			}
			// Past m_SelectDuration the last angle is kept, so the segment rests on the destination until the
			// timer ends.
			if (Time.time - m_SelectStartTime < m_SelectDuration)
			{
				// Repeat leaves t unchanged here, because the elapsed time is already below
				// m_SelectDuration.
				float t = Mathf.Repeat(Time.time - m_SelectStartTime, m_SelectDuration);
				m_CrtAngle = InterpolationUtility.Interpol(m_InterpType, t, 0f, m_Angle, m_SelectDuration);
			}
			float angleRad = m_CrtAngle * 0.017453292f;
			// This is a 2D rotation of the start endpoint about the pivot. For example, a 90
			// degree angle turns an offset of (1, 0) into (0, 1).
			m_MovingPt.x = Mathf.Cos(angleRad) * (m_StartLenPt.x - m_PivotPos.x) - Mathf.Sin(angleRad) * (m_StartLenPt.y - m_PivotPos.y) + m_PivotPos.x;
			m_MovingPt.y = Mathf.Sin(angleRad) * (m_StartLenPt.x - m_PivotPos.x) + Mathf.Cos(angleRad) * (m_StartLenPt.y - m_PivotPos.y) + m_PivotPos.y;
			if (m_IsSweepLenPivotP1)
			{
				m_SweepingLength.m_P2 = m_MovingPt;
			}
			else
			{
				m_SweepingLength.m_P1 = m_MovingPt;
			}
			((SkinNightLength)m_SweepingLength.m_SkinBase).ForceRecomputLPnt();
			return true;
		}

		public override bool OnGUI()
		{
			m_SweepingLength.m_DrawCollision = false;
			m_SweepingLength.Draw();
			return base.OnGUI();
		}

		public Vector2 GetMovingPnt()
		{
			return m_MovingPt;
		}
	}
}
