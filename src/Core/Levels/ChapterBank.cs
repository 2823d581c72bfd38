/*
 * Gathers chapters loaded from JSON files or directories and exposes this instance statically
 * between Zenject's Initialize and Dispose calls. Loading only appends, so repeated loads can add
 * chapters with the same name, and lookups then return the earliest one.
 */
using System;
using System.Collections.Generic;
using TalreLin.Geometry.Utilities;
using Zenject;

namespace TalreLin.Geometry.Core.Levels
{
    public class ChapterBank : IInitializable, IDisposable
    {
        public readonly List<Chapter> chapters = new List<Chapter>();

        public static ChapterBank Instance { get; private set; }

        public void Initialize()
        {
            Instance = this;
        }

        public void Dispose()
        {
            Instance = null;
        }

        /// <summary>
        /// Appends to the existing list without clearing it first, unlike BookBank.Load.
        /// </summary>
        public void LoadChapters(string _pathDir, bool _interne)
        {
            var _chapters = new List<Chapter>();
            _chapters = FileUtility.LoadJsonDirectory(new Chapter(), _pathDir, _interne);
            chapters.AddRange(_chapters);
        }

        public void LoadChapter(string _pathFile, bool _interne = true)
        {
            var chap = new Chapter();
            chap = FileUtility.LoadJson(new Chapter(), _pathFile, _interne);
            chapters.Add(chap);
        }

        /// <summary>
        /// Returns the first chapter whose name matches exactly, or null when none does.
        /// </summary>
        public Chapter GetChapter(string name)
        {
            for (var i = 0; i < chapters.Count; ++i)
            {
                if (chapters[i].name == name)
                    return chapters[i];
            }

            return null;
        }

        /// <summary>
        /// Looks up each name in order and skips names that have no chapter, so ["A", "missing",
        /// "B"] gives the chapters for A and B only.
        /// </summary>
        public List<Chapter> GetChapter(List<string> name)
        {
            var result = new List<Chapter>();
            for (var i = 0; i < name.Count; ++i)
            {
                var tmp = GetChapter(name[i]);
                if (tmp != null)
                    result.Add(tmp);
            }

            return result;
        }
    }
}
