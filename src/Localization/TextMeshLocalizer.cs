/*
 * Fills the TextMesh on its GameObject with localized, wrapped text. At Start, when m_UseTextMgr
 * is set, the Key is resolved through TextManager.Get. SetText then inserts line breaks with
 * BreakLine, which wraps at word boundaries or, for languages flagged for forced splitting, after
 * a fixed number of characters.
 */
using System;
using System.Text;

using UnityEngine;

namespace TalreLin.Geometry.Localization
{
    public class TextMeshLocalizer : MonoBehaviour
    {
        public string Key = "";
        public bool m_UseTextMgr = true;

        public int NbrMaxCharPerLine;

        private void Start()
        {
            if(m_UseTextMgr)
            {
                SetText(TextManager.Get(Key));
            }
        }

        public void SetText(string _Text)
        {
            string pString = BreakLine(_Text, NbrMaxCharPerLine);
            GetComponent<TextMesh>().text = pString;
        }

        /// <summary>
        /// At each whitespace, checks whether the current line plus the following word would reach
        /// maxCharsInLine; if so, it emits a line break in place of that whitespace. Example with a
        /// limit of 5: "aa bb cc" becomes "aa bb", a line break, then "cc". A limit of zero or less
        /// turns wrapping off.
        /// </summary>
        public string BreakLine(string text, int maxCharsInLine)
        {
            int currentLineLenghtInChar = 0;
            StringBuilder lSB = new StringBuilder();
            // Starts at 1 because, at the first whitespace, the word to measure is the second
            // entry of splitTexts.
            int currentWordIndex = 1;
            string[] splitTexts = text.Split(new char[] { ' ', '\n' });
            
            // for Japanese/Korean/Chinese_Traditional we have to forcibly remove spaces otherwise
            // there will always be a space at the end of the lines.
            bool forceSplitLines = false;
            if(TextManager.IsLanguageWithRequiresForceSplitLine())
            {
                forceSplitLines = true;
                // Forced-split languages halve the limit (for example, 20 becomes 10) and skip
                // word-based breaks; instead a break is inserted whenever a line reaches the
                // limit.
                maxCharsInLine = maxCharsInLine / 2;
            }
            
            for (int i = 0; i < text.Length; ++i)
            {
                char c = text[i];
                
                //get next input word size
                int wordLenghtInChar = 0;
                if(splitTexts.Length > currentWordIndex)
                {
                    wordLenghtInChar = splitTexts[currentWordIndex].Length;
                }
                
                if (Char.IsWhiteSpace(c))
                {
                    ++currentWordIndex;
                }
                
                if (Char.IsWhiteSpace(c) || c == '\n')
                {
                    if(!forceSplitLines && (currentLineLenghtInChar + wordLenghtInChar) >= maxCharsInLine && (maxCharsInLine > 0))
                    {
                        lSB.AppendLine();
                        currentLineLenghtInChar = 0;
                        continue;
                    }
                }
                
                if (c == '\n')
                {
                    lSB.AppendLine();
                    currentLineLenghtInChar = 0;
                }
                else
                {
                    lSB.Append(c);
                    ++currentLineLenghtInChar;
                }

                if(forceSplitLines && (currentLineLenghtInChar >= maxCharsInLine) && (maxCharsInLine > 0))
                {
                    lSB.AppendLine();
                    currentLineLenghtInChar = 0;
                }
            }

            return lSB.ToString();
        }
    }
}
