/*
 * Models an unbounded straight line as a support line clipped at plus and minus WorldEnd, together
 * with the points lying on it and the segments drawn between them. m_LPont keeps points sorted by
 * distance from m_LineSupport.m_P1, with the two clipped ends first and last. m_LSubElt has one
 * slot per gap: slot i is either null or a segment from point i to point i+1, so the point count
 * is expected to be the slot count plus one, and VerifyCargo logs when it is not. Adding a point
 * splits the slot it falls in, while adding a segment, half-line or whole line fills the slots
 * between its end points found by FindTwoPointInterval. Loading runs in two passes: Deserialize
 * rebuilds the bare line and buffers the sub-elements, and DeserializeSecondPass feeds them back
 * through AddElt.
 */
using System.Collections.Generic;
using UnityEngine;
using TalreLin.Geometry.Core.Display;
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Json;
using TalreLin.Geometry.Skins;
using TalreLin.Geometry.Utilities;

namespace TalreLin.Geometry.Core.Elements
{
    //===========================================================================================ElementCargoLine
    //====================================================
    public class ElementCargoLine : ElementCargoBase
    {
        /// <summary>
        /// When set, GetData writes the sub-element list buffered at load time instead of the live
        /// slots.
        /// </summary>
        public static bool m_PatchForLevelConversion = false;
        /// <summary>
        /// Half-size of the square the support line is clipped to; only lines built after a change
        /// use the new value.
        /// </summary>
        public static float WorldEnd = 2000f;
        protected ElementLine m_LineSupport;
        /// <summary>
        /// Sub-elements read by Deserialize, kept here until DeserializeSecondPass can add them
        /// once the graph exists.
        /// </summary>
        protected List<ElementBase> m_LSubEltForDeserialize = new List<ElementBase>();
        /// <summary>
        /// Length elements read from "m_LEltLength"; they are handed to the graph in the second
        /// pass and then cleared.
        /// </summary>
        protected List<ElementBase> m_LOldLengthFOrDeserialize = new List<ElementBase>();

        public ElementCargoLine()
        {
        }

        public ElementCargoLine(Vector2 _pt1, Vector2 _pt2)
        {
            InitCargoLine(_pt1, _pt2);
        }
        /// <summary>
        /// Matches with Unity's approximate Vector2 equality, and the two clipped end points are
        /// included in the search.
        /// </summary>
        public bool ContainPnt(Vector2 _pos)
        {
            for (int i = 0; i < m_LPont.Count; i++)
            {
                if (m_LPont[i].m_Pos == _pos)
                {
                    return true;
                }
            }
            return false;
        }
        public ElementLine GetLineSupport()
        {
            return m_LineSupport;
        }

        //===========================================================================
        public override void Copy(ElementBase _Src)
        {
            // A source of another type is logged and ignored, so this element is left unchanged.
            if (!(_Src is ElementCargoLine))
            {
                Debug.Log("ElementCargoLine.Copy : Wrong type of src");
                return;
            }

            VerifyCargo();
            base.Copy(_Src);
            VerifyCargo();
            ElementCargoLine SrcCargo = (_Src as ElementCargoLine);

            // Nulls are copied as nulls so the buffered list keeps the same slot positions as the
            // source.
            for (int i = 0; i < SrcCargo.m_LSubEltForDeserialize.Count; i++)
            {
                if (SrcCargo.m_LSubEltForDeserialize[i] == null)
                {
                    m_LSubEltForDeserialize.Add(null);
                }
                else
                {
                    m_LSubEltForDeserialize.Add(SrcCargo.m_LSubEltForDeserialize[i].Clone());
                }
            }

            for (int i = 0; i < SrcCargo.m_LOldLengthFOrDeserialize.Count; i++)
            {
                m_LOldLengthFOrDeserialize.Add(SrcCargo.m_LOldLengthFOrDeserialize[i].Clone());
            }

            // The support line is cloned rather than shared, so moving one copy's line cannot move
            // the other's.
            m_LineSupport = (SrcCargo.m_LineSupport.Clone() as ElementLine);
            VerifyCargo();
        }

