/*
 * Holds one named help step with its elements and the ones to highlight first, and reads and
 * writes them as JSON under fixed keys.
 */
using System.Collections.Generic;
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Json;


namespace TalreLin.Geometry.Core.Help
{
    public class HelpRule : IJsonSerializable<HelpRule>
    {
        public string name = "";
        public List<ElementBase> elements = new List<ElementBase>();
        public List<ElementBase> startElements = new List<ElementBase>(); //not required to make the rule worked, but the first elements to be highlighted


        /// <summary>
        /// Builds and returns a new rule instead of filling this one; a missing name becomes
        /// "LevelX", and elements are rebuilt through ElementFactory.Instance.
        /// </summary>
        public HelpRule Deserialize(Dictionary<string, object> data)
        {
            var obj = new HelpRule();
            var request = new JsonRequest(data);

            obj.name = request.OptionalStringField("m_HpRlName", "LevelX");
            obj.elements = request.DecodeListType<ElementBase>("m_LElt", ElementFactory.Instance);
            obj.startElements = request.DecodeListType<ElementBase>("m_LStartElt", ElementFactory.Instance);

            return obj;
        }

        /// <summary>
        /// The keys must match the ones Deserialize reads.
        /// </summary>
        public Dictionary<string, object> GetData()
        {
            Dictionary<string, object> res = new Dictionary<string, object>();

            res.Add("m_HpRlName", name);
            res.Add("m_LElt", JsonRequest.TransformLDico(elements));
            res.Add("m_LStartElt", JsonRequest.TransformLDico(startElements));

            return res;
        }

        public string Serialize()
        {
            return Json.Json.Serialize(GetData());
        }
    }
}
