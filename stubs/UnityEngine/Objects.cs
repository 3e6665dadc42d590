// Stand-in for Unity's UnityEngine objects (Object, GameObject, Component, Behaviour, MonoBehaviour, ScriptableObject): only the members the game calls, doing plainly what Unity does.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] internal bool destroyed;
        [NonSerialized] internal string m_Name = "";

        public string name
        {
            get => (this is Component c && c.go is not null ? c.go : this).m_Name;
            set => (this is Component c && c.go is not null ? c.go : this).m_Name = value;
        }

        public static Object Instantiate(Object original) => Serializer.Clone(original, null, null, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Serializer.Clone(original, position, rotation, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) => Serializer.Clone(original, position, rotation, parent);
        public static T Instantiate<T>(T original) where T : Object => (T)Serializer.Clone(original, null, null, null);

        public static void Destroy(Object obj) => Engine.Destroy(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject g = target as GameObject ?? (target as Component)?.go;
            if (g is not null && g.scene != null)
            {
                // For an object below a root, this moves its whole root hierarchy into the kept
                // scene; Unity accepts only root GameObjects or components on them, and warns
                // otherwise.
                Engine.SetScene(g.tr.Root.go, Engine.keep);
            }
        }

        // Components (or GameObjects) on active objects of the loaded scenes, in creation order.
        public static T[] FindObjectsOfType<T>() where T : Object =>
            Engine.objects.Where(g => g.Live && g.activeInHierarchy).OfType<T>()
                .Concat(Engine.components.Where(c => !c.destroyed && c.go.Live && c.go.activeInHierarchy).OfType<T>()).ToArray();

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        public static implicit operator bool(Object exists) => exists is not null && !exists.destroyed;
        public static bool operator ==(Object a, Object b) => Same(a, b);
        public static bool operator !=(Object a, Object b) => !Same(a, b);

        static bool Same(Object a, Object b)
        {
            if (a is null)
            {
                return b is null || b.destroyed;
            }
            return b is null ? a.destroyed : ReferenceEquals(a, b);
        }

        public override bool Equals(object other) => other is Object o ? Same(this, o) : other is null && destroyed;
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name + " (" + GetType().FullName + ")";
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal Transform tr;
        internal bool active = true;
        internal SceneData scene;

        public GameObject(string name) : this(name, Engine.active, false)
        {
        }

        internal GameObject(string name, SceneData scene, bool rect)
        {
            m_Name = name;
            this.scene = scene;
            if (scene != null)
            {
                Engine.objects.Add(this);
            }
            Attach(rect ? new RectTransform() : new Transform());
        }

        internal bool Live => !destroyed && scene != null && scene.loaded;

        /// <summary>
        /// Any string is accepted as a tag here, and CompareTag only compares strings; Unity raises
        /// an error when a tag that is not defined in the project's tag list is set or compared.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool CompareTag(string tag) => this.tag == tag;
        public GameObject gameObject => this;
        public Transform transform => tr;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (tr.par is null || tr.par.go.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active == value)
            {
                return;
            }
            bool was = activeInHierarchy;
            active = value;
            if (was && !value)
            {
                foreach (Collider2D c in GetComponentsInChildren<Collider2D>(true))
                {
                    c.gen++;
                }
            }
            if (value)
            {
                Engine.AwakeTree(this);
            }
        }

        public static GameObject Find(string name) => Engine.Find(name);

        internal void Attach(Component c)
        {
            c.go = this;
            if (c is Transform t)
            {
                tr = t;
            }
            comps.Add(c);
            if (scene != null)
            {
                Engine.components.Add(c);
            }
        }

        internal void EnsureRect()
        {
            if (tr is RectTransform)
            {
                return;
            }
            Transform old = tr;
            var r = new RectTransform { par = old.par, lp = old.lp, lr = old.lr, ls = old.ls };
            r.kids.AddRange(old.kids);
            foreach (Transform k in r.kids)
            {
                k.par = r;
            }
            if (old.par is not null)
            {
                old.par.kids[old.par.kids.IndexOf(old)] = r;
            }
            old.destroyed = true;
            comps.Remove(old);
            Attach(r);
            comps.Remove(r);
            comps.Insert(0, r);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType == typeof(RectTransform))
                {
                    EnsureRect();
                }
                return componentType.IsInstanceOfType(tr) ? tr : null;
            }
            if (Serializer.NeedsRect(componentType))
            {
                EnsureRect();
            }
            var c = (Component)Serializer.New(componentType);
            Serializer.Init(c);
            Attach(c);
            if (c is MonoBehaviour b && Live && activeInHierarchy)
            {
                Engine.Awake(b);
            }
            return c;
        }

        public T GetComponent<T>() => comps.OfType<T>().FirstOrDefault();
        public Component GetComponent(Type type) => comps.FirstOrDefault(type.IsInstanceOfType);
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var found = new List<T>();
            Collect(found, includeInactive);
            return found.ToArray();
        }

        // The object itself always; below it only children whose own active flag is set, unless includeInactive.
        internal void Collect<T>(List<T> found, bool includeInactive)
        {
            found.AddRange(comps.OfType<T>());
            foreach (Transform k in tr.kids)
            {
                if (includeInactive || k.go.active)
                {
                    k.go.Collect(found, includeInactive);
                }
            }
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject go;

        public GameObject gameObject => go;
        public Transform transform => go?.tr;

        public string tag
        {
            get => go.tag;
            set => go.tag = value;
        }

        public bool CompareTag(string tag) => go.CompareTag(tag);
        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(Type type) => go.GetComponent(type);
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => go.GetComponentsInChildren<T>(includeInactive);

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result)
        {
            result.Clear();
            go.Collect(result, includeInactive);
        }
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (!value && m_Enabled && this is Collider2D c)
                {
                    c.gen++;
                }
                m_Enabled = value;
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken;
        [NonSerialized] internal bool started;
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Serializer.New(type);
            Serializer.Init(so);
            return so;
        }
    }
}
