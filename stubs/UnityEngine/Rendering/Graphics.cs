// Stand-in for UnityEngine.Graphics: DrawTexture in screen (GUI) pixels, recorded through the Runtime during the GUI's repaint pass.
using UnityEngine.StandIn;

namespace UnityEngine
{
    public static class Graphics
    {
        // Drawn under GUI.matrix, as Unity's GUI sets it up for drawing done from OnGUI.
        static void Record(Rect screenRect, Texture texture)
        {
            if (texture == null) return;
            Runtime.RecordDraw("DrawTexture", GUI.ToScreen(screenRect), null, texture);
        }

        public static void DrawTexture(Rect screenRect, Texture texture) => Record(screenRect, texture);

        public static void DrawTexture(Rect screenRect, Texture texture, Material mat) => Record(screenRect, texture);

        public static void DrawTexture(Rect screenRect, Texture texture, int leftBorder, int rightBorder, int topBorder, int bottomBorder, Material mat = null)
            => Record(screenRect, texture);

        public static void DrawTexture(Rect screenRect, Texture texture, Rect sourceRect, int leftBorder, int rightBorder, int topBorder, int bottomBorder, Material mat = null)
            => Record(screenRect, texture);

        public static void DrawTexture(Rect screenRect, Texture texture, Rect sourceRect, int leftBorder, int rightBorder, int topBorder, int bottomBorder, Color color, Material mat = null)
            => Record(screenRect, texture);
    }
}
