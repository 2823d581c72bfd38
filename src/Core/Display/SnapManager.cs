/*
 * Finds which level element the pointer is near and the point on it to snap to, using either
 * geometric distance through each element's Snap projection or the colour-hashed collision image.
 * Update runs every frame, locks the nearest element around the mouse and keeps the m_IsSelected
 * flags so that only the locked element is marked. The query methods share a pattern: gather the
 * candidates within a distance, apply the AcceptSnap rule and the type-name filters, then keep the
 * nearest. Cargo elements are handled apart, being matched by distance alone or asked for their
 * own candidates. Selection by the user (SelectElt/UnSelect) is tracked in elementSelected, apart
 * from the hover lock.
 */
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Core.Elements;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;
using TalreLin.Geometry.Utilities;
using GUIUtility = TalreLin.Geometry.Utilities.GUIUtility;
namespace TalreLin.Geometry.Core.Display
{
	public class SnapManager
	{
		public static float m_ColorSnapDist = 40f;

		public static float m_Dst = 50;

		public LevelController levelController;

		public ElementBase elementLocked = null;

		/// <summary>
		/// The element locked on the previous Update, used to clear its selection flag when the
		/// lock moves or is lost.
		/// </summary>
		ElementBase elementLockedPrec = null;

		public ElementBase elementSelected = null;

		public bool m_IsActive = true;	

		public Vector2 m_SnapedPos = Vector2.zero;

		/// <summary>
		/// Scratch list reused by GetSnapPos to avoid allocating every call.
		/// </summary>
		private readonly List<Vector2> m_LSnap = new List<Vector2>();

		public SnapManager(LevelController _inst)
		{
			levelController = _inst;
		}

		public void Update()
		{
			if (m_IsActive == false && elementLocked != null)
			{
				elementLocked.m_IsSelected = false;
				elementLocked = null;
			}

			// Locks the nearest non-target element within m_Dst of the pointer, or null when none
			// is close enough.
			elementLocked = GetSnapElt(levelController.mouseManager.m_CurrentEvt.m_RealPos, m_Dst, AcceptSnap.NoTarget);


			if (elementLocked != null)
			{
				// On the first lock only the new element is flagged; when the lock moves to
				// another element, the old one is unflagged first, so at most one hovered element
				// carries the flag.
				if (elementLockedPrec == null)
				{
					elementLockedPrec = elementLocked;
					elementLocked.m_IsSelected = true;
				}
				if (elementLockedPrec != null)
				{
					if (elementLocked != elementLockedPrec)
					{
						elementLockedPrec.m_IsSelected = false;

						elementLockedPrec = elementLocked;
						elementLocked.m_IsSelected = true;
					}
				}
				// The snap position is the pointer projected onto the locked element by its own
				// Snap method.
				m_SnapedPos = elementLocked.Snap(levelController.mouseManager.m_CurrentEvt.m_RealPos);
			}
			else
			{
				// Zero marks the absence of a snap, and Draw skips drawing in that case.
				m_SnapedPos = Vector2.zero;
				if (elementLockedPrec != null)
				{
					elementLockedPrec.m_IsSelected = false; elementLockedPrec = null;
				}
			}
		}

		public void Draw()
		{
			if (m_IsActive == false) return;
			if (elementLocked == null) return;

			DrawUtility.DrawPoint(m_SnapedPos, 5, Color.red, DrawUtility.AdaptMode.AdaptWidth);
		}


		Vector2 GetSnapPos(Vector2 _pos)
		{
			if (levelController == null || m_IsActive == false) return Vector2.zero;


			m_LSnap.Clear();
			m_SnapedPos = Vector2.zero;
			float distmax = m_Dst;

			for (int i = 0; i < levelController.elementGraphManager.GetEltCount(); i++)
			{
				m_LSnap.Add(levelController.elementGraphManager.GetElt(i).Snap(_pos));

				if (Vector2.Distance(m_LSnap[m_LSnap.Count - 1], _pos) < distmax)
				{
					distmax = Vector2.Distance(m_LSnap[m_LSnap.Count - 1], _pos);
					m_SnapedPos = m_LSnap[m_LSnap.Count - 1];

					if (elementLocked == null || elementLocked != levelController.elementGraphManager.GetElt(i))
					{
						if (elementLocked != null)
						{
							elementLockedPrec = elementLocked;
							elementLockedPrec.m_IsSelected = false;
						}
						elementLocked = levelController.elementGraphManager.GetElt(i);
						elementLocked.m_IsSelected = true;
					}
				}
			}


			if (elementLocked != null)
			{
				if ((_pos - m_SnapedPos).magnitude > m_Dst)
				{
					elementLockedPrec = elementLocked;
					elementLockedPrec.m_IsSelected = false;
					elementLocked = null;
				}
			}
			return Vector2.zero;
		}


