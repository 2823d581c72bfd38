/*
 * Abstract container element that holds a list of points and a list of sub-elements in which null
 * slots stand for gaps. Copying appends the source's points and clones of its sub-elements.
 * Counting, listing and drawing skip the null slots. ContainElt reads those gaps to decide whether
 * a line between two stored points is covered, while TestTargetOnNewElt and FindIfEltAlreadyExist
 * compare a new element against the stored sub-elements. GetCargot builds a line container from a
 * line element, and most other members are empty hooks for subclasses.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TalreLin.Geometry.Display;
using TalreLin.Geometry.Json;
using TalreLin.Geometry.Core.Display;
using TalreLin.Geometry.Debugging;

using System.Linq;

namespace TalreLin.Geometry.Core.Elements
{
    /// <summary>
    /// Element qui peut contenir d'autre element (class abstraite)
    /// </summary>
	public abstract class ElementCargoBase : ElementBase
	{
        /// <summary>
        /// Copy adds the same point objects as the source, not copies of them; ContainElt relies on
        /// their index positions.
        /// </summary>
        public List<ElementPoint> m_LPont = new List<ElementPoint>();

        /// <summary>
        /// Copy keeps null slots at their index, and ContainElt reads those positions.
        /// </summary>
        protected List<ElementBase>  m_LSubElt = new List<ElementBase>();
        protected int m_IDCount = 0;

        /// <summary>
        /// Leaves this element unchanged when the source is not a container. Both lists are
        /// appended to rather than replaced, and this override does not copy the ElementBase
        /// fields.
        /// </summary>
        public override void Copy(ElementBase _Src)
        {
            if (!(_Src is ElementCargoBase))
            {
                Debug.Log("ElementCargoBase.Copy : Wrong type of src");
                return;
            }

            ElementCargoBase src = (ElementCargoBase)_Src;
            m_LPont.AddRange(src.m_LPont);
            for (int ii = 0; ii < src.m_LSubElt.Count; ++ii)
            {
                // Null slots are copied as null so each sub-element keeps its index.
                if (src.m_LSubElt[ii] == null)
                    m_LSubElt.Add(null);
                else
                    m_LSubElt.Add(src.m_LSubElt[ii].Clone());
            }
        }

        /// <summary>
        /// Casts, or throws when the object is not a T.
        /// </summary>
        T Encode<T>(System.Object _obj)
        {
            if (_obj is T)
                return ((T)_obj);
            throw new System.Exception("Obj is not : " + typeof(T));
        }

        /// <summary>
        /// Returns the non-null sub-elements that are a T, in slot order.
        /// </summary>
        public List<T>  GetLSubExistingElt<T>()
        {
            List<T> LRes = new List<T>();

            for (int i = 0; i < m_LSubElt.Count; ++i)
            {
                if (m_LSubElt[i] != null && m_LSubElt[i] is T)
                    LRes.Add(Encode<T>(m_LSubElt[i]));
            }

            return(LRes);
        }

		public virtual bool AddElt(ElementBase element) { return(false); }
        public virtual void ComputeSubElts() { }

        /// <summary>
        /// Appends rather than replaces, so several containers can fill one list.
        /// </summary>
        public virtual void AddToListExistingSubElt(ref List<ElementBase> _List)
        {
            for (int i = 0 ; i < m_LSubElt.Count ; ++i)
            {
                if (m_LSubElt[i] != null)
                    _List.Add(m_LSubElt[i]);
            }
        }

        public virtual List <ElementBase> GetLExistingSubElt()
        {
            List <ElementBase> La = new List<ElementBase>();
            for (int i = 0 ; i < m_LSubElt.Count ; ++i)
            {
                if (m_LSubElt[i] != null)
                    La.Add(m_LSubElt[i]);
            }
            return (La);
        }

        /// <summary>
        /// Counts filled slots only, so the result can be smaller than the number of slots.
        /// </summary>
        public int GetNbSubElt()
        {
            int _res = 0;

            for (int i = 0 ; i < m_LSubElt.Count ; ++i)
            {
                if (m_LSubElt[i] != null)
                    ++_res;
            }

            return (_res);
        }
		public virtual bool TestTargetOnNewElt() { return(false); }
        public virtual ElementBase GetEltByID(string _ID) { return (null); }

        /// <summary>
        /// Draws only the non-null sub-elements. ElementBase.Draw is not called, so the container's
        /// own skin state and time stamp are not updated.
        /// </summary>
        public override void Draw()
        {
            for (int i = 0 ; i < m_LSubElt.Count ; ++i)
            {
                if(m_LSubElt[i] != null)
                    m_LSubElt[i].Draw();
            }
        }

        public virtual bool RemoveElt(ElementBase element) { return (false); }

        protected int FindPntInList (ElementPoint _ELP)
        {
            return (FindPntInList(_ELP.m_Pos));
        }
        /// <summary>
        /// Returns the index of the first stored point that ElementFunction.IsSamePlace matches
        /// with _P, or -1.
        /// </summary>
        protected int FindPntInList (Vector2 _P)
        {
            for (int i = 0 ; i < m_LPont.Count ; ++i)
            {
                if (ElementFunction.IsSamePlace(_P, m_LPont[i].m_Pos))
                {
                    return (i);
                }
            }
            return (-1);
        }

        /// <summary>
        /// A point is contained when any stored point is at its place; the exact type check means
        /// subclasses of ElementPoint do not take this branch. A line is contained when both ends
        /// match stored points and no null slot lies in the half-open range between their indices:
        /// ends at points 1 and 3 need slots 1 and 2 filled. Other types are never contained.
        /// </summary>
        public virtual bool ContainElt(ElementBase element)
        {
            if (element.GetType() == typeof(ElementPoint))
            {
                for (int i = 0 ; i < m_LPont.Count ; ++i)
                {
                    if (element.IsSamePlace(m_LPont[i]))
                        return (true);
                }
            }
            else if (element is ElementLineBase)
            {
                int pos1 = -1;
                int pos2 = -1;
                // If several points match one end, the last matching index is kept.
                for (int i = 0 ; i < m_LPont.Count ; ++i)
                {
                    if (ElementFunction.IsSamePlace(m_LPont[i].m_Pos, ((ElementLineBase)element).m_P1))
                        pos1 = i;
                    if (ElementFunction.IsSamePlace(m_LPont[i].m_Pos, ((ElementLineBase)element).m_P2))
                        pos2 = i;
                }
                if (pos1 == -1 || pos2 == -1)
                    return (false);
                for (int i = 0 ; i < m_LSubElt.Count ; ++i)
                {
                    if (m_LSubElt[i] == null && i >= pos1 && i < pos2)
                        return (false);
                    if (m_LSubElt[i] == null && i >= pos2 && i < pos1)
                        return (false);
                }
                return (true);
            }
            return (false);
        }

        /// <summary>
        /// Matches by exact type name, so only these three line types are accepted; any other type
        /// is logged and gives null.
        /// </summary>
        public static ElementCargoBase GetCargot (ElementBase element)
        {
            ElementCargoBase _newElt = null;
            string _name = element.GetType().Name;

            if (_name == "ElementLine" || _name == "ElementLineHalf" || _name == "ElementLineSegment")
            {
                _newElt = new ElementCargoLine(((ElementLineBase)element).m_P1, ((ElementLineBase)element).m_P2);
            }
            else {
                Debug.Log(_name + " : type non pris en charge par les cargots");
            }

            return (_newElt);

        }
        /// <summary>
        /// Rejects targets and anything not strictly derived from ElementLineBase. Every target
        /// sub-element at the same place as the new line, or for which LineIncludeLine returns 1,
        /// becomes TargetComplete. Returns true if at least one was changed.
        /// </summary>
        public virtual bool TestTargetOnNewElt(ElementBase element)
        {
            bool test = false;
            
            if (element.IsTarget() || element.GetType().IsSubclassOf(typeof(ElementLineBase)) == false)
                return (false);

            for (int i = 0 ; i < m_LSubElt.Count ; ++i)
            {
                if (m_LSubElt[i] != null && m_LSubElt[i].IsTarget())
                {
                    if (m_LSubElt[i].IsSamePlace(element) || ElementFunction.LineIncludeLine((ElementLineBase)element, ((ElementLineBase)m_LSubElt[i])) == 1)
                    {
                        m_LSubElt[i].SetState(State.TargetComplete, true);
                        test = true;
                    }
                }
            }

            return (test);
        }

        /// <summary>
        /// Only sub-elements of exactly the same runtime type are compared. With NoTarget and a
        /// target as input every candidate is skipped, so the result is false.
        /// </summary>
        public virtual bool FindIfEltAlreadyExist (ElementBase element, SnapManager.AcceptSnap _AcceptedState = SnapManager.AcceptSnap.All)
        {
             for (int iElt = 0 ; iElt < m_LSubElt.Count ; ++iElt)
            {
                {
                    if (m_LSubElt[iElt] != null && m_LSubElt[iElt].GetType() == element.GetType())
                    {
                        if (_AcceptedState == SnapManager.AcceptSnap.NoTarget && element.IsTarget())
                            continue;
                        if (element.IsSamePlace(m_LSubElt[iElt]))
                            return (true);
                    }
                }
            }
            return (false);
        }

        public virtual List<ElementBase> ComputeEltToDraw_LL()
        {
            return(null);
        }

		public virtual bool EltOwnToMe (ElementBase element) { return(false);}

        public virtual List<ElementBase> GetLEltFromPos(Vector2 _pos, float _distance, SnapManager.AcceptSnap _AcceptSnap = SnapManager.AcceptSnap.NoTarget, List<string> _Ltype = null)
        {
            return (null);
        }

        /// <summary>
        /// GetPoint does no range check of its own; an index outside m_LPont throws from the list.
        /// </summary>
        public virtual int GetNbPoint() { return (m_LPont.Count); }
        public virtual ElementPoint GetPoint(int _which) { return (m_LPont[_which]);}
	}

}
