// Stand-in for the studio persistence kit's stored model: a key-to-object map kept as entries of key, type name and JSON, so each value reads back as the type it was stored with.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace VALROVIA.Persistence
{
    [Serializable]
    public class DataPersistenceObjectModel
    {
        [Serializable]
        class Entry
        {
            public string key;
            public string type;
            public string value;
        }

        // JsonProperty too: UnityEngine.JsonUtility reads the types of this assembly (the engine's) by Newtonsoft's own rules.
        [SerializeField, JsonProperty] List<Entry> entries = new List<Entry>();

        [NonSerialized] EntryMap m_Data;

        /// <summary>
        /// The live map; the first call decodes the entries read from JSON. Setting a value writes its entry at once,
        /// so JsonUtility.ToJson of the model carries it; a value changed in place is written again by Pack.
        /// </summary>
        public IDictionary<string, object> GetData()
        {
            if (m_Data == null)
            {
                m_Data = new EntryMap(this);
                foreach (Entry entry in entries)
                {
                    Type type = string.IsNullOrEmpty(entry.type) ? null : Type.GetType(entry.type);
                    m_Data.m_Values[entry.key] = type == null ? null : ValueJson.FromJson(entry.value, type);
                }
            }
            return m_Data;
        }

        /// <summary>Writes every entry again from the live values.</summary>
        internal void Pack()
        {
            if (m_Data != null)
                entries = m_Data.m_Values.Select(pair => Encode(pair.Key, pair.Value)).ToList();
        }

        static Entry Encode(string key, object value)
        {
            Type type = value?.GetType();
            return new Entry
            {
                key = key,
                type = type == null ? null : type.FullName + ", " + type.Assembly.GetName().Name,
                value = value == null ? null : ValueJson.ToJson(value),
            };
        }

        void Write(string key, object value)
        {
            int index = entries.FindIndex(e => e.key == key);
            if (index >= 0) entries[index] = Encode(key, value);
            else entries.Add(Encode(key, value));
        }

        sealed class EntryMap : IDictionary<string, object>
        {
            readonly DataPersistenceObjectModel m_Model;
            internal readonly Dictionary<string, object> m_Values = new Dictionary<string, object>();

            public EntryMap(DataPersistenceObjectModel model) { m_Model = model; }

            public object this[string key]
            {
                get => m_Values[key];
                set { m_Values[key] = value; m_Model.Write(key, value); }
            }

            public ICollection<string> Keys => m_Values.Keys;
            public ICollection<object> Values => m_Values.Values;
            public int Count => m_Values.Count;
            public bool IsReadOnly => false;

            public void Add(string key, object value) { m_Values.Add(key, value); m_Model.Write(key, value); }
            public void Add(KeyValuePair<string, object> item) => Add(item.Key, item.Value);
            public void Clear() { m_Values.Clear(); m_Model.entries.Clear(); }
            public bool Contains(KeyValuePair<string, object> item) => ((ICollection<KeyValuePair<string, object>>)m_Values).Contains(item);
            public bool ContainsKey(string key) => m_Values.ContainsKey(key);
            public void CopyTo(KeyValuePair<string, object>[] array, int arrayIndex) => ((ICollection<KeyValuePair<string, object>>)m_Values).CopyTo(array, arrayIndex);
            public bool Remove(string key) { m_Model.entries.RemoveAll(e => e.key == key); return m_Values.Remove(key); }
            public bool Remove(KeyValuePair<string, object> item) => Contains(item) && Remove(item.Key);
            public bool TryGetValue(string key, out object value) => m_Values.TryGetValue(key, out value);
            public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => m_Values.GetEnumerator();
            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        }
    }
}
