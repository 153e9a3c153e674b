// Stand-in for UnityEngine's PlayerPrefs (kept in a file under persistentDataPath), JsonUtility
// (public and [SerializeField] fields, no constructor called) and Resources (assets the host
// registers, then files under Resources/: .json TextAssets, .png textures, atlas sprites).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, int> values = new Dictionary<string, int>();
        static string File => Path.Combine(Engine.dataPath, "PlayerPrefs.json");

        internal static void Load()
        {
            values = System.IO.File.Exists(File)
                ? JsonSerializer.Deserialize<Dictionary<string, int>>(System.IO.File.ReadAllText(File))
                : new Dictionary<string, int>();
        }

        public static int GetInt(string key) => values.TryGetValue(key, out var v) ? v : 0;
        public static void SetInt(string key, int value) => values[key] = value;
        public static bool HasKey(string key) => values.ContainsKey(key);

        /// <summary>
        /// Nothing reaches the file until Save is called, and Engine.Reset reloads from that file,
        /// so unsaved values are lost there; Unity also writes PlayerPrefs when the application
        /// quits.
        /// </summary>
        public static void Save()
        {
            Directory.CreateDirectory(Engine.dataPath);
            System.IO.File.WriteAllText(File, JsonSerializer.Serialize(values));
        }
    }

    public static class JsonUtility
    {
        public static T FromJson<T>(string json)
        {
            JsonDocument doc;
            try { doc = JsonDocument.Parse(json); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message); }
            if (doc.RootElement.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
            return (T)Read(doc.RootElement, typeof(T));
        }

        static object Read(JsonElement e, Type type)
        {
            if (type == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.ToString();
            if (type == typeof(int)) return e.GetInt32();
            if (type == typeof(long)) return e.GetInt64();
            if (type == typeof(float)) return e.GetSingle();
            if (type == typeof(bool)) return e.GetBoolean();
            if (type.IsEnum) return Enum.ToObject(type, e.GetInt32());
            if (type.IsArray)
            {
                var items = e.EnumerateArray().ToList();
                var a = Array.CreateInstance(type.GetElementType(), items.Count);
                for (int i = 0; i < items.Count; i++) a.SetValue(Read(items[i], type.GetElementType()), i);
                return a;
            }
            if (typeof(IList).IsAssignableFrom(type))
            {
                var l = (IList)Activator.CreateInstance(type);
                foreach (var item in e.EnumerateArray()) l.Add(Read(item, type.GetGenericArguments()[0]));
                return l;
            }
            object o = RuntimeHelpers.GetUninitializedObject(type);
            foreach (var f in Engine.SerializedFields(type))
                if (e.TryGetProperty(f.Name, out var v) && v.ValueKind != JsonValueKind.Null) f.SetValue(o, Read(v, f.FieldType));
            return o;
        }

        public static string ToJson(object obj)
        {
            var sb = new StringBuilder();
            Write(sb, obj, obj.GetType());
            return sb.ToString();
        }

        static void Write(StringBuilder sb, object v, Type type)
        {
            if (type == typeof(string)) sb.Append(JsonSerializer.Serialize((string)v ?? ""));
            else if (type == typeof(bool)) sb.Append((bool)v ? "true" : "false");
            else if (type.IsPrimitive || type.IsEnum) sb.Append(Convert.ToString(type.IsEnum ? (int)v : v, CultureInfo.InvariantCulture));
            else if (v is IList l)
            {
                sb.Append('[');
                var et = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                for (int i = 0; i < l.Count; i++) { if (i > 0) sb.Append(','); Write(sb, l[i], et); }
                sb.Append(']');
            }
            else if (v == null) sb.Append(type.IsArray ? "[]" : "{}");
            else
            {
                sb.Append('{');
                bool first = true;
                foreach (var f in Engine.SerializedFields(type))
                {
                    if (!first) sb.Append(',');
                    first = false;
                    sb.Append('"').Append(f.Name).Append("\":");
                    Write(sb, f.GetValue(v), f.FieldType);
                }
                sb.Append('}');
            }
        }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> files = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            if (Engine.assets.TryGetValue(path, out var asset)) return asset;
            var file = Path.Combine(Engine.resourcesPath, path);
            if (System.IO.File.Exists(file + ".png")) return Cached(file + ".png", () => Texture2D.Read(file + ".png", Path.GetFileName(path)));
            if (System.IO.File.Exists(file + ".json"))
                return Cached(file + ".json", () => new TextAsset { name = Path.GetFileName(path), text = System.IO.File.ReadAllText(file + ".json") });
            return null;
        }

        public static T Load<T>(string path) where T : Object => Load(path) as T;

        /// <summary>A folder's assets in name order, each texture followed by its atlas sprites.</summary>
        public static Object[] LoadAll(string path)
        {
            var names = Engine.assets.Keys.Where(k => Path.GetDirectoryName(k) == path).Select(Path.GetFileName).ToList();
            var dir = Path.Combine(Engine.resourcesPath, path);
            if (Directory.Exists(dir))
                foreach (var f in Directory.GetFiles(dir))
                {
                    var n = Path.GetFileNameWithoutExtension(f);
                    if (Path.GetExtension(f) == ".png" || !System.IO.File.Exists(Path.Combine(dir, n + ".png"))) names.Add(n);
                }
            var all = new List<Object>();
            foreach (var n in names.Distinct().OrderBy(n => n, StringComparer.Ordinal))
            {
                var o = Load(path + "/" + n);
                if (o == null) continue;
                all.Add(o);
                if (o is Texture2D tex && System.IO.File.Exists(Path.Combine(dir, n + ".json"))) all.AddRange(Sprites(tex, Path.Combine(dir, n + ".json")));
            }
            return all.ToArray();
        }

        // A DragonBones atlas: SubTexture name, x, y (from the top), width, height.
        static IEnumerable<Sprite> Sprites(Texture2D tex, string atlas)
        {
            using var doc = JsonDocument.Parse(System.IO.File.ReadAllText(atlas));
            foreach (var s in doc.RootElement.GetProperty("SubTexture").EnumerateArray())
            {
                float w = s.GetProperty("width").GetSingle(), h = s.GetProperty("height").GetSingle();
                float y = tex.height - s.GetProperty("y").GetSingle() - h;
                var sprite = Sprite.Create(tex, new Rect(s.GetProperty("x").GetSingle(), y, w, h), new Vector2(0.5f, 0.5f));
                sprite.name = s.GetProperty("name").GetString();
                yield return sprite;
            }
        }

        static Object Cached(string file, Func<Object> load)
        {
            if (!files.TryGetValue(file, out var o) || o == null) files[file] = o = load();
            return o;
        }

        /// <summary>
        /// Frees nothing and finishes at once, so a coroutine yielding on it resumes the next
        /// frame; Unity unloads assets that are no longer referenced, while the file cache here
        /// keeps every loaded one.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();
    }
}