		/// <summary>
		/// _IsMinimized is a three-way filter: a positive value keeps only minimized points, a
		/// negative value keeps only non-minimized ones, and 0 keeps both. Targets are skipped only
		/// under NoTarget, and a point must be strictly closer than _distance; among these the
		/// closest wins.
		/// </summary>
		public ElementPoint GetSnapPoint(Vector2 _pos, float _distance, AcceptSnap _AcceptSnap = AcceptSnap.NoTarget, int _IsMinimized = 0)
		{
			ElementPoint bestPoint = null;
			float distmax = _distance;

			var list = levelController.elementGraphManager.GetLPoint();

			for (int i = 0; i < list.Count; i++)
			{
				if (_IsMinimized <= 0 || list[i].IsMinimized())
				{
					if (_IsMinimized >= 0 || !list[i].IsMinimized())
					{
						if (_AcceptSnap != AcceptSnap.NoTarget || !list[i].IsTarget())
						{
							var dist = Vector2.Distance(_pos, list[i].Snap(_pos));
							if (dist < distmax)
							{
								bestPoint = list[i];
								distmax = dist;
							}
						}
					}
				}
			}

			return bestPoint;
		}


		/// <summary>
		/// Returns the nearest candidate that is none of: exactly an ElementPoint (subclasses still
		/// pass the GetType check), a line, a circle or a cargo element. Targets are included,
		/// since AcceptSnap.All is passed.
		/// </summary>
		public ElementBase GetSnapEltNoLine(Vector2 _pos, float _distance)
		{
			var elts = GetSnapLEltAllType(_pos, _distance, AcceptSnap.All);

			ElementBase snap = null;
			float cur_dist = 3000000f;
			for (int i = 0; i < elts.Count; i++)
			{
				if (elts[i].GetType() != typeof(ElementPoint)
					&& (!(elts[i] is ElementLineBase))
					&& (!(elts[i] is ElementCircle))
					&& (!(elts[i] is ElementCargoBase))
					)
				{
					var new_dist = Vector2.Distance(elts[i].Snap(_pos), _pos);
					if (new_dist < cur_dist)
					{
						cur_dist = new_dist;
						snap = elts[i];
					}
				}
			}

			return snap;
		}


		public ElementBase GetSnapElt(Vector2 _pos, float _distance, AcceptSnap _AcceptSnap, params string[] _Ltype)
		{
			var elts = GetSnapElements(_pos, _distance, _AcceptSnap, _Ltype);

			// The one-candidate case returns without measuring distance.
			if (elts.Count == 0)
				return null;

			if (elts.Count == 1)
				return elts[0];


			ElementBase snap = elts[0];
			float nearest_dist = Vector2.Distance(elts[0].Snap(_pos), _pos);

			for (int i = 1; i < elts.Count; i++)
			{
				// Strict comparison, so on equal distances the earliest element in the list wins.
				if (Vector2.Distance(elts[i].Snap(_pos), _pos) < nearest_dist)
				{
					nearest_dist = Vector2.Distance(elts[i].Snap(_pos), _pos);
					snap = elts[i];
				}
			}
		
			return snap;
		}


		public List<ElementBase> GetSnapElements(Vector2 _pos, float _distance, AcceptSnap _AcceptSnap, params string[] _Ltype)
		{
			// An empty params array becomes null, which the list overload treats as "no type
			// filter".
			return GetSnapElements(_pos, _distance, _AcceptSnap, _Ltype.Length > 0 ? _Ltype.ToList() : null);
		}

