/*
 * The manager keeps the level's list of ElementLength objects and draws them and finds them by
 * endpoints or by distance to a position. CreateLengthOnShape asks the graph manager for the
 * lengths on a shape and puts them all in one group. It orders them into a chain with TriLLength
 * and queues an animation: lightning beams from the shape to every length, alongside a series of
 * sweeps from each length to the next. When the sweeps finish, the beams are stopped.
 */
using System.Collections.Generic;
using UnityEngine;
using TalreLin.Geometry.Json;
using System;
using TalreLin.Geometry.Actions;
using TalreLin.Geometry.Core.Actions;
using TalreLin.Geometry.Core.Actions.ActCombo;
using TalreLin.Geometry.Core.Combos;
using TalreLin.Geometry.Core.Display;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Utilities;
using TalreLin.Geometry.Core.Elements.Shapes;

namespace TalreLin.Geometry.Core.Elements
{
    public class ElementLengthManager
    {
        /// <summary>
        /// Duplicates are kept out by reference in AddElement; RemoveElement instead matches by
        /// position.
        /// </summary>
        public List<ElementLength> m_LEltLength = new List<ElementLength>();
        public bool m_DrawLElt = true;
        public void Reset()
        {
            m_LEltLength.Clear();
        }

        public bool AddElement(ElementLength element, bool _CreateNewColor = true)
        {
            // The context filter is refreshed only when an element is actually added.
            if (!m_LEltLength.Contains(element))
            {
                m_LEltLength.Add(element);
                ComboManager.instance.contextManager.RefreshFiltre();
                return true;
            }
	        return false;
        }


        public void RemoveElement(ElementLength element)
        {
            // The element removed is the first stored one at the same place as the argument, which
            // may be a different instance from the argument.
            ElementLength elt = FindSegmentLength(element.m_P1, element.m_P2);
            if (elt == null)
                return;
            if (m_LEltLength.Contains(elt))
                m_LEltLength.Remove(elt);
        }

        public ElementLength FindSegmentLength(ElementLineSegment _Seg)
        {
            foreach (var e in m_LEltLength)
            {
                if (ElementFunction.AreTwoVectorAtSamePlace(e.m_P1, e.m_P2, _Seg.m_P1, _Seg.m_P2))
                {
                    return e;
                }
            }
            return null;
        }

        public ElementLength FindSegmentLength(Vector2 _P1, Vector2 _P2)
        {
            foreach (var e in m_LEltLength)
            {
                if (ElementFunction.AreTwoVectorAtSamePlace(e.m_P1, e.m_P2, _P1, _P2))
                {
                    return e;
                }
            }
            return null;
        }
       
        #region Draw
        public void Draw()
        {
            for (int i = 0; i < m_LEltLength.Count; i++)
            {
                m_LEltLength[i].Draw();
            }
        }
        #endregion

        public List<ElementBase> GetLEltFromPos(Vector2 _pos, float _distance, SnapManager.AcceptSnap _AcceptSnap = SnapManager.AcceptSnap.NoTarget, List<string> _Ltype = null)
        {
            List<ElementBase> lRes = new List<ElementBase>();

            // A null or empty type filter accepts every type. A non-empty filter that doesn't list
            // "ElementLength" returns an empty list.
            if (_Ltype != null && _Ltype.Count != 0 && !_Ltype.Contains("ElementLength"))
            {
                return lRes;
            }

            for (int i = 0; i < m_LEltLength.Count; i++)//computation of match elements
            {
                // Target elements are skipped unless the caller accepts targets.
                if (_AcceptSnap == SnapManager.AcceptSnap.NoTarget && m_LEltLength[i].IsTarget())
                {
                    continue;
                }

                ElementLength l = m_LEltLength[i];
                // Distance is measured to the nearest point on the segment, clamped to its ends,
                // not to the infinite line.
                if ((Vector2.Distance(ElementFunction.PntProjectedOnSegment(_pos, l.m_P1, l.m_P2), _pos)) < _distance)
                {
                    lRes.Add(m_LEltLength[i]);
                }
            }

            return lRes;
        }


