// Stand-ins for the engine's assets and renderers: they hold the state the game sets and reads
// back; nothing is drawn.
namespace UnityEngine
{
    public partial class Texture : Object
    {
        internal int m_Width, m_Height;
        public virtual int width { get => m_Width; set => m_Width = value; }
        public virtual int height { get => m_Height; set => m_Height = value; }
    }

    public partial class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            m_Width = width;
            m_Height = height;
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height) { }
    }

    public partial class Shader : Object
    {
        public static Shader Find(string name) => new Shader { name = name };
    }

    public partial class Material : Object
    {
        public Material(Shader shader) { this.shader = shader; }

        public Shader shader { get; set; }
    }

    public partial class AudioClip : Object
    {
        public float length { get; internal set; } = 1f;
    }

    public partial class Font : Object { }

    public partial class AnimationClip : Object
    {
        public float length { get; set; } = 1f;
    }

    public partial class Mesh : Object { }

    public partial class Renderer : Component
    {
        Material m_SharedMaterial;
        // Not copied by Instantiate: a clone shares the original's material until it asks for its own.
        [System.NonSerialized] bool m_Instanced;

        public bool enabled { get; set; } = true;

        public Material sharedMaterial
        {
            get => m_SharedMaterial;
            set { m_SharedMaterial = value; m_Instanced = false; }
        }

        /// <summary>The renderer's own copy of its material, made on first use as Unity does (of the default shader when it has none).</summary>
        public Material material
        {
            get
            {
                if (!m_Instanced)
                {
                    m_SharedMaterial = m_SharedMaterial != null ? new Material(m_SharedMaterial) { name = m_SharedMaterial.name + " (Instance)" }
                        : new Material(Shader.Find("Standard")) { name = "Default-Material (Instance)" };
                    m_Instanced = true;
                }
                return m_SharedMaterial;
            }
            set { m_SharedMaterial = value; m_Instanced = true; }
        }

        public Material[] materials => m_SharedMaterial != null ? new[] { material } : new Material[0];
    }

    public partial class MeshRenderer : Renderer { }

    public partial class MeshFilter : Component
    {
        Mesh m_SharedMesh;
        // Not copied by Instantiate: a clone shares the original's mesh until it asks for its own.
        [System.NonSerialized] bool m_Instanced;

        public Mesh sharedMesh
        {
            get => m_SharedMesh;
            set { m_SharedMesh = value; m_Instanced = false; }
        }

        /// <summary>The filter's own copy of its mesh, made on first use as Unity does (a new empty one when it has none).</summary>
        public Mesh mesh
        {
            get
            {
                if (!m_Instanced)
                {
                    m_SharedMesh = m_SharedMesh != null ? Instantiate(m_SharedMesh) : new Mesh { name = name };
                    m_Instanced = true;
                }
                return m_SharedMesh;
            }
            set { m_SharedMesh = value; m_Instanced = true; }
        }
    }
}
