/*
 * Turns a click on an isosceles triangle into two propagated facts: a matching angle and a
 * matching side length. UpdateMouse snaps the pick to a triangle and calls ExecuteRule, which runs
 * ComputeAngle and then ComputeLength on it and plays a sound. ComputeAngle looks at the two
 * vertices other than the iso point and, when one has a graph angle and the other lacks one,
 * creates the missing angle and animates the copy. ComputeLength uses
 * FindAndCreateSnakesNotOnIsoPoint and FindOneLength to gather existing and new lengths for the
 * sides meeting at the iso point, gives them one group colour and sweeps a known length onto a new
 * one. Both steps queue their animations on the level's action manager.
 */
using TalreLin.Geometry.Actions;
using TalreLin.Geometry.Audio;
using TalreLin.Geometry.Core.Actions;
using TalreLin.Geometry.Core.Actions.ActCombo;
using TalreLin.Geometry.Core.Display;
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Core.Elements.Shapes;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Input;
using TalreLin.Geometry.Utilities;
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.Geometry.Core.Rules
{
    public class RlIsoToLengthAngle : RlBase
    {
        /// <summary>
        /// Every constructor call assigns this, so it refers to the most recently built instance.
        /// </summary>
        public static RlIsoToLengthAngle m_Inst;

        public RlIsoToLengthAngle()
        {
            RlIsoToLengthAngle.m_Inst = (this);
            this.m_Name = "Iso To Length";
        }

        public override void UpdateMouse()
        {
            base.UpdateMouse();
            // Acts only while the rule waits for its single pick and the mouse controller has an
            // event to emit; a click release and the start of a drag both count as the pick.
            if (RuleManager.mouseController.m_DoEmit && (this.m_State == RlBase.State.Started))
            {
                if ((RuleManager.mouseController.m_CurrentEvt.m_Type == TalreLin.Geometry.Input.MouseController.Type.ClicUp) || (RuleManager.mouseController.m_CurrentEvt.m_Type == TalreLin.Geometry.Input.MouseController.Type.DragStart))
                {
                    // The search looks within 20 units of the press position and filters to
                    // isosceles triangles; the type check below also rejects a null result.
                    ElementBase snapElt = TalreLin.Geometry.Core.Levels.LevelController.GetSnapMgr().GetSnapElt(RuleManager.mouseController.m_CurrentEvt.m_StartRealPos, 20f, TalreLin.Geometry.Core.Display.SnapManager.AcceptSnap.NoTarget, new string[]
                    {
                        "ElementShapeTriIso"
                    });
                    if (snapElt is TalreLin.Geometry.Core.Elements.Shapes.ElementShapeTriIso)
                    {
                        // The triangle goes to SetState before ExecuteRule runs on m_LEltClicked,
                        // and ExecuteRule acts only if that list holds exactly one isosceles
                        // triangle.
                        this.SetState(TalreLin.Geometry.Core.Rules.RlBase.State.JustFinished, snapElt);
                        this.ExecuteRule(TalreLin.Geometry.Core.Levels.LevelController.instance.elementGraphManager, this.m_LEltClicked);
                    }
                }
            }
        }

        /// <summary>
        /// Reuses the length the length manager already holds for P0–P1, or otherwise builds a new
        /// ElementLength in the Contextible state; each call adds exactly one entry to exactly one
        /// of the two lists.
        /// </summary>
        private static void FindOneLength(UnityEngine.Vector2 P0, UnityEngine.Vector2 P1, ref List<TalreLin.Geometry.Core.Elements.ElementLength> LFoundLength, ref List<TalreLin.Geometry.Core.Elements.ElementLength> _LCreatedLength)
        {
            ElementLength elementLength = TalreLin.Geometry.Core.Levels.LevelController.GetEltLengthMgr().FindSegmentLength(P0, P1);
            if (elementLength != null)
            {
                LFoundLength.Add(elementLength);
                return;
            }
            elementLength = new ElementLength(P0, P1, TalreLin.Geometry.Core.Elements.ElementBase.State.Contextible, false);
            _LCreatedLength.Add(elementLength);
        }

        /// <summary>
        /// Visits sides P0–P1, P1–P2 and P2–P0, skipping a side when the iso point lies, within
        /// 0.001, on the vertex opposite it. Example: with the iso point at P0, P1–P2 is skipped
        /// and only the two sides meeting at P0 are looked up; if the iso point matches no vertex,
        /// all three sides are visited.
        /// </summary>
        public static void FindAndCreateSnakesNotOnIsoPoint(TalreLin.Geometry.Core.Elements.Shapes.ElementShapeTriIso _Iso, ref List<TalreLin.Geometry.Core.Elements.ElementLength> LFoundLength, ref List<TalreLin.Geometry.Core.Elements.ElementLength> _LCreatedLength)
        {
            if (!TalreLin.Geometry.Utilities.EqualityUtility.AreSamePoint(_Iso.GetIsoPoint(), _Iso.m_LPnt[2], 0.001f))
            {
                RlIsoToLengthAngle.FindOneLength(_Iso.m_LPnt[0], _Iso.m_LPnt[1], ref LFoundLength, ref _LCreatedLength);
            }
            if (!TalreLin.Geometry.Utilities.EqualityUtility.AreSamePoint(_Iso.GetIsoPoint(), _Iso.m_LPnt[0], 0.001f))
            {
                RlIsoToLengthAngle.FindOneLength(_Iso.m_LPnt[1], _Iso.m_LPnt[2], ref LFoundLength, ref _LCreatedLength);
            }
            if (!TalreLin.Geometry.Utilities.EqualityUtility.AreSamePoint(_Iso.GetIsoPoint(), _Iso.m_LPnt[1], 0.001f))
            {
                RlIsoToLengthAngle.FindOneLength(_Iso.m_LPnt[2], _Iso.m_LPnt[0], ref LFoundLength, ref _LCreatedLength);
            }
        }

        /// <summary>
        /// Sorts the three side lengths into buckets of 10 and returns the first bucket the
        /// dictionary enumerates with a count of one, times 10, or 0 if there is none. Example:
        /// lengths 50.2, 49.8 and 72 give keys 5, 5 and 7, so 70 is returned; three lengths in one
        /// bucket return 0.
        /// </summary>
        public static float GetLessRecurrentLength(UnityEngine.Vector2 v1, UnityEngine.Vector2 v2, UnityEngine.Vector2 v3)
        {
            ElementLineSegment[] array = new ElementLineSegment[]
            {
                new ElementLineSegment(v1, v2, TalreLin.Geometry.Core.Elements.ElementBase.State.Constructed),
                new ElementLineSegment(v3, v2, TalreLin.Geometry.Core.Elements.ElementBase.State.Constructed),
                new ElementLineSegment(v3, v1, TalreLin.Geometry.Core.Elements.ElementBase.State.Constructed)
            };
            Dictionary<float, int> dictionary = new Dictionary<float, int>();
            for (int i = 0; i < 3; i++)
            {
                float key = Mathf.Round(array[i].GetLength() / 10f);
                if (dictionary.ContainsKey(key))
                {
                    dictionary[key] = dictionary[key] + 1;
                }
                else
                {
                    dictionary.Add(key, 1);
                }
            }
            foreach (KeyValuePair<float, int> current in dictionary)
            {
                if (current.Value == 1)
                {
                    float result = current.Key * 10f;
                    return result;
                }
            }
            return 0f;
        }

        /// <summary>
        /// Compares with float ==, so values that differ only by rounding error are not counted; an
        /// empty dictionary gives 0.
        /// </summary>
        public int CountIteration(Dictionary<UnityEngine.Vector2, float> _dico, float _ToCount)
        {
            int num = 0;
            foreach (KeyValuePair<UnityEngine.Vector2, float> current in _dico)
            {
                if (current.Value == _ToCount)
                {
                    num++;
                }
            }
            return num;
        }

        public void ComputeAngle(TalreLin.Geometry.Core.Elements.ElementGraphManager _graph, TalreLin.Geometry.Core.Elements.Shapes.ElementShapeTriIso _SelectedTri)
        {
            UnityEngine.Vector2 isoPoint = _SelectedTri.GetIsoPoint();
            ElementAngleBase elementAngleBase = null;
            ElementAngleBase elementAngleBase2 = null;
            int num = -1;
            for (int i = 0; i < 3; i++)
            {
                if (!(_SelectedTri.m_LPnt[i] == isoPoint))
                {
                    UnityEngine.Vector2 point = _SelectedTri.m_LPnt[i];
                    // Neighbour indices wrap around the point list: with 3 points and i = 0, the
                    // previous index is (3 + 0 − 1) % 3 = 2 and the next is (3 + 0 + 1) % 3 = 1.
                    // Adding Count first keeps the left operand non-negative.
                    int index = (_SelectedTri.m_LPnt.Count + i - 1) % _SelectedTri.m_LPnt.Count;
                    int index2 = (_SelectedTri.m_LPnt.Count + i + 1) % _SelectedTri.m_LPnt.Count;
                    UnityEngine.Vector2 point2 = _SelectedTri.m_LPnt[index];
                    UnityEngine.Vector2 point3 = _SelectedTri.m_LPnt[index2];
                    ElementAngleBase angle = TalreLin.Geometry.Core.Levels.LevelController.GetGraphMgr().GetAngle(point, point2, point3);
                    if (angle == null)
                    {
                        // If more than one vertex lacks an angle, the later index overwrites the
                        // earlier one; likewise only the last found angle is kept.
                        num = i;
                    }
                    else
                    {
                        elementAngleBase2 = angle;
                    }
                }
            }
            // Nothing happens when both angles exist or both are missing.
            if (elementAngleBase2 != null && num != -1)
            {
                int num2 = num;
                int index3 = (_SelectedTri.m_LPnt.Count + num2 - 1) % _SelectedTri.m_LPnt.Count;
                int index4 = (_SelectedTri.m_LPnt.Count + num2 + 1) % _SelectedTri.m_LPnt.Count;
                // The new angle sits at the missing vertex with unit arms toward its next and
                // previous neighbours. If AddAngleToGraphMgr returns null, no animation is queued.
                elementAngleBase = RlCreateAngle.AddAngleToGraphMgr(_graph, _SelectedTri.m_LPnt[num2], (_SelectedTri.m_LPnt[index4] - _SelectedTri.m_LPnt[num2]).normalized, (_SelectedTri.m_LPnt[index3] - _SelectedTri.m_LPnt[num2]).normalized, TalreLin.Geometry.Core.Elements.ElementBase.State.Contextible);
                if (elementAngleBase == null)
                {
                    return;
                }
                // The propagation, a lightning bolt from the triangle's face centre with fade-out
                // enabled, and a delegate run in parallel. Each time the delegate runs, it moves
                // the bolt's second end to the moving angle's position and returns the bolt's
                // GetDoAction value as its own.
                ActCbPropagateAngle ActPropa = new ActCbPropagateAngle(elementAngleBase2, elementAngleBase, true);
                ActionParallel actionParallel = new ActionParallel();
                ActionThunder ActThund = new ActionThunder(_SelectedTri.GetFaceRct().center, _SelectedTri.GetFaceRct().center, 0.7f);
                ActThund.SetFadeOut(true, 0.5f);
                ActionDelegate actionDelegate = new ActionDelegate();
                actionDelegate.DoActionEvent += delegate
                {
                    UnityEngine.Vector2 movingAnglePos = ActPropa.GetMovingAnglePos();
                    ActThund.SetPnt2(movingAnglePos);
                    return ActThund.GetDoAction();
                };
                actionParallel.AddAction(ActPropa);
                actionParallel.AddAction(ActThund);
                actionParallel.AddAction(actionDelegate);
                TalreLin.Geometry.Core.Levels.LevelController.instance.actionManager.Add(actionParallel);
            }
        }

        public void ComputeLength(TalreLin.Geometry.Core.Elements.ElementGraphManager _graph, TalreLin.Geometry.Core.Elements.Shapes.ElementShapeTriIso SelectedTri)
        {
            List<ElementLength> LFoundLength = new List<ElementLength>();
            List<ElementLength> list = new List<ElementLength>();
            RlIsoToLengthAngle.FindAndCreateSnakesNotOnIsoPoint(SelectedTri, ref LFoundLength, ref list);
            // Nothing is linked unless at least one side meeting the iso point already has a
            // length; the first found length supplies the group ID that both lists are coloured
            // with.
            if (LFoundLength.Count == 0)
            {
                return;
            }
            int iD = LFoundLength[0].m_GroupID;
            // With exactly one new length, it is added to the graph with m_DrawElt off, and a wait
            // of ActCbSweepLength.m_Duration is queued as a separate action.
            if (list.Count == 1)
            {
                list[0].m_DrawElt = false;
                _graph.AddElt(list[0], 0, null, true, true);
                ActionSerie action = new ActionSerie();
                ActionWait actionWait = new ActionWait(ActCbSweepLength.m_Duration);
                action.AddAction(actionWait);
                TalreLin.Geometry.Core.Levels.LevelController.instance.actionManager.Add(action);
            }
            TalreLin.Geometry.Core.Elements.ElementLength.ColorSnakes(LFoundLength, iD);
            TalreLin.Geometry.Core.Elements.ElementLength.ColorSnakes(list, iD);
            // When something was created, bolts from the triangle to the first found and the first
            // created length run beside a series. In that series the found length is swept onto
            // the created one, followed by a delegate that marks the found length Starter and
            // aborts the bolts.
            if (list.Count > 0)
            {
                ActionParallel action2 = new ActionParallel();
                ActionParallel ActP = new ActionParallel();
                ActP.AddAction(ElementLengthManager.GetThunderEffect(SelectedTri, LFoundLength[0]));
                ActP.AddAction(ElementLengthManager.GetThunderEffect(SelectedTri, list[0]));
                ActCbSweepLength actCbSweepLength = new ActCbSweepLength(LFoundLength[0], list[0]);
                ActionSerie actionSerie = new ActionSerie();
                ActionDelegate actionDelegate = new ActionDelegate();
                actionDelegate.StartActionEvent += delegate
                {
                    if (LFoundLength.Count > 0 && LFoundLength[0] != null)
                    {
                        LFoundLength[0].SetState(TalreLin.Geometry.Core.Elements.ElementBase.State.Starter, true);
                    }
                    ActP.Abort();
                };
                actionSerie.AddAction(actCbSweepLength);
                actionSerie.AddAction(actionDelegate);
                action2.AddAction(ActP);
                action2.AddAction(actionSerie);
                TalreLin.Geometry.Core.Levels.LevelController.instance.actionManager.Add(action2);
            }
        }

        /// <summary>
        /// Acts only on exactly one isosceles triangle, doing the angle step before the length
        /// step. It returns true and plays the sound even when neither step changes anything.
        /// </summary>
        public override bool ExecuteRule(TalreLin.Geometry.Core.Elements.ElementGraphManager _graph, List<TalreLin.Geometry.Core.Elements.ElementBase> _lEltB)
        {
            if (_lEltB.Count == 1 && _lEltB[0] is TalreLin.Geometry.Core.Elements.Shapes.ElementShapeTriIso)
            {
                TalreLin.Geometry.Core.Elements.Shapes.ElementShapeTriIso selectedTri = _lEltB[0] as TalreLin.Geometry.Core.Elements.Shapes.ElementShapeTriIso;
                this.ComputeAngle(_graph, selectedTri);
                this.ComputeLength(_graph, selectedTri);
                AudioManager.PlayClip2D("Sounds/Gameplay/ShapePower", 1f, false);
                return true;
            }
            return false;
        }

        public override void OnGUI()
        {
        }
    }
}
