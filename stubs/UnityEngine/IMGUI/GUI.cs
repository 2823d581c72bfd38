// Stand-in for UnityEngine.GUI and UnityEngine.GUIUtility: the immediate-mode GUI state, draws recorded through the Runtime, buttons clicked by the host's input.
using UnityEngine.StandIn;

namespace UnityEngine
{
    public static class GUI
    {
        static GUI()
        {
            // Unity starts every OnGUI call from the default GUI state.
            Runtime.BeforeOnGUI += ResetState;
            ResetState();
        }

        static void ResetState()
        {
            matrix = Matrix4x4.identity;
            color = Color.white;
            enabled = true;
            depth = 0;
        }

        public static Color color { get; set; }
        public static Matrix4x4 matrix { get; set; }
        public static bool enabled { get; set; }

        /// <summary>The order of the calling script's GUI: lower depth draws on top (kept, not used to sort).</summary>
        public static int depth { get; set; }

        /// <summary>The rectangle's bounding box on screen, after GUI.matrix.</summary>
        internal static Rect ToScreen(Rect r)
        {
            Matrix4x4 m = matrix;
            if (m.isIdentity) return r;
            Vector3 a = m.MultiplyPoint3x4(new Vector3(r.xMin, r.yMin, 0f)), b = m.MultiplyPoint3x4(new Vector3(r.xMax, r.yMin, 0f));
            Vector3 c = m.MultiplyPoint3x4(new Vector3(r.xMin, r.yMax, 0f)), d = m.MultiplyPoint3x4(new Vector3(r.xMax, r.yMax, 0f));
            return Rect.MinMaxRect(Mathf.Min(a.x, b.x, c.x, d.x), Mathf.Min(a.y, b.y, c.y, d.y),
                                   Mathf.Max(a.x, b.x, c.x, d.x), Mathf.Max(a.y, b.y, c.y, d.y));
        }

        /// <summary>Records a draw of the repaint pass; a fully transparent GUI.color shows nothing.</summary>
        internal static void Record(string kind, Rect position, string text, Texture texture)
        {
            if (color.a > 0f) Runtime.RecordDraw(kind, ToScreen(position), text, texture);
        }

        /// <summary>True when this pass is the release of a click inside the rectangle (in the current GUI space).</summary>
        static bool Clicked(Rect position)
        {
            Event e = Event.current;
            if (!enabled || e == null || e.type != EventType.MouseUp) return false;
            Vector3 p = matrix.inverse.MultiplyPoint3x4(new Vector3(e.mousePosition.x, e.mousePosition.y, 0f));
            if (!position.Contains(new Vector2(p.x, p.y))) return false;
            e.Use();
            return true;
        }

        public static void DrawTexture(Rect position, Texture image)
        {
            if (image == null)
            {
                Debug.LogWarning("null texture passed to GUI.DrawTexture");
                return;
            }
            Record("DrawTexture", position, null, image);
        }

        public static void Label(Rect position, string text) => Label(position, text, GUIStyle.Named("label"));

        public static void Label(Rect position, string text, GUIStyle style)
        {
            if (!string.IsNullOrEmpty(text)) Record("Label", position, text, null);
        }

        public static void Box(Rect position, string text) => Record("Box", position, text, null);

        public static bool Button(Rect position, string text) => Button(position, text, GUIStyle.Named("button"));

        public static bool Button(Rect position, string text, GUIStyle style)
        {
            Record("Button", position, text, null);
            return Clicked(position);
        }

        /// <summary>The text field that has the keyboard, known by its place on screen (null: none).</summary>
        static Rect? s_Focus;

        /// <summary>
        /// Shows the text for editing: a press inside gives the field the keyboard (a press outside
        /// takes it away); while it has it, typed characters are added at the end and Backspace
        /// takes the last one off.
        /// </summary>
        public static string TextField(Rect position, string text)
        {
            Event e = Event.current;
            Rect screen = ToScreen(position);
            if (enabled && e != null && e.type == EventType.MouseDown)
            {
                if (screen.Contains(e.mousePosition)) { s_Focus = screen; e.Use(); }
                else if (s_Focus == screen) s_Focus = null;
            }
            else if (enabled && e != null && e.type == EventType.KeyDown && s_Focus == screen)
            {
                if (e.keyCode == KeyCode.Backspace && text.Length > 0) text = text.Substring(0, text.Length - 1);
                else if (e.character >= ' ') text += e.character;
                e.Use();
            }
            Record("TextField", position, text, null);
            return text;
        }
    }

    public static class GUIUtility
    {
        /// <summary>Rotates the GUI by angle degrees around a point, as Unity does: GUI.matrix = T(p)·R·T(-p)·GUI.matrix.</summary>
        public static void RotateAroundPivot(float angle, Vector2 pivotPoint)
        {
            Matrix4x4 around = Matrix4x4.TRS(pivotPoint, Quaternion.Euler(0f, 0f, angle), Vector3.one)
                               * Matrix4x4.TRS(-pivotPoint, Quaternion.identity, Vector3.one);
            GUI.matrix = around * GUI.matrix;
        }

        /// <summary>Scales the GUI around a point, as Unity does: GUI.matrix = T(p)·S·T(-p)·GUI.matrix.</summary>
        public static void ScaleAroundPivot(Vector2 scale, Vector2 pivotPoint)
        {
            Matrix4x4 around = Matrix4x4.TRS(pivotPoint, Quaternion.identity, new Vector3(scale.x, scale.y, 1f))
                               * Matrix4x4.TRS(-pivotPoint, Quaternion.identity, Vector3.one);
            GUI.matrix = around * GUI.matrix;
        }
    }
}
