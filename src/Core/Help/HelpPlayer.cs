/*
 * Follows a recorded help list against the live element graph. doneRules runs parallel to rules,
 * with one flag per rule marking the recorded steps the player has already reached. UpdateRuleDone
 * re-checks unfinished rules by looking up their result elements in the level's graph. It then
 * marks as done any single-element rule whose result is no longer needed. GetNextRule refreshes
 * these flags and returns the first unfinished rule whose start elements are present and
 * consistent, or else a status text. ApplyNextRule adds that rule's elements to the graph
 * directly.
 */
using TalreLin.Geometry.Core.Combos;
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Core.Elements.Shapes;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Menus;
using TalreLin.Geometry.Menus.Play;
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.Geometry.Core.Help
{
    public class HelpPlayer
    {
        #region variables
        private readonly List<HelpRule> rules = new List<HelpRule>();
        /// <summary>
        /// Index-aligned with rules. Init keeps both lists the same length by dropping null rules.
        /// </summary>
        private readonly List<bool> doneRules = new List<bool>();
        #endregion

        #region functions
        public void Init(List<HelpRule> _lhprule)
        {
            // A null list leaves the previous rules and flags in place.
            if (_lhprule == null) { return; }

            rules.Clear();
            rules.AddRange(_lhprule);

            doneRules.Clear();
            for (int i = 0; i < rules.Count; i++)
            {
                if (rules[i] != null)
                {
                    doneRules.Add(false);
                }
                else
                {
                    // Removing in place shifts the next entry into slot i, so i steps back to
                    // check it. For example, [A, null, B] becomes [A, B] with two false flags.
                    rules.RemoveAt(i);
                    --i;
                }
            }
        }

        public void UpdateRuleDone()
        {
            // Does nothing during a non-interruptible tutorial. Here flags only change from false
            // to true.
            if (ScBase.m_ScBaseInst != null && ScBase.m_ScBaseInst is ScPlayLevel && (ScBase.m_ScBaseInst as ScPlayLevel).tutorialManager != null && (ScBase.m_ScBaseInst as ScPlayLevel).tutorialManager.currentTutorial != null && !(ScBase.m_ScBaseInst as ScPlayLevel).tutorialManager.currentTutorial.CanBeInterrupted())
            {
                return;
            }

            for (int i = 0; i < doneRules.Count; ++i)
            {
                if (!doneRules[i] && HpRuleDone(rules[i]))
                {
                    doneRules[i] = true;
                }
            }

            ComputeRuleIsUseLess();
        }

        public string GetNextRuleName()
        {
            // The chosen rule is discarded; only its name or the status text is returned.
            HelpRule rule = new HelpRule();
            string helpButtonText = GetNextRule(ref rule);
            return helpButtonText;
        }

        public List<string> GetLRuleUsedToResolveLevel()
        {
            List<string> lrule = new List<string>();

            for (int i = 0; i < rules.Count; ++i)
            {
                // Duplicates collapse to their first appearance, so rules named [X, Y, X] give [X,
                // Y].
                if (!lrule.Contains(rules[i].name)) { lrule.Add(rules[i].name); }
            }

            return lrule;
        }

        /// <summary>
        /// Returns "Empty Help Record" when there are no rules and "Level Done" when every flag is
        /// set. It returns "Help Record Problem" when rules remain but none can start now. _out is
        /// set only when a rule is found; otherwise it keeps the caller's value.
        /// </summary>
        public string GetNextRule(ref HelpRule _out)
        {
            if (doneRules.Count == 0)
            {
                return "Empty Help Record";
            }

            UpdateRuleDone();

            bool res = true;
            for (int i = 0; i < doneRules.Count; i++)
            {
                if (!doneRules[i])
                {
                    res = false;

                    // Unfinished rules without start elements are never offered, though they still
                    // keep the result from being "Level Done".
                    if (rules[i].startElements.Count > 0)
                    {
                        bool canBeExecuted = true;
                        int gID = -1;
                        int angle = -1;

                        for (int j = 0; j < rules[i].startElements.Count; j++)
                        {
                            // Each start element must exist in the graph. All lengths must share
                            // one group id, and all angles one absolute integer value, or the rule
                            // is skipped for now. For example, angles of 45 and -45.7 both give 45
                            // and count as matching.
                            ElementBase elt = LevelController.instance.elementGraphManager.FindIfEltAlreadyExistAndGetEltNoLine(rules[i].startElements[j]);

                            if (elt == null)
                            {
                                canBeExecuted = false;
                                break;
                            }
                            else if (elt is ElementLength)
                            {
                                if (gID == -1) { gID = elt.m_GroupID; }
                                else if (gID == elt.m_GroupID) { }
                                else { canBeExecuted = false; break; }
                            }
                            else if (elt is ElementAngleBase)
                            {
                                if (angle == -1)
                                {
                                    angle = Mathf.Abs((int)((ElementAngleBase)elt).m_AngleValue);
                                }
                                else if (angle != Mathf.Abs((int)((ElementAngleBase)elt).m_AngleValue))
                                {
                                    canBeExecuted = false;
                                    break;
                                }
                            }
                        }

                        if (canBeExecuted)
                        {
                            _out = rules[i];
                            return rules[i].name;
                        }
                    }
                }
            }

            if (res)
            {
                return "Level Done";
            }
            else
            {
                return "Help Record Problem";
            }
        }

        /// <summary>
        /// Marks the first unfinished rule that has this name and the same element count, and where
        /// every recorded element has a same-place match among the given elements. Returns early
        /// during a non-interruptible tutorial.
        /// </summary>
        public void ValidateRule(string _RuleName, params ElementBase[] _AElt)
        {
            if (ScBase.m_ScBaseInst != null && ScBase.m_ScBaseInst is ScPlayLevel && (ScBase.m_ScBaseInst as ScPlayLevel).tutorialManager != null && (ScBase.m_ScBaseInst as ScPlayLevel).tutorialManager.currentTutorial != null && !(ScBase.m_ScBaseInst as ScPlayLevel).tutorialManager.currentTutorial.CanBeInterrupted())
            {
                return;
            }

            for (int i = 0; i < rules.Count; ++i)
            {
                if (!doneRules[i] && rules[i].name == _RuleName && rules[i].elements.Count == _AElt.Length)
                {
                    bool ruleDone = true;
                    for (int j = 0; j < rules[i].elements.Count; ++j)
                    {
                        bool eltDone = false;
                        for (int z = 0; z < _AElt.Length; ++z)
                        {
                            if (_AElt[z].IsSamePlace(rules[i].elements[j]))
                            {
                                eltDone = true;
                                break;
                            }
                        }

                        if (!eltDone) { ruleDone = false; break; }
                    }

                    if (ruleDone) { doneRules[i] = true; break; }
                }
            }
        }

        /// <summary>
        /// A rule counts as done when every result element exists in the graph, with one shared
        /// group id across lengths and one absolute angle value across angles. A rule with no
        /// elements counts as done. The "FusionMacaron" rule instead maps each of its macarons to a
        /// line and asks whether those lines now share the same macaron.
        /// </summary>
        bool HpRuleDone(HelpRule _rule)
        {
            if (_rule.name == "FusionMacaron")
            {
                List<ElementLineBase> lines = new List<ElementLineBase>();
                for (int k = 0; k < _rule.elements.Count; k++) { lines.Add(LevelController.instance.elementGraphManager.GetLineFromMacaron((ElementMacaron)_rule.elements[k])); }
                return LevelController.instance.elementGraphManager.elementMacaronManager.LinesGetSameMacaron(lines);
            }

            int gID = -1;
            int angle = -1;

            for (int i = 0; i < _rule.elements.Count; i++)
            {
                ElementBase elt = LevelController.instance.elementGraphManager.FindIfEltAlreadyExistAndGetEltNoLine(_rule.elements[i]);

                if (elt == null)
                {
                    return false;
                }
                else if (elt is ElementLength)
                {
                    if (gID == -1) { gID = elt.m_GroupID; }
                    else if (gID != elt.m_GroupID) { return false; }
                }
                else if (elt is ElementAngleBase)
                {
                    if (angle == -1)
                    {
                        angle = Mathf.Abs((int)((ElementAngleBase)elt).m_AngleValue);
                    }
                    else if (angle != Mathf.Abs((int)((ElementAngleBase)elt).m_AngleValue))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        public void ApplyNextRule()
        {
            // When no rule can start, the fresh HelpRule is what the loop walks.
            HelpRule rule = new HelpRule();
            var text = GetNextRule(ref rule);
            Debug.Log("HelpPlayer : " + text);

            for (int i = 0; i < rule.elements.Count; i++)
            {
                // A shape is drawn and any matching copy already in the graph is removed, so the
                // rule's element replaces it.
                if (rule.elements[i] is ElementShapeBase)
                {
                    rule.elements[i].Draw();
                    ElementBase tempElt = LevelController.instance.elementGraphManager.FindIfEltAlreadyExistAndGetEltNoLine(rule.elements[i], false);
                    if (tempElt != null)
                    {
                        LevelController.instance.elementGraphManager.RemoveElt(tempElt);
                    }
                }

                // For the lengths, the color doesn't actually refer to the lengths it has to be the group id
                if (rule.elements[i] is ElementLength)
                {
                    // Lengths are removed before being re-added, so the rule's own group id, which
                    // the comment above says stands in for colour, is what remains.
                    LevelController.instance.elementGraphManager.RemoveElt(rule.elements[i]);
                }

                // After each addition, the element is marked drawn, checked against
                // auto-completing goals, and the flags are refreshed. A later element can
                // therefore already find earlier ones.
                LevelController.instance.elementGraphManager.AddElt(rule.elements[i], 0);
                LevelController.instance.elementGraphManager.FindIfEltAlreadyExistAndGetEltNoLine(rule.elements[i]).m_DrawElt = true;
                ComboManager.instance.goalManager.CheckCompleteGoalAuto(rule.elements[i]);
                UpdateRuleDone();
            }
        }

        /// <summary>
        /// An unfinished rule with exactly one result element is treated as done when that
        /// element's type is not a goal type and no other unfinished rule uses the element as a
        /// start or result.
        /// </summary>
        public void ComputeRuleIsUseLess()
        {
            for (int i = 0; i < rules.Count; i++)
            {
                bool computeUseLess = false;
                if (!doneRules[i] && rules[i].elements.Count == 1)
                {
                    computeUseLess = true;
                }

                if (computeUseLess)
                {
                    bool useLess = true;
                    ElementBase test = rules[i].elements[0];

                    if (ComboManager.instance.goalManager.IsGoalTypePresent(test.GetType().Name))
                    {
                        useLess = false;
                    }

                    if (useLess)
                    {
                        for (int j = 0; j < rules.Count; j++)
                        {
                            // A match in either the start or the result list of another unfinished
                            // rule keeps this rule open; the search stops at the first match.
                            if (j != i && !doneRules[j] && ElementBase.EltListComparaisonSamePlace(false, rules[j].startElements, test))
                            {
                                useLess = false;
                                break;
                            }
                            else if (j != i && !doneRules[j] && ElementBase.EltListComparaisonSamePlace(false, rules[j].elements, test))
                            {
                                useLess = false;
                                break;
                            }
                        }
                    }

                    if (useLess) { doneRules[i] = true; }
                }
            }
        }
        #endregion
    }
}
