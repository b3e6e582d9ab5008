// Stand-in for Unity's Resources (not Unity): loads from the Resources folder beside the start program. A .png
// gives a Texture2D of the file's size; materials (.mat), GUI skins (.guiskin) and prefabs (.prefab) are plain
// text, "key = value" lines for the first two, and for a prefab one component a line, "Type field=value ...",
// whose values set its fields (a component-typed field names a component of the same object, a material
// field a Resources path). A loaded prefab is a template outside the scene. A path with no file gives null.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        static string Root { get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources"); } }

        public static Object Load(string path)
        {
            Object o;
            if (loaded.TryGetValue(path, out o)) return o;
            string full = Path.Combine(Root, path.Replace('/', Path.DirectorySeparatorChar));
            string dir = Path.GetDirectoryName(full);
            string[] found = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(full) + ".*") : new string[0];
            if (found.Length == 0) return null;
            string name = Path.GetFileName(full);
            switch (Path.GetExtension(found[0]))
            {
                case ".png": o = LoadTexture(found[0]); break;
                case ".mat": o = LoadMaterial(found[0]); break;
                case ".guiskin": o = LoadSkin(found[0]); break;
                case ".prefab": o = LoadPrefab(found[0], name); break;
                // Any other extension gives null in this stub, unlike Unity, which also loads
                // other imported files, such as a .jpg as a Texture2D or a .txt as a TextAsset.
                default: return null;
            }
            o.name = name;
            loaded[path] = o;
            return o;
        }

        static Texture2D LoadTexture(string file)
        {
            byte[] b = File.ReadAllBytes(file);
            // The PNG header's IHDR chunk holds width and height, big-endian, at bytes 16 and 20.
            return new Texture2D(b[16] << 24 | b[17] << 16 | b[18] << 8 | b[19], b[20] << 24 | b[21] << 16 | b[22] << 8 | b[23]);
        }

        static IEnumerable<KeyValuePair<string, string>> Settings(string file)
        {
            foreach (string raw in File.ReadAllLines(file))
            {
                string line = raw.Trim();
                int eq = line.IndexOf('=');
                if (line.StartsWith("#") || eq < 0) continue;
                yield return new KeyValuePair<string, string>(line.Substring(0, eq).Trim(), line.Substring(eq + 1).Trim());
            }
        }

        static Material LoadMaterial(string file)
        {
            Material m = new Material();
            foreach (KeyValuePair<string, string> s in Settings(file))
                if (s.Key == "color") m.color = (Color)Parse(typeof(Color), s.Value, null);
            return m;
        }

        static GUISkin LoadSkin(string file)
        {
            int size = 14;
            List<string> styles = new List<string>();
            foreach (KeyValuePair<string, string> s in Settings(file))
            {
                if (s.Key == "fontSize") size = int.Parse(s.Value, CultureInfo.InvariantCulture);
                if (s.Key == "style") styles.Add(s.Value);
            }
            GUISkin skin = new GUISkin(size);
            foreach (string style in styles) skin.Style(style, size);
            return skin;
        }

        static GameObject LoadPrefab(string file, string name)
        {
            GameObject go = new GameObject(name, true);
            foreach (string raw in File.ReadAllLines(file))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                Type type = FindType(words[0]);
                Component c = type == typeof(Transform) ? go.transform : go.GetComponent(type) ?? go.AddComponent(type);
                for (int i = 1; i < words.Length; i++)
                {
                    int eq = words[i].IndexOf('=');
                    string member = words[i].Substring(0, eq), value = words[i].Substring(eq + 1);
                    FieldInfo f = type.GetField(member, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    if (f != null) { f.SetValue(c, Parse(f.FieldType, value, go)); continue; }
                    PropertyInfo p = type.GetProperty(member);
                    p.SetValue(c, Parse(p.PropertyType, value, go), null);
                }
            }
            return go;
        }

        static Type FindType(string name)
        {
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                foreach (Type t in a.GetTypes())
                    if (t.Name == name && typeof(Component).IsAssignableFrom(t)) return t;
            throw new ArgumentException("no component type " + name);
        }

        static object Parse(Type type, string value, GameObject owner)
        {
            CultureInfo inv = CultureInfo.InvariantCulture;
            string[] n = value.Split(',');
            if (type == typeof(string)) return value;
            if (type == typeof(int)) return int.Parse(value, inv);
            if (type == typeof(float)) return float.Parse(value, inv);
            if (type == typeof(bool)) return bool.Parse(value);
            if (type.IsEnum) return Enum.Parse(type, value);
            if (type == typeof(Vector3)) return new Vector3(float.Parse(n[0], inv), float.Parse(n[1], inv), float.Parse(n[2], inv));
            if (type == typeof(Color))
                return new Color(float.Parse(n[0], inv), float.Parse(n[1], inv), float.Parse(n[2], inv), n.Length > 3 ? float.Parse(n[3], inv) : 1f);
            if (typeof(Component).IsAssignableFrom(type)) return owner.GetComponent(FindType(value));
            return Load(value);
        }
    }
}