        public bool ArePara(ElementCargoLine _cargoL)
        {
            if (_cargoL == null)
            {
                return false;
            }
            return ElementFunction.AreLinesParallel(m_LineSupport, _cargoL.m_LineSupport);
        }

        /// <summary>
        /// Resets the line to its bare state: two clipped end points and a single empty slot
        /// between them, which satisfies the points = slots + 1 rule.
        /// </summary>
        private void InitCargoLine(Vector2 _pt1, Vector2 _pt2)
        {
            Vector2 v1;
            Vector2 v2;
            // The end points come out as the crossings of the line through _pt1 and _pt2 with the
            // world border, not the inputs themselves.
            DefineTheTwoEtremePoints(out v1, out v2, _pt1, _pt2);
            m_LineSupport = new ElementLine(v1, v2, State.Constructed);

            m_LPont.Clear();
            m_LPont.Add(new ElementPoint(v1, State.Constructed));
            m_LPont.Add(new ElementPoint(v2, State.Constructed));

            m_LSubElt.Clear();
            m_LSubElt.Add(null);
        }

        public Vector2 GetDirection()
        {
            // Evaluated at m_P1, the clipped end at -WorldEnd.
            return m_LineSupport.GetDirection(m_LineSupport.m_P1);
        }

        private void DefineTheTwoEtremePoints(out Vector2 _dst1, out Vector2 _dst2, Vector2 _src1, Vector2 _src2)
        {
            // The inputs are put in a fixed order first, so the same two points given in either
            // order produce the same support line.
            if (ElementFunction.ComparePosition(_src1, _src2) >= 0)
            {
                DefineTheTwoEtremePoints_LL(out _dst1, out _dst2, _src1, _src2);
            }
            else
            {
                DefineTheTwoEtremePoints_LL(out _dst1, out _dst2, _src2, _src1);
            }
        }

        /// <summary>
        /// Extends the line through _src1 and _src2 to the border along its dominant axis; _dst1
        /// always takes the -WorldEnd side. Example with _src1 (0,10), _src2 (4,12): VDir is (4,2),
        /// mostly horizontal, so _dst2 = (2000, 10 + 2000*2/4) = (2000,1010) and _dst1 = (-2000, 10
        /// - 1000) = (-2000,-990).
        /// </summary>
        private void DefineTheTwoEtremePoints_LL(out Vector2 _dst1, out Vector2 _dst2, Vector2 _src1, Vector2 _src2)
        {
            Vector2 VDir = (_src2 - _src1);

            if (VDir.x == VDir.y && VDir.x == 0)
            {
                Debug.Log("Creation de CargoLine Nulle");
            }
            // Dividing by the larger component keeps the slope at or below 1 in magnitude; an
            // exact diagonal such as VDir (1,1) takes the vertical branch and gives (2000,2000)
            // and (-2000,-2000).
            if (Mathf.Abs(VDir.x) > Mathf.Abs(VDir.y))
            {
                _dst2 = new Vector2(WorldEnd, _src1.y + (WorldEnd - _src1.x) * VDir.y / VDir.x);
                _dst1 = new Vector2(-WorldEnd, _src1.y + (-WorldEnd - _src1.x) * VDir.y / VDir.x);
            }
            else
            {
                _dst2 = new Vector2(_src1.x + (WorldEnd - _src1.y) * VDir.x / VDir.y, WorldEnd);
                _dst1 = new Vector2(_src1.x + (-WorldEnd - _src1.y) * VDir.x / VDir.y, -WorldEnd);
            }

        }

        public Vector2 GetExtremPnt1()
        {
            return m_LineSupport.m_P1;
        }
        public Vector2 GetExtremPnt2()
        {
            return m_LineSupport.m_P2;
        }


        /// <summary>
        /// Sort key for m_LPont: distance from the -WorldEnd end, so larger values sit further
        /// along the line.
        /// </summary>
        private float ComputePointOrder(Vector2 _src)
        {
            return Vector2.Distance(_src, m_LineSupport.m_P1);
        }

