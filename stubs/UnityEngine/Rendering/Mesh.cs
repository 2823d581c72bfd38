// Stand-in for UnityEngine.Mesh and the renderers' bounds: vertex data checked and kept as Unity does, bounds worked out from it.
using System;

namespace UnityEngine
{
    public partial class Mesh
    {
        Vector3[] m_Vertices = new Vector3[0];
        Vector2[] m_UV = new Vector2[0];
        Color[] m_Colors = new Color[0];
        int[] m_Triangles = new int[0];

        public Bounds bounds { get; set; }
        public int vertexCount => m_Vertices.Length;

        public Vector3[] vertices
        {
            get => (Vector3[])m_Vertices.Clone();
            set
            {
                Vector3[] v = value ?? new Vector3[0];
                if (Array.Exists(m_Triangles, i => i >= v.Length))
                {
                    Debug.LogError("Mesh.vertices is too small. The supplied vertex array has less vertices than are referenced by the triangles array.");
                    return;
                }
                m_Vertices = (Vector3[])v.Clone();
                RecalculateBounds();
            }
        }

        public Vector2[] uv
        {
            get => (Vector2[])m_UV.Clone();
            set => m_UV = Channel(value, "uv") ?? m_UV;
        }

        public Color[] colors
        {
            get => (Color[])m_Colors.Clone();
            set => m_Colors = Channel(value, "colors") ?? m_Colors;
        }

        public int[] triangles
        {
            get => (int[])m_Triangles.Clone();
            set
            {
                int[] t = value ?? new int[0];
                if (t.Length % 3 != 0) { Debug.LogError("Failed setting triangles. The number of supplied triangle indices must be a multiple of 3."); return; }
                if (Array.Exists(t, i => i < 0 || i >= m_Vertices.Length)) { Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices."); return; }
                m_Triangles = (int[])t.Clone();
                RecalculateBounds();
            }
        }

        // A per-vertex array must have one entry per vertex (or none); a wrong one is refused (null).
        T[] Channel<T>(T[] value, string what)
        {
            T[] v = value ?? new T[0];
            if (v.Length == 0 || v.Length == m_Vertices.Length) return (T[])v.Clone();
            Debug.LogError("Mesh." + what + " is out of bounds. The supplied array needs to be the same size as the Mesh.vertices array.");
            return null;
        }

        public void Clear()
        {
            m_Vertices = new Vector3[0];
            m_UV = new Vector2[0];
            m_Colors = new Color[0];
            m_Triangles = new int[0];
            bounds = new Bounds();
        }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { bounds = new Bounds(); return; }
            var b = new Bounds(m_Vertices[0], Vector3.zero);
            foreach (Vector3 v in m_Vertices) b.Encapsulate(v);
            bounds = b;
        }

        /// <summary>The mesh of a built-in primitive, as GameObject.CreatePrimitive gives it (corners only for the round ones).</summary>
        internal static Mesh Primitive(PrimitiveType type)
        {
            var mesh = new Mesh { name = type.ToString() };
            if (type == PrimitiveType.Quad)
            {
                mesh.vertices = new[] { new Vector3(-0.5f, -0.5f, 0f), new Vector3(0.5f, -0.5f, 0f), new Vector3(-0.5f, 0.5f, 0f), new Vector3(0.5f, 0.5f, 0f) };
                mesh.uv = new[] { new Vector2(0f, 0f), new Vector2(1f, 0f), new Vector2(0f, 1f), new Vector2(1f, 1f) };
                mesh.triangles = new[] { 0, 3, 1, 3, 0, 2 };
                return mesh;
            }
            // Every type but Quad gets only the eight corners of its box, with no triangles or UV,
            // so only its size and bounds match Unity's. Unity's built-in meshes are full
            // surfaces; its cube alone has 24 vertices.
            Vector3 half = type == PrimitiveType.Plane ? new Vector3(5f, 0f, 5f)
                : type == PrimitiveType.Capsule || type == PrimitiveType.Cylinder ? new Vector3(0.5f, 1f, 0.5f) : new Vector3(0.5f, 0.5f, 0.5f);
            var corners = new Vector3[8];
            for (int i = 0; i < 8; i++)
                corners[i] = new Vector3((i & 1) == 0 ? -half.x : half.x, (i & 2) == 0 ? -half.y : half.y, (i & 4) == 0 ? -half.z : half.z);
            mesh.vertices = corners;
            return mesh;
        }
    }

    public partial class Renderer
    {
        /// <summary>The world-space box around the object's mesh (a point at the object when it has none).</summary>
        public Bounds bounds
        {
            get
            {
                // Only a MeshFilter's mesh counts here. In Unity, renderers such as LineRenderer
                // or SkinnedMeshRenderer have bounds around their own geometry, but here, without
                // a MeshFilter, they give a point at the object.
                Mesh mesh = gameObject.GetComponent<MeshFilter>()?.sharedMesh;
                Bounds local = mesh != null ? mesh.bounds : new Bounds();
                var b = new Bounds(transform.TransformPoint(local.center), Vector3.zero);
                for (int i = 0; i < 8; i++)
                {
                    var corner = new Vector3((i & 1) == 0 ? local.min.x : local.max.x, (i & 2) == 0 ? local.min.y : local.max.y, (i & 4) == 0 ? local.min.z : local.max.z);
                    b.Encapsulate(transform.TransformPoint(corner));
                }
                return b;
            }
        }
    }
}
