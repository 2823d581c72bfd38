/*
 * Moves an angle along the single cargo line in the combo context so that one of its sides lands
 * on a parallel line, then builds the alternate-interior-angle result when the drag ends. The
 * constructor pairs the on-screen angle with its twin element in the graph, and StartAction resets
 * the timing and the macaron list. On each drag event, DragUpdate projects the pointer onto that
 * cargo line and then onto whichever side line qualifies. It snaps to allowed points, eases the
 * angle's GameObject there and drags macarons along. OnGUI reads the same m_OrthoProj to draw a
 * guide line, a macaron preview and a beam, and DragEnd commits the result and sets done, which
 * ends Update_LL.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TalreLin.Geometry.Actions;
using TalreLin.Geometry.Core.Combos;
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Core.Display;
using TalreLin.Geometry.Utilities;
using TalreLin.Geometry.Input;
using TalreLin.Geometry.Skins;
using TalreLin.Geometry.Audio;
using TalreLin.Geometry.Core.Input;
using TalreLin.Geometry.Core.Help;
using TalreLin.Geometry.Core.Rules;
using GUIUtility = TalreLin.Geometry.Utilities.GUIUtility;

namespace TalreLin.Geometry.Core.Actions
{
    public class ActionProjectAngleToLine : ActionBase
    {
        /// <summary>
        /// m_Angle is the angle shown and moved during the drag, and only its GameObject position
        /// is eased; m_DragAngle is the graph element that matches it, whose vertex is the fixed
        /// origin for macaron travel, beams and the "same point" exclusions.
        /// </summary>
        readonly ElementAngleBase m_Angle;
        readonly ElementAngleBase m_DragAngle;
        /// <summary>
        /// Latest target point in real coordinates, shared with OnGUI, which draws the guide line
        /// through it; it falls back to m_Angle.m_Pnt whenever DragUpdate finds no projection.
        /// </summary>
        Vector2 m_OrthoProj = Vector2.zero;
        Vector2 m_FinalPntDecal = Vector2.zero;
        Vector2 Offset = Vector2.zero;
        GameObject m_GO;
        /// <summary>
        /// RefPos and LastChangeTime together with LastStateWasSnapped restart the easing whenever
        /// the snap state flips or the snapped point changes.
        /// </summary>
        Vector3 RefPos = Vector3.zero;
        float LastChangeTime;
        bool LastStateWasSnapped;

        /// <summary>
        /// m_LEltMac, m_LEltPointToMac, m_LEltSnapPointToMac, m_LEltMacStartPos and m_DepDone are
        /// index-aligned, so entry i of each describes the same macaron; ComputeMacList removes a
        /// macaron from m_LEltMac whenever it adds nothing to the others, to keep them aligned.
        /// </summary>
        List<ElementMacaron> m_LEltMac;
        List<Vector2> m_LEltPointToMac;
        List<Vector2> m_LEltSnapPointToMac;
        ActionSerie m_LongestSerie;
        /// <summary>
        /// Becomes true the first time the snapped point changes or a frame passes without a valid
        /// snap; until then a snapped frame still follows the projection instead of jumping to the
        /// point.
        /// </summary>
        bool m_HasLeaveOnce;

        /// <summary>
        /// Preview beam created lazily by OnGUI and aborted in DragEnd; m_ThunderEffectComputed
        /// keeps it from being created more than once.
        /// </summary>
        ActionThunder m_ActThunMac;
        bool m_ThunderEffectComputed;

        /// <summary>
        /// Seconds over which the angle eases toward a new target after a snap-state change; 0.4
        /// also caps the time passed to the interpolation.
        /// </summary>
        readonly float SnapDuration = 0.4f;
        /// <summary>
        /// Snap radius in real units before zoom scaling; see the worked example in DragUpdate.
        /// </summary>
        readonly float DistanceSnapInRealPos = 70;

        bool m_Snapped = false;
        /// <summary>
        /// Point currently snapped to; it is set to null when the snap manager returns a point
        /// outside m_LEltPointSnapable.
        /// </summary>
        ElementPoint elementPointSnapped;
        List<Vector2> m_LEltMacStartPos;

        bool m_MacComputed = false;
        bool SnappedPointChanged = false;
        /// <summary>
        /// Points where the context cargo line crosses a cargo line parallel to the other side;
        /// these are the only points the angle may snap to.
        /// </summary>
        List<ElementPoint> m_LEltPointSnapable;
        /// <summary>
        /// Per-macaron flag; once true, UpdateMac pins that macaron to its target instead of moving
        /// it with the drag distance.
        /// </summary>
        List<bool> m_DepDone;

        protected float m_StartTime;
        bool done = false;

        public bool m_DoAction = true;
        /// <summary>
        /// Makes the angle draw without its collision shape and starts m_OrthoProj at its vertex;
        /// m_DragAngle is the graph's existing copy of the same angle, as returned by
        /// FindIfEltAlreadyExistAndGetElt.
        /// </summary>
        public ActionProjectAngleToLine(ElementAngleBase _AngleBase)
        {
            m_Angle = _AngleBase;
            m_Angle.m_DrawElt = true;
            m_Angle.m_DrawCollision = false;
            m_OrthoProj = m_Angle.m_Pnt;
            m_DragAngle = (ElementAngleBase)LevelController.instance.elementGraphManager.FindIfEltAlreadyExistAndGetElt(_AngleBase, true);
            m_ActThunMac = null;
            m_ThunderEffectComputed = false;
        }

        /// <summary>
        /// Records the start time and replaces m_LEltMac with an empty list; clearing m_MacComputed
        /// makes the first DragUpdate rebuild the macaron data.
        /// </summary>
        public override void StartAction()
        {
            base.StartAction();
            m_StartTime = Time.time;
            LastChangeTime = Time.time;

            m_LEltMac = new List<ElementMacaron>();
            m_MacComputed = false;
        }
        /// <summary>
        /// _cargoSecante is the side line in the context and _cargoPara is the other side; the
        /// result is every point where the secant meets a cargo line parallel to _cargoPara's
        /// support, which includes that support itself when the parallel test accepts it.
        /// </summary>
        void ComputeSnapablePnt(ElementCargoLine _cargoSecante, ElementCargoLine _cargoPara)
        {

            m_LEltPointSnapable = new List<ElementPoint>();

            List<ElementCargoLine> LCargoIntersect = LevelController.instance.elementGraphManager.GetElementFromType<ElementCargoLine>();
            ElementLine LSupport = _cargoPara.GetLineSupport();

            // Drops every cargo line that is not parallel to the support; i-- re-tests the element
            // that shifts into the removed slot.
            for (int i = 0; i < LCargoIntersect.Count; i++)
            {
                if (ElementFunction.AreLinesParallel(LSupport, LCargoIntersect[i].GetLineSupport()) == false)
                {
                    LCargoIntersect.RemoveAt(i);
                    i--;
                }
            }

            // GetLPointFromCargo with the pair {secant, parallel line} yields their crossing
            // points, which are appended for each kept parallel line.
            for (int j = 0; j < LCargoIntersect.Count; j++)
            {
                m_LEltPointSnapable.AddRange(LevelController.instance.elementGraphManager.GetLPointFromCargo(new ElementCargoLine[2] { _cargoSecante, LCargoIntersect[j] }));
            }
        }
        /// <summary>
        /// Works out which side of the angle is the context line, then, for every macaron group
        /// lying on the other side, precomputes where each macaron should travel. If neither side
        /// is in the context, nothing is set and m_MacComputed stays false, so DragUpdate calls
        /// this again on the next event.
        /// </summary>
        void ComputeMacList(ElementCargoLine _Cg1, ElementCargoLine _Cg2)
        {
            if (m_LEltMac == null)
            {
                m_LEltMac = new List<ElementMacaron>();
            }
            if (m_LEltMacStartPos == null)
            {
                m_LEltMacStartPos = new List<Vector2>();
            }

            // Case where side 1 (_Cg1) is the context line: snapping happens along _Cg1, and the
            // macarons come from _Cg2.
            if (ElementBase.EltListComparaison(false, ComboManager.instance.contextManager.currentContextElements, new ElementBase[1] { _Cg1 }))
            {
                ComputeSnapablePnt(_Cg1, _Cg2);

                List<ElementMacaron> tempMac = LevelController.instance.elementGraphManager.elementMacaronManager.GetLMacOnLine(_Cg2);

                // A macaron found on the line brings in its whole group by m_GroupID, so members
                // off the line are moved too.
                for (int i = 0; i < tempMac.Count; i++)
                {
                    m_LEltMac.AddRange(LevelController.instance.elementGraphManager.elementMacaronManager.GetMacaronFromGroupID(tempMac[i].m_GroupID));
                }

                m_LEltPointToMac = new List<Vector2>();
                m_LEltSnapPointToMac = new List<Vector2>();

                Vector2 Para = Vector2.zero;

                // Para is the negated direction of the angle side parallel to the macaron line; if
                // neither side is parallel, Para stays zero and targets sit on the crossing point
                // itself.
                if (ElementFunction.AreParallel(_Cg2.GetDirection(), m_DragAngle.m_Seg1))
                {
                    Para = -m_DragAngle.m_Seg1;
                }

                else if (ElementFunction.AreParallel(_Cg2.GetDirection(), m_DragAngle.m_Seg2))
                {
                    Para = -m_DragAngle.m_Seg2;
                }

                m_DepDone = new List<bool>();

                // For each macaron, its own carrying line is rebuilt from its point and direction
                // and crossed with the context line; the first crossing becomes its snap point.
                for (int j = 0; j < m_LEltMac.Count; j++)
                {
                    List<ElementPoint> tempPnt = LevelController.instance.elementGraphManager.GetLPointFromCargo(new ElementCargoLine[2] { _Cg1, LevelController.instance.elementGraphManager.GetCargoLineFromPntDirection(m_LEltMac[j].m_Pnt, m_LEltMac[j].m_Direction) });

                    if (tempPnt != null && tempPnt.Count > 0)
                    {
                        m_LEltSnapPointToMac.Add(tempPnt[0].m_Pos);
                        // Target is the crossing pushed 100 units along Para; for example, a
                        // crossing at (10, 0) with Para (0, -1) gives a target of (10, -100).
                        m_LEltPointToMac.Add(tempPnt[0].m_Pos + Para * 100);
                        m_LEltMacStartPos.Add(m_LEltMac[j].m_Pnt);
                        m_DepDone.Add(false);
                    }
                    else
                    {
                        // A macaron whose line never meets the context line is removed, and j--
                        // keeps the loop on the shifted element.
                        m_LEltMac.RemoveAt(j);
                        j--;
                    }
                }

                m_MacComputed = true;
            }

            else if (ElementBase.EltListComparaison(false, ComboManager.instance.contextManager.currentContextElements, new ElementBase[1] { _Cg2 }))
            {
                // Mirror of the first case with the roles swapped: side 2 is the context line and
                // the macarons come from side 1.
                ComputeSnapablePnt(_Cg2, _Cg1);

                List<ElementMacaron> tempMac = LevelController.instance.elementGraphManager.elementMacaronManager.GetLMacOnLine(_Cg1);

                for (int i = 0; i < tempMac.Count; i++)
                {
                    m_LEltMac.AddRange(LevelController.instance.elementGraphManager.elementMacaronManager.GetMacaronFromGroupID(tempMac[i].m_GroupID));
                }

                // Marked computed before the per-macaron loop; nothing in between reads the flag,
                // so the order makes no difference here.
                m_MacComputed = true;

                m_LEltPointToMac = new List<Vector2>();
                m_LEltSnapPointToMac = new List<Vector2>();

                Vector2 Para = Vector2.zero;

                if (ElementFunction.AreParallel(_Cg1.GetDirection(), m_DragAngle.m_Seg1))
                {
                    Para = -m_DragAngle.m_Seg1;
                }

                else if (ElementFunction.AreParallel(_Cg1.GetDirection(), m_DragAngle.m_Seg2))
                {
                    Para = -m_DragAngle.m_Seg2;
                }

                else
                {
                    Debug.Log("Meroum");
                }

                m_DepDone = new List<bool>();

                for (int j = 0; j < m_LEltMac.Count; j++)
                {
                    List<ElementPoint> tempPnt = LevelController.instance.elementGraphManager.GetLPointFromCargo(new ElementCargoLine[2] { _Cg2, LevelController.instance.elementGraphManager.GetCargoLineFromPntDirection(m_LEltMac[j].m_Pnt, m_LEltMac[j].m_Direction) });

                    if (tempPnt != null && tempPnt.Count > 0)
                    {
                        m_LEltSnapPointToMac.Add(tempPnt[0].m_Pos);
                        m_LEltPointToMac.Add(tempPnt[0].m_Pos + Para * 100);
                        m_LEltMacStartPos.Add(m_LEltMac[j].m_Pnt);
                        m_DepDone.Add(false);
                    }
                    else
                    {
                        m_LEltMac.RemoveAt(j);
                        j--;
                    }
                }
            }
        }

        /// <summary>
        /// Moves each collected macaron from its start position toward its target in step with the
        /// mouse drag distance, and pins it once it reaches the target or the angle snaps onto its
        /// crossing point. It is called only while the reciprocal theorem is active.
        /// </summary>
        void UpdateMac(Vector2 _proj)
        {
            if (m_MacComputed && m_LEltMac.Count > 0)
            {
                float DistDrag = MouseController.Instance.m_DragDist;

                for (int i = 0; i < m_LEltMac.Count; i++)
                {
                    Vector2 Dir = (m_LEltPointToMac[i] - m_LEltMacStartPos[i]);

                    float Dist2 = Vector2.Distance(m_LEltPointToMac[i], m_LEltMacStartPos[i]);
                    float DistI = Vector2.Distance(m_LEltMac[i].m_Pnt, m_LEltMacStartPos[i]);

                    // Fact scales the drag distance to the macaron's own path. For example, with
                    // the target 100 from the start and 200 from the drag angle's vertex, Fact is
                    // 0.5, so a drag of 60 moves the macaron 30 along Dir.
                    float Fact = Dist2 / (Vector2.Distance(m_DragAngle.m_Pnt, m_LEltPointToMac[i]) * 1);

                    // While the macaron has moved less than its full path it keeps following the
                    // drag; once it reaches or passes the target it is pinned there and marked
                    // done.
                    if (Dist2 > DistI)
                    {
                        if (m_DepDone[i] == false)
                        {
                            // Jumps straight to the target when the angle is snapped to an allowed
                            // point that coincides with this macaron's crossing, unless that point
                            // is the drag angle's own vertex.
                            if (m_Snapped && elementPointSnapped != null && m_LEltPointSnapable.Contains(elementPointSnapped) && EqualityUtility.AreSamePoint(elementPointSnapped.m_Pos, m_LEltSnapPointToMac[i]) && EqualityUtility.AreSamePoint(elementPointSnapped.m_Pos, m_DragAngle.m_Pnt) == false)
                            {
                                m_LEltMac[i].SetPos(m_LEltPointToMac[i]);
                                m_DepDone[i] = true;
                            }

                            else
                            {
                                // Position is recomputed from the start each frame, not added to
                                // the current position, so going back reduces the displacement.
                                m_LEltMac[i].SetPos(m_LEltMacStartPos[i] + DistDrag * Dir.normalized * Fact);
                            }
                        }

                        else
                        {
                            m_LEltMac[i].SetPos(m_LEltPointToMac[i]);
                        }
                    }

                    else
                    {
                        // Done stays set, so later frames keep the macaron on its target even if
                        // the drag shrinks.
                        m_LEltMac[i].SetPos(m_LEltPointToMac[i]);
                        m_DepDone[i] = true;
                    }
                }
            }
        }

        /// <summary>
        /// Gathers the support line of every cargo line passing through any point on LineToExplore,
        /// and returns true as soon as one of them, other than LineToTest itself, is parallel to
        /// LineToTest. That is, it reports whether a distinct parallel to LineToTest crosses
        /// LineToExplore.
        /// </summary>
        public bool GotParallele(ElementLine LineToExplore, ElementLine LineToTest)
        {
            bool Res = false;
            List<ElementLine> LLineNeighboor = new List<ElementLine>();
            List<ElementPoint> LPnt = LevelController.instance.elementGraphManager.GetLPntOnElt(LineToExplore);
            for (int k = 0; k < LPnt.Count; k++)
            {
                List<ElementCargoLine> LCargoOnPnt = new List<ElementCargoLine>();

                LevelController.instance.elementGraphManager.GetCargoLineFromPnt(LPnt[k], ref LCargoOnPnt);

                for (int l = 0; l < LCargoOnPnt.Count; l++)
                {
                    LLineNeighboor.Add(LCargoOnPnt[l].GetLineSupport());
                }
            }
            for (int i = 0; i < LLineNeighboor.Count; i++)
            {
                ElementLine TestLine = LLineNeighboor[i];
                // Skipping LineToTest itself stops a side from counting as its own parallel.
                if (ElementFunction.AreLinesSame(LineToTest, TestLine) == false)
                {
                    if (ElementFunction.AreLinesParallel(LineToTest, TestLine))
                    {
                        Res = true;
                        break;
                    }
                }
            }
            return Res;
        }

        /// <summary>
        /// True only when the context holds exactly two elements and both are cargo lines.
        /// </summary>
        private bool isContextReciproc()
        {
            if (LevelController.instance.comboManager.contextManager.currentContextElements.Count != 2)
                return false;

            ElementCargoLine cargoA = LevelController.instance.comboManager.contextManager.currentContextElements[0] as ElementCargoLine;
            ElementCargoLine cargoB = LevelController.instance.comboManager.contextManager.currentContextElements[1] as ElementCargoLine;

            if (cargoA == null || cargoB == null)
                return false;

            return true;
        }

        #region Updates
        /// <summary>
        /// Per-drag-event update. It returns false, without moving anything, when neither
        /// alternate-interior theorem is active, when the context is undefined or not a single
        /// cargo line, or when neither angle side has a qualifying parallel. Otherwise it returns
        /// true after moving the angle, updating the snap state and, for the reciprocal theorem,
        /// the macarons.
        /// </summary>
        public bool DragUpdate(MouseController.Evt _Evt)
        {

            // Either the direct or the reciprocal alternate-interior theorem must be active.
            if (ComboManager.instance.inputManager.IsTheoremActive(ComboInputManager.Theorem.AltIntAngles) == false
                && ComboManager.instance.inputManager.IsTheoremActive(ComboInputManager.Theorem.AltIntAnglesRec) == false)
            {
                return false;
            }

            if (ComboManager.instance.contextManager.contextDefine == false)
            {
                return false;
            }
            if (ComboManager.instance.contextManager.currentContextElements.Count != 1)
            {
                return false;
            }
            if (ComboManager.instance.contextManager.currentContextElements[0] is ElementCargoLine == false)
            {
                return false;
            }

            // From here on the drag belongs to this action: point effects and shape detection are
            // switched off, and the most recent touch is cancelled.
            InputShapeManager.AllowPointEffect = false;
            InputShapeManager.CancelDetection = true;

            if (TouchPenManager.Instance.touches.Count != 0)
            {
                TouchPenManager.Instance.touches[TouchPenManager.Instance.touches.Count - 1].Cancel();
            }

            //On get le support de la cargo selectionné
            ElementLine _LineSupport = ((ElementCargoLine)ComboManager.instance.contextManager.currentContextElements[0]).GetLineSupport();

            //On projete le point sur le cargo sur la ligne qui nous interesse, permet d'être plus libre quant au choix du point
            Vector2 CargoProjPnt = ElementFunction.PntProjectedOnLine(_Evt.m_RealPos, _LineSupport.m_P1, _LineSupport.m_P2);

            m_Angle.Draw();
            Vector2 realPntProj = CargoProjPnt;

            #region Recupération des lignes perpendiculaires
            // Cargo lines carrying each side of the angle, looked up from the vertex and each side
            // direction.
            ElementCargoLine CargoToTest1 = LevelController.instance.elementGraphManager.GetCargoLineFromPntDirection(m_Angle.m_Pnt, m_Angle.m_Seg1);
            ElementCargoLine CargoToTest2 = LevelController.instance.elementGraphManager.GetCargoLineFromPntDirection(m_Angle.m_Pnt, m_Angle.m_Seg2);

            ElementLine LineToTest1 = CargoToTest1.GetLineSupport();
            ElementLine LineToTest2 = CargoToTest2.GetLineSupport();
            #endregion

            //test for macaron
            if (!m_MacComputed)
            {
                // The macaron data is built only on the first successful pass, and then reused for
                // the rest of the drag.
                ComputeMacList(CargoToTest1, CargoToTest2);
            }

            bool _IsContextReciproc = isContextReciproc();

            // A side qualifies when a distinct parallel to the other side crosses it; outside the
            // reciprocal context it must also pass the context manager's presence check for that
            // side's cargo line.
            bool Line1IsPerpendicularToTest = GotParallele(LineToTest1, LineToTest2);
            if (!_IsContextReciproc)
                Line1IsPerpendicularToTest = Line1IsPerpendicularToTest && ComboManager.instance.contextManager.EltArePresentInContext(true, new ElementBase[1] { CargoToTest1 });

            bool Line2IsPerpendicularToTest = GotParallele(LineToTest2, LineToTest1);
            if (!_IsContextReciproc)
                Line2IsPerpendicularToTest = Line2IsPerpendicularToTest && ComboManager.instance.contextManager.EltArePresentInContext(true, new ElementBase[1] { CargoToTest2 });

            if (Line1IsPerpendicularToTest == false && Line2IsPerpendicularToTest == false)
            {
                return false;
            }

            #region Selection du point orthogonal
            // The pointer's projection onto the context line is projected again onto each side
            // line; the qualifying candidate nearest to that projection becomes the target.
            Vector2 PntOrtho1 = ElementFunction.PntProjectedOnLine(realPntProj, LineToTest1.m_P1, LineToTest1.m_P2);
            Vector2 PntOrtho2 = ElementFunction.PntProjectedOnLine(realPntProj, LineToTest2.m_P1, LineToTest2.m_P2);

            Vector2 FinalPnt = Vector2.zero;

            // When both sides qualify and the two distances are exactly equal, neither branch runs
            // and FinalPnt stays zero.
            if (Line1IsPerpendicularToTest && Line2IsPerpendicularToTest)
            {
                if (Vector2.Distance(realPntProj, PntOrtho1) < Vector2.Distance(realPntProj, PntOrtho2))
                {
                    FinalPnt = PntOrtho1;
                }

                else if (Vector2.Distance(realPntProj, PntOrtho1) > Vector2.Distance(realPntProj, PntOrtho2))
                {
                    FinalPnt = PntOrtho2;
                }
            }
            else if (Line1IsPerpendicularToTest)
            {
                FinalPnt = PntOrtho1;
            }
            else if (Line2IsPerpendicularToTest)
            {
                FinalPnt = PntOrtho2;
            }
            #endregion

            // Vector2.zero doubles as "no target"; a projection that lands exactly on the origin
            // is also treated as no target and resets m_OrthoProj to the vertex.
            if (FinalPnt != Vector2.zero)
            {
                Vector2 vectTest = FinalPnt;

                m_OrthoProj = FinalPnt;
                // m_OrthoProj keeps the real-space point, and FinalPnt is reused from here on as
                // the camera-space position.
                FinalPnt = GUIUtility.V2RealToV3Cam(FinalPnt);

                // Snap radius shrinks with zoom but never grows: at zoomFactor 2 it is 70 / 2 =
                // 35, while at 0.5 the Max keeps it at 70.
                ElementPoint _SnapPoint = LevelController.instance.snapManager.GetSnapPoint(m_OrthoProj, DistanceSnapInRealPos / Mathf.Max(1.0f, GUIUtility.zoomFactor), SnapManager.AcceptSnap.NoTarget, 0);

                // A change of snapped point, including a change to no point, restores the old
                // point's normal look; the comparison uses the raw snap result, before the filter
                // below.
                if (elementPointSnapped != null && _SnapPoint != elementPointSnapped)
                {
                    SnappedPointChanged = true;
                    ((SkinPntBase)elementPointSnapped.m_SkinBase).SetIsStoned(false);
                }

                else
                {
                    SnappedPointChanged = false;
                }

                elementPointSnapped = _SnapPoint;

                // Only points in m_LEltPointSnapable are accepted; any other snap result is
                // discarded for this frame.
                if (m_LEltPointSnapable != null && elementPointSnapped != null)
                {
                    if (m_LEltPointSnapable.Contains(elementPointSnapped) == false)
                    {
                        //Snaping pas autorisé sur ces points
                        elementPointSnapped = null;
                    }
                }

                if (SnappedPointChanged)
                {
                    m_HasLeaveOnce = true;
                }

                Vector3 FinalPos = Vector3.zero;

                // The context element was already checked above to be a single cargo line.
                ElementCargoLine _CargoLine = (ElementCargoLine)ComboManager.instance.contextManager.currentContextElements[0];

                if (m_Angle != null && m_Angle.m_GO != null)
                {
                    if (elementPointSnapped != null)
                    {
                        // The snap counts only if the point lies on one of the side lines and also
                        // touches the context cargo line within a tolerance of 1.
                        if (ElementFunction.LineTouchPnt(elementPointSnapped.m_Pos, LineToTest1) && _CargoLine.DoTouch(elementPointSnapped.m_Pos, 1) || ElementFunction.LineTouchPnt(elementPointSnapped.m_Pos, LineToTest2) && _CargoLine.DoTouch(elementPointSnapped.m_Pos, 1))
                        {
                            m_Snapped = true;

                            // Marks the point as stoned once, through an ActionPntIsStoned, unless
                            // it is the drag angle's own vertex, so that the starting position
                            // never lights up.
                            if (((SkinPntBase)elementPointSnapped.m_SkinBase).GetIsStoned() == false && EqualityUtility.AreSamePoint(elementPointSnapped.m_Pos, m_DragAngle.m_Pnt, 0.001f) == false)
                            {
                                ((SkinPntBase)elementPointSnapped.m_SkinBase).SetIsStoned(true);
                                LevelController.instance.actionManager.Add(new ActionPntIsStoned(_SnapPoint));
                            }

                            //Pour ne pas que le point ne foute le boxon dans l'orientation, faire le snapping avant le lissage.
                            if (m_HasLeaveOnce)
                            {
                                // After the pointer has left once, the angle targets the snapped
                                // point exactly, and m_OrthoProj follows it so the guide line and
                                // the drop position match.
                                FinalPos = GUIUtility.V2RealToV3Cam(elementPointSnapped.m_Pos);
                                m_OrthoProj = elementPointSnapped.m_Pos;
                            }

                            else
                            {
                                // Z of 15 is the depth used for every unsnapped or pre-leave
                                // position.
                                FinalPos = new Vector3(FinalPnt.x, FinalPnt.y, 15);
                            }


                            // Restarts the easing clock only on entering a snap or switching to
                            // another snapped point, not on every snapped frame.
                            if (LastStateWasSnapped == false || SnappedPointChanged)
                            {
                                RefPos = m_Angle.m_GO.transform.position;
                                LastChangeTime = Time.time;
                                LastStateWasSnapped = true;
                            }
                        }
                        else
                        {
                            // The point is allowed but lies off both sides or off the context
                            // line, so the angle follows the projection and counts as having left.
                            m_Snapped = false;
                            FinalPos = new Vector3(FinalPnt.x, FinalPnt.y, 15);

                            if (LastStateWasSnapped == true)
                            {
                                RefPos = m_Angle.m_GO.transform.position;
                                LastChangeTime = Time.time;
                                LastStateWasSnapped = false;
                            }
                            m_HasLeaveOnce = true;
                        }
                    }
                    else
                    {
                        // No allowed point within the radius: the angle follows the projection and
                        // counts as having left.
                        m_Snapped = false;
                        FinalPos = new Vector3(FinalPnt.x, FinalPnt.y, 15);

                        if (LastStateWasSnapped == true)
                        {
                            RefPos = m_Angle.m_GO.transform.position;
                            LastChangeTime = Time.time;
                            LastStateWasSnapped = false;
                        }
                        m_HasLeaveOnce = true;
                    }

                    // Elapsed time since the last state change, capped at SnapDuration so the ease
                    // never passes its end.
                    float _MoveTime = Mathf.Min(Time.time - LastChangeTime, SnapDuration);

                    // The start of the ease is the current position each frame, so each frame
                    // moves part of the remaining way toward FinalPos, and the share grows as
                    // _MoveTime approaches SnapDuration.
                    RefPos = m_Angle.m_GO.transform.position;

                    // Each axis is eased on its own with the same cubic ease-out parameters.
                    float _MX = (float)InterpolationUtility.Interpol(InterpolationUtility.Equations.CubicEaseOut, _MoveTime, RefPos.x, (FinalPos.x - RefPos.x), SnapDuration);
                    float _MY = (float)InterpolationUtility.Interpol(InterpolationUtility.Equations.CubicEaseOut, _MoveTime, RefPos.y, (FinalPos.y - RefPos.y), SnapDuration);
                    float _MZ = (float)InterpolationUtility.Interpol(InterpolationUtility.Equations.CubicEaseOut, _MoveTime, RefPos.z, (FinalPos.z - RefPos.z), SnapDuration);
                    Vector3 _vectMove = new Vector3(_MX, _MY, _MZ);


                    m_Angle.m_GO.transform.position = _vectMove;
                }

                // Macarons move only under the reciprocal theorem; vectTest holds the real-space
                // target from before the camera conversion.
                if (ComboManager.instance.inputManager.IsTheoremActive(ComboInputManager.Theorem.AltIntAnglesRec))
                {
                    UpdateMac(vectTest);
                }
            }
            else
            {
                // No target this frame, so the guide line is drawn again through the angle's
                // vertex.
                m_OrthoProj = m_Angle.m_Pnt;
            }

            return true;
        }


        /// <summary>
        /// Draws the drag preview under the same single-cargo context that DragUpdate needs, and
        /// only while m_DragAngle passes the filtered-elements comparison. It always returns true,
        /// including on the early return inside the macaron branch.
        /// </summary>
        public override bool OnGUI()
        {
            if (m_Angle != null && ComboManager.instance.contextManager.contextDefine)
            {
                if (ComboManager.instance.contextManager.currentContextElements.Count == 1 &&
                    ComboManager.instance.contextManager.currentContextElements[0] is ElementCargoLine)
                {
                    // EltListComparaison is given m_DragAngle against the filtered elements; the
                    // preview is drawn only when it succeeds.
                    bool TestDraw = ElementBase.EltListComparaison(false, ComboManager.instance.contextManager.filteredElements, new ElementBase[1] { m_DragAngle });

                    if (TestDraw)
                    {
                        ElementCargoLine CargoInContext = (ElementCargoLine)ComboManager.instance.contextManager.currentContextElements[0];

                        Vector2 ToDrawFromPnt;
                        Vector2 OtherSegDir;

                        // The side along the context line, in either sense, is the one being slid
                        // along; the guide is drawn along the other side, through m_OrthoProj.
                        if (EqualityUtility.AreSameDirection(CargoInContext.GetDirection(), m_Angle.m_Seg1, 0.001f) || EqualityUtility.AreSameDirection(CargoInContext.GetDirection(), -m_Angle.m_Seg1, 0.001f))
                        {
                            ToDrawFromPnt = m_Angle.m_Seg2;
                            OtherSegDir = m_Angle.m_Seg1;
                        }

                        else
                        {
                            ToDrawFromPnt = m_Angle.m_Seg1;
                            OtherSegDir = m_Angle.m_Seg2;
                        }

                        Color tColor = GUI.color;
                        GUI.color = Color.white;

                        // Macarons are looked up on the line through the angle's vertex along the
                        // guide direction, so the preview tracks the line the side is leaving.
                        List<ElementMacaron> LMac = LevelController.instance.elementGraphManager.elementMacaronManager.GetLMacOnLine(LevelController.instance.elementGraphManager.GetCargoLineFromPntDirection(m_Angle.m_Pnt, ToDrawFromPnt));

                        Color ColMac = Color.white;
                        ColMac.a = 0.15f;
                        // Faint white guide line (alpha 0.15) reaching 1000 real units each way,
                        // whose width is 12 pixels scaled down when zoomed out but never scaled
                        // up.
                        DrawUtility.DrawLine(GUIUtility.AdaptRealToScreen(m_OrthoProj + ToDrawFromPnt * -1000), GUIUtility.AdaptRealToScreen(m_OrthoProj + ToDrawFromPnt * 1000), 12 * Mathf.Min(1, GUIUtility.zoomFactor), ColMac, DrawUtility.AdaptMode.No);

                        if (ComboManager.instance.inputManager.IsTheoremActive(ComboInputManager.Theorem.AltIntAnglesRec))
                        {
                            if (LMac != null && LMac.Count > 0)
                            {
                                Vector2 ProjOnCargoIntersection = new Vector2();
                                // The preview spot is where the first macaron's line, taken along
                                // the other side's direction, crosses the guide line.
                                if (ElementFunction.IntersectLineLine(ref ProjOnCargoIntersection, LMac[0].m_Pnt, LMac[0].m_Pnt + OtherSegDir, m_OrthoProj, m_OrthoProj + ToDrawFromPnt))
                                {
                                    // The macaron is drawn at half alpha at the preview spot; its
                                    // material's previous _FactorAlpha is restored right after, so
                                    // its normal drawing is unchanged.
                                    float _tempAlpha = LMac[0].m_Material.GetFloat("_FactorAlpha");
                                    LMac[0].m_Material.SetFloat("_FactorAlpha", 0.5f);
                                    LMac[0].DrawMe(ProjOnCargoIntersection);
                                    LMac[0].m_Material.SetFloat("_FactorAlpha", _tempAlpha);

                                    // The beam from the real macaron to its preview is created on
                                    // the first preview and only has its endpoints moved
                                    // afterwards.
                                    if (m_ThunderEffectComputed == false && m_ActThunMac == null)
                                    {
                                        m_ThunderEffectComputed = true;
                                        m_ActThunMac = new ActionThunder(LMac[0].m_Pnt, ProjOnCargoIntersection, -1.0f);
                                        m_ActThunMac.SetSnapAlpha(0.0f);
                                        m_ActThunMac.SetBeamTintColor(ActionThunder.GetColorRGBFromHSV(LMac[0].m_HSV, 1.0f), false);
                                        m_ActThunMac.m_PlaySound = false;
                                        LevelController.instance.actionManager.Add(m_ActThunMac);
                                    }

                                    else if (m_ThunderEffectComputed && m_ActThunMac != null)
                                    {
                                        // Keeps the existing beam attached to the macaron and to
                                        // the moving preview spot.
                                        m_ActThunMac.SetPnt1(LMac[0].m_Pnt);
                                        m_ActThunMac.SetPnt2(ProjOnCargoIntersection);
                                    }
                                }
                                else
                                {
                                    // Parallel lines give no crossing; this frame ends without
                                    // drawing the preview.
                                    return true;
                                }
                            }
                        }

                        GUI.color = tColor;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// For vertex P1 and then P2, takes the two side lines through that vertex and keeps the
        /// one that does not contain the other vertex. The joining line is the transversal, so what
        /// is kept is the line cut by it. Result has 0 to 2 entries, P1's first, and a vertex whose
        /// cargo lines are missing adds nothing.
        /// </summary>
        public List<ElementLineBase> GetTwoPara(Vector2 P1, Vector2 P2, Vector2 Dir1, Vector2 Dir2)
        {
            List<ElementLineBase> ResLList = new List<ElementLineBase>();

            ElementCargoLine C1 = LevelController.instance.elementGraphManager.GetCargoLineFromPntDirection(P1, m_Angle.m_Seg1);
            ElementCargoLine C2 = LevelController.instance.elementGraphManager.GetCargoLineFromPntDirection(P1, m_Angle.m_Seg2);
            ElementCargoLine C3 = LevelController.instance.elementGraphManager.GetCargoLineFromPntDirection(P2, m_Angle.m_Seg1);
            ElementCargoLine C4 = LevelController.instance.elementGraphManager.GetCargoLineFromPntDirection(P2, m_Angle.m_Seg2);

            ElementLineBase Line1 = null;
            ElementLineBase Line2 = null;
            ElementLineBase Line3 = null;
            ElementLineBase Line4 = null;

            if (C1 != null)
                Line1 = C1.GetLineSupport();
            if (C2 != null)
                Line2 = C2.GetLineSupport();
            if (C3 != null)
                Line3 = C3.GetLineSupport();
            if (C4 != null)
                Line4 = C4.GetLineSupport();


            // If P2 lies on P1's first-side line, that line is the transversal, so P1's
            // second-side line is the one kept.
            if (Line1 != null && Line2 != null)
            {
                if (ElementFunction.LineTouchPnt(P2, Line1) == true)
                {
                    ResLList.Add(Line2);
                }
                else
                {
                    ResLList.Add(Line1);
                }
            }

            // Same rule at P2, tested against P1.
            if (Line3 != null && Line4 != null)
            {
                if (ElementFunction.LineTouchPnt(P1, Line3) == true)
                {
                    ResLList.Add(Line4);
                }
                else
                {
                    ResLList.Add(Line3);
                }
            }
            return ResLList;
        }

        /// <summary>
        /// Commits the drag. It clears the stoned look, asks for a collision recompute if macarons
        /// were moved, and when snapped to a new vertex either runs the reciprocal rule or records
        /// the direct alternate-interior result. Every path aborts the preview beam and sets done
        /// so Update_LL ends the action.
        /// </summary>
        public void DragEnd(MouseController.Evt _Evt)
        {
            if (elementPointSnapped != null)
            {
                ((SkinPntBase)elementPointSnapped.m_SkinBase).SetIsStoned(false);
            }

            // Incrementing m_ComputeCollision requests a collision recompute, since macarons may
            // have moved.
            if (m_MacComputed)
            {
                LevelController.instance.elementGraphManager.elementColorCollisionManager.m_ComputeCollision++;
            }

            // m_Snapped is true only after a frame accepted elementPointSnapped, so the point is
            // known here.
            if (m_Snapped)
            {
                ElementAngleBase _NewAngle = new ElementAngleBase(elementPointSnapped.m_Pos, m_Angle.m_Seg1, m_Angle.m_Seg2, ElementBase.State.Constructed);

                // Unity's Vector2 inequality is approximate, so a drop back onto the starting
                // vertex does nothing.
                if (_NewAngle.m_Pnt != m_Angle.m_Pnt)
                {
                    List<ElementLineBase> ParaLine = GetTwoPara(m_Angle.m_Pnt, elementPointSnapped.m_Pos, m_Angle.m_Seg1, m_Angle.m_Seg2);
                    // An angle already in the graph at the new vertex selects the direct theorem
                    // branch, and a missing one selects the reciprocal branch.
                    bool _AlreadyExist = LevelController.instance.elementGraphManager.FindIfEltAlreadyExistAndGetElt(_NewAngle, false) != null;

                    if (!_AlreadyExist && ComboManager.instance.inputManager.IsTheoremActive(ComboInputManager.Theorem.AltIntAnglesRec))
                    {
                        // Without two side lines there is nothing to test, so the beam is aborted
                        // and the action ends before leaving.
                        if (ParaLine.Count < 2)
                        {
                            if (m_ActThunMac != null)
                            {
                                m_ActThunMac.Abort();
                                m_ActThunMac = null;
                            }
                            done = true;
                            return;
                        }

                        // Reciprocal case: the two cut lines must already share a macaron, which
                        // stands for their being parallel, before the angle rule runs.
                        if (LevelController.instance.elementGraphManager.elementMacaronManager.LinesGetSameMacaron(ParaLine[0], ParaLine[1]) == true)
                        {
                            RlCreateAngle _NewAngleTested = new RlCreateAngle();

                            // Sub-segments starting at the new vertex along each side direction
                            // are the inputs RlCreateAngle checks.
                            ElementLineBase subSeg1 = LevelController.instance.elementGraphManager.GetSubSegFromPntDir(elementPointSnapped.m_Pos, m_Angle.m_Seg1);
                            ElementLineBase subSeg2 = LevelController.instance.elementGraphManager.GetSubSegFromPntDir(elementPointSnapped.m_Pos, m_Angle.m_Seg2);

                            // Only a successful rule notifies help and adds the animation that
                            // marks the two lines as alternate-interior.
                            if (_NewAngleTested.ExecuteRule(LevelController.instance.elementGraphManager, subSeg1, subSeg2) == true)
                            {
                                HelpManager.NotifyRuleExecuted("Reciprocal_AngleAlterneInterne", m_DragAngle);
                                LevelController.instance.actionManager.Add(new ActionMacaronAltInterne(ParaLine[0], ParaLine[1], m_Angle.m_Pnt, _NewAngle.m_Pnt));
                            }

                            // The swish plays whenever the shared-macaron test passes, whether or
                            // not the rule succeeds.
                            AudioManager.PlayClip2D("Sounds/Gameplay/Swish");
                        }
                    }

                    else if (_AlreadyExist && ComboManager.instance.inputManager.IsTheoremActive(ComboInputManager.Theorem.AltIntAngles) && ParaLine.Count >= 2 && LevelController.instance.comboManager.inputManager.TestParallel(ParaLine[0], ParaLine[1]) == true)
                    {
                        // Uses the last two ElementMacaron entries in the graph as the pair to
                        // place, so at least two must exist; the last goes on the new vertex and
                        // the one before it on the drag angle's vertex.
                        List<ElementMacaron> _LEltMac = LevelController.instance.elementGraphManager.GetElementFromType<ElementMacaron>();
                        LevelController.instance.actionManager.Add(new ActionCreateMac(elementPointSnapped.m_Pos, _LEltMac[_LEltMac.Count - 1]));
                        LevelController.instance.actionManager.Add(new ActionCreateMac(m_DragAngle.m_Pnt, _LEltMac[_LEltMac.Count - 2]));

                        // Beam between the two vertices, tinted with the last macaron's colour and
                        // fading out over 0.3.
                        ActionThunder _ActThun = new ActionThunder(m_DragAngle.m_Pnt, elementPointSnapped.m_Pos, 0.5f);
                        _ActThun.SetBeamTintColor(ActionThunder.GetColorRGBFromHSV(_LEltMac[_LEltMac.Count - 1].m_HSV, 1.0f), false);
                        _ActThun.SetSnapAlpha(0.0f);
                        _ActThun.SetFadeOut(true, 0.3f);
                        _ActThun.m_PlaySound = false;
                        LevelController.instance.actionManager.Add(_ActThun);

                        // Clone of the drag angle with the new vertex, sides and value, so the
                        // help notification gets the angle pair and the macaron pair.
                        ElementAngleBase _SubAngle = (ElementAngleBase)m_DragAngle.Clone();
                        _SubAngle.m_Seg1 = _NewAngle.m_Seg1;
                        _SubAngle.m_Seg2 = _NewAngle.m_Seg2;
                        _SubAngle.m_Pnt = _NewAngle.m_Pnt;
                        _SubAngle.m_AngleValue = _NewAngle.m_AngleValue;

                        HelpManager.NotifyRuleExecuted("AngleAlterneInterne", ElementBase.GetLEltFromAElt(m_DragAngle, _SubAngle), ElementBase.GetLEltFromAElt(_LEltMac[_LEltMac.Count - 1], _LEltMac[_LEltMac.Count - 2]));
                    }
                }
            }

            // Reached on every path except the early return above, which does the same cleanup
            // itself.
            if (m_ActThunMac != null)
            {
                m_ActThunMac.Abort();
                m_ActThunMac = null;
            }

            done = true;
        }
        #endregion

        #region Lifetime
        /// <summary>
        /// The action stays alive until DragEnd sets done.
        /// </summary>
        public override bool Update_LL()
        {
            return !done;
        }
        #endregion
    }
}