        /// <summary>
        /// Collects the distinct non-null sub-elements that have an end exactly at the point's
        /// position; every non-null slot is treated as an ElementLineBase.
        /// </summary>
        public List<ElementBase> GetSegFromPont(ElementPoint _pnt)
        {
            List<ElementBase> _LSeg = new List<ElementBase>();
            for (int i = 0; i < m_LSubElt.Count; i++)
            {
                if (m_LSubElt[i] != null)
                {
                    if ((m_LSubElt[i] as ElementLineBase).m_P1 == _pnt.m_Pos || (m_LSubElt[i] as ElementLineBase).m_P2 == _pnt.m_Pos)
                    {
                        if (!_LSeg.Contains(m_LSubElt[i]))
                        {
                            _LSeg.Add(m_LSubElt[i]);
                        }
                    }

                }
            }
            return _LSeg;
        }

        /// <summary>
        /// Returns an empty list unless the position is one of the stored points.
        /// </summary>
        public List<ElementBase> GetSegFromPont(Vector2 _pnt)
        {
            List<ElementBase> _LSeg = new List<ElementBase>();
            for (int i = 0; i < m_LPont.Count; i++)
            {
                if (_pnt == m_LPont[i].m_Pos)
                {
                    _LSeg = GetSegFromPont(m_LPont[i]);
                    break;
                }
            }
            return _LSeg;
        }


        /// <summary>
        /// Counts the end slots that are occupied, for example 2 for [seg, null, seg]; the end
        /// slots run out to the world border.
        /// </summary>
        public int GetNbHalfLine()
        {
            if (m_LSubElt.Count < 2)
            {
                return 0;
            }
            return 0 + ((m_LSubElt[0] == null) ? 0 : 1) + ((m_LSubElt[m_LSubElt.Count - 1] == null) ? 0 : 1);
        }
        //===========================================================================
        public override void Draw()
        {
            for (int i = 0; i < m_LSubElt.Count; i++)
            {
                if (m_LSubElt[i] != null)
                {
                    m_LSubElt[i].Draw();
                }
            }
        }
        private void DrawMacaron()
        {
        }

        /// <summary>
        /// True only when both end slots are filled and no slot between them is empty, meaning the
        /// whole line is covered.
        /// </summary>
        private bool CanShowMacaron()
        {
            if (GetNbHalfLine() == 2)
            {
                for (int i = 0; i < m_LSubElt.Count; i++)
                {
                    if (m_LSubElt[i] == null)
                    {
                        return false;
                    }
                }
                return true;
            }
            return false;
        }
        public override Vector2 Snap(Vector2 _pos)
        {
            return m_LineSupport.Snap(_pos);
        }
        //===========================================================================
        public override string ToString()
        {
            int nbSeg = 0;
            int nbHalfLine = 0;
            for (int i = 0; i < m_LSubElt.Count; i++)
            {
                if (m_LSubElt[i] != null)
                {
                    // Exact type tests, so subclasses of these two types are counted in neither
                    // total.
                    if (m_LSubElt[i].GetType() == typeof(ElementLineHalf))
                    {
                        nbHalfLine++;
                    }
                    else if (m_LSubElt[i].GetType() == typeof(ElementLineSegment))
                    {
                        nbSeg++;
                    }
                }
            }
            string segS = "Seg :" + nbSeg.ToString() + " ";
            string halfS = "Half :" + nbHalfLine.ToString() + " ";
            string pntS = "Pnt :" + m_LPont.Count.ToString() + " ";
            string res = "";
            res += "Cargot :" + m_ID + " || " + pntS + segS + halfS + "\n";

            for (int i = 0; i < m_LSubElt.Count; i++)
            {
                if (m_LSubElt[i] != null)
                {
                    res += m_LSubElt[i] + "\n";
                }
            }
            for (int i = 0; i < m_LPont.Count; i++)
            {
                res += m_LPont[i] + " " + m_LPont[i].m_ID + "\n";
            }
            return res;
        }

