/*
 * Holds a level's ID and fun factor and converts them to and from a JSON dictionary under the keys
 * m_LevelId and m_FunFactor.
 */
using TalreLin.Geometry.Json;

namespace TalreLin.Geometry.Core.Levels
{
	public class LevelInfo : IJsonSerializable<LevelInfo>
	{
		public string levelId = "";

		public int funFactor;

		//////////////////////////////////////////////////////////
		/// PUBLIC
		//////////////////////////////////////////////////////////
		public System.Collections.Generic.Dictionary<string, object> GetData()
		{
			System.Collections.Generic.Dictionary<string, object> data = new System.Collections.Generic.Dictionary<string, object>();

			data.Add("m_LevelId", levelId);
			data.Add("m_FunFactor", funFactor);

			return data;
		}

		/// <summary>
		/// Returns a new LevelInfo instead of filling this one. A missing m_LevelId becomes empty,
		/// and a missing m_FunFactor defaults to 2.
		/// </summary>
		public LevelInfo Deserialize(System.Collections.Generic.Dictionary<string, object> data)
		{
			LevelInfo levelInfo = new LevelInfo();
			JsonRequest jsonRequest = new JsonRequest(data);

			levelInfo.levelId = jsonRequest.OptionalStringField("m_LevelId", "");
			
			levelInfo.funFactor = jsonRequest.OptionalIntField("m_FunFactor", 2);
			
			return levelInfo;
		}

		public string Serialize()
		{
			// Serializes the same dictionary GetData builds, so both keys always appear in the
			// output.
			return Json.Json.Serialize(GetData());
		}
	}
}
