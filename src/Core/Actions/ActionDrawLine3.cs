/*
 * Reveals a line or circle element by running a particle trail along it for a set time, and reacts
 * to what the trail passes. The constructor swaps in a matching element already in the graph, or
 * else keeps drawing the given element itself in OnGUI. Each update handles points the trail snaps
 * to and collects coins it sweeps over into the wallet. EndAction repeats the point handling for
 * every listed point, so points the trail moved past still get processed, then resets the skin.
 */
using System.Collections.Generic;
using TalreLin.Geometry.Actions;
using TalreLin.Geometry.Core.Display;
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Skins;
using TalreLin.Geometry.Skins.Fx;
using TalreLin.Geometry.Utilities;
using UnityEngine;
using GUIUtility = TalreLin.Geometry.Utilities.GUIUtility;
using GeometryUtility = TalreLin.Geometry.Utilities.GeometryUtility;

namespace TalreLin.Geometry.Core.Actions
{
	public class ActionDrawLine3 : ActionBase
	{
		private ActionDrawEltParticle m_ActP;

		private readonly bool m_DrawParticle = true;

		private bool m_DoAction;

		public bool m_DrawElt;

		public ElementBase element;

		private readonly bool m_forward;

		private bool m_IsACircle;

		private List<Vector2> m_LPnt;

		public string m_FrameID = "";

		private readonly float m_TimeLength;

		private float m_TimeStart;

		public ActionDrawLine3(ElementBase element, float TimeLength, bool _forward, bool _DrawParticle = true, List<Vector2> _lVec = null)
		{
			this.element = element;
			m_TimeLength = TimeLength;
			m_forward = _forward;
			this.element.m_DrawElt = false;
			m_LPnt = new List<Vector2>();
			// If an equal element already exists, that instance is animated and m_DrawElt stays
			// false; otherwise m_DrawElt makes OnGUI draw the given element itself.
			ElementBase elementBase = LevelController.instance.elementGraphManager.FindIfEltAlreadyExistAndGetElt(element);
			if (elementBase != null)
			{
				this.element = elementBase;
			}
			else
			{
				m_DrawElt = true;
			}
			if (_lVec != null)
			{
				SetLPnt(_lVec);
			}
			(this.element.m_SkinBase as SkinLineBase).m_PercentVisible = 0f;
			m_DrawParticle = _DrawParticle;
		}

		public override void StartAction()
		{
			// Drawing backwards passes −1, so the trail walks the shape points from last to first.
			m_ActP = new ActionDrawEltParticle(element, m_TimeLength, (!m_forward) ? (-1) : 1);
			m_ActP.StartAction();
			m_ActP.SetParticle(m_DrawParticle);
			m_DoAction = true;
			m_TimeStart = Time.time;
			element.m_DrawElt = true;
			m_IsACircle = element.GetType() == typeof(ElementCircle);
		}

		/// <summary>
		/// Checks whether the point is already recorded under this frame ID; every handling path
		/// records the point afterwards, so each point is handled once per frame ID.
		/// </summary>
		private bool PntEvenCrossed(ElementPoint _pnt)
		{
			List<ElementPoint> lPntFromID = LevelController.instance.animationManager.GetLPntFromID(m_FrameID);
			if (lPntFromID != null)
			{
				for (int i = 0; i < lPntFromID.Count; i++)
				{
					if (lPntFromID[i] == _pnt)
					{
						return true;
					}
				}
			}
			return false;
		}