        public override bool IsSamePlace(ElementBase _Src)
        {
            // Exact type comparison, so only another ElementCargoLine can share a place with this
            // one.
            if (_Src.GetType() == typeof(ElementCargoLine))
            {
                return ElementFunction.AreLinesSame(m_LineSupport, (_Src as ElementCargoLine).m_LineSupport);
            }
            return false;
        }

        public override bool DoTouch(Vector2 _P, float _Dist)
        {
            for (int i = 0; i < m_LSubElt.Count; i++)
            {
                // Target sub-elements are skipped, so they cannot be picked by touch.
                if (m_LSubElt[i] != null && !m_LSubElt[i].IsTarget())
                {
                    ElementLineBase eLB = m_LSubElt[i] as ElementLineBase;
                    if (ElementFunction.LineTouchPnt(_P, eLB.m_P1, eLB.m_P2, _Dist))
                    {
                        // The second test also requires the position to fall within the segment's
                        // own span, not just near the infinite line through it.
                        if (ElementFunction.PntIsInsideSegmentSector(_P, eLB.m_P1, eLB.m_P2))
                        {
                            return true;
                        }
                    }

                }
            }
            return false;

        }

        public override ElementBase Clone()
        {
            ElementCargoLine _littleE = new ElementCargoLine();
            _littleE.Copy(this);
            return _littleE;
        }

        public override bool EltOwnToMe(ElementBase element)
        {
            // IsSubclassOf excludes ElementLineBase itself, so only its derived types can belong.
            if (!element.GetType().IsSubclassOf(typeof(ElementLineBase)))
            {
                return false;
            }
            // A whole line belongs only if it is the same line; shorter kinds belong if they lie
            // on the support line.
            if (element.GetType() == typeof(ElementLine))
            {
                return m_LineSupport.IsSamePlace(element);
            }
            else
            {
                if (ElementFunction.LineIncludeLine(m_LineSupport, element as ElementLineBase) != IntersectionState.NotIntersection)
                {
                    return true;
                }
            }
            return false;
        }

        public override List<ElementBase> GetLEltFromPos(Vector2 _pos, float _distance, SnapManager.AcceptSnap _AcceptSnap = SnapManager.AcceptSnap.NoTarget, List<string> _Ltype = null)
        {
            List<ElementBase> _LElements = new List<ElementBase>();
            foreach (ElementBase element in m_LSubElt)
            {
                if (element != null)
                {
                    // A null or empty type list means every type is accepted; names are compared
                    // with the short class name.
                    if (_Ltype != null && _Ltype.Count > 0)
                    {
                        if (!_Ltype.Contains(element.GetType().Name))
                        {
                            continue;
                        }
                    }
                    if (!(_AcceptSnap == SnapManager.AcceptSnap.NoTarget && element.IsTarget()))
                    {
                        ElementLineBase eLB = element as ElementLineBase;
                        if (ElementFunction.LineTouchPnt(_pos, eLB.m_P1, eLB.m_P2, _distance) && ElementFunction.PntIsInsideSegmentSector(_pos, eLB.m_P1, eLB.m_P2))
                        {
                            _LElements.Add(element);
                        }
                    }

                }
            }
            return _LElements;
        }

        //===========================================================================
        public override int GetNbPoint()
        {
            return (m_LPont.Count - 2);
        }
        //===========================================================================
        public override ElementPoint GetPoint(int _which)
        {
            return m_LPont[_which + 1];
        }

        public bool AreAtSamePlace(ElementLength _EL, ElementLineSegment _ES)
        {
            return ElementFunction.AreTwoVectorAtSamePlace(_EL.m_P1, _EL.m_P2, _ES.m_P1, _ES.m_P2);
        }
        //===========================================================================
        public bool ContainsPnt(Vector2 _Pnt)
        {
            return FindPntInList(_Pnt) != -1;
        }

