// Stand-in for UnityEngine.Texture2D's pixel calls: ReadPixels copies from the screen, which shows only the main camera's background since nothing is rendered.
namespace UnityEngine
{
    public partial class Texture2D
    {
        Color[] m_Pixels;

        /// <summary>Copies a region of the screen into the texture at (destX, destY).</summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            int x0 = (int)source.x, y0 = (int)source.y, w = (int)source.width, h = (int)source.height;
            if (x0 < 0 || y0 < 0 || x0 + w > Screen.width || y0 + h > Screen.height || destX < 0 || destY < 0 || destX + w > width || destY + h > height)
            {
                Debug.LogError("Trying to read pixel out of bounds");
                return;
            }
            Camera cam = Camera.main;
            Color screen = cam != null ? cam.backgroundColor : Color.black;
            if (m_Pixels == null || m_Pixels.Length != width * height) m_Pixels = new Color[width * height];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                    m_Pixels[(destY + y) * width + destX + x] = screen;
        }

        public void ReadPixels(Rect source, int destX, int destY) => ReadPixels(source, destX, destY, true);

        /// <summary>Uploads the pixels to the graphics card: there is none, so the pixels stay as they are.</summary>
        public void Apply() { }
    }
}
