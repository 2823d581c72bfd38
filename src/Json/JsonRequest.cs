/*
 * Wraps a dictionary of already-parsed JSON values and reads named fields from it, checking types
 * and either throwing for required fields or falling back to defaults for optional ones. Vectors
 * and colours are stored as nested dictionaries and rebuilt through the VectorExtensions and
 * ColorExtensions extension methods. List fields are rebuilt element by element, with a
 * caller-supplied IJsonSerializable decoder for types the class does not handle itself. The static
 * helpers go the other way, turning lists into dictionaries for writing. The optional vector and
 * colour decoders also write shared static defaults into those extension classes before decoding.
 */
using System;
using System.Collections.Generic;
using TalreLin.Geometry;
using TalreLin.Geometry.Utilities;
using UnityEngine;

namespace TalreLin.Geometry.Json
{
    public class JsonRequest
    {
        /// <summary>
        /// Kept as the caller's dictionary, not copied, so later changes to it show up in every
        /// lookup.
        /// </summary>
        readonly Dictionary<string, object> m_LevelData;

        public JsonRequest(Dictionary<string, object> _LevelData)
        {
            m_LevelData = _LevelData;
        }

        /// <summary>
        /// Each vector becomes one dictionary via VectorExtensions.ToJson, in order; an empty input
        /// gives an empty list.
        /// </summary>
        public static List<Dictionary<string, object>> TransformLVec2Dico(List<Vector2> _LVc2)
        {
            List<Dictionary<string, object>> LDico = new List<Dictionary<string, object>>();
            for (int i = 0; i < _LVc2.Count; i++)
                LDico.Add(VectorExtensions.ToJson(_LVc2[i]));
            return LDico;
        }

        public static List<Dictionary<string, object>> TransformLVec3Dico(List<Vector3> _LVc3)
        {
            List<Dictionary<string, object>> LDico = new List<Dictionary<string, object>>();
            for (int i = 0; i < _LVc3.Count; i++)
                LDico.Add(VectorExtensions.ToJson(_LVc3[i]));
            return LDico;
        }

        /// <summary>
        /// Only the first element is tested for IJsonSerializable&lt;T&gt;. An empty list, or one
        /// whose first element fails the test, gives an empty result. Once the first passes, every
        /// element is cast, so a later element that does not implement it throws
        /// InvalidCastException.
        /// </summary>
        public static List<Dictionary<string, object>> TransformLDico<T>(List<T> _LJsonInter)
        {
            List<Dictionary<string, object>> _LDico = new List<Dictionary<string, object>>();
            if (_LJsonInter.Count > 0 && _LJsonInter[0] is IJsonSerializable<T>)
                for (int i = 0; i < _LJsonInter.Count; i++)
                    _LDico.Add(((IJsonSerializable<T>)_LJsonInter[i]).GetData());
            return _LDico;
        }

        /// <summary>
        /// Tests each element on its own and skips those that fail, null included, because `is` is
        /// false for null. The result can be shorter than the input, e.g. three items with one null
        /// give two dictionaries.
        /// </summary>
        public static List<Dictionary<string, object>> TransformLDicoWithNull<T>(List<T> _LJsonInter)
        {
            List<Dictionary<string, object>> _LDico = new List<Dictionary<string, object>>();
            for (int i = 0; i < _LJsonInter.Count; i++)
                if (_LJsonInter[i] is IJsonSerializable<T>)
                    _LDico.Add(((IJsonSerializable<T>)_LJsonInter[i]).GetData());
            return _LDico;
        }

        /// <summary>
        /// Hands a boxed value back as T when the runtime type matches; otherwise throws naming the
        /// expected type.
        /// </summary>
        private T Encode<T>(object _obj)
        {
            if (_obj is T)
                return (T)_obj;
            throw new System.Exception("Obj is not : " + typeof(T));
        }

        /// <summary>
        /// Chooses a decoder by the full name of T, e.g. "UnityEngine.Vector2". An absent key
        /// throws KeyNotFoundException from the indexer. A value that is not a dictionary throws
        /// InvalidCastException. Other types need a decoder, and without one the method ends in the
        /// "Can not decode" exception.
        /// </summary>
        public T DecodeType<T>(string _name, IJsonSerializable<T> _decoder = null)
        {
            string _type = typeof(T).ToString();
            switch (_type)
            {
                case "UnityEngine.Vector2":
                    Vector2 _vector2 = new Vector2(0, 0);
                    // The extension returns the decoded vector, which is assigned back to the
                    // local.
                    _vector2 = _vector2.DecodeJson((Dictionary<string, object>)(m_LevelData[_name]));
                    return Encode<T>(_vector2);
                case "UnityEngine.Vector3":
                    Vector3 _vector3 = new Vector3(0, 0);
                    _vector3 = _vector3.DecodeJson((Dictionary<string, object>)(m_LevelData[_name]));
                    return Encode<T>(_vector3);
                case "UnityEngine.Color":
                    Color _color = new Color(0, 0, 0);
                    _color = ColorExtensions.DecodeJson(_color, (Dictionary<string, object>)(m_LevelData[_name]));
                    return Encode<T>(_color);
                default:
                    if (_decoder != null && _decoder != null)
                    {
                        return _decoder.Deserialize((Dictionary<string, object>)(m_LevelData[_name]));
                    }
                    break;
            }

            throw new System.Exception("Can not decode " + _name);
        }