        //===========================	
        public bool ContainsSegment(Vector2 _P1, Vector2 _P2)
        {
            int _Index1 = FindPntInList(_P1);
            int _Index2 = FindPntInList(_P2);
            if (_Index1 == -1 || _Index2 == -1)
            {
                return false;
            }
            if (_Index2 < _Index1)
            {
                int _t = _Index1;
                _Index1 = _Index2;
                _Index2 = _t;
            }
            for (int i = _Index1; i < _Index2; i++)
            {
                if (m_LSubElt[i] == null) return false;
            }
            return true;
        }
        //===========================================================================
        public override bool AddElt(ElementBase element)
        {
            if (element is ElementPoint)
            {
                return AddEltPnt((ElementPoint)element);
            }
            else if (element is ElementLineBase)
            {
                return AddEltLineBase((ElementLineBase)element);
            }
            return false;
        }

        //===========================================================================
        public override bool RemoveElt(ElementBase element)
        {
            if (element is ElementPoint)
            {
                return RemoveEltPnt((ElementPoint)element);
            }
            else if (element is ElementLineBase)
            {
                return RemoveEltLineBase((ElementLineBase)element);
            }
            return false;
        }

        //===========================================================================

        public List<ElementLineBase> GetLSubSegFromSeg(ElementLineBase _seg)
        {
            List<ElementLineBase> _Lres = new List<ElementLineBase>();
            int _Index1;
            int _Index2;
            bool _MustInvert;

            if (!FindTwoPointInterval(out _Index1, out _Index2, out _MustInvert, _seg))
            {
                return _Lres;
            }

            for (int i = _Index1; i < _Index2; i++)
            {
                if (m_LSubElt[i] != null)
                {
                    _Lres.Add(m_LSubElt[i] as ElementLineBase);
                }
            }
            return _Lres;
        }

        private bool AddEltPnt(ElementPoint _EP)
        {
            VerifyCargo();
            // An already contained point counts as added.
            if (ContainElt(_EP))
            {
                return true;
            }
            if (!ElementFunction.LineTouchPnt(_EP.m_Pos, m_LineSupport))
            {
                return false;
            }
            // The point is inserted before the first stored point that lies further along, which
            // keeps m_LPont sorted.
            float _PointOrder = ComputePointOrder(_EP.m_Pos);
            int Index = -1;
            for (int i = 0; i < m_LPont.Count; i++)
            {
                if (ComputePointOrder(m_LPont[i].m_Pos) > _PointOrder)
                {
                    m_LPont.Insert(i, _EP);
                    Index = i;
                    break;
                }
            }
            // No stored point lies further along, for example a point beyond the +WorldEnd end, so
            // nothing is inserted.
            if (Index == -1)
            {
                return false;
            }
            if (Index == 0 || Index == m_LPont.Count - 1)
            {
                Debug.Log("Position nulle in EltCargoLine.AddEltPnt");
            }
            // Slot Index-1 is the gap the new point fell into, running from point Index-1 to the
            // old point Index.
            int IndexSubEl = Index - 1;
            if (m_LSubElt[IndexSubEl] == null)
            {
                // An empty gap becomes two empty gaps, restoring points = slots + 1.
                m_LSubElt.Insert(IndexSubEl, null);
                VerifyCargo();
            }
            else
            {// some element is in
                if (m_LSubElt.Count == 1)
                {
                    Debug.Log("Empty line not null in EltCargoLine.AddEltPnt");
                    VerifyCargo();
                }
                else
                {
                    ElementLineSegment _segToSplit = (ElementLineSegment)m_LSubElt[IndexSubEl];
                    ElementLineSegment _TheOneAdded = (ElementLineSegment)_segToSplit.Clone();
                    _TheOneAdded.m_P2 = _EP.m_Pos;

                    // m_IDCount is incremented on every new sub-element, so IDs within this line
                    // stay distinct.
                    _TheOneAdded.SetID(m_ID + ":" + _TheOneAdded.GetType() + m_IDCount++);

                    _segToSplit.m_P1 = _EP.m_Pos;
                    m_LSubElt.Insert(IndexSubEl, _TheOneAdded); // ajout de SubElt identique
                    VerifyCargo();

                    // Every segment's skin is flagged so widths are recomputed after the split.
                    for (int i = 0; i < m_LSubElt.Count; i++)
                    {
                        if (m_LSubElt[i] != null)
                        {
                            (m_LSubElt[i].m_SkinBase as SkinLineBase).m_WidthHasChanged = true;
                        }
                    }
                }
            }
            VerifyCargo();
            return true;
        }



