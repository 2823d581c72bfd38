using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Numerics;
using Newtonsoft.Json;

namespace TalreLin.Geometry.Json
{
    /// <summary>
    /// Converts between JSON text and the plain objects JsonRequest reads:
    /// Dictionary&lt;string, object&gt;, List&lt;object&gt;, string, int, long, double, bool and null.
    /// </summary>
    public static class Json
    {
        /// <summary>
        /// Integers come back as int, the only type JsonRequest.AsInt accepts; ones outside the int
        /// range come back as long, and as double past long. Other numbers come back as double.
        /// Text that is null or not valid JSON gives null.
        /// </summary>
        public static object Deserialize(string _json)
        {
            if (_json == null)
                return null;
            try
            {
                using (JsonTextReader reader = new JsonTextReader(new StringReader(_json)))
                {
                    // Strings that look like dates stay strings.
                    reader.DateParseHandling = DateParseHandling.None;
                    reader.FloatParseHandling = FloatParseHandling.Double;
                    if (!Next(reader, false))
                        return null;
                    object value = ReadValue(reader);
                    // Anything but comments after the value makes the whole text invalid.
                    return Next(reader, false) ? null : value;
                }
            }
            catch (JsonException)
            {
                return null;
            }
        }

        /// <summary>
        /// Writes dictionaries as objects, other enumerables as arrays, numbers in the invariant
        /// culture (integers as integers, floats and doubles always with a decimal point or an
        /// exponent, so they read back as double), and enums, chars and any other object as text.
        /// </summary>
        public static string Serialize(object _obj, bool _pretty = false)
        {
            StringWriter text = new StringWriter(CultureInfo.InvariantCulture);
            using (JsonTextWriter writer = new JsonTextWriter(text))
            {
                writer.Formatting = _pretty ? Formatting.Indented : Formatting.None;
                WriteValue(writer, _obj);
            }
            return text.ToString();
        }

        /// <summary>
        /// Moves to the next token that is not a comment. At the end of the text it returns false,
        /// or throws when a token was still expected.
        /// </summary>
        static bool Next(JsonTextReader _reader, bool _required = true)
        {
            while (_reader.Read())
                if (_reader.TokenType != JsonToken.Comment)
                    return true;
            if (_required)
                throw new JsonReaderException("Unexpected end of JSON text");
            return false;
        }

        static object ReadValue(JsonTextReader _reader)
        {
            switch (_reader.TokenType)
            {
                case JsonToken.StartObject:
                    Dictionary<string, object> dico = new Dictionary<string, object>();
                    for (Next(_reader); _reader.TokenType != JsonToken.EndObject; Next(_reader))
                    {
                        string key = (string)_reader.Value;
                        Next(_reader);
                        // A repeated key keeps its last value.
                        dico[key] = ReadValue(_reader);
                    }
                    return dico;
                case JsonToken.StartArray:
                    List<object> list = new List<object>();
                    for (Next(_reader); _reader.TokenType != JsonToken.EndArray; Next(_reader))
                        list.Add(ReadValue(_reader));
                    return list;
                case JsonToken.Integer:
                    if (_reader.Value is long number)
                        return (number >= int.MinValue && number <= int.MaxValue) ? (object)(int)number : number;
                    return (double)(BigInteger)_reader.Value;
                case JsonToken.Float:
                case JsonToken.String:
                case JsonToken.Boolean:
                    return _reader.Value;
                case JsonToken.Null:
                case JsonToken.Undefined:
                    return null;
                default:
                    throw new JsonReaderException("Unexpected token " + _reader.TokenType);
            }
        }

        static void WriteValue(JsonWriter _writer, object _value)
        {
            if (_value == null)
                _writer.WriteNull();
            else if (_value is string || _value is bool)
                _writer.WriteValue(_value);
            else if (_value is IDictionary dico)
            {
                _writer.WriteStartObject();
                foreach (DictionaryEntry entry in dico)
                {
                    _writer.WritePropertyName(Convert.ToString(entry.Key, CultureInfo.InvariantCulture));
                    WriteValue(_writer, entry.Value);
                }
                _writer.WriteEndObject();
            }
            else if (_value is IEnumerable list)
            {
                _writer.WriteStartArray();
                foreach (object item in list)
                    WriteValue(_writer, item);
                _writer.WriteEndArray();
            }
            else if (!(_value is Enum) && Type.GetTypeCode(_value.GetType()) >= TypeCode.SByte &&
                     Type.GetTypeCode(_value.GetType()) <= TypeCode.Decimal)
                // Newtonsoft writes floats with a decimal point (2f as 2.0) so they read back as
                // double, and NaN or infinities as text, which JsonRequest.AsFloat parses back.
                _writer.WriteValue(_value);
            else
                _writer.WriteValue(Convert.ToString(_value, CultureInfo.InvariantCulture));
        }
    }
}