		public List<ElementBase> GetSnapLEltAllType(Vector2 _pos, float _distance, AcceptSnap _AcceptSnap = AcceptSnap.NoTarget)
		{
			List<ElementBase> lelt = new List<ElementBase>();

			// Cargo-derived elements are kept on distance alone, so the NoTarget rule is never
			// applied to them; all other elements skip targets under NoTarget. Distances here are
			// inclusive (<=).
			var list = levelController.elementGraphManager.GetFullElements(true);

			for (int i = 0; i < list.Count; i++)
			{
				if (list[i].GetType().IsSubclassOf(typeof(ElementCargoBase)))
				{
					if (Vector2.Distance(list[i].Snap(_pos), _pos) <= _distance)
					{
						lelt.Add(list[i]);
					}
				}
				else
				{
					if (_AcceptSnap == AcceptSnap.NoTarget && list[i].IsTarget())
						continue;
                    
                    if (Vector2.Distance(list[i].Snap(_pos), _pos) <= _distance)
						lelt.Add(list[i]);
				}
			}

			/// Refresh the elt length datas
			LevelController.GetEltLengthMgr().GetLEltFromPos(_pos, _distance, _AcceptSnap);

			return lelt;
		}


		public ElementBase GetSnapEltAllType(Vector2 _pos, float _distance, AcceptSnap _AcceptSnap = AcceptSnap.NoTarget, params string[] _Ltype)
		{
			var elts = GetSnapLEltAllType(_pos, _distance, _AcceptSnap);

			if (elts.Count == 0)
				return null;

			ElementBase snap = null;
			float nearest_distance = float.PositiveInfinity;

			for (int i = 0; i < elts.Count; i++)
			{
				var TypeName = elts[i].GetType().Name;

				// Type filtering compares the runtime class Name, without namespace, against
				// _Ltype.
				if (_Ltype == null || _Ltype.Length == 0 || _Ltype.Contains(TypeName))
				{
					if (_AcceptSnap == AcceptSnap.NoTarget && elts[i].IsTarget())
						continue;

					if (Vector2.Distance(elts[i].Snap(_pos), _pos) < nearest_distance)
					{
						nearest_distance = Vector2.Distance(elts[i].Snap(_pos), _pos);
						snap = elts[i];
					}
				}
			}

			return snap;
		}

		public List<ElementBase> GetSnapElements(Vector2 _pos, float _distance, AcceptSnap _AcceptSnap = AcceptSnap.NoTarget, List<string> _Ltype = null)
		{
			List<ElementBase> lelt = new List<ElementBase>();

			for (int i = 0; i < levelController.elementGraphManager.GetEltCount(); i++)
			{
				if (levelController.elementGraphManager.GetElt(i).GetType().IsSubclassOf(typeof(ElementCargoBase)))
				{
					// Cargo elements report their own candidates, with the distance, AcceptSnap
					// and type filters passed down, so the type check below applies only to
					// non-cargo elements.
					lelt.AddRange(((ElementCargoBase)(object)levelController.elementGraphManager.GetElt(i)).GetLEltFromPos(_pos, _distance, _AcceptSnap, _Ltype));
				}
				else
				{
					if (_Ltype != null && _Ltype.Count > 0 && !_Ltype.Contains(levelController.elementGraphManager.GetElt(i).GetType().Name))
						continue;

					if (_AcceptSnap == AcceptSnap.NoTarget && levelController.elementGraphManager.GetElt(i).IsTarget())
						continue;

					if (Vector2.Distance(levelController.elementGraphManager.GetElt(i).Snap(_pos), _pos) <= _distance)
						lelt.Add(levelController.elementGraphManager.GetElt(i));
				}
			}

			return lelt;
		}

		public List<ElementBase> GetSnapLEltLParams(Vector2 _pos, float _distance, AcceptSnap _AcceptSnap = AcceptSnap.NoTarget, params string[] _Ltype)
		{
			return GetSnapElements(_pos, _distance, _AcceptSnap, _Ltype.ToList());
		}

		/// <summary>
		/// Matches by exact runtime type plus IsSamePlace and returns the first hit, which lets a
		/// caller's copy of an element be resolved to the graph's own instance.
		/// </summary>
		public static ElementBase SelectElt_LL(ElementBase element, List<ElementBase> _LElt)
		{
			for (int i = 0; i < _LElt.Count; i++)
			{
				if (element.GetType() == _LElt[i].GetType() && element.IsSamePlace(_LElt[i]))
				{
					return _LElt[i];
				}
			}
			return null;
		}

		/// <summary>
		/// Moves the selection flag to the graph's matching element; if no match is found the
		/// current selection is left unchanged.
		/// </summary>
		public void SelectElt(ElementBase element)
		{
			ElementGraphManager elementGraphManager = levelController.elementGraphManager;
			ElementBase elt = null;
			elt = SelectElt_LL(element, elementGraphManager.GetFullElements(true));
			if (elt != null)
			{
				if (elementSelected != null) elementSelected.m_IsSelected = false;
				elt.m_IsSelected = true;
				elementSelected = elt;
			}
		}