        private bool RemoveEltPnt(ElementPoint _EP)
        {
            int _Index = FindPntInList(_EP.m_Pos);
            if (_Index == -1)
            {
                return false;
            }

            m_LPont.RemoveAt(_Index);

            // The removed point's neighbors: el1 ended at it and el2 started at it.
            ElementLineBase el1 = (m_LSubElt[_Index - 1] as ElementLineBase);
            ElementLineBase el2 = (m_LSubElt[_Index] as ElementLineBase);

            // When a neighbor is empty or at most three points remain, every slot is emptied and
            // its skin destroyed, and then one slot is dropped to keep points = slots + 1.
            if (el1 == null || el2 == null || m_LPont.Count <= 3)
            {
                for (int i = 0; i < m_LSubElt.Count; i++)
                {
                    if (m_LSubElt[i] != null)
                    {
                        m_LSubElt[i].DestroySkin();
                    }
                    m_LSubElt[i] = null;
                }
                m_LSubElt.RemoveAt(_Index);
                VerifyCargo();
                return true;
            }
            else
            {
                // It contains two elements
                el2.m_P1 = el1.m_P1;
                el2.m_TimeStamp = -1;
                el1.DestroySkin();
                m_LSubElt.RemoveAt(_Index - 1);

                VerifyCargo();
                return true;
            }

        }

        //===========================================================================

        public bool FindTwoPointInterval(out int I1, out int I2, out bool MustInvert, ElementLineBase _ELS)
        {
            MustInvert = false;
            I1 = FindPntInList(_ELS.m_P1);
            I2 = FindPntInList(_ELS.m_P2);
            if (I1 == -1 || I2 == -1)
            {
                return false;
            }

            // A half-line runs from P1 through P2 to the border, so the range is extended to the
            // last slot or the first. Example with 4 slots, P1 at index 3 and P2 at index 2: I2
            // becomes 0, the swap gives [0,3) and MustInvert is true.
            if (_ELS as ElementLineHalf != null)
            {
                if (I1 < I2)
                {
                    I2 = m_LSubElt.Count;
                }
                else
                {
                    I2 = 0;
                }
            }

            if (I1 > I2)
            {
                int _t = I1;
                I1 = I2;
                I2 = _t;
                MustInvert = true;
            }

            // A whole line covers every slot, but its two points still had to be found above.
            if (_ELS as ElementLine != null)
            {
                I1 = 0;
                I2 = m_LSubElt.Count;
            }

            return true;
        }
        private bool AddEltLineBase(ElementLineBase _ELS)
        {
            int _Index1, _Index2;
            bool _MustInvert;
            if (!FindTwoPointInterval(out _Index1, out _Index2, out _MustInvert, _ELS))
            {
                // A target element whose ends are not stored is appended to the slot list when it
                // lies on this line.
                if (_ELS.IsTarget() && this.EltOwnToMe(_ELS))
                {
                    m_LSubElt.Add(_ELS);
                    return true;
                }

                return false;
            }


            // Empty slots get new segments in the added element's state, and filled slots that are
            // targets are promoted to complete; this path returns false.
            for (int i = _Index1; i < _Index2; i++)
            {
                if (m_LSubElt[i] == null)
                {
                    CreateSubElt(i, _ELS.GetState());
                }
                else
                {
                    CompleteSubElt(i);
                }
            }
            VerifyCargo();
            return false;
        }
        //===========================================================================
        public List<ElementLineBase> GetSubElt(ElementBase element)
        {
            List<ElementLineBase> _Lres = new List<ElementLineBase>();
            int _Index1, _Index2;
            bool _MustInvert = false;
            if (FindTwoPointInterval(out _Index1, out _Index2, out _MustInvert, element as ElementLineBase))
            {
                for (int i = _Index1; i < _Index2; i++)
                {
                    if (_MustInvert)
                    {
                        _Lres.Insert(0, m_LSubElt[i] as ElementLineBase);
                    }
                    else
                    {
                        _Lres.Add(m_LSubElt[i] as ElementLineBase);
                    }
                }
            }
            return _Lres;
        }
        //===========================================================================
        private bool RemoveEltLineBase(ElementLineBase _ELS)
        {
            int _Index1, _Index2;
            bool _MustInvert;
            if (!FindTwoPointInterval(out _Index1, out _Index2, out _MustInvert, _ELS))
            {
                return false;
            }

            for (int i = _Index1; i < _Index2; i++)
            {
                if (m_LSubElt[i] != null)
                {
                    m_LSubElt[i].DestroySkin();
                }
                m_LSubElt[i] = null;
            }
            VerifyCargo();
            return true;
        }

