/*
 * Holds a named, ordered list of chapter names and converts it to and from a key/value dictionary
 * for JSON. Deserialize builds a fresh Book from the m_BookName and m_LChapPtoNames entries, and
 * GetData writes the same two keys back, so the key strings in both methods must stay in step.
 */
using System.Collections.Generic;
using TalreLin.Geometry.Json;

namespace TalreLin.Geometry.Core.Levels
{
    public class Book : IJsonSerializable<Book>
    {
        public string name = "BookX";

        public List<string> chapterNames;

        public Book()
        {
            chapterNames = new List<string>();
        }

        /// <summary>
        /// Returns a new instance and leaves this one untouched, so a blank Book can serve as the
        /// prototype that BookBank passes to the directory loader.
        /// </summary>
        public Book Deserialize(Dictionary<string, object> data)
        {
            var request = new JsonRequest(data);

            var book = new Book
            {
                name = request.OptionalStringField("m_BookName", "BookX"),
                chapterNames = request.DecodeListType<string>("m_LChapPtoNames")
            };
            return book;
        }

        public Dictionary<string, object> GetData()
        {
            var data = new Dictionary<string, object>();
            data.Add("m_BookName", name);
            data.Add("m_LChapPtoNames", chapterNames);
            return data;
        }

        public string Serialize()
        {
            return Json.Json.Serialize(GetData());
        }

        /// <summary>
        /// Linear, case-sensitive search for the first exact match: with chapters ["A", "B"], "B"
        /// gives 1 and "C" gives -1.
        /// </summary>
        public int GetIndex(string _name)
        {
            for (var i = 0; i < chapterNames.Count; i++)
            {
                if (chapterNames[i] == _name)
                    return i;
            }

            return -1;
        }
    }
}
