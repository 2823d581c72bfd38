/*
 * Collects levels loaded from JSON, finds them by name, and builds a static editor level whose
 * tools are the names of all rules. This instance is exposed statically between Zenject's
 * Initialize and Dispose calls. Loaded levels are only appended, and GetLevel returns the first
 * level with a given name.
 */
using System;
using System.Collections.Generic;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Core.Rules;
using TalreLin.Geometry.Display;
using TalreLin.Geometry.Utilities;
using Zenject;

namespace TalreLin.Geometry.Core.Levels
{
    public class LevelBank : IInitializable, IDisposable
    {
        public readonly List<Level> levels = new List<Level>();
        /// <summary>
        /// Static, so the editor level built by CreateLevelEditor outlives the bank instance that
        /// created it.
        /// </summary>
        public static Level levelEditor;

        public static LevelBank Instance { get; private set; }

        public void Initialize()
        {
            Instance = this;
        }

        public void Dispose()
        {
            Instance = null;
        }

        public void Load(string path, bool isInternal = true)
        {
            var levels = new List<Level>();
            levels = FileUtility.LoadJsonDirectory(new Level(), path, isInternal);
            this.levels.AddRange(levels);
        }

        // WARNING can return null
        public static Level LoadLevel(string path, bool isInternal = true)
        {
            // ColorManager.Init runs before every parse, including when a level is loaded without
            // being stored.
            ColorManager.Init();

            return FileUtility.LoadJson(new Level(), path, isInternal);
        }

        // WARNING can return null
        public Level LoadAndStoreLevel(string path, bool isInternal = true)
        {
            // Only a level that loaded successfully is stored, so a null result leaves the list
            // unchanged.
            var level = LoadLevel(path, isInternal);
            if (level != null)
                levels.Add(level);

            return level;
        }

        public Level GetLevel(string name)
        {
            for (var i = 0; i < levels.Count; i++)
            {
                if (levels[i].name == name)
                    return levels[i];
            }

            return null;
        }

        public void CreateLevelEditor(RuleManager ruleManager)
        {
            levelEditor = new Level();
            levelEditor.name = "Editor";
            var _ruleManager = ruleManager;
            var rules = _ruleManager.rules;
            levelEditor.tools = new List<string>();
            // Tool names follow the order of the RuleManager's rules, one per rule.
            for (var i = 0; i < rules.Count; i++)
                levelEditor.tools.Add(rules[i].m_Name);
            levelEditor.elements = new List<Elements.ElementBase>();
        }
    }
}