        private void CreateSubElt(int _Which, ElementBase.State _State)
        {
            // Spans the two points around the slot, so the new segment meets the invariant
            // VerifyCargo checks.
            ElementLineSegment _SubEl = new ElementLineSegment(m_LPont[_Which].m_Pos, m_LPont[_Which + 1].m_Pos, _State);
            _SubEl.SetID(m_ID + ":" + _SubEl.GetType() + m_IDCount++);
            m_LSubElt[_Which] = _SubEl;
        }

        public override ElementBase GetEltByID(string _ID)
        {
            for (int i = 0; i < m_LSubElt.Count; i++)
            {
                if (m_LSubElt[i] != null && m_LSubElt[i].m_ID == _ID)
                {
                    return m_LSubElt[i];
                }
            }
            return null;
        }
        private void CompleteSubElt(int _Which)
        {
            if (m_LSubElt[_Which] == null)
            {
                return;
            }
            // Only target sub-elements change; a sub-element that is already drawn stays as it is.
            if (m_LSubElt[_Which].IsTarget())
            {
                m_LSubElt[_Which].SetState(State.TargetComplete, true);
            }
        }

        /// <summary>
        /// Checks the structure and only logs what it finds: the count rule, that each filled slot
        /// except the last joins its two adjacent points in either orientation, and that no slot
        /// has zero length. A line that has just been built with the default constructor is
        /// skipped.
        /// </summary>
        private void VerifyCargo()
        {
            if (m_LPont.Count == 0 && m_LSubElt.Count == 0 && m_LineSupport == null)
            {
                return;
            }
            if (m_LPont.Count != m_LSubElt.Count + 1)
            {
                Debug.Log("Error Cargo ");
            }
            for (int i = 0; i < m_LSubElt.Count - 1; i++)
            {
                if (m_LSubElt[i] != null)
                {
                    Vector2 _P1 = (m_LSubElt[i] as ElementLineBase).m_P1;
                    Vector2 _P2 = (m_LSubElt[i] as ElementLineBase).m_P2;

                    if (_P1 != m_LPont[i].m_Pos || _P2 != m_LPont[i + 1].m_Pos)
                    {
                        if (_P2 != m_LPont[i].m_Pos || _P1 != m_LPont[i + 1].m_Pos)
                        {
                            Debug.Log("Error Cargo Pnt1 ");
                        }
                    }
                    if (_P1 == _P2)
                    {
                        Debug.Log("Error Cargo Pnt3 ");
                    }
                }
            }
        }

