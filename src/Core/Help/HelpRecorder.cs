/*
 * Records help steps as rules, each holding the elements that appeared since the step before. Init
 * must run first to snapshot the level's elements as the baseline; each accepted rule adds its
 * elements to that baseline, so successive calls capture only what is new.
 */
using System.Collections.Generic;
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Core.Levels;


namespace TalreLin.Geometry.Core.Help
{
    public class HelpRecorder
    {
        public readonly List<HelpRule> rules = new List<HelpRule>();
        private readonly List<ElementBase> currentElements = new List<ElementBase>();

        public void Init()
        {
            rules.Clear();
            currentElements.Clear();
            currentElements.AddRange(LevelController.instance.elementGraphManager.GetFullElements());
        }

        /// <summary>
        /// Without an explicit list, keeps each level element that matches no recorded one by
        /// IsSamePlace. An empty result adds no rule, and _startElt must be non-null.
        /// </summary>
        public void AddNewRule(string _name, List<ElementBase> _startElt, List<ElementBase> _lElt = null)
        {
            var allElements = new List<ElementBase>();
            var levelElements = LevelController.instance.elementGraphManager.GetFullElements();

            if (_lElt == null || _lElt.Count == 0)
            {
                for (int i = 0; i < levelElements.Count; i++)
                {
                    bool exists = false;

                    for (int i2 = 0; i2 < currentElements.Count; i2++)
                        if (levelElements[i].IsSamePlace(currentElements[i2]))
                        {
                            exists = true;
                            break;
                        }

                    if (!exists)
                        allElements.Add(levelElements[i]);
                }
            }
            else
                allElements.AddRange(_lElt);

            if (allElements.Count > 0)
            {
                var rule = new HelpRule();
                rule.name = _name;
                rule.elements = allElements;
                rule.startElements.AddRange(_startElt);

                rules.Add(rule);

                // Extends the baseline so the next rule leaves these elements out.
                currentElements.AddRange(allElements);
            }
        }
    }
}
