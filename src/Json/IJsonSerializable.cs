/*
 * Writes an object as a string, builds a T from a string-keyed dictionary, or returns its data.
 */
using System.Collections.Generic;

namespace TalreLin.Geometry.Json
{
	public interface IJsonSerializable<out T>
	{
		string Serialize ();

		T Deserialize(Dictionary<string, object> data);

		Dictionary<string, object> GetData ();
	}
}