		public override bool Update_LL()
		{
			// Progress runs from 0 to 1 over m_TimeLength; for example, 0.6 s into a 1.2 s draw
			// gives 0.5. Past the end it clamps to 1, and the point handling is skipped.
			float num = (Time.time - m_TimeStart) / m_TimeLength;
			num = (((double)num > 1.0) ? 1f : num);
			if (num < 1f)
			{
				ElementPoint snapPoint = LevelController.instance.snapManager.GetSnapPoint(GUIUtility.AdaptScreenToReal(m_ActP.GetScreenPos()), 35f, SnapManager.AcceptSnap.All);
				// A snapped point counts only if its position exactly equals one of the listed
				// points and it has not yet been handled under this frame ID.
				if (snapPoint != null && !PntEvenCrossed(snapPoint) && ListContainPnt(snapPoint))
				{
					// A hidden point is revealed. Otherwise a Target point becomes Target2, and a
					// Target2 point becomes TargetComplete, minimized and unstoned; each change
					// adds a zoom.
					if (!snapPoint.m_DrawElt && !PntEvenCrossed(snapPoint))
					{
						snapPoint.m_DrawElt = true;
						LevelController.instance.actionManager.Add(new ActionPointZoom(snapPoint));
					}
					else if (snapPoint.GetState() == ElementBase.State.Target)
					{
						snapPoint.SetState(ElementBase.State.Target2);
						LevelController.instance.actionManager.Add(new ActionPointZoom(snapPoint));
					}
					else if (snapPoint.GetState() == ElementBase.State.Target2)
					{
						snapPoint.SetState(ElementBase.State.TargetComplete);
						snapPoint.SetMinimized(_b: true);
						((SkinPntBase)snapPoint.m_SkinBase).SetIsStoned(_b: false);
						LevelController.instance.actionManager.Add(new ActionPointZoom(snapPoint));
					}
					LevelController.instance.animationManager.AddPntToL(m_FrameID, snapPoint);
				}
				SkinLineBase skinLineBase = element.m_SkinBase as SkinLineBase;
				if (skinLineBase == null)
				{
					return true;
				}
				// Forward drawing sets the skin's threshold inversion to −1, and EndAction
				// restores it to 1.
				skinLineBase.m_InvertThreshold = m_forward ? (-1f) : 1f;
			}
			if (element != null && element.m_SkinBase is SkinLineBase && m_ActP != null)
			{
				List<SkinLineBase.Coin> lCoin = ((SkinLineBase)element.m_SkinBase).m_LCoin;
				Vector2 v = GUIUtility.AdaptScreenToReal(LevelController.instance.wallet.GetCoinsPos());
				if (lCoin != null)
				{
					for (int i = 0; i < lCoin.Count; i++)
					{
						Vector2 realPos = m_ActP.GetRealPos();
						Vector2 realPosPrec = m_ActP.GetRealPosPrec();
						// Coin checks are skipped only while both the current and previous trail
						// positions are zero.
						if (!(realPos == Vector2.zero) || !(realPosPrec == Vector2.zero))
						{
							// Distance is measured to the segment between the trail's previous and
							// current positions, so a coin passed between two frames is still
							// caught.
							float dist = GeometryUtility.DistPntSegment(GeometryUtility.GetPosFromRect(((SkinLineBase)element.m_SkinBase).m_LCoin[i].m_Rct.OriginRect), realPos, realPosPrec);
							if (((double)dist < 30.0))
							{
								float num2 = m_ActP.GetScreenPos().magnitude * 2f / (float)Screen.width;
								LevelController.instance.actionManager.Add(new ActionCoinFromTo(GeometryUtility.GetPosFromRect(lCoin[i].m_Rct.OriginRect), v, num2));
								if (LevelController.instance != null)
								{
									LevelController.instance.wallet.AddCoinsFromLine();
								}
								// Stepping i back after removal keeps the loop from skipping the
								// coin that moved into this index.
								lCoin.RemoveAt(i);
								i--;
							}
						}
					}
				}
			}
			// The action stays alive while either the particle trail or the timer is still
			// running.
			m_DoAction = (m_ActP.Update_LL() || num < 1f);
			return m_DoAction;
		}

		private bool ListContainPnt(ElementPoint _pnt)
		{
			for (int i = 0; i < m_LPnt.Count; i++)
			{
				if (m_LPnt[i] == _pnt.m_Pos)
				{
					return true;
				}
			}
			return false;
		}

		public override void EndAction()
		{
			if (m_LPnt != null)
			{
				for (int i = 0; i < m_LPnt.Count; i++)
				{
					// Each listed point is looked up within a 2-unit radius, and points already
					// handled under this frame ID are skipped.
					ElementPoint snapPoint = LevelController.instance.snapManager.GetSnapPoint(m_LPnt[i], 2f, SnapManager.AcceptSnap.All);
					if (snapPoint == null || PntEvenCrossed(snapPoint))
					{
						continue;
					}
					// Because the point is made visible before the checks, only the Target and
					// Target2 promotions below add a zoom here.
					snapPoint.m_DrawElt = true;
					if (!snapPoint.m_DrawElt && !PntEvenCrossed(snapPoint))
					{
						snapPoint.m_DrawElt = true;
						LevelController.instance.actionManager.Add(new ActionPointZoom(snapPoint));
					}
					else if (snapPoint.GetState() == ElementBase.State.Target)
					{
						snapPoint.SetState(ElementBase.State.Target2);
						LevelController.instance.actionManager.Add(new ActionPointZoom(snapPoint));
					}
					else if (snapPoint.GetState() == ElementBase.State.Target2)
					{
						snapPoint.SetState(ElementBase.State.TargetComplete);
						snapPoint.SetMinimized(_b: true);
						((SkinPntBase)snapPoint.m_SkinBase).SetIsStoned(_b: false);
						LevelController.instance.actionManager.Add(new ActionPointZoom(snapPoint));
					}
					LevelController.instance.animationManager.AddPntToL(m_FrameID, snapPoint);
				}
			}
			SkinLineBase skinLineBase = element.m_SkinBase as SkinLineBase;
			skinLineBase.m_PercentVisible = 0f;
			skinLineBase.m_InvertThreshold = 1f;
			m_ActP.EndAction();
		}

		/// <summary>
		/// The previous list is cleared, then the caller's list itself is kept, so later AddPnt
		/// calls add to that list.
		/// </summary>
		public void SetLPnt(List<Vector2> _lVec)
		{
			m_LPnt.Clear();
			m_LPnt = _lVec;
		}

		public void AddPnt(Vector2 _vec2)
		{
			m_LPnt.Add(_vec2);
		}

		public override bool OnGUI()
		{
			if (m_IsACircle)
			{
				// For circles, a white radius is drawn from the centre to the trail's current
				// screen position.
				DrawUtility.DrawSegment(GUIUtility.AdaptRealToScreen(((ElementCircle)element).m_Center), m_ActP.GetScreenPos(), 8f, UnityEngine.Color.white, DrawUtility.AdaptMode.No);
			}
			if (m_DrawElt && element != null)
			{
				element.Draw();
			}
			// Returning m_DoAction stops GUI drawing together with the update loop.
			return m_DoAction;
		}

		public void SetParticle(bool _b)
		{
			m_ActP.SetParticle(_b);
		}
	}
}