        /// <summary>
        /// A missing field reads as the empty list passed as default, so the result is empty rather
        /// than an exception. Any other type without a decoder also returns an empty list.
        /// </summary>
        public List<T> DecodeListType<T>(string _name, IJsonSerializable<T> _decoder = null)
        {
            List<T> _LData = new List<T>();
            List<object> _LTData = new List<object>();
            _LTData = OptionalListObjectField(_name, _LTData);
            string _type = typeof(T).ToString();
            switch (_type)
            {
                case "System.String":
                case "System.Int16":
                case "System.Int32":
                case "System.Int64":
                case "System.Boolean":
                    // These are direct unboxing casts, so the stored type must match exactly; a
                    // boxed long read as int throws InvalidCastException.
                    for (int i = 0; i < _LTData.Count; i++)
                        _LData.Add((T)_LTData[i]);
                    break;
                case "System.Double":
                    List<double> _LDouble = new List<double>();
                    for (int i = 0; i < _LTData.Count; i++)
                        _LDouble.Add(double.Parse(_LTData[i].ToString()));
                    // T is double in this branch, so the `as` conversion yields the list itself.
                    return _LDouble as List<T>;
                case "System.Float":
                case "System.Single":
                    List<float> _LFloat = new List<float>();
                    for (int i = 0; i < _LTData.Count; i++)
                        _LFloat.Add(float.Parse(_LTData[i].ToString()));
                    return _LFloat as List<T>;
                case "UnityEngine.Vector2":
                    List<Vector2> _LVc2 = new List<Vector2>();
                    for (int i = 0; i < _LTData.Count; i++)
                    {
                        Vector2 _Vc2 = Vector2.zero;
                        _Vc2 = _Vc2.DecodeJson((Dictionary<string, object>)(_LTData[i]));
                        _LVc2.Add(_Vc2);
                    }

                    return _LVc2 as List<T>;
                case "UnityEngine.Vector3":
                    List<Vector3> _LVc3 = new List<Vector3>();
                    for (int i = 0; i < _LTData.Count; i++)
                    {
                        Vector3 _Vc3 = Vector3.zero;
                        _Vc3 = _Vc3.DecodeJson((Dictionary<string, object>)(_LTData[i]));
                        _LVc3.Add(_Vc3);
                    }

                    return _LVc3 as List<T>;
                default:
                    if (_decoder != null && _decoder != null)
                    {
                        for (int i = 0; i < _LTData.Count; i++)
                        {
                            _LData.Add(_decoder.Deserialize((Dictionary<string, object>)(_LTData[i])));
                        }
                    }

                    break;
            }

            return _LData;
        }

        public void JsonDecodeStringList(List<string> _LStrings, List<object> _Strings)
        {
            // Appends to the caller's list; an element that is not a string makes the foreach cast
            // throw.
            foreach (string s in _Strings)
                _LStrings.Add(s);
        }

        /// <summary>
        /// Unlike the DecodeType indexer, a missing key here raises an exception whose message
        /// names the field.
        /// </summary>
        public object RequiredField(string _Name)
        {
            if (m_LevelData.ContainsKey(_Name))
                return m_LevelData[_Name];
            throw new Exception("Missing " + _Name);
        }

        /// <summary>
        /// Null passes the check but then fails at the unboxing cast with NullReferenceException.
        /// </summary>
        public int AsInt(string _Name, object value)
        {
            if ((value != null) && !(value is int))
                throw new Exception("Expected " + _Name + " of type int");
            return (int)value;
        }

        /// <summary>
        /// Accepts any numeric or string value and converts it through its string form. A string
        /// that does not parse, e.g. "abc", gives 0 because the TryParse result is ignored. A null
        /// value reaches value.ToString() and throws.
        /// </summary>
        public float AsFloat(string _Name, object value)
        {
            if (value != null && !(value is float) && !(value is double) && !(value is int) && !(value is short) &&
                !(value is Int64) && !(value is string))
                throw new Exception("Expected " + _Name + " of type float");
            float _float = 0;
            float.TryParse(value.ToString(), out _float);
            return _float;
        }

        /// <summary>
        /// Expects a Vector2 instance, not a JSON dictionary, so a stored dictionary fails here;
        /// DecodeOptionalVector2 handles the dictionary form.
        /// </summary>
        public Vector2 AsVector2(string _Name, object value)
        {
            if ((value != null) && !(value is Vector2))
                throw new Exception("Expected " + _Name + " of type Vector2 but was " + value.GetType());
            return (Vector2)value;
        }

        public bool AsBool(string _Name, object value)
        {
            if ((value != null) && !(value is bool))
                throw new Exception("Expected " + _Name + " of type bool but was " + value.GetType());
            return (bool)value;
        }

        public List<object> AsList(string _Name, object value)
        {
            if ((value != null) && !(value is List<object>))
                throw new Exception("Expected " + _Name + " of type List<object> but was " + value.GetType());
            return (List<object>)value;
        }

