using System.Collections.Generic;
using System.IO;

using UnityEngine;

using TalreLin.Geometry.Analytics;

namespace TalreLin.Geometry.Localization {

    public class TranslationParser {
        /// <summary>
        /// Reads "key=value" lines. Lines starting with "#" or "//" and blank lines are skipped,
        /// and a line with no "=" is logged and ignored.
        /// </summary>
        internal static Dictionary<string, string> parse(string text) {
            Dictionary<string, string> dict = new Dictionary<string, string>();

            StringReader sr = new StringReader(text);
            string l;
            
            while ((l = sr.ReadLine()) != null) {
                if (l.StartsWith("#"))
                    continue;
                if (l.StartsWith("//"))
                    continue;
                
                if (l.Trim().Length == 0)
                    continue;
                
                string[] splitLine = SplitLine(l);
                if (splitLine.Length != 2) {
                    Debug.Log("Failed to parse <" + l + ">");
                    continue;
                }
                
                // A duplicate key is logged, but the Add below then throws ArgumentException,
                // which aborts loading the whole table.
                if (dict.ContainsKey(splitLine[0]))
                {
                    Debug.Log("Key already in dictionnary : " + splitLine[0]);                    
                }
                // A literal backslash-n in the file becomes a real newline. Keys and values are
                // not trimmed, so spaces around "=" stay part of them.
                dict.Add(splitLine[0], splitLine[1].Replace("\\n", "\n"));
            }

            return dict;
        }


        internal static string[] SplitLine(string str) {
            char[] splitter = new char[1] {'='};	
            // Splits at the first "=" only, so values may themselves contain "=".
            string[] splitted = str.Split(splitter, 2);
            return splitted;
        }

    }

}
