using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.Geometry.Core.Rules
{
	public class RlLineHalf : RlLineSegment
	{
		public RlLineHalf()
		{
			m_Name = "HalfLine";
		}

		public override void DrawElt(Vector2 _P1, Vector2 _P2, float _Width, Color col)
		{
			TalreLin.Geometry.Utilities.DrawUtility.DrawHalfLine(_P1, _P2, _Width, col, TalreLin.Geometry.Utilities.DrawUtility.AdaptMode.AdaptWidth);
		}

		public override bool ExecuteRule(TalreLin.Geometry.Core.Elements.ElementGraphManager _graph, List<TalreLin.Geometry.Core.Elements.ElementBase> _lEltB)
		{
			if (_lEltB.Count == 2 && _lEltB[0] is TalreLin.Geometry.Core.Elements.ElementPoint && _lEltB[1] is TalreLin.Geometry.Core.Elements.ElementPoint)
			{
				if (m_LEltClicked == null)
				{
					m_LEltClicked = new List<TalreLin.Geometry.Core.Elements.ElementBase>();
				}
				// The clicked list is refilled with the arguments so that later drawing reads the
				// same points this rule used.
				if (m_LEltClicked != _lEltB)
				{
					m_LEltClicked.Clear();
					m_LEltClicked.AddRange(_lEltB);
				}
				TalreLin.Geometry.Core.Elements.ElementPoint elementPoint = (TalreLin.Geometry.Core.Elements.ElementPoint)_lEltB[0];
				TalreLin.Geometry.Core.Elements.ElementPoint elementPoint2 = (TalreLin.Geometry.Core.Elements.ElementPoint)_lEltB[1];
				// The half-line starts at the first clicked point and passes through the second,
				// so the click order sets its direction.
				TalreLin.Geometry.Core.Elements.ElementLineHalf eltA = new TalreLin.Geometry.Core.Elements.ElementLineHalf(elementPoint.m_Pos, elementPoint2.m_Pos, TalreLin.Geometry.Core.Elements.ElementBase.State.Constructed);
				_graph.AddElt(eltA, 0, null, true, true);
				return true;
			}
			return false;
		}
	}

	public class RlLineMed : RlLineSegment
	{
		public RlLineMed()
		{
			m_Name = "Mediatrice";
		}

		public override void DrawElt(Vector2 _P1, Vector2 _P2, float _Width, Color col)
		{
			Vector2 lineStart = default(Vector2);
			Vector2 lineEnd = default(Vector2);
			// The preview shows the base segment at half width together with its perpendicular
			// bisector at full width.
			TalreLin.Geometry.Core.Elements.ElementFunction.ComputeMediatrice(ref lineStart, ref lineEnd, _P1, _P2);
			TalreLin.Geometry.Utilities.DrawUtility.DrawSegment(_P1, _P2, _Width / 2f, col, TalreLin.Geometry.Utilities.DrawUtility.AdaptMode.AdaptWidth);
			TalreLin.Geometry.Utilities.DrawUtility.DrawLine(lineStart, lineEnd, _Width, col, TalreLin.Geometry.Utilities.DrawUtility.AdaptMode.AdaptWidth);
		}

		public override bool ExecuteRule(TalreLin.Geometry.Core.Elements.ElementGraphManager _graph, List<TalreLin.Geometry.Core.Elements.ElementBase> _lEltB)
		{
			if (_lEltB.Count == 2 && _lEltB[0] is TalreLin.Geometry.Core.Elements.ElementPoint && _lEltB[1] is TalreLin.Geometry.Core.Elements.ElementPoint)
			{
				if (m_LEltClicked == null)
				{
					m_LEltClicked = new List<TalreLin.Geometry.Core.Elements.ElementBase>();
				}
				if (m_LEltClicked != _lEltB)
				{
					m_LEltClicked.Clear();
					m_LEltClicked.AddRange(_lEltB);
				}
				TalreLin.Geometry.Core.Elements.ElementPoint elementPoint = (TalreLin.Geometry.Core.Elements.ElementPoint)_lEltB[0];
				TalreLin.Geometry.Core.Elements.ElementPoint elementPoint2 = (TalreLin.Geometry.Core.Elements.ElementPoint)_lEltB[1];
				Vector2 lineStart = default(Vector2);
				Vector2 lineEnd = default(Vector2);
				// The bisector is built from the positions of the two points, so later moves of
				// those points do not change it.
				TalreLin.Geometry.Core.Elements.ElementFunction.ComputeMediatrice(ref lineStart, ref lineEnd, elementPoint.m_Pos, elementPoint2.m_Pos);
				TalreLin.Geometry.Core.Elements.ElementLine line = new TalreLin.Geometry.Core.Elements.ElementLine(lineStart, lineEnd, TalreLin.Geometry.Core.Elements.ElementBase.State.Constructed);
				// The line is first hidden and then revealed through ActionDrawLine, so it appears
				// animated instead of all at once.
				line.m_DrawElt = false;
				TalreLin.Geometry.Core.Actions.ActionDrawLine drawAction = new TalreLin.Geometry.Core.Actions.ActionDrawLine(line);
				TalreLin.Geometry.Core.Levels.LevelController.instance.actionManager.Add(drawAction);
				_graph.AddElt(line, 0, null, true, true);
				return true;
			}
			return false;
		}
	}

	public class RlLinePara : RlLinePerp
	{
		public TalreLin.Geometry.Core.Elements.ElementLine m_ParaLine = new TalreLin.Geometry.Core.Elements.ElementLine();

		public RlLinePara()
		{
			m_Name = "Parallel Line";
		}

		public override bool IsValidPnt(ref Vector2 VFound, Vector2 _P1, float _DistMin)
		{
			bool isValid = base.IsValidPnt(ref VFound, _P1, _DistMin);
			if (m_Line != null)
			{
				// Points lying on the chosen line are refused, because a parallel through them
				// would coincide with that line and the preview direction would be zero.
				isValid = isValid && !m_Line.DoTouch(VFound, Mathf.Epsilon);
			}
			return isValid;
		}

		protected override void ComputeBasePoint()
		{
			// The parallel tool reuses the perpendicular machinery: m_P1 is the foot of the
			// perpendicular from the cursor, so m_P2 - m_P1 is normal to the clicked line.
			m_P1 = TalreLin.Geometry.Core.Elements.ElementFunction.PntProjectedOnLine(m_P2, m_Line.m_P1, m_Line.m_P2);
			// Rotating that normal by a quarter turn gives a direction along the clicked line, so
			// m_ParaLine passes through the cursor parallel to it. When the cursor lies on the
			// line, m_P1 equals m_P2 and the direction degenerates; IsValidPnt rejects such points
			// for this tool.
			Vector2 perpendicular = TalreLin.Geometry.Core.Elements.ElementFunction.ComputePerpendicular(m_P1, m_P2);
			m_ParaLine.m_P1 = m_P2;
			m_ParaLine.m_P2 = m_P2 + perpendicular;
		}

		public override bool ExecuteRule(TalreLin.Geometry.Core.Elements.ElementGraphManager _graph, List<TalreLin.Geometry.Core.Elements.ElementBase> _lEltB)
		{
			if (_lEltB.Count == 2 && _lEltB[0] is TalreLin.Geometry.Core.Elements.ElementLineBase && _lEltB[1] is TalreLin.Geometry.Core.Elements.ElementPoint)
			{
				TalreLin.Geometry.Core.Elements.ElementLineBase elementLineBase = (TalreLin.Geometry.Core.Elements.ElementLineBase)_lEltB[0];
				TalreLin.Geometry.Core.Elements.ElementPoint elementPoint = (TalreLin.Geometry.Core.Elements.ElementPoint)_lEltB[1];
				// The direction is copied from the clicked line, so the new line passes through
				// the point with the same slope. For example, a line (0,0)-(2,1) and a point (5,5)
				// give the line (5,5)-(7,6).
				TalreLin.Geometry.Core.Elements.ElementLine line = new TalreLin.Geometry.Core.Elements.ElementLine(elementPoint.m_Pos, elementPoint.m_Pos + elementLineBase.m_P2 - elementLineBase.m_P1, TalreLin.Geometry.Core.Elements.ElementBase.State.Constructed);
				line.m_DrawElt = false;
				TalreLin.Geometry.Core.Actions.ActionDrawLine drawAction = new TalreLin.Geometry.Core.Actions.ActionDrawLine(line);
				TalreLin.Geometry.Core.Levels.LevelController.instance.actionManager.Add(drawAction);
				_graph.AddElt(line, 0, null, true, true);
				return true;
			}
			return false;
		}

		public override void OnGUI()
		{
			float elapsed = Time.time - m_LastChangeTime;
			switch (m_State)
			{
			default:
				return;
			case State.Clic1Done:
				if (elapsed < 0.3f)
				{
					// The flash radius shrinks linearly from 12 at the moment of the state change
					// to 0 at 0.3 seconds, which is 40 times the remaining time.
					TalreLin.Geometry.Utilities.DrawUtility.DrawPoint(m_P1, (0.3f - elapsed) * 40f, Color.white, TalreLin.Geometry.Utilities.DrawUtility.AdaptMode.AdaptWidth);
				}
				else
				{
					DrawElt(m_ParaLine.m_P1, m_ParaLine.m_P2, TalreLin.Geometry.Core.Elements.ElementBase.m_BaseWidth * 2f, new Color(1f, 0.2f, 0.2f, 0.6f));
				}
				break;
			case State.Clic2Done:
				if (elapsed < 0.3f)
				{
					TalreLin.Geometry.Utilities.DrawUtility.DrawPoint(m_P2, (0.3f - elapsed) * 40f, Color.white, TalreLin.Geometry.Utilities.DrawUtility.AdaptMode.AdaptWidth);
				}
				else
				{
					DrawElt(m_ParaLine.m_P1, m_ParaLine.m_P2, TalreLin.Geometry.Core.Elements.ElementBase.m_BaseWidth * 2f, new Color(1f, 0.2f, 0.2f, 0.6f));
				}
				break;
			}
		}
	}

	public class RlLinePerp : RlBase
	{
		public TalreLin.Geometry.Core.Elements.ElementLineBase m_Line;

		public Vector2 m_P1;

		public Vector2 m_P2;

		public RlLinePerp()
		{
			m_Name = "Perpendicular Line";
		}

		public override void UpdateMouse()
		{
			base.UpdateMouse();
			Vector2 validPos = default(Vector2);
			m_P2 = m_MousePosition;
			// In Started no line has been picked, so m_Line may be null and the base point cannot
			// be projected yet.
			if (m_State != State.Started)
			{
				ComputeBasePoint();
			}
			if (RuleManager.mouseController.m_DoEmit)
			{
				switch (m_State)
				{
				case State.Started:
				{
					// The first click is taken from the snap manager's locked element rather than
					// from IsValidPnt, because this tool starts on a line, not on a point.
					if (RuleManager.mouseController.m_CurrentEvt.m_Type != TalreLin.Geometry.Input.MouseController.Type.ClicUp && RuleManager.mouseController.m_CurrentEvt.m_Type != TalreLin.Geometry.Input.MouseController.Type.DragStart)
					{
						break;
					}
					TalreLin.Geometry.Core.Elements.ElementBase lockedElement = TalreLin.Geometry.Core.Levels.LevelController.GetSnapMgr().elementLocked;
					if (!(lockedElement is TalreLin.Geometry.Core.Elements.ElementLineBase))
					{
						break;
					}
					m_P1 = TalreLin.Geometry.Core.Levels.LevelController.GetSnapMgr().m_SnapedPos;
					m_Line = lockedElement as TalreLin.Geometry.Core.Elements.ElementLineBase;
					SetState(State.Clic1Done, lockedElement);
					break;
				}
				case State.Clic1Done:
				{
					TalreLin.Geometry.Core.Elements.ElementPoint validPoint;
					if ((RuleManager.mouseController.m_CurrentEvt.m_Type == TalreLin.Geometry.Input.MouseController.Type.ClicUp || RuleManager.mouseController.m_CurrentEvt.m_Type == TalreLin.Geometry.Input.MouseController.Type.DragEnd) && (validPoint = IsValidPnt(RuleManager.mouseController.m_CurrentEvt.m_RealPos, 60f)) != null)
					{
						m_P2 = validPoint.m_Pos;
						SetState(State.JustFinished, validPoint);
						ExecuteRule(TalreLin.Geometry.Core.Levels.LevelController.instance.elementGraphManager, m_LEltClicked);
					}
					// While dragging, the preview follows valid points but ignores one sitting at
					// the foot m_P1, which would give a zero-length preview.
					if (RuleManager.mouseController.m_CurrentEvt.m_Type == TalreLin.Geometry.Input.MouseController.Type.DragMove && IsValidPnt(ref validPos, RuleManager.mouseController.m_CurrentEvt.m_RealPos, 60f) && !(validPos == m_P1))
					{
						m_P2 = validPos;
					}
					break;
				}
				}
			}
		}

		protected virtual void ComputeBasePoint()
		{
			m_P1 = TalreLin.Geometry.Core.Elements.ElementFunction.PntProjectedOnLine(m_P2, m_Line.m_P1, m_Line.m_P2);
		}

		public override bool ExecuteRule(TalreLin.Geometry.Core.Elements.ElementGraphManager _graph, List<TalreLin.Geometry.Core.Elements.ElementBase> _lEltB)
		{
			if (_lEltB.Count == 2 && _lEltB[0] is TalreLin.Geometry.Core.Elements.ElementLineBase && _lEltB[1] is TalreLin.Geometry.Core.Elements.ElementPoint)
			{
				TalreLin.Geometry.Core.Elements.ElementLineBase elementLineBase = (TalreLin.Geometry.Core.Elements.ElementLineBase)_lEltB[0];
				TalreLin.Geometry.Core.Elements.ElementPoint elementPoint = (TalreLin.Geometry.Core.Elements.ElementPoint)_lEltB[1];
				m_P1 = TalreLin.Geometry.Core.Elements.ElementFunction.PntProjectedOnLine(elementPoint.m_Pos, elementLineBase.m_P1, elementLineBase.m_P2);
				Vector2 pos = elementPoint.m_Pos;
				// When the clicked point already lies on the line, its projection coincides with
				// it and cannot serve as a second point. Instead the line's direction is rotated
				// by 90 degrees about the foot; for example, a direction (2,0) becomes (0,2).
				if (TalreLin.Geometry.Core.Elements.ElementFunction.IsSamePlace(m_P1, elementPoint.m_Pos))
				{
					Vector2 direction = elementLineBase.m_P2 - elementLineBase.m_P1;
					float angle = Mathf.PI / 2f;
					float rotatedX = direction.x * Mathf.Cos(angle) - direction.y * Mathf.Sin(angle);
					float rotatedY = direction.x * Mathf.Sin(angle) + direction.y * Mathf.Cos(angle);
					pos = m_P1 + new Vector2(rotatedX, rotatedY);
				}
				else
				{
					// A separate foot point is added only when it differs from the clicked point,
					// so there are never two points at the same place.
					TalreLin.Geometry.Core.Elements.ElementPoint eltA = new TalreLin.Geometry.Core.Elements.ElementPoint(m_P1, TalreLin.Geometry.Core.Elements.ElementBase.State.Constructed);
					_graph.AddElt(eltA, 0, null, true, true);
				}
				TalreLin.Geometry.Core.Elements.ElementLine line = new TalreLin.Geometry.Core.Elements.ElementLine(m_P1, pos, TalreLin.Geometry.Core.Elements.ElementBase.State.Constructed);
				line.m_DrawElt = false;
				TalreLin.Geometry.Core.Actions.ActionDrawLine drawAction = new TalreLin.Geometry.Core.Actions.ActionDrawLine(line);
				TalreLin.Geometry.Core.Levels.LevelController.instance.actionManager.Add(drawAction);
				_graph.AddElt(line, 0, null, true, true);
				return true;
			}
			return false;
		}

		public virtual void DrawElt(Vector2 _P1, Vector2 _P2, float _Width, Color col)
		{
			TalreLin.Geometry.Utilities.DrawUtility.DrawLine(_P1, _P2, _Width, col, TalreLin.Geometry.Utilities.DrawUtility.AdaptMode.AdaptWidth);
		}

		public override void OnGUI()
		{
			float elapsed = Time.time - m_LastChangeTime;
			switch (m_State)
			{
			default:
				return;
			case State.Clic1Done:
				if (elapsed < 0.3f)
				{
					TalreLin.Geometry.Utilities.DrawUtility.DrawPoint(m_P1, (0.3f - elapsed) * 40f, Color.white, TalreLin.Geometry.Utilities.DrawUtility.AdaptMode.AdaptWidth);
				}
				else
				{
					DrawElt(m_P1, m_MousePosition, TalreLin.Geometry.Core.Elements.ElementBase.m_BaseWidth * 2f, new Color(1f, 0.2f, 0.2f, 0.6f));
				}
				break;
			case State.Clic2Done:
				if (elapsed < 0.3f)
				{
					TalreLin.Geometry.Utilities.DrawUtility.DrawPoint(m_P2, (0.3f - elapsed) * 40f, Color.white, TalreLin.Geometry.Utilities.DrawUtility.AdaptMode.AdaptWidth);
				}
				else
				{
					DrawElt(m_P1, m_P2, TalreLin.Geometry.Core.Elements.ElementBase.m_BaseWidth * 2f, new Color(1f, 0.2f, 0.2f, 0.6f));
				}
				break;
			}
		}
	}

	public class RlLineSegment : RlBase
	{
		public Vector2 P2;

		public RlLineSegment()
		{
			m_Name = "Segment";
		}

		public override void UpdateMouse()
		{
			base.UpdateMouse();
			P2 = m_MousePosition;
			if (!RuleManager.mouseController.m_DoEmit)
			{
				return;
			}
			switch (m_State)
			{
			case State.Started:
			{
				if (RuleManager.mouseController.m_CurrentEvt.m_Type != TalreLin.Geometry.Input.MouseController.Type.ClicUp && RuleManager.mouseController.m_CurrentEvt.m_Type != TalreLin.Geometry.Input.MouseController.Type.DragStart)
				{
					break;
				}
				TalreLin.Geometry.Core.Elements.ElementPoint startPoint = IsValidPnt(RuleManager.mouseController.m_CurrentEvt.m_StartRealPos, 60f);
				if (startPoint != null)
				{
					SetState(State.Clic1Done, startPoint);
				}
				break;
			}
			case State.Clic1Done:
			{
				if (RuleManager.mouseController.m_CurrentEvt.m_Type == TalreLin.Geometry.Input.MouseController.Type.ClicUp || RuleManager.mouseController.m_CurrentEvt.m_Type == TalreLin.Geometry.Input.MouseController.Type.DragEnd)
				{
					TalreLin.Geometry.Core.Elements.ElementPoint endPoint = IsValidPnt(RuleManager.mouseController.m_CurrentEvt.m_RealPos, 60f);
					if (endPoint != null)
					{
						// Releasing on the start point itself aborts the tool instead of building
						// a zero-length segment.
						if ((object)endPoint != m_LEltClicked[0])
						{
							SetState(State.JustFinished, endPoint);
							ExecuteRule(TalreLin.Geometry.Core.Levels.LevelController.instance.elementGraphManager, m_LEltClicked);
							P2 = endPoint.m_Pos;
						}
						else
						{
							Abort();
						}
					}
				}
				if (RuleManager.mouseController.m_CurrentEvt.m_Type == TalreLin.Geometry.Input.MouseController.Type.DragMove)
				{
					TalreLin.Geometry.Core.Elements.ElementPoint hoverPoint = IsValidPnt(RuleManager.mouseController.m_CurrentEvt.m_RealPos, 60f);
					// The comparison is by position, so a different point at the same place as the
					// start is also ignored for the preview.
					if (hoverPoint != null && hoverPoint.m_Pos != (m_LEltClicked[0] as TalreLin.Geometry.Core.Elements.ElementPoint).m_Pos)
					{
						P2 = hoverPoint.m_Pos;
					}
				}
				break;
			}
			}
		}

		public virtual void DrawElt(Vector2 _P1, Vector2 _P2, float _Width, Color col)
		{
			TalreLin.Geometry.Utilities.DrawUtility.DrawSegment(_P1, _P2, _Width, col, TalreLin.Geometry.Utilities.DrawUtility.AdaptMode.AdaptWidth);
		}

		public override void OnGUI()
		{
			float elapsed = Time.time - m_LastChangeTime;
			Vector2 startPos = default(Vector2);
			// m_LEltClicked is empty until the first point is chosen; startPos then stays at the
			// origin, but only the default branch runs and nothing is drawn.
			if (m_LEltClicked.Count > 0)
			{
				startPos = (m_LEltClicked[0] as TalreLin.Geometry.Core.Elements.ElementPoint).m_Pos;
			}
			switch (m_State)
			{
			default:
				return;
			case State.Clic1Done:
				if (elapsed < 0.3f)
				{
					TalreLin.Geometry.Utilities.DrawUtility.DrawPoint(startPos, (0.3f - elapsed) * 40f, Color.white, TalreLin.Geometry.Utilities.DrawUtility.AdaptMode.AdaptWidth);
				}
				else
				{
					DrawElt(startPos, P2, TalreLin.Geometry.Core.Elements.ElementBase.m_BaseWidth * 2f, new Color(1f, 0.2f, 0.2f, 0.6f));
				}
				break;
			case State.Clic2Done:
				if (elapsed < 0.3f)
				{
					TalreLin.Geometry.Utilities.DrawUtility.DrawPoint(P2, (0.3f - elapsed) * 40f, Color.white, TalreLin.Geometry.Utilities.DrawUtility.AdaptMode.AdaptWidth);
				}
				// Unlike Clic1Done, the finished segment is drawn under the shrinking flash
				// instead of waiting for it to end.
				DrawElt(startPos, P2, TalreLin.Geometry.Core.Elements.ElementBase.m_BaseWidth * 2f, new Color(1f, 0.2f, 0.2f, 0.6f));
				break;
			}
		}

		public override bool ExecuteRule(TalreLin.Geometry.Core.Elements.ElementGraphManager _graph, List<TalreLin.Geometry.Core.Elements.ElementBase> _lEltB)
		{
			if (_lEltB.Count == 2 && _lEltB[0] is TalreLin.Geometry.Core.Elements.ElementPoint && _lEltB[1] is TalreLin.Geometry.Core.Elements.ElementPoint)
			{
				if (m_LEltClicked == null)
				{
					m_LEltClicked = new List<TalreLin.Geometry.Core.Elements.ElementBase>();
				}
				if (m_LEltClicked != _lEltB)
				{
					m_LEltClicked.Clear();
					m_LEltClicked.AddRange(_lEltB);
				}
				TalreLin.Geometry.Core.Elements.ElementPoint elementPoint = (TalreLin.Geometry.Core.Elements.ElementPoint)_lEltB[0];
				TalreLin.Geometry.Core.Elements.ElementPoint elementPoint2 = (TalreLin.Geometry.Core.Elements.ElementPoint)_lEltB[1];
				TalreLin.Geometry.Core.Elements.ElementLineSegment eltA = new TalreLin.Geometry.Core.Elements.ElementLineSegment(elementPoint.m_Pos, elementPoint2.m_Pos, TalreLin.Geometry.Core.Elements.ElementBase.State.Constructed);
				_graph.AddElt(eltA, 0, null, true, true);
				return true;
			}
			return false;
		}
	}

	public class RlPoint : RlBase
	{
		public Vector2 m_PntPosition = Vector2.zero;

		public RlPoint()
		{
			m_Name = "Point";
		}

		public void UpdateSnap()
		{
			Vector2 snapedPos = TalreLin.Geometry.Core.Levels.LevelController.instance.snapManager.m_SnapedPos;
			// A zero snap position is read as no snap, so a snap exactly at the origin is ignored
			// and the raw mouse position is kept.
			if (snapedPos != Vector2.zero)
			{
				m_PntPosition = snapedPos;
			}
		}

		public override void UpdateMouse()
		{
			base.UpdateMouse();
			m_PntPosition = m_MousePosition;
			UpdateSnap();
			if (RuleManager.mouseController.m_DoEmit && m_State == State.Started && (RuleManager.mouseController.m_CurrentEvt.m_Type == TalreLin.Geometry.Input.MouseController.Type.ClicUp || RuleManager.mouseController.m_CurrentEvt.m_Type == TalreLin.Geometry.Input.MouseController.Type.DragStart))
			{
				// The point is placed where the press started, not at the current cursor, so a
				// drag start creates it where the player first touched.
				m_PntPosition = RuleManager.mouseController.m_CurrentEvt.m_StartRealPos;
				TalreLin.Geometry.Core.Elements.ElementPoint elementPoint = new TalreLin.Geometry.Core.Elements.ElementPoint(m_PntPosition, TalreLin.Geometry.Core.Elements.ElementBase.State.Starter);
				TalreLin.Geometry.Core.Actions.ActionPointZoom zoomAction = new TalreLin.Geometry.Core.Actions.ActionPointZoom(elementPoint, TalreLin.Geometry.Core.Actions.ActionPointZoom.FxType.Creation);
				TalreLin.Geometry.Core.Levels.LevelController.instance.actionManager.Add(zoomAction);
				TalreLin.Geometry.Core.Levels.LevelController.instance.elementGraphManager.AddElt(elementPoint, 0, null, true, true);
				// The state goes back to Started, so every further click adds another point.
				SetState(State.Started);
			}
		}

		public override void OnGUI()
		{
		}

		public override bool ExecuteRule(TalreLin.Geometry.Core.Elements.ElementGraphManager _graph, List<TalreLin.Geometry.Core.Elements.ElementBase> _lEltB)
		{
			if (_lEltB.Count != 1)
			{
				return false;
			}
			if (!(_lEltB[0] is TalreLin.Geometry.Core.Elements.ElementPoint))
			{
				return false;
			}
			if (m_LEltClicked == null)
			{
				m_LEltClicked = new List<TalreLin.Geometry.Core.Elements.ElementBase>();
			}
			m_LEltClicked.Clear();
			m_LEltClicked.AddRange(_lEltB);
			List<TalreLin.Geometry.Core.Elements.ElementPoint> lPoint = _graph.GetLPoint();
			for (int i = 0; i < lPoint.Count; i++)
			{
				// A point is refused when any existing point has exactly the same position, so
				// duplicates never enter the graph. The comparison uses Vector2 equality.
				if (lPoint[i].m_Pos == ((TalreLin.Geometry.Core.Elements.ElementPoint)_lEltB[0]).m_Pos)
				{
					return false;
				}
			}
			((TalreLin.Geometry.Core.Elements.ElementPoint)_lEltB[0]).SetMinimized(false);
			// The graph receives a clone, and the clicked element remains a separate object.
			_graph.AddElt(_lEltB[0].Clone(), 0, null, true, true);
			return true;
		}
	}

	public class RlPointMiddle : RlBase
	{
		public Vector2 P1;

		public Vector2 P2;

		public RlPointMiddle()
		{
			m_Name = "Middle";
		}

		public override void UpdateMouse()
		{
			base.UpdateMouse();
			Vector2 validPos = default(Vector2);
			P2 = m_MousePosition;
			if (RuleManager.mouseController.m_DoEmit)
			{
				switch (m_State)
				{
				case State.Started:
				{
					if (RuleManager.mouseController.m_CurrentEvt.m_Type != TalreLin.Geometry.Input.MouseController.Type.ClicUp && RuleManager.mouseController.m_CurrentEvt.m_Type != TalreLin.Geometry.Input.MouseController.Type.DragStart)
					{
						break;
					}
					TalreLin.Geometry.Core.Elements.ElementPoint startPoint = IsValidPnt(RuleManager.mouseController.m_CurrentEvt.m_StartRealPos, 60f);
					if (startPoint != null)
					{
						P1 = startPoint.m_Pos;
						SetState(State.Clic1Done, startPoint);
					}
					break;
				}
				case State.Clic1Done:
				{
					if (RuleManager.mouseController.m_CurrentEvt.m_Type == TalreLin.Geometry.Input.MouseController.Type.ClicUp || RuleManager.mouseController.m_CurrentEvt.m_Type == TalreLin.Geometry.Input.MouseController.Type.DragEnd)
					{
						TalreLin.Geometry.Core.Elements.ElementPoint endPoint = IsValidPnt(RuleManager.mouseController.m_CurrentEvt.m_RealPos, 60f);
						if (endPoint != null)
						{
							validPos = endPoint.m_Pos;
							// Releasing on a point at the same position as the first aborts the
							// tool, because a midpoint of one place is that place itself.
							if (validPos != P1)
							{
								P2 = validPos;
								SetState(State.JustFinished, endPoint);
								ExecuteRule(TalreLin.Geometry.Core.Levels.LevelController.instance.elementGraphManager, m_LEltClicked);
							}
							else
							{
								Abort();
							}
						}
					}
					if (RuleManager.mouseController.m_CurrentEvt.m_Type == TalreLin.Geometry.Input.MouseController.Type.DragMove && IsValidPnt(ref validPos, RuleManager.mouseController.m_CurrentEvt.m_RealPos, 60f) && !(validPos == P1))
					{
						P2 = validPos;
					}
					break;
				}
				}
			}
			// Clic2Done leaves after 0.3 seconds, the same length as the flash that OnGUI draws
			// for it.
			if (m_State == State.Clic2Done && Time.time > m_LastChangeTime + 0.3f)
			{
				SetState(State.Started);
			}
		}

		public override bool ExecuteRule(TalreLin.Geometry.Core.Elements.ElementGraphManager _graph, List<TalreLin.Geometry.Core.Elements.ElementBase> _lEltB)
		{
			if (_lEltB.Count == 2 && _lEltB[0] is TalreLin.Geometry.Core.Elements.ElementPoint && _lEltB[1] is TalreLin.Geometry.Core.Elements.ElementPoint)
			{
				TalreLin.Geometry.Core.Elements.ElementPoint elementPoint = (TalreLin.Geometry.Core.Elements.ElementPoint)_lEltB[0];
				TalreLin.Geometry.Core.Elements.ElementPoint elementPoint2 = (TalreLin.Geometry.Core.Elements.ElementPoint)_lEltB[1];
				TalreLin.Geometry.Core.Elements.ElementPoint eltA = new TalreLin.Geometry.Core.Elements.ElementPoint(TalreLin.Geometry.Core.Elements.ElementFunction.ComputeMiddle(elementPoint.m_Pos, elementPoint2.m_Pos), TalreLin.Geometry.Core.Elements.ElementBase.State.Constructed);
				_graph.AddElt(eltA, 0, null, true, true);
				return true;
			}
			return false;
		}

		public override void OnGUI()
		{
			float elapsed = Time.time - m_LastChangeTime;
			switch (m_State)
			{
			default:
				return;
			case State.Clic1Done:
				if (elapsed < 0.3f)
				{
					TalreLin.Geometry.Utilities.DrawUtility.DrawPoint(P1, (0.3f - elapsed) * 40f, Color.white, TalreLin.Geometry.Utilities.DrawUtility.AdaptMode.AdaptWidth);
				}
				else
				{
					// The preview midpoint follows the cursor until the second point is chosen.
					TalreLin.Geometry.Utilities.DrawUtility.DrawPoint(TalreLin.Geometry.Core.Elements.ElementFunction.ComputeMiddle(P1, P2), 8f, new Color(1f, 0.2f, 0.2f, 0.6f), TalreLin.Geometry.Utilities.DrawUtility.AdaptMode.AdaptWidth);
				}
				break;
			case State.Clic2Done:
				if (elapsed < 0.3f)
				{
					TalreLin.Geometry.Utilities.DrawUtility.DrawPoint(P2, (0.3f - elapsed) * 40f, Color.white, TalreLin.Geometry.Utilities.DrawUtility.AdaptMode.AdaptWidth);
				}
				TalreLin.Geometry.Utilities.DrawUtility.DrawPoint(TalreLin.Geometry.Core.Elements.ElementFunction.ComputeMiddle(P1, P2), 8f, new Color(1f, 0.2f, 0.2f, 0.6f), TalreLin.Geometry.Utilities.DrawUtility.AdaptMode.AdaptWidth);
				break;
			}
		}
	}

	public class RlQuadPara : RlQuadRect
	{
		public RlQuadPara()
		{
			m_Name = "Parallelogram";
		}

		protected override void ComputeTop(Vector2 _RefPos)
		{
			// The reference position is used directly as the third corner, with no right-angle
			// constraint, which is what lets this tool make parallelograms.
			m_P3 = _RefPos;
			Vector2 side = m_P3 - m_P2;
			// The fourth corner comes from moving P1 by the same vector that leads from P2 to P3.
			// For example, P1=(0,0), P2=(2,0), P3=(3,1) gives P4=(1,1).
			m_P4 = m_P1 + side;
		}
	}
}
