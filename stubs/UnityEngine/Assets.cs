// Stands in for the Unity engine: assets (textures, materials, meshes, clips), Resources from a folder, AssetBundle, WWW; missing art as blank placeholders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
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

        Vector2 GetTextureOffset(string name) { return offsets.TryGetValue(name, out var v) ? v : Vector2.zero; }
        public void SetTextureOffset(string name, Vector2 offset) { offsets[name] = offset; }
        Vector2 GetTextureScale(string name) { return scales.TryGetValue(name, out var v) ? v : Vector2.one; }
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

    // A download: a web URL ends with an error (no network here). Any other URL is a bundle of the game's art: no art
    // ships, so the bundle is a blank placeholder under the file name that the URL ends with (see Placeholder).
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly AssetBundle m_Bundle;

        public WWW(string url)
        {
            this.url = url;
            if (Uri.TryCreate(url, UriKind.Absolute, out var uri) && !uri.IsFile) error = "Cannot connect to destination host";
            else
            {
                string name = url.Substring(url.LastIndexOfAny(new[] { '/', '\\' }) + 1);
                m_Bundle = new AssetBundle { name = name, mainAsset = Placeholder.Asset(name) };
            }
        }

        public string url { get; }
        public string error { get; }
        public bool isDone { get { return true; } }
        public float progress { get { return 1f; } }
        public int bytesDownloaded { get { return 0; } }
        public int size { get { return 0; } }
        public AssetBundle assetBundle { get { return m_Bundle; } }
        public override bool keepWaiting { get { return !isDone; } }
        public void Dispose() { }
    }

    // Missing art is a blank placeholder. A bundle's asset is a blank GameObject, unless a file of the bundle's name sits in
    // Resources/Art: its extension then gives the asset's type (.txt a TextAsset of its text, .mat a blank Material, .prefab
    // a GameObject with the scripts, parts and components it names). A
    // placeholder GameObject (and each copy of it) carries what the code looks up on it, as a prefab would: the first
    // lookup of a component type that it lacks adds a blank one (an abstract script gets an empty subclass, as the Unity
    // project's own scripts give it), with empty arrays, lists and strings as the engine's deserializer leaves them, blank
    // parts for the references a prefab wires, a renderer with a blank material and a mesh filter with a blank mesh.
    internal static class Placeholder
    {
        static readonly Dictionary<Type, Type> made = new Dictionary<Type, Type>();
        static readonly HashSet<Type> several = new HashSet<Type>();
        static readonly Dictionary<(Type, Type), Type> chosen = new Dictionary<(Type, Type), Type>();
        static ModuleBuilder module;

        internal static Object Asset(string name)
        {
            string dir = Path.Combine(Resources.root, "Art");
            string file = Directory.Exists(dir) ? Array.Find(Directory.GetFiles(dir, name + ".*"), f => Path.GetFileNameWithoutExtension(f) == name) : null;
            switch (file == null ? "" : Path.GetExtension(file))
            {
                case ".txt": return new TextAsset(name, File.ReadAllBytes(file));
                case ".mat": return new Material((Shader)null) { name = name };
                default:
                    var go = GameObject.Asset(name);
                    go.placeholder = true;
                    // A .prefab file names, one a line, the prefab's script (a type of the game's), or a part that the code
                    // finds by name (a path of children, "." the root), after it the type of a component that the part
                    // carries, and after that what the component's fields hold ("Field=value": for a string array names
                    // split by commas, for an enum a member's name, for a GameObject array the path of a part, for a
                    // component the one of its type on that part); a script's field refers to the component that a part
                    // of its name already carries.
                    if (file != null && file.EndsWith(".prefab"))
                        foreach (var line in File.ReadAllLines(file))
                        {
                            var parts = line.Split(' ');
                            if (Script(parts[0]) is Type script) { Supply(go, script, script: true); continue; }
                            var part = Part(go.transform, parts[0]);
                            if (parts.Length < 2) continue;
                            var c = Supply(part.gameObject, Script(parts[1]));
                            for (int i = 2; i < parts.Length; i++)
                            {
                                var field = parts[i].Split('=');
                                var f = c.GetType().GetField(field[0]);
                                if (f.FieldType == typeof(string[])) { f.SetValue(c, field[1].Split(',')); continue; }
                                if (f.FieldType.IsEnum) { f.SetValue(c, Enum.Parse(f.FieldType, field[1])); continue; }
                                var target = Part(go.transform, field[1]).gameObject;
                                f.SetValue(c, f.FieldType.IsArray ? new[] { target } : (object)target.GetComponent(f.FieldType));
                            }
                        }
                    return go;
            }
        }

        // A lookup that may be for an optional part (one of all components of a type, or an interface that several classes
        // implement) is answered with a new blank only by a placeholder's root that carries no blank script yet.
        internal static Component Supply(GameObject go, Type type, bool all = false, bool wire = true, bool script = false)
        {
            if (!go.placeholder || go.destroyed || type == typeof(Component) || type == typeof(Behaviour) || type == typeof(MonoBehaviour)) return null;
            if (Concrete(type) is not Type concrete) return null;
            var blanks = go.components.FindAll(x => x.GetType().Assembly.IsDynamic);
            if ((all || type.IsInterface && several.Contains(type)) && (go.part || blanks.Count > 0))
            {
                // ... unless a subclass of a blank script's type meets the interface (a prefab's one script serves them all).
                if (all || go.part) return null;
                concrete = null;
                foreach (var b in blanks) if ((concrete = Implementer(type, b.GetType().BaseType)) != null) break;
                if (concrete == null) return null;
            }
            // A prefab's one script per line of the game's scripts: none beside a blank script of a sibling type.
            foreach (var b in blanks)
                if (!b.GetType().BaseType.IsAssignableFrom(concrete) && Kin(b.GetType().BaseType, concrete)) return null;
            var c = (Component)Activator.CreateInstance(concrete, true);
            c.go = go;
            // A blank script already made for a base of the type asked gives way to it (a prefab's one script): its state
            // moves over, and the engine treats the old one as destroyed.
            var old = go.components.Find(x => x.GetType().Assembly.IsDynamic && x.GetType().BaseType.IsAssignableFrom(concrete));
            if (old != null)
            {
                for (var t = old.GetType().BaseType; t.Assembly != typeof(Object).Assembly; t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) f.SetValue(c, f.GetValue(old));
                go.components.Remove(old);
                if (old is MonoBehaviour gone) PlayerLoop.behaviours.Remove(gone);
                old.destroyed = true;
            }
            // Its serialized fields as the engine deserializes them before Awake; a reference to a part of the prefab (a
            // GameObject, a Transform, for a blank script also a component of a concrete type) is a blank child named after
            // the field; a string array holds one blank name (a walk animation is picked from it), a clip is blank.
            foreach (var f in Serialized(concrete))
                if (f.GetValue(c) == null)
                {
                    if (f.FieldType == typeof(string)) f.SetValue(c, "");
                    else if (f.FieldType == typeof(string[])) f.SetValue(c, new[] { "" });
                    else if (f.FieldType == typeof(AnimationClip)) f.SetValue(c, new AnimationClip { name = "" });
                    else if (f.FieldType.IsArray) f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
                    else if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(f.FieldType));
                    else if (f.FieldType == typeof(GameObject)) f.SetValue(c, Child(go.transform, f.Name).gameObject);
                    else if (f.FieldType == typeof(Transform)) f.SetValue(c, Child(go.transform, f.Name));
                    else if (wire && (concrete.Assembly.IsDynamic || script) && typeof(Component).IsAssignableFrom(f.FieldType) && (!f.FieldType.IsAbstract || Named(go.transform, f.Name) != null))
                    {
                        var part = Child(go.transform, f.Name).gameObject;
                        f.SetValue(c, part.components.Find(f.FieldType.IsInstanceOfType) ?? Supply(part, f.FieldType, false, false));
                    }
                }
            if (c is Renderer r) r.sharedMaterial = new Material((Shader)null) { name = go.name };
            if (c is MeshFilter m) m.sharedMesh = new Mesh { name = go.name };
            go.components.Add(c);
            if (c is MonoBehaviour mb)
            {
                PlayerLoop.behaviours.Add(mb);
                PlayerLoop.Refresh(mb);
            }
            return c;
        }

        static Type Script(string name)
        {
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
                if (!a.IsDynamic && a.GetType(name) is Type t && typeof(Component).IsAssignableFrom(t)) return t;
            return null;
        }

        // Whether two script types share a base of the game's (one below the engine's MonoBehaviour).
        static bool Kin(Type a, Type b)
        {
            for (var t = a; t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
                if (t.IsAssignableFrom(b)) return true;
            return false;
        }

        // A child that the code finds by name under a placeholder: a blank placeholder of that name (one that a .prefab
        // file named, if there is one).
        internal static Transform Child(Transform parent, string name)
        {
            if (Named(parent, name) is Transform named) return named;
            var child = new GameObject(name) { placeholder = true, part = true };
            child.transform.SetParent(parent, false);
            return child.transform;
        }

        static Transform Named(Transform parent, string name)
        {
            for (int i = 0; i < parent.childCount; i++)
                if (parent.GetChild(i).name == name && parent.GetChild(i).gameObject.part) return parent.GetChild(i);
            return null;
        }

        static Transform Part(Transform root, string path)
        {
            if (path != ".") foreach (var name in path.Split('/')) root = Child(root, name);
            return root;
        }

        static List<FieldInfo> Serialized(Type type)
        {
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) list.Add(f);
            return list;
        }

        static Type Concrete(Type type)
        {
            if (type.IsInterface) return Implementer(type, typeof(Component));
            if (!typeof(Component).IsAssignableFrom(type)) return null;
            if (!type.IsAbstract) return type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null ? null : type;
            lock (made)
            {
                if (made.TryGetValue(type, out var done)) return done;
                Type sub = null;
                if (type.IsVisible && !type.ContainsGenericParameters)
                {
                    module = module ?? AssemblyBuilder.DefineDynamicAssembly(new AssemblyName("Placeholders"), AssemblyBuilderAccess.Run).DefineDynamicModule("Placeholders");
                    var tb = module.DefineType("Placeholder." + type.FullName.Replace('+', '.'), TypeAttributes.Public | TypeAttributes.Class, type);
                    tb.DefineDefaultConstructor(MethodAttributes.Public);
                    // An abstract member does nothing and gives back its type's default.
                    foreach (var m in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                        if (m.IsAbstract)
                        {
                            var mb = tb.DefineMethod(m.Name, (m.Attributes & MethodAttributes.MemberAccessMask) | MethodAttributes.Virtual | MethodAttributes.HideBySig,
                                m.ReturnType, Array.ConvertAll(m.GetParameters(), p => p.ParameterType));
                            var il = mb.GetILGenerator();
                            if (m.ReturnType != typeof(void))
                            {
                                var local = il.DeclareLocal(m.ReturnType);
                                il.Emit(OpCodes.Ldloc, local);
                            }
                            il.Emit(OpCodes.Ret);
                            tb.DefineMethodOverride(mb, m);
                        }
                    try { sub = tb.CreateType(); } catch (TypeLoadException) { }
                }
                return made[type] = sub;
            }
        }

        // An interface: of the component classes (of a given base) that implement it first (none of their bases does), the
        // plainest: the one with the fewest serialized fields, then by name.
        static Type Implementer(Type type, Type within)
        {
            lock (made) if (chosen.TryGetValue((type, within), out var done)) return done;
            var roots = new List<Type>();
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (a.IsDynamic) continue;
                Type[] types;
                try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types; }
                foreach (var t in types)
                    if (t != null && t.IsClass && within.IsAssignableFrom(t) && type.IsAssignableFrom(t) && !type.IsAssignableFrom(t.BaseType)) roots.Add(t);
            }
            roots.Sort((x, y) => Serialized(x).Count != Serialized(y).Count ? Serialized(x).Count - Serialized(y).Count : string.CompareOrdinal(x.FullName, y.FullName));
            Type found = null;
            if (roots.Count > 1 && within == typeof(Component)) lock (made) several.Add(type);
            foreach (var t in roots) if ((found = Concrete(t)) != null) break;
            lock (made) return chosen[(type, within)] = found;
        }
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
