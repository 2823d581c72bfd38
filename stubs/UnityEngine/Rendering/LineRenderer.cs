// Stand-in for UnityEngine.LineRenderer and TrailRenderer: the points and settings they are given, held for the game to read back; nothing is drawn.
using System;

namespace UnityEngine
{
    public partial class LineRenderer : Renderer
    {
        // A new line renderer has two points, as in Unity.
        Vector3[] m_Positions = { Vector3.zero, new Vector3(0f, 0f, 1f) };

        public int positionCount
        {
            get => m_Positions.Length;
            set => Array.Resize(ref m_Positions, Mathf.Max(0, value));
        }

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= m_Positions.Length) { Debug.LogError("LineRenderer.SetPosition index out of bounds!"); return; }
            m_Positions[index] = position;
        }
    }

    public partial class TrailRenderer : Renderer
    {
        /// <summary>How long, in seconds, a point of the trail lasts.</summary>
        public float time { get; set; } = 5f;
    }
}
