// Engine stand-in: Resources and AssetBundle. The art is missing, so a load never fails for want of it: a texture is a
// blank Texture2D named as asked, a prefab a blank GameObject that carries what the prefab data (Resources/prefabs.txt)
// says: its scripts, tag, inspector values and named children.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    public static partial class Resources
    {
        // The prefab data file; by default the one copied beside the program.
        public static string DataFile = Path.Combine(AppContext.BaseDirectory, "Resources", "prefabs.txt");
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static List<string[]> lines;
        static string linesFrom;

        public static Object Load(string path)
        {
            if (cache.TryGetValue(path, out var found)) return found;
            var matching = new List<(string child, string[] items, Match m)>();
            foreach (var l in Lines())
            {
                var parts = l[0].Split(':');
                var m = Regex.Match(path, "^" + Regex.Escape(parts[0]).Replace("\\*", "([^/]+)") + "$");
                if (m.Success) matching.Add((parts.Length > 1 ? parts[1] : null, l.Skip(1).ToArray(), m));
            }
            string leaf = path.Substring(path.LastIndexOf('/') + 1);
            if (matching.Any(x => x.items.Contains("texture"))) return cache[path] = new Texture2D(leaf);
            Engine.BuildingAsset = true;
            try
            {
                var root = new GameObject(leaf, true);
                cache[path] = root;
                foreach (var (child, items, m) in matching)
                {
                    var target = child == null ? root : root.transform.Find(child).gameObject;
                    foreach (var raw in items) Apply(root, target, Regex.Replace(raw, @"\$(\d)", g => m.Groups[int.Parse(g.Groups[1].Value)].Value));
                }
                return root;
            }
            finally { Engine.BuildingAsset = false; }
        }

        public static Object Load(string path, Type type)
        {
            // A texture type gets a blank texture without looking at the prefab data; Unity
            // returns null when no asset is at the path.
            if (typeof(Texture).IsAssignableFrom(type) && !cache.ContainsKey(path)) return cache[path] = new Texture2D(path.Substring(path.LastIndexOf('/') + 1));
            return Load(path);
        }

        // A new scene loads its prefabs anew: what the last one's scripts changed on them is gone, as at a new start.
        internal static void Reset() { cache.Clear(); }

        static List<string[]> Lines()
        {
            if (lines == null || linesFrom != DataFile)
            {
                linesFrom = DataFile;
                cache.Clear();
                lines = (File.Exists(DataFile) ? File.ReadAllLines(DataFile) : new string[0])
                    .Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#"))
                    .Select(l => l.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries)).ToList();
            }
            return lines;
        }

        static void Apply(GameObject root, GameObject go, string item)
        {
            int eq = item.IndexOf('=');
            string key = eq < 0 ? item : item.Substring(0, eq), value = eq < 0 ? null : item.Substring(eq + 1);
            switch (key)
            {
                case "tag": go.tag = value; return;
                case "layer": go.layer = int.Parse(value); return;
                case "active": go.activeSelfFlag = bool.Parse(value); return;
                case "pos": go.transform.localPosition = (Vector3)Parse(typeof(Vector3), value, root); return;
                case "rot": go.transform.localRotation = Quaternion.Euler((Vector3)Parse(typeof(Vector3), value, root)); return;
                case "scale": go.transform.localScale = (Vector3)Parse(typeof(Vector3), value, root); return;
                case "clips": foreach (var clip in value.Split(',')) { var nl = clip.Split(':'); go.GetComponent<Animation>().AddClip(new AnimationClip(nl[0], float.Parse(nl[1], CultureInfo.InvariantCulture)), nl[0]); } return;
            }
            int dot = key.IndexOf('.');
            var type = FindType(dot < 0 ? key : key.Substring(0, dot));
            var c = go.components.FirstOrDefault(x => x.GetType() == type) ?? go.AddComponent(type);
            if (dot < 0) return;
            string member = key.Substring(dot + 1);
            var f = type.GetField(member, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (f != null) f.SetValue(c, Parse(f.FieldType, value, root));
            else { var p = type.GetProperty(member); p.SetValue(c, Parse(p.PropertyType, value, root)); }
        }

        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
        static Type FindType(string name)
        {
            if (!types.TryGetValue(name, out var t))
                types[name] = t = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null).ToArray(); } })
                    .FirstOrDefault(x => x.Name == name && typeof(Component).IsAssignableFrom(x))
                    ?? throw new ArgumentException("prefab data names an unknown script: " + name);
            return t;
        }

        // A value of the prefab data: a number, word, enum member, x,y,z; @child/path for a part of this prefab;
        // res:path for another Resources asset; a,b,c for an array; a word for an AudioClip names a blank clip.
        static object Parse(Type t, string v, GameObject root)
        {
            var inv = CultureInfo.InvariantCulture;
            if (t.IsArray) return ToArray(t.GetElementType(), v.Split(',').Select(x => Parse(t.GetElementType(), x, root)).ToList());
            if (v.StartsWith("@") || v.StartsWith("res:"))
            {
                var go = v.StartsWith("@") ? root.transform.Find(v.Substring(1)).gameObject : (GameObject)Load(v.Substring(4));
                return t == typeof(GameObject) ? go : (object)go.GetComponent(t);
            }
            if (t == typeof(AudioClip)) return new AudioClip(v, 0f);
            if (t == typeof(Vector3)) { var f = v.Split(',').Select(x => float.Parse(x, inv)).ToArray(); return new Vector3(f[0], f[1], f[2]); }
            if (t.IsEnum) return Enum.Parse(t, v);
            if (t == typeof(string)) return v;
            return Convert.ChangeType(v, t, inv);
        }
        static Array ToArray(Type e, List<object> items) { var a = Array.CreateInstance(e, items.Count); for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i); return a; }
    }

    public partial class AssetBundle : Object
    {
        readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        /// <summary>
        /// The file is never read: the bundle only takes its name from the path, where Unity loads
        /// the file and returns null if it cannot.
        /// </summary>
        public static AssetBundle CreateFromFile(string path) { return new AssetBundle { name = Path.GetFileNameWithoutExtension(path) }; }
        // The bundle holds the game's textures, all of them blank here.
        public Object Load(string name) { if (!loaded.TryGetValue(name, out var t)) loaded[name] = t = new Texture2D(name); return t; }
        /// <summary>
        /// The type is ignored, so a blank texture comes back whatever is asked for; Unity returns
        /// only an asset of that type.
        /// </summary>
        public Object Load(string name, Type type) { return Load(name); }
    }
}
