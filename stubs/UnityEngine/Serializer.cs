// Stand-in for Unity's serializer: default values of serialized fields, Instantiate's copies, and the JSON scene/prefab/asset files that replace Unity's own, doing plainly what Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine
{
    internal static class Serializer
    {
        const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        static readonly Assembly engine = typeof(Object).Assembly, core = typeof(object).Assembly;
        static readonly Dictionary<Type, List<FieldInfo>> userFields = new Dictionary<Type, List<FieldInfo>>(), copyFields = new Dictionary<Type, List<FieldInfo>>();
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
        static readonly object Deferred = new object();
        static bool scanned;
        internal static readonly JsonDocumentOptions Options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };

        internal static bool NeedsRect(Type t) =>
            typeof(Graphic).IsAssignableFrom(t) || typeof(Selectable).IsAssignableFrom(t) || t == typeof(Canvas) || t == typeof(CanvasGroup);

        internal static object New(Type t) =>
            t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                ? Activator.CreateInstance(t, true)
                : RuntimeHelpers.GetUninitializedObject(t);

        static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        // A plain class that Unity serializes by value: [Serializable], not an engine object, not from the base library.
        static bool IsSerClass(Type t) =>
            t.IsClass && !t.IsAbstract && t.Assembly != core && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
            && (t.IsDefined(typeof(SerializableAttribute), false) || typeof(UnityEventBase).IsAssignableFrom(t));

        static bool IsSerType(Type t, bool element)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (t.IsValueType)
            {
                return t.Assembly == engine || (t.Assembly != core && t.IsDefined(typeof(SerializableAttribute), false));
            }
            if (!element && t.IsArray)
            {
                return t.GetArrayRank() == 1 && IsSerType(t.GetElementType(), true);
            }
            if (!element && IsList(t))
            {
                return IsSerType(t.GetGenericArguments()[0], true);
            }
            return IsSerClass(t);
        }

        // The fields Unity serializes on the game's types: public or [SerializeField], not static, readonly or [NonSerialized].
        static List<FieldInfo> UserFields(Type type)
        {
            if (!userFields.TryGetValue(type, out List<FieldInfo> list))
            {
                list = new List<FieldInfo>();
                for (Type t = type; t != null && t != typeof(object) && t.Assembly != engine; t = t.BaseType)
                {
                    list.AddRange(t.GetFields(Declared).Where(f => Kept(f) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && IsSerType(f.FieldType, false)));
                }
                userFields[type] = list;
            }
            return list;
        }

        static bool Kept(FieldInfo f) => !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false);

        // Instantiate copies the serialized fields, and the state the engine's own components keep.
        static List<FieldInfo> CopyFields(Type type)
        {
            if (!copyFields.TryGetValue(type, out List<FieldInfo> list))
            {
                list = new List<FieldInfo>(UserFields(type));
                for (Type t = type; t != null && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
                {
                    list.AddRange(t.GetFields(Declared).Where(f => t.Assembly == engine && Kept(f)));
                }
                copyFields[type] = list;
            }
            return list;
        }

        // As Unity's serializer leaves them: no null strings, arrays, lists or serializable classes.
        internal static void Init(object o, int depth = 0)
        {
            if (depth > 7)
            {
                return;
            }
            foreach (FieldInfo f in UserFields(o.GetType()))
            {
                Type t = f.FieldType;
                object v = f.GetValue(o);
                if (v == null)
                {
                    if (t == typeof(string))
                    {
                        v = "";
                    }
                    else if (t.IsArray)
                    {
                        v = Array.CreateInstance(t.GetElementType(), 0);
                    }
                    else if (IsList(t) || IsSerClass(t))
                    {
                        v = New(t);
                    }
                    else
                    {
                        continue;
                    }
                    f.SetValue(o, v);
                }
                // Only classes are recursed into, so a null string or list inside a [Serializable]
                // struct field stays null here. Unity's serializer fills those in as it does
                // inside a class.
                if (IsSerClass(t))
                {
                    Init(v, depth + 1);
                }
            }
        }

        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation, Transform parent)
        {
            if (original is null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(object, object)>();
            if (original is ScriptableObject so)
            {
                object copy = New(so.GetType());
                Init(copy);
                CopyAll(new List<(object, object)> { (so, copy) }, map);
                ((Object)copy).m_Name = so.m_Name + "(Clone)";
                return (Object)copy;
            }
            GameObject src = original as GameObject ?? (original as Component)?.go;
            if (src is null)
            {
                throw new ArgumentException("Instantiate: cannot copy a " + original.GetType().Name);
            }
            GameObject root = CloneTree(src, parent is null ? Engine.active : parent.go.scene, map, pairs);
            root.m_Name = src.m_Name + "(Clone)";
            CopyAll(pairs, map);
            if (parent is not null)
            {
                root.tr.Reparent(parent, false);
            }
            // Without a given position or rotation, the copy takes the source's world position and
            // rotation even when a parent is given. Unity's Instantiate(original, parent) instead
            // keeps the source's local values relative to the new parent.
            root.tr.position = position ?? src.tr.position;
            root.tr.rotation = rotation ?? src.tr.rotation;
            Engine.AwakeTree(root);
            return original is Component ? map[original] : root;
        }

        static GameObject CloneTree(GameObject s, SceneData scene, Dictionary<Object, Object> map, List<(object, object)> pairs)
        {
            var g = new GameObject(s.m_Name, scene, s.tr is RectTransform) { tag = s.tag, active = s.active };
            map[s] = g;
            map[s.tr] = g.tr;
            g.tr.lp = s.tr.lp;
            g.tr.lr = s.tr.lr;
            g.tr.ls = s.tr.ls;
            if (s.tr is RectTransform sr)
            {
                ((RectTransform)g.tr).sd = sr.sd;
            }
            foreach (Component c in s.comps)
            {
                if (c is not Transform)
                {
                    var n = (Component)New(c.GetType());
                    Init(n);
                    g.Attach(n);
                    map[c] = n;
                    pairs.Add((c, n));
                }
            }
            foreach (Transform k in s.tr.kids)
            {
                Transform kt = CloneTree(k.go, scene, map, pairs).tr;
                kt.par = g.tr;
                g.tr.kids.Add(kt);
            }
            return g;
        }

        static void CopyAll(List<(object, object)> pairs, Dictionary<Object, Object> map)
        {
            foreach ((object a, object b) in pairs)
            {
                foreach (FieldInfo f in CopyFields(a.GetType()))
                {
                    object v = Copy(f.GetValue(a), map);
                    if (v != Deferred)
                    {
                        f.SetValue(b, v);
                    }
                }
            }
        }

        // Deep copy of serialized values; references to objects of the copied tree go to their copies. Events are not copied.
        static object Copy(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out Object m) ? m : o;
                case string:
                    return v;
                // Unity copies a UnityEvent's persistent listeners on Instantiate. Here the copy's
                // field keeps the empty event that Init gave it, and an event held in an array or
                // list becomes null.
                case UnityEventBase:
                    return Deferred;
                case Array a:
                    Array arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++)
                    {
                        object e = Copy(a.GetValue(i), map);
                        arr.SetValue(e == Deferred ? null : e, i);
                    }
                    return arr;
            }
            Type t = v.GetType();
            if (IsList(t))
            {
                var list = (IList)New(t);
                foreach (object e in (IList)v)
                {
                    object c = Copy(e, map);
                    list.Add(c == Deferred ? null : c);
                }
                return list;
            }
            // A struct is returned as it stands, so a list, array or class inside a [Serializable]
            // struct is shared by the original and the copy. Unity instead copies a struct's
            // serialized fields one by one.
            if (t.IsValueType || !IsSerClass(t))
            {
                return v;
            }
            object n = New(t);
            CopyAll(new List<(object, object)> { (v, n) }, map);
            return n;
        }

        internal static Type ResolveType(string name)
        {
            if (types.TryGetValue(name, out Type t))
            {
                return t;
            }
            t = Search(name);
            if (t == null && !scanned)
            {
                scanned = true;
                foreach (string f in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
                {
                    try
                    {
                        Assembly.Load(AssemblyName.GetAssemblyName(f));
                    }
                    catch (Exception)
                    {
                    }
                }
                t = Search(name);
            }
            if (t != null)
            {
                types[name] = t;
            }
            return t;
        }

        // A class of that simple name deriving from UnityEngine.Object: the game's (global namespace) first.
        static Type Search(string name)
        {
            List<Type> all = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.GetName().Name.StartsWith("System") && !a.GetName().Name.StartsWith("Microsoft"))
                .SelectMany(Types).Where(t => t != null && t.Name == name && !t.IsAbstract && typeof(Object).IsAssignableFrom(t)).ToList();
            return all.Find(t => t.Namespace == null) ?? all.FirstOrDefault();
        }

        static Type[] Types(Assembly a)
        {
            try
            {
                return a.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types;
            }
        }

        sealed class Ctx
        {
            internal readonly List<GameObject> roots = new List<GameObject>();
            internal readonly List<(string, Type, Action<object>)> refs = new List<(string, Type, Action<object>)>();
        }

        internal static List<GameObject> BuildScene(string file, SceneData scene)
        {
            var ctx = new Ctx();
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file), Options))
            {
                foreach (JsonElement e in doc.RootElement.EnumerateArray())
                {
                    ctx.roots.Add(Build(e, null, scene, ctx));
                }
                Resolve(ctx);
            }
            return ctx.roots;
        }

        internal static GameObject BuildPrefab(JsonElement e, string fileName)
        {
            var ctx = new Ctx();
            GameObject g = Build(e, null, null, ctx);
            if (!e.TryGetProperty("name", out _))
            {
                g.m_Name = fileName;
            }
            ctx.roots.Add(g);
            Resolve(ctx);
            return g;
        }

        internal static ScriptableObject BuildAsset(JsonElement e, string typeName, string fileName)
        {
            Type t = ResolveType(typeName);
            if (t == null || !typeof(ScriptableObject).IsAssignableFrom(t))
            {
                Debug.LogError("Resources: no ScriptableObject class '" + typeName + "' for " + fileName);
                return null;
            }
            ScriptableObject so = ScriptableObject.CreateInstance(t);
            SetMembers(so, e, null, true);
            so.m_Name = fileName;
            return so;
        }

        static GameObject Build(JsonElement e, Transform parent, SceneData scene, Ctx ctx)
        {
            var comps = new List<(Type, JsonElement)>();
            bool rect = e.TryGetProperty("size", out JsonElement size);
            if (e.TryGetProperty("components", out JsonElement cs))
            {
                foreach (JsonElement c in cs.EnumerateArray())
                {
                    string tn = c.TryGetProperty("type", out JsonElement te) ? te.GetString() : "?";
                    Type t = ResolveType(tn);
                    if (t == null || !typeof(Component).IsAssignableFrom(t))
                    {
                        Debug.LogError("Unknown component type '" + tn + "'");
                        continue;
                    }
                    rect |= NeedsRect(t) || t == typeof(RectTransform);
                    comps.Add((t, c));
                }
            }
            var g = new GameObject(e.TryGetProperty("name", out JsonElement n) ? n.GetString() : "GameObject", scene, rect);
            Transform tr = g.tr;
            if (parent is not null)
            {
                tr.par = parent;
                parent.kids.Add(tr);
            }
            if (e.TryGetProperty("tag", out JsonElement tag))
            {
                g.tag = tag.GetString();
            }
            if (e.TryGetProperty("active", out JsonElement act))
            {
                g.active = act.GetBoolean();
            }
            if (e.TryGetProperty("position", out JsonElement pos))
            {
                tr.lp = (Vector3)Convert(pos, typeof(Vector3), ctx, null);
            }
            if (e.TryGetProperty("rotation", out JsonElement rot))
            {
                tr.lr = Quaternion.Euler(0f, 0f, rot.GetSingle());
            }
            if (e.TryGetProperty("scale", out JsonElement sc))
            {
                float[] f = Floats(sc, new[] { 1f, 1f, 1f }, "x", "y", "z");
                tr.ls = new Vector3(f[0], f[1], f[2]);
            }
            if (rect && size.ValueKind != JsonValueKind.Undefined)
            {
                ((RectTransform)tr).sd = (Vector2)Convert(size, typeof(Vector2), ctx, null);
            }
            foreach ((Type t, JsonElement c) in comps)
            {
                Component comp = g.GetComponent(t);
                if (!typeof(Transform).IsAssignableFrom(t))
                {
                    comp = (Component)New(t);
                    Init(comp);
                    g.Attach(comp);
                }
                SetMembers(comp, c, ctx, true);
            }
            if (e.TryGetProperty("children", out JsonElement kids))
            {
                foreach (JsonElement k in kids.EnumerateArray())
                {
                    Build(k, tr, scene, ctx);
                }
            }
            return g;
        }

        static void Resolve(Ctx ctx)
        {
            foreach ((string path, Type type, Action<object> set) in ctx.refs)
            {
                string[] segs = path.Trim('/').Split('/');
                GameObject g = ctx.roots.Find(r => r.m_Name == segs[0]);
                for (int i = 1; i < segs.Length && g is not null; i++)
                {
                    g = g.tr.kids.Find(k => k.go.m_Name == segs[i])?.go;
                }
                if (g is null)
                {
                    Debug.LogError("Reference '@" + path + "' not found in its file");
                    continue;
                }
                try
                {
                    set(typeof(Component).IsAssignableFrom(type) ? g.GetComponent(type) : g);
                }
                catch (Exception x)
                {
                    Debug.LogError("Reference '@" + path + "' does not fit a " + type.Name + ": " + x.Message);
                }
            }
        }

        static MemberInfo FindMember(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, Declared);
                if (f != null && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)))
                {
                    return f;
                }
            }
            return type.GetProperties(BindingFlags.Instance | BindingFlags.Public).FirstOrDefault(p => p.Name == name && p.SetMethod?.IsPublic == true);
        }

        static void SetMembers(object target, JsonElement e, Ctx ctx, bool skipType)
        {
            foreach (JsonProperty p in e.EnumerateObject())
            {
                if (skipType && p.Name == "type")
                {
                    continue;
                }
                MemberInfo m = FindMember(target.GetType(), p.Name);
                if (m == null)
                {
                    Debug.LogWarning(target.GetType().Name + " has no serialized field or settable property '" + p.Name + "'");
                    continue;
                }
                Action<object> set = v =>
                {
                    if (m is FieldInfo f)
                    {
                        f.SetValue(target, v);
                    }
                    else
                    {
                        ((PropertyInfo)m).SetValue(target, v);
                    }
                };
                try
                {
                    object v = Convert(p.Value, m is FieldInfo fi ? fi.FieldType : ((PropertyInfo)m).PropertyType, ctx, set);
                    if (v != Deferred)
                    {
                        set(v);
                    }
                }
                catch (Exception x)
                {
                    Debug.LogError("Cannot set " + target.GetType().Name + "." + p.Name + " from " + p.Value.GetRawText() + ": " + x.Message);
                }
            }
        }

        static float[] Floats(JsonElement v, float[] f, params string[] names)
        {
            for (int i = 0; i < names.Length; i++)
            {
                if (v.ValueKind == JsonValueKind.Array && i < v.GetArrayLength())
                {
                    f[i] = v[i].GetSingle();
                }
                else if (v.ValueKind == JsonValueKind.Object && v.TryGetProperty(names[i], out JsonElement x))
                {
                    f[i] = x.GetSingle();
                }
                else if (v.ValueKind == JsonValueKind.Number)
                {
                    f[i] = v.GetSingle();
                }
            }
            return f;
        }

        static object Convert(JsonElement v, Type t, Ctx ctx, Action<object> late)
        {
            if (v.ValueKind == JsonValueKind.Null)
            {
                return t.IsValueType ? Activator.CreateInstance(t) : null;
            }
            if (typeof(Object).IsAssignableFrom(t))
            {
                string s = v.GetString();
                if (!s.StartsWith("@"))
                {
                    Object o = Resources.Load(s, t);
                    if (o is null)
                    {
                        Debug.LogWarning("Resources: nothing of type " + t.Name + " at '" + s + "'");
                    }
                    return o;
                }
                if (ctx == null)
                {
                    throw new FormatException("'@' references only work inside a scene or prefab");
                }
                ctx.refs.Add((s.Substring(1), t, late));
                return Deferred;
            }
            if (t == typeof(string))
            {
                return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
            }
            if (t == typeof(bool))
            {
                return v.GetBoolean();
            }
            if (t.IsEnum)
            {
                return v.ValueKind == JsonValueKind.String ? Enum.Parse(t, v.GetString(), true) : Enum.ToObject(t, v.GetInt64());
            }
            if (t.IsPrimitive || t == typeof(decimal))
            {
                double d = v.ValueKind == JsonValueKind.String ? double.Parse(v.GetString(), CultureInfo.InvariantCulture) : v.GetDouble();
                return System.Convert.ChangeType(d, t, CultureInfo.InvariantCulture);
            }
            if (t == typeof(Vector2) || t == typeof(Vector3))
            {
                float[] f = Floats(v, new float[3], "x", "y", "z");
                return t == typeof(Vector2) ? new Vector2(f[0], f[1]) : new Vector3(f[0], f[1], f[2]);
            }
            if (t == typeof(Color))
            {
                float[] f = Floats(v, new[] { 0f, 0f, 0f, 1f }, "r", "g", "b", "a");
                return new Color(f[0], f[1], f[2], f[3]);
            }
            if (t.IsArray || IsList(t))
            {
                Type et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                IList list = t.IsArray ? Array.CreateInstance(et, v.GetArrayLength()) : (IList)New(t);
                int i = 0;
                foreach (JsonElement x in v.EnumerateArray())
                {
                    int k = i++;
                    if (!t.IsArray)
                    {
                        list.Add(et.IsValueType ? Activator.CreateInstance(et) : null);
                    }
                    object o = Convert(x, et, ctx, y => list[k] = y);
                    if (o != Deferred)
                    {
                        list[k] = o;
                    }
                }
                return list;
            }
            if (v.ValueKind == JsonValueKind.Object)
            {
                object o = New(t);
                Init(o);
                SetMembers(o, v, ctx, false);
                return o;
            }
            throw new FormatException("not a " + t.Name);
        }
    }
}
