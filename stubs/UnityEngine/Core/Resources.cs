// Stand-in for UnityEngine.Resources: reads the files under <dataPath>/Resources by path without
// extension. Text files become TextAssets; prefabs come from the host's builders; art that has no
// file is a blank placeholder named after its path; a ".tex" file gives a placeholder texture its size.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public partial class TextAsset : Object
    {
        public TextAsset() { }
        public TextAsset(string text) { this.text = text; }
        public string text { get; internal set; } = "";
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();
        static readonly string[] s_TextExtensions = { ".txt", ".json", ".bytes", ".xml", ".csv" };
        static readonly string[] s_TextureExtensions = { ".png", ".jpg", ".jpeg", ".tga", ".psd" };

        internal static string Root => Path.Combine(Application.dataPath, "Resources");

        internal static void ClearCache() => s_Cache.Clear();

        public static Object Load(string path) => Load(path, null);

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type type)
        {
            if (path == null) return null;
            string key = (type?.Name ?? "") + ":" + path;
            if (s_Cache.TryGetValue(key, out Object cached) && cached) return cached;
            Object result = LoadUncached(path, type);
            // TextAssets are left out of the cache, so each load of a text file reads the disk
            // again and gives a new object. Unity returns the same loaded asset until it is
            // unloaded.
            if (result != null && !(result is TextAsset)) s_Cache[key] = result;
            return result;
        }

        static Object LoadUncached(string path, Type type)
        {
            if (type == null || typeof(GameObject).IsAssignableFrom(type) || type == typeof(Object))
            {
                GameObject prefab = Runtime.LoadPrefab(path);
                if (prefab != null) return prefab;
            }
            string file = FindFile(path);
            if (file != null)
            {
                Object asset = FromFile(file, path, type);
                if (asset != null && (type == null || type.IsInstanceOfType(asset))) return asset;
            }
            Type placeholder = type ?? (file == null ? Runtime.PlaceholderType(path) : null);
            // A path with no file still yields a placeholder of an art type. Unity's
            // Resources.Load returns null for a path that holds no asset.
            return placeholder != null && IsArt(placeholder) ? Placeholder(placeholder, path) : null;
        }

        static bool IsArt(Type t) =>
            typeof(Texture).IsAssignableFrom(t) || t == typeof(Material) || t == typeof(AudioClip) || t == typeof(Font)
            || t == typeof(AnimationClip) || t == typeof(Shader) || t == typeof(Mesh);

        // Unity matches resource paths without regard to case; so does this, on any file system.
        static string FindDirectory(string relative)
        {
            string dir = Root;
            foreach (string part in relative.Split(new[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (!Directory.Exists(dir)) return null;
                dir = Directory.EnumerateDirectories(dir).FirstOrDefault(d => string.Equals(Path.GetFileName(d), part, StringComparison.OrdinalIgnoreCase));
                if (dir == null) return null;
            }
            return Directory.Exists(dir) ? dir : null;
        }

        static string FindFile(string path)
        {
            int slash = path.LastIndexOf('/');
            string dir = FindDirectory(slash < 0 ? "" : path.Substring(0, slash));
            if (dir == null) return null;
            string stem = path.Substring(slash + 1);
            return Directory.EnumerateFiles(dir).OrderBy(f => f, StringComparer.Ordinal)
                .FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), stem, StringComparison.OrdinalIgnoreCase) && !Ignored(f));
        }

        /// <summary>Files the engine does not import: its .meta files and hidden files (a name starting with a dot).</summary>
        static bool Ignored(string file) => file.EndsWith(".meta") || Path.GetFileName(file).StartsWith(".");

        static Object FromFile(string file, string path, Type type)
        {
            string ext = Path.GetExtension(file).ToLowerInvariant();
            string name = Path.GetFileName(path);
            if (s_TextExtensions.Contains(ext)) return new TextAsset(File.ReadAllText(file)) { name = name };
            // An image file becomes a blank 64×64 placeholder, and its pixels and size are never
            // read. Unity imports the actual image.
            if (s_TextureExtensions.Contains(ext)) return Placeholder(typeof(Texture2D), path);
            if (ext == ".mat") return Placeholder(typeof(Material), path);
            if (ext == ".tex")
            {
                // A placeholder texture file holds its size: "width height".
                string[] size = File.ReadAllText(file).Split(new[] { ' ', 'x', '\n', '\r', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                return new Texture2D(int.Parse(size[0]), int.Parse(size[1])) { name = name };
            }
            return null;
        }

        /// <summary>A blank asset of the given type named after its path (textures are 64×64).</summary>
        static Object Placeholder(Type type, string path)
        {
            Object asset;
            if (type == typeof(Texture) || type == typeof(Texture2D)) asset = new Texture2D(64, 64);
            else if (type == typeof(Material)) asset = new Material(Shader.Find("Standard"));
            else asset = (Object)Activator.CreateInstance(type, true);
            asset.name = path.Substring(path.LastIndexOf('/') + 1);
            if (asset is Material m) m.mainTexture = (Texture2D)Placeholder(typeof(Texture2D), path);
            return asset;
        }

        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();

        public static Object[] LoadAll(string path) => LoadAll(path, null);

        /// <summary>Every asset in a folder (and its subfolders), in name order.</summary>
        public static Object[] LoadAll(string path, Type type)
        {
            string dir = FindDirectory(path);
            if (dir == null)
            {
                Object single = Load(path, type);
                return single != null ? new[] { single } : new Object[0];
            }
            var result = new List<Object>();
            foreach (string file in Directory.EnumerateFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
            {
                if (Ignored(file)) continue;
                string rel = Path.GetRelativePath(Root, file).Replace('\\', '/');
                rel = rel.Substring(0, rel.Length - Path.GetExtension(rel).Length);
                Object asset = FromFile(file, rel, type);
                if (asset != null && (type == null || type.IsInstanceOfType(asset))) result.Add(asset);
            }
            return result.ToArray();
        }
    }
}