        /// <summary>
        /// Finds a non-target segment within 5 units of the position whose direction at that
        /// position exactly equals _dir.
        /// </summary>
        public ElementLineBase GetSubSegFromPntDir(Vector2 _pos, Vector2 _dir)
        {
            List<ElementBase> _Lsub = GetLEltFromPos(_pos, 5, SnapManager.AcceptSnap.NoTarget, null);
            for (int i = 0; i < _Lsub.Count; i++)
            {
                if (_Lsub[i] is ElementLineBase)
                {
                    ElementLineBase seg = (_Lsub[i] as ElementLineBase);
                    Vector2 dir = seg.GetDirection(_pos);
                    if (dir != Vector2.zero && dir == _dir)
                    {
                        return seg;
                    }
                }

            }
            return null;
        }
        //========================================================
        /// FILE

        //=================
        public override ElementBase Deserialize(Dictionary<string, object> data)
        {
            // Only the support line's two points are used; InitCargoLine then rebuilds the clipped
            // ends, leaving one empty slot until the second pass.
            base.Deserialize(data);
            JsonRequest jsonRequest = new JsonRequest(data);
            m_LOldLengthFOrDeserialize.AddRange(jsonRequest.DecodeListType<ElementBase>("m_LEltLength", ElementFactory.Instance));
            m_LSubEltForDeserialize = jsonRequest.DecodeListType<ElementBase>("m_LSubElt", ElementFactory.Instance);
            m_LineSupport = (ElementLine)jsonRequest.DecodeType<ElementBase>("m_EltLine", new ElementLine());
            InitCargoLine(m_LineSupport.m_P1, m_LineSupport.m_P2);
            VerifyCargo();
            return this;
        }

        //====
        public override void DeserializeSecondPass(ElementGraphManager _graph)
        {
            // Null entries are not ElementPoint or ElementLineBase, so AddElt returns false for
            // them and no slot changes; segments fill slots only if their end points are already
            // stored.
            for (int i = 0; i < m_LSubEltForDeserialize.Count; i++)
            {
                AddElt(m_LSubEltForDeserialize[i]);
            }
            for (int i = 0; i < m_LOldLengthFOrDeserialize.Count; i++)
            {
                _graph.AddElt(m_LOldLengthFOrDeserialize[i], 0, null, true, true);
            }

            // The sub-element buffer is kept, since GetData may write it again while
            // m_PatchForLevelConversion is set.
            m_LOldLengthFOrDeserialize.Clear();
        }
        //====

        public override Dictionary<string, object> GetData()
        {
            Dictionary<string, object> data = base.GetData();
            if (m_PatchForLevelConversion)
            {
                // Nulls are kept in the output so slot positions line up when the file is read
                // back.
                data.Add("m_LSubElt", JsonRequest.TransformLDicoWithNull<ElementBase>(m_LSubEltForDeserialize));
            }
            else
            {
                data.Add("m_LSubElt", JsonRequest.TransformLDicoWithNull<ElementBase>(m_LSubElt));
            }
            data.Add("m_EltLine", m_LineSupport.GetData());
            return data;
        }
        public override string Serialize()
        {
            return Json.Json.Serialize(GetData(), true);
        }

        public override bool FindIfEltAlreadyExist(ElementBase element, SnapManager.AcceptSnap _AcceptedState = SnapManager.AcceptSnap.All)
        {
            // Exists only if every slot in the element's range is filled, and, with NoTarget, none
            // of those slots is a target.
            if (!element.GetType().IsSubclassOf(typeof(ElementLineBase)))
            {
                return false;
            }
            int Index1;
            int Index2;
            bool MustInvert;
            if (!FindTwoPointInterval(out Index1, out Index2, out MustInvert, element as ElementLineBase))
            {
                return false;
            }

            for (int i = Index1; i < Index2; i++)
            {
                if (m_LSubElt[i] == null)
                {
                    return false;
                }
                if (_AcceptedState == SnapManager.AcceptSnap.NoTarget && m_LSubElt[i].IsTarget())
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns the live list, clipped ends included, so changes made by the caller change this
        /// line.
        /// </summary>
        public List<ElementPoint> GetLPoint()
        {
            return m_LPont;
        }

    }

    //===========================================================================================ElementCargoLine
}
//========================================================================================================ElementCargoLine.cs
