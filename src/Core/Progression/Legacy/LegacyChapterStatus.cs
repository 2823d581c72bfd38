/*
 * Holds one chapter's legacy progress as a list of level statuses and converts it to the current
 * ChapterStatus type. Only LevelsStatus goes through the dictionary form. GetData does not write
 * id and Deserialize does not read it, so id must be assigned separately before ToChapterStatus
 * splits it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalreLin.Geometry.Json;
using UnityEngine;

namespace TalreLin.Geometry.Core.Progression.Legacy
{
    [Serializable]
    public class LegacyChapterStatus : IJsonSerializable<LegacyChapterStatus>
    {
        public string id;
        public List<LegacyLevelStatus> LevelsStatus;

        public LegacyChapterStatus()
        {
            LevelsStatus = new List<LegacyLevelStatus>();
        }

        public string Serialize()
        {
            return Json.Json.Serialize(GetData());
        }

        public Dictionary<string, object> GetData()
        {
            var data = new Dictionary<string, object>();
            data.Add("LevelsStatus", JsonRequest.TransformLDico(LevelsStatus));
            return data;
        }

        public LegacyChapterStatus Deserialize(Dictionary<string, object> data)
        {
            var req = new JsonRequest(data);

            var res = new LegacyChapterStatus();
            res.LevelsStatus = req.DecodeListType("LevelsStatus", new LegacyLevelStatus());
            return res;
        }

        /// <summary>
        /// Keeps the text after the last slash: "book/ch2" becomes "ch2", and an ID without a slash
        /// stays the same.
        /// </summary>
        private string FormatLegacyChapterId(string id)
        {
            return id.Split('/').Last();
        }

        /// <summary>
        /// The legacy levels are converted in their existing order.
        /// </summary>
        public ChapterStatus ToChapterStatus()
        {
            var chapter = new ChapterStatus
            {
                id = FormatLegacyChapterId(id),
                levels = LevelsStatus.Select(l => l.ToLevelStatus()).ToList(),
            };

            return chapter;
        }
    }
}
