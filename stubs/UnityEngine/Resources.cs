// Stand-in for Unity's UnityEngine.Resources and the asset types it loads: files beside the build output (JSON prefabs and assets, blank placeholder art), doing plainly what Unity does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public sealed class Resources
    {
        internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        public static Object Load(string path) => Load(path, null);

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type systemTypeInstance)
        {
            Type type = systemTypeInstance;
            path = path.Replace('\\', '/').Trim('/');
            string file = Path.Combine(Root, path);
            if (type == typeof(TextAsset))
            {
                // Only these three extensions give a TextAsset here, while Unity also loads others
                // such as .bytes, .xml and .html.
                foreach (string ext in new[] { ".txt", ".csv", ".json" })
                {
                    if (File.Exists(file + ext))
                    {
                        return Cached("text:" + path, () => new TextAsset { m_Text = File.ReadAllText(file + ext) }, path);
                    }
                }
                return null;
            }
            if (File.Exists(file + ".json"))
            {
                Object a = Cached("json:" + path, () => Asset(file + ".json", path), path);
                if (a is GameObject g && type != null && typeof(Component).IsAssignableFrom(type))
                {
                    return g.GetComponent(type);
                }
                if (a is not null && (type == null || type.IsInstanceOfType(a)))
                {
                    return a;
                }
            }
            if (File.Exists(file + ".png") || File.Exists(file + ".jpg"))
            {
                if (type == null || type.IsAssignableFrom(typeof(Sprite)))
                {
                    // The sprite, texture and audio clip made here are empty objects with no pixel
                    // or sound data, whereas Unity decodes the file.
                    return Cached("sprite:" + path, () => new Sprite(), path);
                }
                if (type.IsAssignableFrom(typeof(Texture2D)))
                {
                    return Cached("texture:" + path, () => new Texture2D(), path);
                }
            }
            foreach (string ext in new[] { ".wav", ".ogg", ".mp3" })
            {
                if (File.Exists(file + ext) && (type == null || type.IsAssignableFrom(typeof(AudioClip))))
                {
                    return Cached("audio:" + path, () => new AudioClip(), path);
                }
            }
            return null;
        }

        // Unity gives the same asset for the same path each time.
        static Object Cached(string key, Func<Object> make, string path)
        {
            if (!assets.TryGetValue(key, out Object a))
            {
                assets[key] = null;
                a = make();
                if (a is not null && a is not GameObject && a is not ScriptableObject)
                {
                    a.m_Name = Path.GetFileName(path);
                }
                assets[key] = a;
            }
            return a;
        }

        // A prefab is one object with "components" or "children"; a ScriptableObject asset is { "type": "ClassName", fields... }.
        static Object Asset(string file, string path)
        {
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file), Serializer.Options))
                {
                    JsonElement e = doc.RootElement;
                    if (e.ValueKind != JsonValueKind.Object)
                    {
                        return null;
                    }
                    if (e.TryGetProperty("components", out _) || e.TryGetProperty("children", out _))
                    {
                        return Serializer.BuildPrefab(e, Path.GetFileName(path));
                    }
                    if (e.TryGetProperty("type", out JsonElement t))
                    {
                        return Serializer.BuildAsset(e, t.GetString(), Path.GetFileName(path));
                    }
                }
            }
            catch (Exception x)
            {
                Debug.LogError("Resources: cannot read " + file + ": " + x.Message);
            }
            return null;
        }

        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            path = path.Replace('\\', '/').Trim('/');
            string dir = Path.Combine(Root, path);
            var found = new List<Object>();
            if (!Directory.Exists(dir))
            {
                return found.ToArray();
            }
            string[] files = Directory.GetFiles(dir);
            Array.Sort(files, StringComparer.Ordinal);
            var seen = new HashSet<string>();
            foreach (string f in files)
            {
                string n = Path.GetFileNameWithoutExtension(f);
                if (seen.Add(n))
                {
                    Object a = Load(path.Length == 0 ? n : path + "/" + n, systemTypeInstance);
                    if (a is not null)
                    {
                        found.Add(a);
                    }
                }
            }
            return found.ToArray();
        }

        public static T[] LoadAll<T>(string path) where T : Object => Array.ConvertAll(LoadAll(path, typeof(T)), o => (T)o);
    }

    public sealed class Sprite : Object
    {
    }

    public class Texture : Object
    {
    }

    public sealed class Texture2D : Texture
    {
    }

    public sealed class AudioClip : Object
    {
    }

    public class TextAsset : Object
    {
        internal string m_Text = "";

        public string text => m_Text;
    }

    public sealed class Shader : Object
    {
        /// <summary>
        /// A new shader is made on every call and is never null, whereas Unity returns null for a
        /// shader name it cannot find.
        /// </summary>
        public static Shader Find(string name) => new Shader { m_Name = name };
    }

    public class Material : Object
    {
        internal Shader shader;

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            shader = source.shader;
            color = source.color;
            m_Name = source.m_Name;
        }

        public Color color { get; set; } = Color.white;
    }
}
