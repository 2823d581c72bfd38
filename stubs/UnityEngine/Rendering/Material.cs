// Stand-in for UnityEngine.Material's properties: colours, floats and textures kept by property name, so what is set is read back.
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Material
    {
        Dictionary<string, Color> m_Colors = new Dictionary<string, Color> { { "_Color", Color.white } };
        Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
        Dictionary<string, Vector2> m_Offsets = new Dictionary<string, Vector2>();
        Dictionary<string, Vector2> m_Scales = new Dictionary<string, Vector2>();
        int m_RenderQueue = -1;

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            CopyProperties(source);
        }

        void CopyProperties(Material source)
        {
            m_Colors = new Dictionary<string, Color>(source.m_Colors);
            m_Floats = new Dictionary<string, float>(source.m_Floats);
            m_Textures = new Dictionary<string, Texture>(source.m_Textures);
            m_Offsets = new Dictionary<string, Vector2>(source.m_Offsets);
            m_Scales = new Dictionary<string, Vector2>(source.m_Scales);
            m_RenderQueue = source.m_RenderQueue;
        }

        internal override Object CloneAsset()
        {
            var copy = (Material)base.CloneAsset();
            copy.CopyProperties(this);
            return copy;
        }

        /// <summary>The "_Color" property.</summary>
        public Color color
        {
            get => GetColor("_Color");
            set => SetColor("_Color", value);
        }

        /// <summary>The "_MainTex" property.</summary>
        public Texture mainTexture
        {
            get => GetTexture("_MainTex");
            set => SetTexture("_MainTex", value);
        }

        public Vector2 mainTextureOffset
        {
            get => m_Offsets.TryGetValue("_MainTex", out Vector2 v) ? v : Vector2.zero;
            set => m_Offsets["_MainTex"] = value;
        }

        public Vector2 mainTextureScale
        {
            get => m_Scales.TryGetValue("_MainTex", out Vector2 v) ? v : Vector2.one;
            set => m_Scales["_MainTex"] = value;
        }

        /// <summary>The queue set on the material, else the Geometry queue (2000) a shader has by default.</summary>
        public int renderQueue
        {
            // In Unity the default is the shader's own queue, which differs by shader (Transparent
            // ones use 3000). This stub has no shader queues and gives 2000 whenever no queue has
            // been set.
            get => m_RenderQueue >= 0 ? m_RenderQueue : 2000;
            set => m_RenderQueue = value;
        }

        public void SetColor(string name, Color value) => m_Colors[name] = value;
        public Color GetColor(string name) => m_Colors.TryGetValue(name, out Color c) ? c : new Color(0f, 0f, 0f, 0f);
        public void SetFloat(string name, float value) => m_Floats[name] = value;
        public float GetFloat(string name) => m_Floats.TryGetValue(name, out float f) ? f : 0f;
        public void SetTexture(string name, Texture value) => m_Textures[name] = value;
        public Texture GetTexture(string name) => m_Textures.TryGetValue(name, out Texture t) ? t : null;
    }
}
