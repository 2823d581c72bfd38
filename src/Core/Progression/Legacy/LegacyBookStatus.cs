/*
 * Reads and writes a book's saved progress in the legacy layout: a book name plus a list of
 * chapter statuses, each converted through its own dictionary form. Deserialize returns a new
 * object, and GetData writes the same two keys that Deserialize reads.
 */
using System.Collections.Generic;
using TalreLin.Geometry.Json;
using UnityEngine;

namespace TalreLin.Geometry.Core.Progression.Legacy
{
    public class LegacyBookStatus : IJsonSerializable<LegacyBookStatus>
    {
        /// <summary>
        /// Private and set only by Deserialize, so it is kept for the round trip but cannot be read
        /// from outside.
        /// </summary>
        private string bookName = "BookX";
        public List<LegacyChapterStatus> chapters;

        public LegacyBookStatus()
        {
            chapters = new List<LegacyChapterStatus>();
        }

        public LegacyBookStatus Deserialize(Dictionary<string, object> data)
        {
            var request = new JsonRequest(data);

            var book = new LegacyBookStatus
            {
                bookName = request.OptionalStringField("m_BookName", "BookX"),
                chapters = request.DecodeListType("m_LChapterStat", new LegacyChapterStatus())
            };

            return book;
        }

        public Dictionary<string, object> GetData()
        {
            var data = new Dictionary<string, object>();
            data.Add("m_BookName", bookName);
            data.Add("m_LChapterStat", JsonRequest.TransformLDico(chapters));
            return data;
        }

        public string Serialize()
        {
            return Json.Json.Serialize(GetData());
        }
    }
}