		public void UnSelect()
		{
			if (elementSelected != null)
			{
				elementSelected.m_IsSelected = false;
				elementSelected = null;
			}
		}

		public ElementBase GetSnapEltFromColor(Vector2 _pos, float _distance, AcceptSnap _AcceptSnap = AcceptSnap.NoTarget, params string[] _Ltype)
		{
			return GetSnapEltFromColor(_pos, _distance, _Ltype.ToList(), _AcceptSnap);
		}

		public ElementBase GetSnapEltFromColor(Vector2 _pos, float _distance, List<string> _Ltype, AcceptSnap _AcceptSnap = AcceptSnap.NoTarget)
		{
			// Local variable that shadows the field, so this lookup leaves the hover lock
			// untouched.
			var elementLocked = (ElementBase)null;

			//ColorStuff
			Color col = Color.white;

			//get color
			col = levelController.elementGraphManager.elementColorCollisionManager.GetMouseCollisionColor(_pos);

			// The pointer's collision colour is mapped back to an element through its colour hash.
			List<ElementBase> t = levelController.elementGraphManager.GetFullElements(false);
			//get elt in color
			elementLocked = levelController.elementGraphManager.elementColorCollisionManager.GetEltFromHashColor(col, t);

			if (elementLocked != null && _Ltype != null && _Ltype.Count > 0 && !_Ltype.Contains(elementLocked.GetType().Name))
			{
				elementLocked = null;
			}

			if (elementLocked == null)
			{
				// Falls back to probing rings around _pos whose radius grows by one screen pixel's
				// worth (1/zoomFactor) up to _distance; with zoom 2 and _distance 3 the radii are
				// 0.5, 1.0 … 3.0, six rings.
				float colorsnapdist = 1.0f / GUIUtility.zoomFactor;

				while (colorsnapdist <= _distance && elementLocked == null)
				{
					col = GetCol(_pos, colorsnapdist, t, _Ltype);
					colorsnapdist += 1.0f / GUIUtility.zoomFactor;
					elementLocked = levelController.elementGraphManager.elementColorCollisionManager.GetEltFromHashColor(col, t);
				}
			}

			return elementLocked;
		}



		/// <summary>
		/// Samples the collision colour at polar offset (_angle, _radius) from _center.
		/// </summary>
		Color GetCol_LL(Vector2 _center, float _angle, float _radius)
		{
			Vector2 a = Vector2.zero;
			a.x = _center.x + (Mathf.Cos(_angle) * (_radius));
			a.y = _center.y + (Mathf.Sin(_angle) * (_radius));
			return levelController.elementGraphManager.elementColorCollisionManager.GetMouseCollisionColor(a);
		}

		/// <summary>
		/// Samples one ring and stops at the first colour that is not rejected. Black is always
		/// rejected, and when a type filter is given, any colour belonging to an element of another
		/// type is added to the rejected list so repeats are skipped without a new lookup. Returns
		/// black if every sample is rejected.
		/// </summary>
		Color GetCol(Vector2 _center, float _radius, List<ElementBase> t, List<string> _Ltype = null)
		{
			Color col = Color.white;
			float angle = 0;

			List<Color> col0List = new List<Color>();
			col0List.Add(Color.black);

			bool b = false;

			do
			{
				col = GetCol_LL(_center, angle, _radius);
				// Steps of 4π/64 = π/16 with the 2π bound give at most 32 samples per ring, at
				// angles 0 to 31π/16.
				angle += (4 * Mathf.PI) / 64;
				b = col0List.Contains(col);

				if (b)
				{
					col = Color.black;
				}

				if (!b && _Ltype != null && _Ltype.Count > 0)
                {
					var elt = levelController.elementGraphManager.elementColorCollisionManager.GetEltFromHashColor(col, t);

					if (elt != null && !_Ltype.Contains(elt.GetType().Name))
                    {
						var tmp_col = col;
						col0List.Add(tmp_col);
						b = true;
						col = Color.black;
					}

				}


			} while (b && angle < (2 * Mathf.PI));

			return col;
		}

		public enum AcceptSnap
		{
			All,
			NoTarget,
			OnlyTarget
		}

	}
}
