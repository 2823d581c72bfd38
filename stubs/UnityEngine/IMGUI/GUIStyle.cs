// Stand-in for UnityEngine.GUIStyle, GUIStyleState and GUIContent: a style's settings, with text measured by a fixed-advance model of the font.
using System.Collections.Generic;

namespace UnityEngine
{
    public class GUIContent
    {
        public GUIContent(string text) { this.text = text; }

        public string text { get; set; }
        public Texture image { get; set; }
    }

    public class GUIStyleState
    {
        public Color textColor { get; set; } = Color.black;
        public Texture2D background { get; set; }

        internal GUIStyleState Copy() => new GUIStyleState { textColor = textColor, background = background };
    }

    public class GUIStyle
    {
        // The font size used when neither the style nor the font gives one.
        const int k_DefaultFontSize = 13;
        // Average advance of a glyph and height of a line, in parts of the font size (a sans-serif font).
        const float k_Advance = 0.5f, k_LineHeight = 1.15f;

        static readonly Dictionary<string, GUIStyle> s_Skin = new Dictionary<string, GUIStyle>
        {
            { "label", new GUIStyle { name = "label", wordWrap = true, padding = new RectOffset(2, 2, 1, 2) } },
            { "button", new GUIStyle { name = "button", alignment = TextAnchor.MiddleCenter, padding = new RectOffset(6, 6, 3, 3) } },
            { "box", new GUIStyle { name = "box", alignment = TextAnchor.UpperCenter, wordWrap = true, padding = new RectOffset(4, 4, 4, 4) } },
            { "textfield", new GUIStyle { name = "textfield", padding = new RectOffset(3, 3, 1, 2) } },
        };

        public static GUIStyle none => new GUIStyle();

        public GUIStyle() { }

        public GUIStyle(GUIStyle other)
        {
            name = other.name;
            normal = other.normal.Copy();
            hover = other.hover.Copy();
            active = other.active.Copy();
            font = other.font;
            fontSize = other.fontSize;
            fontStyle = other.fontStyle;
            alignment = other.alignment;
            wordWrap = other.wordWrap;
            richText = other.richText;
            padding = new RectOffset(other.padding.left, other.padding.right, other.padding.top, other.padding.bottom);
        }

        /// <summary>The skin's style of that name, as Unity's implicit conversion looks it up.</summary>
        public static implicit operator GUIStyle(string str) => Named(str);

        internal static GUIStyle Named(string str)
        {
            if (str != null && s_Skin.TryGetValue(str.ToLowerInvariant(), out GUIStyle style)) return style;
            Debug.LogError("Unable to find style '" + str + "' in skin 'GameSkin'");
            return none;
        }

        public string name { get; set; } = "";
        public GUIStyleState normal { get; set; } = new GUIStyleState();
        public GUIStyleState hover { get; set; } = new GUIStyleState();
        public GUIStyleState active { get; set; } = new GUIStyleState();
        public Font font { get; set; }
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public TextAnchor alignment { get; set; }
        public bool wordWrap { get; set; }
        public bool richText { get; set; } = true;
        public RectOffset padding { get; set; } = new RectOffset();

        int Size => fontSize > 0 ? fontSize : k_DefaultFontSize;
        float Advance => Size * (fontStyle == FontStyle.Bold || fontStyle == FontStyle.BoldAndItalic ? k_Advance * 1.1f : k_Advance);
        float LineHeight => Mathf.Ceil(Size * k_LineHeight);

        /// <summary>The lines the text breaks into at that width (no wrapping when width is 0 or wordWrap is off).</summary>
        List<string> Lines(string text, float width)
        {
            var lines = new List<string>();
            int perLine = wordWrap && width > 0f ? Mathf.Max(1, Mathf.FloorToInt(width / Advance)) : int.MaxValue;
            foreach (string paragraph in (text ?? "").Split('\n'))
            {
                string line = "";
                foreach (string word in paragraph.Split(' '))
                {
                    string candidate = line.Length == 0 ? word : line + " " + word;
                    if (candidate.Length <= perLine) { line = candidate; continue; }
                    if (line.Length > 0) lines.Add(line);
                    line = word;
                    // A word longer than the line is broken where the line ends.
                    while (line.Length > perLine)
                    {
                        lines.Add(line.Substring(0, perLine));
                        line = line.Substring(perLine);
                    }
                }
                lines.Add(line);
            }
            return lines;
        }

        /// <summary>The height the content needs when shown at that width, wrapped if wordWrap is on.</summary>
        public float CalcHeight(GUIContent content, float width)
        {
            float h = Lines(content.text, width - padding.horizontal).Count * LineHeight;
            if (content.image != null) h = Mathf.Max(h, content.image.height);
            return h + padding.vertical;
        }
    }
}
