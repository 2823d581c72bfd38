// Stand-in for UnityEngine.JsonUtility over Newtonsoft.Json: the fields Unity's serializer writes (public or [SerializeField], of the kinds it supports), no properties, enums as numbers, no nulls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        // Unity's serializer stops at this depth of nested classes.
        const int k_MaxDepth = 10;

        static readonly JsonSerializer s_Serializer = JsonSerializer.Create(new JsonSerializerSettings
        {
            ContractResolver = new UnityFieldsResolver(),
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
            Culture = System.Globalization.CultureInfo.InvariantCulture,
        });

        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint)
        {
            // Unity's ToJson also throws ArgumentException when given an engine object other than
            // a MonoBehaviour or ScriptableObject. This stub has no such check and writes the
            // serialized fields of any object it is given.
            if (obj == null) return "";
            var text = new StringWriter(System.Globalization.CultureInfo.InvariantCulture);
            using (var writer = new JsonTextWriter(text) { Formatting = prettyPrint ? Formatting.Indented : Formatting.None, Indentation = 4 })
                Write(writer, obj, obj.GetType(), 0);
            return text.ToString();
        }

        // Writes a value as Unity's serializer does: a null string as "", a null array or list as [], a null class as a new one.
        static void Write(JsonWriter w, object value, Type type, int depth)
        {
            if (type == typeof(string)) w.WriteValue((string)value ?? "");
            else if (type.IsEnum) w.WriteValue(Convert.ToInt64(value));
            else if (type.IsPrimitive) w.WriteValue(value);
            else if (type.IsArray || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type item = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                w.WriteStartArray();
                if (value != null) foreach (object o in (IList)value) Write(w, o, item, depth + 1);
                w.WriteEndArray();
            }
            else if (IsEngineType(type) && type.IsValueType) s_Serializer.Serialize(w, value, type);
            else
            {
                value = value ?? Activator.CreateInstance(type, true);
                w.WriteStartObject();
                foreach (FieldInfo f in SerializedFields(type))
                {
                    bool nested = !f.FieldType.IsPrimitive && !f.FieldType.IsEnum && f.FieldType != typeof(string);
                    if (nested && depth + 1 >= k_MaxDepth) continue;
                    w.WritePropertyName(f.Name);
                    Write(w, f.GetValue(value), f.FieldType, depth + 1);
                }
                w.WriteEndObject();
            }
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type)
        {
            // Unity's FromJson also throws ArgumentNullException for a null type, and
            // ArgumentException for abstract types or UnityEngine.Object subclasses. This stub has
            // neither check, so such calls fail instead on the null type or inside
            // Activator.CreateInstance.
            if (string.IsNullOrEmpty(json)) return null;
            object obj = type.IsValueType ? Activator.CreateInstance(type) : Activator.CreateInstance(type, true);
            return Overwrite(json, obj);
        }

        static object Overwrite(string json, object obj)
        {
            using (var reader = new JsonTextReader(new StringReader(json)))
            {
                JsonContract contract = s_Serializer.ContractResolver.ResolveContract(obj.GetType());
                if (obj.GetType().IsValueType) obj = s_Serializer.Deserialize(reader, obj.GetType()) ?? obj;
                else if (contract is JsonObjectContract) s_Serializer.Populate(reader, obj);
                else throw new ArgumentException("JSON must represent an object type.");
            }
            FillNulls(obj, 0);
            return obj;
        }

        /// <summary>The fields Unity serializes on a type of the game: public or [SerializeField], not [NonSerialized], static, const or readonly.</summary>
        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            var chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType) chain.Insert(0, t);
            foreach (Type t in chain)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute)) || !(f.IsPublic || f.IsDefined(typeof(SerializeField)))) continue;
                    if (Supported(f.FieldType, true)) yield return f;
                }
        }

        // Unity's serializable kinds: primitives, strings, enums, its own value types, [Serializable] classes and structs,
        // and arrays or List<T> of these (not nested); references to engine objects are left out here.
        static bool Supported(Type t, bool allowList)
        {
            if (t.IsPrimitive || t == typeof(string) || t.IsEnum) return true;
            if (t.IsArray) return allowList && t.GetArrayRank() == 1 && Supported(t.GetElementType(), false);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return allowList && Supported(t.GetGenericArguments()[0], false);
            // Unity writes a field that references an engine object as that object's instance ID.
            // This stub drops such fields, and arrays or lists of them, so they are neither
            // written nor read.
            if (typeof(Object).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface || t.IsGenericTypeDefinition) return false;
            if (t.Assembly == typeof(Object).Assembly && t.IsValueType) return true;
            return t.IsDefined(typeof(SerializableAttribute), false) && !typeof(IEnumerable).IsAssignableFrom(t) && t.Namespace?.StartsWith("System") != true;
        }

        static bool IsEngineType(Type t) => t.Assembly == typeof(Object).Assembly;

        /// <summary>Unity's serializer leaves no null in what it reads: strings become "", arrays and lists empty, nested classes new.</summary>
        static void FillNulls(object obj, int depth)
        {
            if (obj == null || depth >= k_MaxDepth || obj.GetType().IsValueType && IsEngineType(obj.GetType())) return;
            foreach (FieldInfo f in SerializedFields(obj.GetType()))
            {
                Type t = f.FieldType;
                object value = f.GetValue(obj);
                if (value == null)
                {
                    if (t == typeof(string)) value = "";
                    else if (t.IsArray) value = Array.CreateInstance(t.GetElementType(), 0);
                    else if (t.IsClass && depth + 1 < k_MaxDepth) value = Activator.CreateInstance(t, true);
                    if (value == null) continue;
                    f.SetValue(obj, value);
                }
                if (value is IList list)
                {
                    foreach (object item in list) FillNulls(item, depth + 1);
                }
                else if (!t.IsPrimitive && !t.IsEnum && t != typeof(string))
                {
                    FillNulls(value, depth + 1);
                    if (t.IsValueType) f.SetValue(obj, value);
                }
            }
        }

        class UnityFieldsResolver : DefaultContractResolver
        {
            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                JsonObjectContract contract = base.CreateObjectContract(objectType);
                // The engine's own value types say how they are written (x, y...); the game's types are read field by field.
                if (IsEngineType(objectType)) return contract;
                contract.Properties.Clear();
                foreach (FieldInfo f in SerializedFields(objectType))
                {
                    if (contract.Properties.Contains(f.Name)) continue;
                    JsonProperty p = CreateProperty(f, MemberSerialization.Fields);
                    p.Readable = p.Writable = true;
                    p.PropertyName = f.Name;
                    contract.Properties.AddProperty(p);
                }
                return contract;
            }

            protected override JsonConverter ResolveContractConverter(Type objectType) =>
                IsEngineType(objectType) ? base.ResolveContractConverter(objectType) : null;
        }
    }
}
