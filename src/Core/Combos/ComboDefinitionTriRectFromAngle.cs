/*
 * Recognizes a combo whose last input node is a right angle while the current context holds a
 * triangle, and morphs that triangle into a right triangle. TestInput and ApplyEffect share the
 * IsTriRect check. ApplyEffect re-runs that check and reads the context triangle's first three
 * points. It then looks up the matching triangle in the element graph and, if that triangle is an
 * ElementShapeTriBase or ElementShapeTriIso, queues a morph toward an ElementShapeTriRect plus an
 * ActionThunderAngle from the angle. m_ShapeBase must be set before ContextFitWithCombo(this) is
 * asked.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Core.Elements.Characters;
using TalreLin.Geometry.Core.Elements.Shapes;
using TalreLin.Geometry.Core.Actions;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Core.Combos;
using TalreLin.Geometry.Core.Help;
using TalreLin.Geometry.Utilities;
using TalreLin.Geometry.Audio;

namespace TalreLin.Geometry.Core.Combos
{
	public class ComboDefinitionTriRectFromAngle : ComboDefinitionShape
	{
        #region Fields

        /// <summary>
        /// Reset to null at the start of every ApplyEffect and set to the context triangle only
        /// when IsTriRect passes there.
        /// </summary>
        public ElementShapeTriBase m_TriBase = null;

        #endregion

        #region Methods

		/// <summary>
		/// Returns only Finished or NotValid, so a single matching right-angle node completes the
		/// combo at once.
		/// </summary>
		public override CbState TestInput(List<ComboInputManager.ComboNode> _LNode)
		{
            if (IsTriRect(_LNode))
			{
                return CbState.Finished;
			}
			return CbState.NotValid;
		}

        #region Private

        bool IsTriRect(List<ComboInputManager.ComboNode> _LNode)
        {
            // Guards the last-index read below; an empty list is never valid.
            if (_LNode.Count < 1)
                return false;

            // Exact type comparison, so a subclass of ElementAngleRight does not match.
            if (_LNode[_LNode.Count - 1].element.GetType() != typeof(ElementAngleRight))
                return false;

            // contextDefine is tested first so the short-circuit skips reading
            // currentContextElements[0] when no context is defined.
            if (!ComboManager.instance.contextManager.contextDefine ||
                !(ComboManager.instance.contextManager.currentContextElements[0] is ElementShapeTriBase))
                return false;

	        return true;
        }
		
        #endregion

		public override void ApplyEffect(List<ComboInputManager.ComboNode> _LNode)
		{
            m_TriBase = null;
            List<Vector2> LPnt = new List<Vector2>();
            if (_LNode.Count >= 1)
            {
                // IsTriRect reads only the last node, so this one-node list gives the same answer
                // as the full list.
                List<ComboInputManager.ComboNode> LNodeTriRct = new List<ComboInputManager.ComboNode>();
                LNodeTriRct.Add(_LNode[_LNode.Count - 1]);

                if (IsTriRect(LNodeTriRct))
                {
                    m_TriBase = (ElementShapeTriBase)ComboManager.instance.contextManager.currentContextElements[0];
                    LPnt.AddRange(m_TriBase.GetPntShape());

                    // Only the first three points are used; fewer than three points skips the
                    // effect.
                    if(LPnt.Count >= 3)
                    {
                        ElementShapeTriRect triRct = new ElementShapeTriRect(LPnt[0], LPnt[1], LPnt[2], ElementBase.State.Constructed);
                        triRct.m_DrawCharacter = false;

                        ElementShapeTriBase triBaseNew = new ElementShapeTriBase(LPnt[0], LPnt[1], LPnt[2], ElementBase.State.Constructed);
                        triBaseNew.m_DrawCharacter = false;

                        // A fresh triangle built from the same points is used as the lookup key to
                        // fetch the matching element already in the graph.
                        ElementShapeTriBase triBaseExist = (ElementShapeTriBase)LevelController.instance.elementGraphManager.FindIfEltAlreadyExistAndGetElt(triBaseNew);

                        if (triBaseExist != null)
                        {
                            // Exact type checks, so an existing ElementShapeTriRect or any other
                            // subclass is left unchanged.
                            if (triBaseExist.GetType() == typeof(ElementShapeTriBase) ||
                                triBaseExist.GetType() == typeof(ElementShapeTriIso))
                            {
                                // Set before the context check because ContextFitWithCombo
                                // receives this combo and may read its shape.
                                m_ShapeBase = triBaseExist;

                                if (!ComboManager.instance.contextManager.ContextFitWithCombo(this))
                                {
                                    return;
                                }

                                triBaseExist.m_DrawCharacter = false;
                                triRct.m_DrawCharacter = false;

                                ActionMorphingShape actionMorph = ComboDefinitionBank.CreateNewMorphAction(triRct);

                                ActionMorphingShape actionMorphingShape = new ActionMorphingShape(triBaseExist, triRct, ActionThunder.GetColorRGBFromHSV(((ElementAngleBase)_LNode[_LNode.Count - 1].element).GetHSVAngle(), 1.0f));

                                // The morph is queued, selection restarted, recorded and sound
                                // played only when CreateNewMorphAction returns null; the thunder
                                // below is added in both cases.
                                if (actionMorph == null)
                                {
                                    LevelController.instance.actionManager.Add(actionMorphingShape);
                                    _LNode[_LNode.Count - 1].actionSelect.RestartSelection();
                                    ComboDefinitionBank.triangleShapeActions.Add(actionMorphingShape);
                                    AudioManager.PlayClip2D("Sounds/Gameplay/win-win-double-long");
                                }
                                ActionThunderAngle ActionTgTriInput = new ActionThunderAngle(3.0f, triRct.GetFaceRct().center, new ElementAngleBase[] { (ElementAngleBase)_LNode[_LNode.Count - 1].element });
                                LevelController.instance.actionManager.Add(ActionTgTriInput);

                                // Called with the new thunder's angles before that thunder is
                                // recorded in thunderAngleActions.
                                ComboDefinitionBank.KillIfFoundActionThunderFromAngle(ActionTgTriInput.GetLAngleBase());
                                ComboDefinitionBank.thunderAngleActions.Add(ActionTgTriInput);

                                HelpManager.NotifyRuleExecuted("TriRect_Angle",
                                    ElementBase.GetLEltFromAElt(new ElementBase[] { _LNode[_LNode.Count - 1].element }), triRct);
                            }
                        }
                    }
                }
            }
		}

        /// <summary>
        /// Matches a point within 0.01 on each axis, e.g. (1.005, 2) matches (1, 2) but (1.02, 2)
        /// does not.
        /// </summary>
        private bool ListContainPnt(List<Vector2> _l, Vector2 _pnt)
        {
            for (int i = 0; i < _l.Count; i ++)
            {
                if (Mathf.Abs(_l[i].x - _pnt.x) < 0.01f &&
                    Mathf.Abs(_l[i].y - _pnt.y) < 0.01f)
                    return true;
            }
            return false;
        }

        #endregion
	}
}
