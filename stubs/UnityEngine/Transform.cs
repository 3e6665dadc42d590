// Stand-in for Unity's UnityEngine.Transform and RectTransform: a real hierarchy with local and world values, only the members the game calls.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform par;
        internal readonly List<Transform> kids = new List<Transform>();
        internal Vector3 lp;
        internal Quaternion lr = Quaternion.identity;
        internal Vector3 ls = Vector3.one;

        public Transform parent
        {
            get => par;
            set => SetParent(value, true);
        }

        public void SetParent(Transform parent) => SetParent(parent, true);

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            Reparent(parent, worldPositionStays);
            Engine.AwakeTree(go);
        }

        internal void Reparent(Transform p, bool worldPositionStays)
        {
            for (Transform a = p; a is not null; a = a.par)
            {
                if (ReferenceEquals(a, this))
                {
                    return;
                }
            }
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            par?.kids.Remove(this);
            par = p;
            if (p is not null)
            {
                p.kids.Add(this);
                if (p.go.scene != null && go.scene != null)
                {
                    Engine.SetScene(go, p.go.scene);
                }
            }
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                Vector3 s = p is null ? Vector3.one : p.lossyScale;
                ls = new Vector3(Div(ws.x, s.x), Div(ws.y, s.y), Div(ws.z, s.z));
            }
        }

        internal Transform Root
        {
            get
            {
                Transform t = this;
                while (t.par is not null)
                {
                    t = t.par;
                }
                return t;
            }
        }

        static float Div(float a, float b) => b == 0f ? 0f : a / b;
        static Vector3 Mul(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);

        public Vector3 localPosition
        {
            get => lp;
            set => lp = value;
        }

        public Quaternion localRotation
        {
            get => lr;
            set => lr = value;
        }

        public Vector3 localScale
        {
            get => ls;
            set => ls = value;
        }

        public Vector3 position
        {
            get => par is null ? lp : par.position + par.rotation * Mul(par.lossyScale, lp);
            set
            {
                if (par is null)
                {
                    lp = value;
                    return;
                }
                Vector3 v = Quaternion.Inverse(par.rotation) * (value - par.position), s = par.lossyScale;
                lp = new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z));
            }
        }

        public Quaternion rotation
        {
            get => par is null ? lr : par.rotation * lr;
            set => lr = par is null ? value : Quaternion.Inverse(par.rotation) * value;
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        /// <summary>
        /// Scales are multiplied per axis and the parent's rotation is ignored, so under a rotated,
        /// unevenly scaled parent this differs from Unity, which derives lossyScale from the whole
        /// world matrix.
        /// </summary>
        public Vector3 lossyScale => par is null ? ls : Mul(par.lossyScale, ls);

        public int childCount => kids.Count;
        public Transform GetChild(int index) => kids[index];

        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                t = t.kids.Find(k => k.go.m_Name == part);
                if (t is null)
                {
                    return null;
                }
            }
            return t;
        }

        public IEnumerator GetEnumerator() => kids.ToArray().GetEnumerator();
    }

    public sealed class RectTransform : Transform
    {
        internal Vector2 sd;

        public Vector2 anchoredPosition
        {
            // Here this is just localPosition's x and y; in Unity anchoredPosition is measured
            // from the anchors, so the two agree only when the anchors sit at the parent's pivot.
            get => new Vector2(lp.x, lp.y);
            set => lp = new Vector3(value.x, value.y, lp.z);
        }

        public Vector2 sizeDelta
        {
            get => sd;
            set => sd = value;
        }

        /// <summary>
        /// Always centred and sized by sizeDelta, unlike Unity, where the pivot places the rect and
        /// spread anchors add the parent's size.
        /// </summary>
        public Rect rect => new Rect(-sd.x / 2f, -sd.y / 2f, sd.x, sd.y);
    }
}
