/*
 * Describes a chapter: its display assets, its ordered level IDs and its per-level tutorial names,
 * with a round trip to and from JSON dictionaries. Deserialize fills levelTutorials from the file
 * and then copies each entry into levelTutorialMap, which HasLevelTutorial reads, while
 * GetTutoName scans the list instead. Only Deserialize fills the map, so entries added to
 * levelTutorials later are seen by GetTutoName but not by HasLevelTutorial.
 */
using System;
using System.Collections.Generic;
using TalreLin.Geometry.Json;
using UnityEngine;

namespace TalreLin.Geometry.Core.Levels
{
    public class Chapter : IJsonSerializable<Chapter>
    {
        public string name = "";
        public string backgroundName = "";
        public string foregroundName = "";
        public string musicName = "";

        public List<string> levelIds;
        public List<LevelTutoInfo> levelTutorials;
        public readonly Dictionary<string, string> levelTutorialMap;

        public Chapter()
        {
            levelIds = new List<string>();
            levelTutorials = new List<LevelTutoInfo>();
            levelTutorialMap = new Dictionary<string, string>();
        }

        public Chapter(string _name)
        {
            name = _name;
            levelIds = new List<string>();
            levelTutorials = new List<LevelTutoInfo>();
            levelTutorialMap = new Dictionary<string, string>();
        }

        public string Serialize()
        {
            return Json.Json.Serialize(GetData());
        }

        /// <summary>
        /// Missing string fields fall back to fixed defaults instead of failing, and the tutorial
        /// map is filled only after levelTutorials has been decoded.
        /// </summary>
        public Chapter Deserialize(Dictionary<string, object> data)
        {
            var chapter = new Chapter();

            var request = new JsonRequest(data);

            chapter.name = request.OptionalStringField("Name", "Name_Unknow");
            chapter.backgroundName = request.OptionalStringField("Background", "Fond1");
            chapter.foregroundName = request.OptionalStringField("Foreground", "Fond1Plan");
            chapter.musicName = request.OptionalStringField("Music", "Omni-m");
            chapter.levelIds = request.DecodeListType<string>("m_LLvlID");
            chapter.levelTutorials = request.DecodeListType("m_LLevelTutoInfo", new LevelTutoInfo());

            // Dictionary.Add throws if two tutorial entries share a level ID, so a chapter file
            // may list each level at most once.
            foreach (var levelTuto in chapter.levelTutorials)
            {
                chapter.levelTutorialMap.Add(levelTuto.m_LvlID, levelTuto.m_TutoName);
            }

            return chapter;
        }

        public Dictionary<string, object> GetData()
        {
            var data = new Dictionary<string, object>();
            data.Add("Name", name);
            data.Add("Background", backgroundName);
            data.Add("Foreground", foregroundName);
            data.Add("Music", musicName);
            data.Add("m_LLvlID", levelIds);
            // Tutorial entries are written as a list of dictionaries; levelTutorialMap is not
            // written, because Deserialize rebuilds it from this list.
            data.Add("m_LLevelTutoInfo", JsonRequest.TransformLDico(levelTutorials));
            return data;
        }

        public int GetIndex(string _name)
        {
            for (var i = 0; i < levelIds.Count; i++)
            {
                if (levelIds[i] == _name)
                    return i;
            }

            return -1;
        }

        /// <summary>
        /// Returns the tutorial name of the first entry whose level ID matches, or an empty string
        /// when there is none.
        /// </summary>
        public string GetTutoName(string _LvlID)
        {
            for (var i = 0; i < levelTutorials.Count; i++)
            {
                var lti = levelTutorials[i];
                if (lti.m_LvlID == _LvlID)
                    return lti.m_TutoName;
            }

            return "";
        }

        /// <summary>
        /// True only when the level has an entry and that entry's name is not empty, so a level
        /// mapped to "" counts as having no tutorial.
        /// </summary>
        public bool HasLevelTutorial(string levelId)
        {
            return levelTutorialMap.ContainsKey(levelId) && levelTutorialMap[levelId] != "";
        }

        /// <summary>
        /// Drops everything up to and including the first slash: "a/b/c" gives "b/c", and an ID
        /// with no slash is returned unchanged.
        /// </summary>
        public static string RemoveLevelIdSubDir(string _LevelId)
        {
            var ind = _LevelId.IndexOf('/');
            if (ind != -1)
                return _LevelId.Substring(ind + 1);
            return _LevelId;
        }
    }
}
