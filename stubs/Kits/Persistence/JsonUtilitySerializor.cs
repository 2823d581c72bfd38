// Stand-in for the studio persistence kit's JSON serializer: UnityEngine.JsonUtility for objects; plain values (which JsonUtility cannot hold alone) through Newtonsoft.Json.
using System;
using Newtonsoft.Json;
using UnityEngine;

namespace VALROVIA.Persistence
{
    public class JsonUtilitySerializor : ISerializor<string>
    {
        public string Serialize(object value) => ValueJson.ToJson(value);
        public TObject Deserialize<TObject>(string data) => (TObject)ValueJson.FromJson(data, typeof(TObject));
    }

    internal static class ValueJson
    {
        static bool IsPlain(Type type) => type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal);

        public static string ToJson(object value) => value == null || IsPlain(value.GetType()) ? JsonConvert.SerializeObject(value) : JsonUtility.ToJson(value);

        public static object FromJson(string json, Type type) => IsPlain(type) ? JsonConvert.DeserializeObject(json, type) : JsonUtility.FromJson(json, type);
    }
}
