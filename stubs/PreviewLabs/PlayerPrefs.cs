// Stand-in for PreviewLabs.PlayerPrefs: typed preferences kept in one file (PlayerPrefs.txt) under the persistent data path.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace PreviewLabs
{
    public static class PlayerPrefs
    {
        const string FileName = "PlayerPrefs.txt";

        static Dictionary<string, object> s_Prefs;
        static string s_Path;

        /// <summary>Every key and its value (string, int or float); read from the file on first use.</summary>
        public static Dictionary<string, object> PlayPrefsHashtable
        {
            get
            {
                string path = Path.Combine(UnityEngine.Application.persistentDataPath, FileName);
                if (s_Prefs == null || s_Path != path) Load(path);
                return s_Prefs;
            }
        }

        public static bool HasKey(string key) => PlayPrefsHashtable.ContainsKey(key);

        public static string GetString(string key) => GetString(key, "");

        public static string GetString(string key, string defaultValue) =>
            PlayPrefsHashtable.TryGetValue(key, out object value) && value is string s ? s : defaultValue;

        public static int GetInt(string key) => GetInt(key, 0);

        public static int GetInt(string key, int defaultValue) =>
            PlayPrefsHashtable.TryGetValue(key, out object value) && value is int i ? i : defaultValue;

        /// <summary>A fraction (0..1) kept either as a float fraction or as an int percentage (0..100).</summary>
        public static float GetPercentPref(string key, float defaultValue)
        {
            if (!PlayPrefsHashtable.TryGetValue(key, out object value)) return defaultValue;
            if (value is float f) return f;
            return value is int percent ? percent / 100f : defaultValue;
        }

        public static void SetString(string key, string value) => PlayPrefsHashtable[key] = value;

        public static void DeleteKey(string key) => PlayPrefsHashtable.Remove(key);

        public static void DeleteAll() => PlayPrefsHashtable.Clear();

        /// <summary>Writes every key to the file, one "key TAB type TAB value" line each.</summary>
        public static void Save()
        {
            Dictionary<string, object> prefs = PlayPrefsHashtable;
            var text = new StringBuilder();
            foreach (KeyValuePair<string, object> pair in prefs)
            {
                string type = pair.Value is int ? "int" : pair.Value is float ? "float" : "string";
                string value = pair.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : System.Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
                text.Append(Escape(pair.Key)).Append('\t').Append(type).Append('\t').Append(Escape(value)).Append('\n');
            }
            Directory.CreateDirectory(Path.GetDirectoryName(s_Path));
            File.WriteAllText(s_Path, text.ToString());
        }

        static void Load(string path)
        {
            s_Path = path;
            s_Prefs = new Dictionary<string, object>();
            if (!File.Exists(path)) return;
            foreach (string line in File.ReadAllLines(path))
            {
                string[] parts = line.Split('\t');
                if (parts.Length != 3) continue;
                string value = Unescape(parts[2]);
                s_Prefs[Unescape(parts[0])] = parts[1] == "int" ? int.Parse(value, CultureInfo.InvariantCulture)
                    : parts[1] == "float" ? float.Parse(value, CultureInfo.InvariantCulture) : (object)value;
            }
        }

        static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");

        static string Unescape(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 == s.Length) sb.Append(s[i]);
                else
                {
                    char c = s[++i];
                    sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
                }
            }
            return sb.ToString();
        }
    }
}
