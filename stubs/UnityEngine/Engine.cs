// Stand-in for Unity's player loop: the objects of the loaded scenes, the messages (Awake, Start, Update ...), frames and scene loading, doing plainly what Unity does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal sealed class SceneData
    {
        internal readonly string name;
        internal bool loaded = true;

        internal SceneData(string name)
        {
            this.name = name;
        }
    }

    internal static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<SceneData> scenes = new List<SceneData>();
        internal static SceneData keep, active;
        internal static int frame;
        internal static bool inFrame;
        static bool busy;
        static readonly List<Action> pending = new List<Action>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        static Engine()
        {
            NewScenes();
        }

        static void NewScenes()
        {
            scenes.Clear();
            keep = new SceneData("DontDestroyOnLoad");
            active = new SceneData("Untitled");
            scenes.Add(keep);
            scenes.Add(active);
        }

        internal static void Reset()
        {
            busy = true;
            foreach (GameObject g in objects.ToArray())
            {
                if (!g.destroyed && g.tr.par is null)
                {
                    Destroy(g);
                }
            }
            busy = false;
            objects.Clear();
            components.Clear();
            pending.Clear();
            NewScenes();
            frame = 0;
            inFrame = false;
            Overlaps.contacts.Clear();
            Input.Clear();
            Application.quit = false;
            Resources.assets.Clear();
            SceneManager.Clear();
        }

        internal static void Frame()
        {
            objects.RemoveAll(g => g.destroyed);
            components.RemoveAll(c => c.destroyed);
            frame++;
            inFrame = true;
            try
            {
                // Each frame here runs exactly one FixedUpdate pass; Unity runs FixedUpdate on a
                // fixed timestep, so zero, one or several times a frame.
                Phase(null);
                Phase("FixedUpdate");
                Overlaps.Step();
                // No LateUpdate is sent after Update here, unlike Unity.
                Phase("Update");
            }
            finally
            {
                inFrame = false;
                Input.EndFrame();
            }
            Drain();
        }

        // Start (message null) once before the first Update, then FixedUpdate or Update; on a snapshot, skipping what stopped meanwhile.
        static void Phase(string message)
        {
            foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToArray())
            {
                if (Runs(b) && b.started == (message != null))
                {
                    b.started = true;
                    Send(b, message ?? "Start");
                }
            }
        }

        internal static bool Runs(MonoBehaviour b) => !b.destroyed && b.awoken && b.m_Enabled && b.go.Live && b.go.activeInHierarchy;

        internal static void SendAll(string message, object arg)
        {
            foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToArray())
            {
                if (Runs(b))
                {
                    Send(b, message, arg);
                }
            }
        }

        internal static MethodInfo Lookup(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo m))
            {
                return m;
            }
            int count = name.StartsWith("On") && name != "OnDestroy" ? 1 : 0;
            const BindingFlags flags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                m = t.GetMethods(flags).FirstOrDefault(x => x.Name == name && !x.IsGenericMethodDefinition && x.GetParameters().Length == count);
            }
            methods[(type, name)] = m;
            return m;
        }

        internal static void Send(MonoBehaviour b, string name, object arg = null)
        {
            MethodInfo m = Lookup(b.GetType(), name);
            if (m == null)
            {
                return;
            }
            try
            {
                m.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }

        internal static void Awake(MonoBehaviour b)
        {
            b.awoken = true;
            Send(b, "Awake");
        }

        // Awake, once, every behaviour of the tree that sits on an active object of a loaded scene.
        internal static void AwakeTree(GameObject g)
        {
            foreach (Component c in g.comps.ToArray())
            {
                if (!g.Live || !g.activeInHierarchy)
                {
                    return;
                }
                if (c is MonoBehaviour b && !b.awoken && !b.destroyed)
                {
                    Awake(b);
                }
            }
            foreach (Transform k in g.tr.kids.ToArray())
            {
                if (k.go.active && g.Live && g.activeInHierarchy)
                {
                    AwakeTree(k.go);
                }
            }
        }

        internal static void Destroy(Object o)
        {
            if (o is null || o.destroyed)
            {
                return;
            }
            if (o is GameObject g)
            {
                DestroyTree(g);
                g.tr.par?.kids.Remove(g.tr);
            }
            else if (o is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            }
            else if (o is Component c)
            {
                if (c is MonoBehaviour b && b.awoken)
                {
                    Send(b, "OnDestroy");
                }
                c.destroyed = true;
                c.go.comps.Remove(c);
            }
            else
            {
                o.destroyed = true;
            }
        }

        static void DestroyTree(GameObject g)
        {
            foreach (Component c in g.comps.ToArray())
            {
                if (c is MonoBehaviour b && b.awoken && !b.destroyed)
                {
                    Send(b, "OnDestroy");
                }
            }
            foreach (Transform k in g.tr.kids.ToArray())
            {
                DestroyTree(k.go);
            }
            g.destroyed = true;
            foreach (Component c in g.comps)
            {
                c.destroyed = true;
            }
        }

        internal static void SetScene(GameObject g, SceneData s)
        {
            g.scene = s;
            foreach (Transform k in g.tr.kids)
            {
                SetScene(k.go, s);
            }
        }

        internal static List<GameObject> Roots() => objects.Where(g => g.Live && g.tr.par is null).ToList();

        // Active objects only; "A/B/C" is C whose parent is B whose parent is A; a leading '/' makes A a root.
        internal static GameObject Find(string path)
        {
            bool rooted = path.StartsWith("/");
            string[] segs = path.Trim('/').Split('/');
            foreach (GameObject g in objects)
            {
                if (!g.Live || g.m_Name != segs[segs.Length - 1] || !g.activeInHierarchy)
                {
                    continue;
                }
                Transform t = g.tr.par;
                int i = segs.Length - 2;
                for (; i >= 0 && t is not null && t.go.m_Name == segs[i]; i--)
                {
                    t = t.par;
                }
                if (i < 0 && (!rooted || t is null))
                {
                    return g;
                }
            }
            return null;
        }

        // Scene loads are done at the end of the frame when asked during one, as Unity does.
        static void Run(Action op)
        {
            if (inFrame || busy)
            {
                pending.Add(op);
                return;
            }
            busy = true;
            try
            {
                op();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
            finally
            {
                busy = false;
            }
            Drain();
        }

        static void Drain()
        {
            while (pending.Count > 0 && !busy)
            {
                Action op = pending[0];
                pending.RemoveAt(0);
                Run(op);
            }
        }

        internal static void LoadScene(string name, bool additive)
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Scenes", name + ".json");
            if (!File.Exists(file))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded: there is no " + file);
                return;
            }
            Run(() =>
            {
                if (!additive)
                {
                    Roots().FindAll(g => g.scene != keep).ForEach(Destroy);
                    foreach (SceneData s in scenes.FindAll(s => s != keep))
                    {
                        s.loaded = false;
                        scenes.Remove(s);
                        SceneManager.Raise(s, null);
                    }
                }
                var scene = new SceneData(name);
                scenes.Add(scene);
                List<GameObject> roots = Serializer.BuildScene(file, scene);
                if (!additive)
                {
                    active = scene;
                }
                roots.ForEach(AwakeTree);
                SceneManager.Raise(scene, additive ? LoadSceneMode.Additive : LoadSceneMode.Single);
            });
        }

        internal static void UnloadScene(string name)
        {
            Run(() =>
            {
                SceneData s = scenes.Find(x => x != keep && x.name == name);
                if (s == null)
                {
                    Debug.LogError("Scene to unload is invalid: " + name);
                    return;
                }
                Roots().FindAll(g => g.scene == s).ForEach(Destroy);
                s.loaded = false;
                scenes.Remove(s);
                if (active == s && scenes.Count > 1)
                {
                    active = scenes[scenes.Count - 1];
                }
                else if (active == s)
                {
                    // Unloading the only scene besides DontDestroyOnLoad puts a new empty Untitled
                    // scene in its place here, whereas Unity refuses to unload the last loaded
                    // scene.
                    scenes.Add(active = new SceneData("Untitled"));
                }
                SceneManager.Raise(s, null);
            });
        }
    }
}
