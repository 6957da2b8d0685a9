// Stands in for the Unity engine: assets (textures, materials, meshes, clips), Resources from a folder, AssetBundle, WWW.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
    }

    public class Shader : Object
    {
    }

    public class Material : Object
    {
        readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>(), scales = new Dictionary<string, Vector2>();

        public Material(Shader shader) { this.shader = shader; name = shader?.name; }
        public Material(Material source)
        {
            shader = source.shader; color = source.color; mainTexture = source.mainTexture; renderQueue = source.renderQueue; name = source.name;
            offsets = new Dictionary<string, Vector2>(source.offsets);
            scales = new Dictionary<string, Vector2>(source.scales);
        }

        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;
        public Texture mainTexture { get; set; }
        public int renderQueue { get; set; } = -1;
        public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
        public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }

        public Vector2 GetTextureOffset(string name) { return offsets.TryGetValue(name, out var v) ? v : Vector2.zero; }
        public void SetTextureOffset(string name, Vector2 offset) { offsets[name] = offset; }
        public Vector2 GetTextureScale(string name) { return scales.TryGetValue(name, out var v) ? v : Vector2.one; }
        public void SetTextureScale(string name, Vector2 scale) { scales[name] = scale; }
    }

    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;

        internal TextAsset(string name, byte[] bytes) { this.name = name; m_Bytes = bytes; }

        public string text { get { return new StreamReader(new MemoryStream(m_Bytes), Encoding.UTF8).ReadToEnd(); } }
        public byte[] bytes { get { return m_Bytes; } }
        public override string ToString() { return text; }
    }

    public class AudioClip : Object { }
    public class AnimationClip : Object { }

    public static class Resources
    {
        static string m_Root;

        public static string root
        {
            get { return m_Root ?? Path.Combine(AppContext.BaseDirectory, "Resources"); }
            set { m_Root = value; }
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path, Type systemTypeInstance)
        {
            string full = Path.Combine(root, path), dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir)) return null;
            var files = Directory.GetFiles(dir, Path.GetFileName(full) + ".*");
            Array.Sort(files, StringComparer.Ordinal);
            foreach (var file in files)
            {
                if (file.EndsWith(".meta")) continue;
                var asset = FromFile(file, systemTypeInstance);
                if (asset != null) return asset;
            }
            return File.Exists(full) ? FromFile(full, systemTypeInstance) : null;
        }

        public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            var list = new List<Object>();
            string full = Path.Combine(root, path);
            if (Directory.Exists(full))
            {
                var files = Directory.GetFiles(full, "*", SearchOption.AllDirectories);
                Array.Sort(files, StringComparer.Ordinal);
                foreach (var file in files)
                    if (!file.EndsWith(".meta") && FromFile(file, systemTypeInstance) is Object o) list.Add(o);
            }
            else if (Load(path, systemTypeInstance) is Object single) list.Add(single);
            return list.ToArray();
        }

        static Object FromFile(string file, Type type)
        {
            if (!type.IsAssignableFrom(typeof(TextAsset))) return null;
            return new TextAsset(Path.GetFileNameWithoutExtension(file), File.ReadAllBytes(file));
        }
    }

    public class AssetBundle : Object
    {
        public Object mainAsset { get; internal set; }
        public Object[] LoadAllAssets() { return mainAsset == null ? new Object[0] : new[] { mainAsset }; }
        public void Unload(bool unloadAllLoadedObjects) { }
    }

    // A download: a file:// URL is read from disk at once, any other URL ends with an error (no network here).
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly byte[] m_Bytes;
        AssetBundle m_Bundle;

        public WWW(string url)
        {
            this.url = url;
            try
            {
                var uri = new Uri(url);
                if (!uri.IsFile) error = "Cannot connect to destination host";
                else m_Bytes = File.ReadAllBytes(uri.LocalPath);
            }
            catch (Exception e) { error = e.Message; }
        }

        public string url { get; }
        public string error { get; }
        public bool isDone { get { return true; } }
        public float progress { get { return 1f; } }
        public int bytesDownloaded { get { return m_Bytes?.Length ?? 0; } }
        public int size { get { return m_Bytes?.Length ?? 0; } }
        public AssetBundle assetBundle
        {
            get
            {
                string name = Path.GetFileNameWithoutExtension(url);
                if (m_Bundle == null && m_Bytes != null) m_Bundle = new AssetBundle { name = name, mainAsset = GameObject.Asset(name) };
                return m_Bundle;
            }
        }
        public override bool keepWaiting { get { return !isDone; } }
        public void Dispose() { }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; }
        public Vector2[] uv { get; set; }
        public int[] triangles { get; set; }
        public Color[] colors { get; set; }
        public Color32[] colors32 { get; set; }
        public void Optimize() { }

        public Bounds bounds
        {
            get
            {
                if (vertices == null || vertices.Length == 0) return new Bounds();
                var b = new Bounds(vertices[0], Vector3.zero);
                foreach (var v in vertices) b.Encapsulate(v);
                return b;
            }
        }
    }
}