        public string AsString(string _Name, object value)
        {
            if ((value != null) && !(value is string))
                throw new Exception("Expected " + _Name + " of type String but was " + value.GetType());
            return (string)value;
        }

        // REQUIRED FIELD
        public int RequiredIntField(string _Name)
        {
            // Missing key and wrong type both throw, the first from RequiredField and the second
            // from AsInt.
            return AsInt(_Name, RequiredField(_Name));
        }

        public bool RequiredBooleanField(string _Name)
        {
            return AsBool(_Name, RequiredField(_Name));
        }

        public List<object> RequiredListObjectField(string _Name)
        {
            return AsList(_Name, RequiredField(_Name));
        }

        public string RequiredStringField(string _Name)
        {
            return AsString(_Name, RequiredField(_Name));
        }

        // OPTIONAL FIELD
        public object OptionalField(string _Name, object _DefaultValue)
        {
            // The default is used only when the key is absent; a key that is present but holds
            // null returns null.
            if (m_LevelData.ContainsKey(_Name))
                return m_LevelData[_Name];
            return _DefaultValue;
        }

        public T OptionnalEnumField<T>(string _Name, T _DefaultValue)
        {
            if (typeof(T).IsEnum)
            {
                // The stored value, or the default, is turned into its string form and compared
                // with each enum member name, e.g. "Left" matches the member Left. No match, or a
                // T that is not an enum, returns the default. A stored null throws at ToString.
                string field = AsString(_Name, OptionalField(_Name, _DefaultValue).ToString());
                foreach (T value in Enum.GetValues(typeof(T)))
                    if (value.ToString().Equals(field))
                        return value;
            }

            return _DefaultValue;
        }

        public int OptionalIntField(string _Name, int _DefaultValue)
        {
            // The default is boxed as int, so it always passes AsInt when the key is absent.
            return AsInt(_Name, OptionalField(_Name, _DefaultValue));
        }

        public Vector2 OptionalVector2Field(string _Name, Vector2 _DefaultValue)
        {
            return AsVector2(_Name, OptionalField(_Name, _DefaultValue));
        }

        public float OptionalFloatField(string _Name, float _DefaultValue)
        {
            // A stored double or int is accepted too, since AsFloat re-parses via its string form.
            return AsFloat(_Name, OptionalField(_Name, _DefaultValue));
        }

        public bool OptionalBooleanField(string _Name, bool _DefaultValue)
        {
            return AsBool(_Name, OptionalField(_Name, _DefaultValue));
        }

        public List<object> OptionalListObjectField(string _Name, List<object> _DefaultValue)
        {
            return AsList(_Name, OptionalField(_Name, _DefaultValue));
        }

        public string OptionalStringField(string _Name, string _DefaultValue = "")
        {
            return AsString(_Name, OptionalField(_Name, _DefaultValue));
        }

        // DECODE OPTIONAL FIELD

        public bool DecodeOptionalBool(string _Name, bool _DefaultValue)
        {
            // Thin wrapper kept alongside the other Decode* entry points.
            return OptionalBooleanField(_Name, _DefaultValue);
        }

        public int DecodeOptionalInt(string _Name, int _DefaultValue)
        {
            return OptionalIntField(_Name, _DefaultValue);
        }

        public float DecodeOptionalFloat(string _Name, float _DefaultValue)
        {
            return OptionalFloatField(_Name, _DefaultValue);
        }

        public string DecodeOptionalString(string _Name, string _DefaultValue)
        {
            return OptionalStringField(_Name, _DefaultValue);
        }

        public Vector2 DecodeOptionalVector2(string _Name, Vector2 _DefaultValue)
        {
            // The shared static default is written before the key check, so it changes even when
            // the default is returned directly, and it stays set for later decodes after this
            // call.
            VectorExtensions.m_Vector2Default = _DefaultValue;
            if (!m_LevelData.ContainsKey(_Name))
                return _DefaultValue;
            return DecodeType<Vector2>(_Name);
        }

        public Vector3 DecodeOptionalVector3(string _Name, Vector3 _DefaultValue)
        {
            // Same pattern as the Vector2 variant, using the static Vector3 default.
            VectorExtensions.m_Vector3Default = _DefaultValue;
            if (!m_LevelData.ContainsKey(_Name))
                return _DefaultValue;
            return DecodeType<Vector3>(_Name);
        }

        public Color DecodeOptionalColor(string _Name, Color _DefaultValue)
        {
            // Sets ColorExtensions' shared default, then decodes the nested dictionary through
            // DecodeType's Color branch.
            ColorExtensions.m_ColorDefault = _DefaultValue;
            if (!m_LevelData.ContainsKey(_Name))
                return _DefaultValue;
            return DecodeType<Color>(_Name);
        }

        /// <summary>
        /// Delegates to OptionnalEnumField, so unmatched names fall back to the default rather than
        /// throwing.
        /// </summary>
        public T DecodeOptionalEnum<T>(string _Name, T _DefaultValue)
        {
            return OptionnalEnumField(_Name, _DefaultValue);
        }
    }
}