        public static bool CreateLengthOnShape(ElementShapeBase _shape)
        {
            List<ElementLength> l1 = new List<ElementLength>();
            List<ElementLength> l2 = new List<ElementLength>();
            int LengthGroupID;
            // The graph manager fills l1 and l2 with Contextible lengths; what the two lists hold
            // is decided there.
            LevelController.instance.elementGraphManager.FindAndCreateSnakesOnShape(_shape, ref l1, ref l2, ElementBase.State.Contextible);

            // The first length in l1 sets the group for every length. When l1 is empty nothing is
            // grouped or animated, and the result is false.
            if (l1.Count > 0)
            {
                LengthGroupID = l1[0].m_GroupID;
            }
            else
                return false;
            // The l2 lengths go into the graph but are hidden, because ElementLength.Draw returns
            // at once when m_DrawElt is false.
            for (int i = 0; i < l2.Count; i++)
            {
                l2[i].m_DrawElt = false;
                LevelController.instance.elementGraphManager.AddElt(l2[i], 0, null, true, true);
            }

            ElementLength.ColorSnakes(l1, LengthGroupID);
            ElementLength.ColorSnakes(l2, LengthGroupID);

            // The animation needs both lists. The result is true whenever l1 has an element, even
            // if no animation was queued.
            if (l1.Count > 0 && l2.Count > 0)
            {
                List<ElementLength> LLength = new List<ElementLength>();
                LLength.Add(l1[0]);
                LLength.AddRange(l2);
                LLength = ElementLengthManager.TriLLength(LLength);

                // One thunder effect per length, all running at the same time.
                ActionParallel acPara = new ActionParallel();
                for (int k = 0; k < LLength.Count; k++)
                {
                    acPara.AddAction(GetThunderEffect(_shape, LLength[k]));
                }

                ActionParallel acPara1 = new ActionParallel();
                ActionSerie acSerie = new ActionSerie();

                // Each sweep goes from a length to the next one in the chain. Right after the
                // first sweep, the head of the chain becomes the Starter. Example: with a chain A,
                // B, C the series is sweep A→B, set A as Starter, then sweep B→C.
                for (int k = 0; k < LLength.Count - 1; k++)
                {
                    var acSweep = new ActCbSweepLength(LLength[k], LLength[k + 1]);
                    acSerie.AddAction(acSweep);
                    if (k == 0)
                    {

                        var acSetStarter = new ActionDelegate();
                        acSetStarter.StartActionEvent += delegate ()
                        {
                            if (LLength.Count > 0 && LLength[0] != null)
                            {
                                LLength[0].SetState(ElementBase.State.Starter, true);
                            }
                        };
                        acSerie.AddAction(acSetStarter);
                    }
                }

                // This runs after the last sweep and aborts the thunder group. Without it the
                // beams would keep running after the sweeps end.
                var acStopPara = new ActionDelegate();
                acStopPara.StartActionEvent += delegate ()
                {
                    acPara.Abort();
                };

                acSerie.AddAction(acStopPara);
                // acPara1 runs the beams and the sweep series together, so the beams stay visible
                // for as long as the sweeps run.
                acPara1.AddAction(acPara);
                acPara1.AddAction(acSerie);
                LevelController.instance.actionManager.Add(acPara1);
            }
            return true;
        }

        public static ActionBase GetThunderEffect(ElementShapeBase _shape, ElementLength _length)
        {
            ActionParallel ActPara = new ActionParallel();
            // The beam starts at the centre of the shape's face rectangle and first points at the
            // midpoint of the length.
            Vector2 cPos = _shape.GetFaceRct().center;
            Vector2 Pt1 = _length.m_P1;
            Vector2 Pt2 = _length.m_P2;
            Vector2 Dir = (Pt1-Pt2).normalized;
            float Dist = (Pt1 - Pt2).magnitude;

        var ActTh = new ActionThunder(cPos, (Pt1+Pt2)/2,-1f);
            ActTh.SetFadeOut(true, 0.3f);
            ActTh.SetSnapAlpha(0.5f);
            ActTh.SetBeamTintColor(Color.white, false);
            ActTh.SetSnapTintColor(ActionThunder.GetColorRGBFromHSV(_length.m_HSV, 1f), false);
            ActTh.SetSnapAlpha(0f);
        var acTh = new ActionDelegate();

            // These random offsets are drawn once per call, so each length's beam wobbles at a
            // slightly different tempo.
            float RandomTempo11 = UnityEngine.Random.Range(-0.1f, 0.1f);
            float RandomTempo12 = UnityEngine.Random.Range(-0.1f, 0.1f) * 0.25f;
            float RandomNormal21 = UnityEngine.Random.Range(-0.1f, 0.1f);
            float RandomNormal22 = UnityEngine.Random.Range(-0.1f, 0.1f);
            acTh.DoActionEvent += delegate ()
            {


                float SpeedTime = Time.time * 10;
                // Each cosine lies in [-1, 1], so sig1 stays within [-0.4, 0.4]. The beam end
                // therefore moves along the segment at most 0.2 × Dist from the midpoint, which is
                // inside the segment.
                var sig1 = (Mathf.Cos(SpeedTime * (1 + RandomTempo11)) + Mathf.Cos(SpeedTime * (0.33f + RandomTempo12))) / 5;
                    
                    ActTh.SetPnt2((Pt1 + Pt2) / 2 + Dir * sig1 * (Dist/2));
                    return true;
            };

            ActPara.AddAction(acTh);
            ActPara.AddAction(ActTh);
            return ActPara;
        }

        public static List<ElementLength> TriLLength (List<ElementLength> _llength)
        {
            // NbrLength caps the number of passes at three times the count. Each pass moves at
            // most one length into the chain.
            int NbrLength = _llength.Count * 3;
            var TriLLength = new List<ElementLength>();
            ElementLength Lint = _llength[0];
            TriLLength.Add(_llength[0]);
            // The input list is consumed: the head and every length placed in the chain are
            // removed from it. The caller must pass at least one length.
            _llength.RemoveAt(0);

            for (int i = 0; i < NbrLength; i++)
            {
                for (int k = 0; k < _llength.Count; k++)
                {
                    // A length joins the chain when any of its endpoints is within 1 unit of an
                    // endpoint of the last length added. Example: starting from A (0,0)-(10,0)
                    // with B (10,0)-(10,10) and C (10,10)-(0,10) left, B is added through (10,0),
                    // then C through (10,10).
                    if (    EqualityUtility.AreSamePoint(_llength[k].m_P1, Lint.m_P1, 1) || 
                            EqualityUtility.AreSamePoint(_llength[k].m_P1, Lint.m_P2, 1) ||
                            EqualityUtility.AreSamePoint(_llength[k].m_P2, Lint.m_P2, 1) ||
                            EqualityUtility.AreSamePoint(_llength[k].m_P2, Lint.m_P1, 1))
                    {
                        TriLLength.Add(_llength[k]);
                        Lint = _llength[k];
                        _llength.RemoveAt(k);
                        break;
                    }
                }
            }
            // A single leftover length that never connected is still added at the end. If two or
            // more are left over, none of them are returned.
            if (_llength.Count == 1)
                TriLLength.Add(_llength[0]);
            return TriLLength;
        }
    }
}
