/*
 * Holds one level's recorded help data: a level name and an ordered list of HelpRule entries. It
 * converts them to and from a string-keyed dictionary for the JSON layer. Serialize turns the
 * dictionary from GetData into JSON text, and Deserialize reads such a dictionary into a new
 * instance.
 */
using System.Collections.Generic;
using TalreLin.Geometry.Json;

namespace TalreLin.Geometry.Core.Help
{
    public class HelpData : IJsonSerializable<HelpData>
    {
        #region variables
        public string m_HpLevelName = "";
        public List<HelpRule> m_LHpRule = new List<HelpRule>();
        #endregion

        #region IJsonSerializable functions
        /// <summary>
        /// Returns a new object and leaves this one unchanged. A missing level name falls back to
        /// "HpLevelX".
        /// </summary>
        public HelpData Deserialize(Dictionary<string, object> data)
        {
            HelpData _loadedObject = new HelpData();

            JsonRequest request = new JsonRequest(data);
            _loadedObject.m_HpLevelName = request.OptionalStringField("m_HpLevelName", "HpLevelX");
            _loadedObject.m_LHpRule = request.DecodeListType("m_LHpRule", new HelpRule());

            return _loadedObject;
        }

        public Dictionary<string, object> GetData()
        {
            Dictionary<string, object> _dico = new Dictionary<string, object>();

            _dico.Add("m_HpLevelName", m_HpLevelName);
            // Each rule is turned into its own dictionary, so the output nests one dictionary per
            // rule.
            _dico.Add("m_LHpRule", JsonRequest.TransformLDico(m_LHpRule));

            return _dico;
        }
        #endregion

        #region functions
        public string Serialize()
        {
            var data = GetData();
            return Json.Json.Serialize(data, true);
        }
        #endregion
    }
}
