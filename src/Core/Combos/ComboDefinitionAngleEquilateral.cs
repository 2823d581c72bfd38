/*
 * Turns three selected ElementAngle60 nodes whose corners form an equilateral triangle into a
 * morph of the existing triangle at those corners into an ElementShapeTriEquil. TestInput finishes
 * the combo on each ElementAngle60 node. ApplyEffect then checks the last three nodes with
 * IsEquilateral and finds the supporting triangle in the element graph. It requires that triangle
 * to match the current context before starting or retargeting a morph action, and follows this
 * with a help notice, a thunder effect and a sound.
 */
using System.Collections.Generic;
using TalreLin.Geometry.Core.Actions;
using TalreLin.Geometry.Audio;
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Core.Elements.Shapes;
using TalreLin.Geometry.Core.Help;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Core.Display;
using UnityEngine;

namespace TalreLin.Geometry.Core.Combos
{
    public class ComboDefinitionAngleEquilateral : ComboDefinitionShape
    {
        public override CbState TestInput(List<ComboInputManager.ComboNode> _LNode)
        {
            // Any combo ending on an ElementAngle60 is finished; the real triangle test is left to
            // ApplyEffect.
            if (_LNode.Count > 0 && _LNode[_LNode.Count - 1].element is ElementAngle60)
            {
                return CbState.Finished;
            }
            return CbState.NotValid;
        }
        bool IsEquilateral(IReadOnlyList<ComboInputManager.ComboNode> _LNode)
        {
            List<Vector2> LVector = new List<Vector2>();
            Vector2 dirSum;
            bool isEquirateral;
            // Walks back over at most the last three nodes, stops at the first node that is not an
            // ElementAngle60, and keeps each angle's normalized m_Seg1 + m_Seg2 direction.
            for (int i = _LNode.Count - 1; i >= 0 && i > _LNode.Count - 4; i--)
            {
                if (!(_LNode[i].element is ElementAngle60))
                {
                    break;
                }
                Vector2 vector1 = ((ElementAngle60)_LNode[i].element).m_Seg1;
                Vector2 vector2 = ((ElementAngle60)_LNode[i].element).m_Seg2;
                LVector.Add((vector1 + vector2).normalized);
            }
            dirSum = Vector2.zero;
            isEquirateral = false;
            if (LVector.Count == 3)
            {
                isEquirateral = true;
                for (int i = 0; i < LVector.Count; i++)
                {
                    dirSum += LVector[i];
                }
            }


            // Needs exactly three directions that nearly cancel. Unit vectors 120° apart, such as
            // (1,0), (-0.5,0.866) and (-0.5,-0.866), sum to about zero, which is below the 0.01
            // tolerance.
            return isEquirateral && dirSum.magnitude < 0.01f;
        }
        public override void ShowInput(List<ComboInputManager.ComboNode> nodes)
        {
        }
        public override void ApplyEffect(List<ComboInputManager.ComboNode> _LNode)
        {


            List<Vector2> LPnt = new List<Vector2>();
            if (_LNode.Count >= 3)
            {
                var nodes = new List<ComboInputManager.ComboNode>();
                // Takes the last three nodes, newest first; the order does not change the sum that
                // IsEquilateral tests.
                for (int i = _LNode.Count - 1; i > _LNode.Count - 4; i--)
                {
                    nodes.Add(_LNode[i]);
                }
                if (IsEquilateral(nodes))
                {
                    for (int i = _LNode.Count - 1; i >= 0 && i > _LNode.Count - 4; i--)
                    {
                        Vector2 middle = ((ElementAngle60)_LNode[i].element).m_Pnt;
                        // Corners are deduplicated; with fewer than three distinct corners no
                        // triangle can form, so nothing happens.
                        if (!(LPnt.Contains(middle))) LPnt.Add(middle);
                    }
                    if (LPnt.Count < 3) return;
                    ElementShapeTriEquil equilat = new ElementShapeTriEquil(LPnt[0], LPnt[1], LPnt[2], ElementBase.State.Constructed);

                    ElementShapeTriBase triangle = new ElementShapeTriBase(LPnt[0], LPnt[1], LPnt[2], ElementBase.State.Constructed);

                    // A plain triangle on the same corners is used to look up an already built
                    // triangle, which becomes the morph source.
                    ElementShapeTriBase eshapeTri_Support = (ElementShapeTriBase)LevelController.instance.elementGraphManager.FindIfEltAlreadyExistAndGetElt(triangle, false);

                    // Acts only when the equilateral shape is not already in the graph and a
                    // supporting triangle exists.
                    if (!LevelController.instance.elementGraphManager.FindIfEltAlreadyExist(equilat, SnapManager.AcceptSnap.NoTarget) && eshapeTri_Support != null)
                    {
                        // m_ShapeBase must be set before ContextFitWithCombo runs, because that
                        // check compares it with the first context element.
                        m_ShapeBase = eshapeTri_Support;
                        if (!ComboManager.instance.contextManager.ContextFitWithCombo(this)) { return; }
                        eshapeTri_Support.m_DrawCharacter = false;
                        equilat.m_DrawCharacter = false;
                        ActionMorphingShape prevMorphAction = ComboDefinitionBank.CreateNewMorphAction(equilat);
                        ActionMorphingShape actionMorph = new ActionMorphingShape(eshapeTri_Support, equilat, ActionThunder.GetColorRGBFromHSV(((ElementAngleBase)_LNode[_LNode.Count - 1].element).GetHSVAngle()));

                        // Selections restart before the previous-morph check, so they restart even
                        // when that check returns early.
                        _LNode[_LNode.Count - 1].actionSelect.RestartSelection();
                        _LNode[_LNode.Count - 2].actionSelect.RestartSelection();
                        _LNode[_LNode.Count - 3].actionSelect.RestartSelection();
                        // Without a prior morph the new action is registered. Otherwise the prior
                        // action is retargeted, unless it already morphs to the same shape type in
                        // the same area; in that case the method ends before the help notice, the
                        // thunder and the sound.
                        if (prevMorphAction == null)
                        {
                            LevelController.instance.actionManager.Add(actionMorph);
                            ComboDefinitionBank.triangleShapeActions.Add(actionMorph);
                        }
                        else
                        {
                            ElementShapeBase prevShapeTo = prevMorphAction.m_ShapeTo;
                            if (prevShapeTo.GetType() == equilat.GetType() && ElementFunction.IsSameArea(prevShapeTo.m_LPnt, equilat.m_LPnt)) return;

                            prevMorphAction.EndGoalIfNecessary();
                            prevMorphAction.ChangeShapeToTex(equilat);
                        }
                        // Help
                        HelpManager.NotifyRuleExecuted("Equil_Angle", ElementBase.GetLEltFromAElt(new ElementBase[] { _LNode[_LNode.Count - 1].element, _LNode[_LNode.Count - 2].element, _LNode[_LNode.Count - 3].element }), equilat);
                        // Action thunder 
                        ActionThunderAngle thunderAAngle = new ActionThunderAngle(3f, equilat);
                        LevelController.instance.actionManager.Add(thunderAAngle);
                        ComboDefinitionBank.KillIfFoundActionThunderFromAngle(thunderAAngle.GetLAngleBase());
                        ComboDefinitionBank.thunderAngleActions.Add(thunderAAngle);
                        AudioManager.PlayClip2D("Sounds/Gameplay/win-win-double-short-chimes");
                    }
                }
            }
        }
    }
}
