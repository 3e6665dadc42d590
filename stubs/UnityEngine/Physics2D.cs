// Stand-in for Unity's 2D physics: the collider components and the trigger messages of overlapping circles and turned boxes, doing plainly what Unity does.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        [NonSerialized] internal int gen;

        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }
    }

    public sealed class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
    }

    public sealed class Rigidbody2D : Component
    {
        /// <summary>
        /// Unity wakes a sleeping body here, but this stub's body is empty because it simulates no
        /// bodies.
        /// </summary>
        public void WakeUp()
        {
        }
    }

    internal static class Overlaps
    {
        // A contact is a pair of colliders, each at the generation it had when the contact began.
        internal static HashSet<(Collider2D, int, Collider2D, int)> contacts = new HashSet<(Collider2D, int, Collider2D, int)>();

        struct Shape
        {
            internal bool circle;
            internal Vector2 c, ax, ay;
            internal float r, hx, hy;
        }

        static bool On(Collider2D k) => !k.destroyed && k.m_Enabled && k.go.Live && k.go.activeInHierarchy;

        /// <summary>
        /// Unity sends trigger messages only when at least one collider of a pair is a trigger and
        /// one of them has a Rigidbody2D, and it sends collision messages otherwise. This stub
        /// checks neither isTrigger nor any rigidbody, so every overlapping pair gets
        /// OnTriggerEnter2D and OnTriggerStay2D.
        /// </summary>
        internal static void Step()
        {
            var cols = new List<Collider2D>();
            var shapes = new List<Shape>();
            foreach (Component c in Engine.components)
            {
                if (c is Collider2D k && On(k))
                {
                    cols.Add(k);
                    shapes.Add(ShapeOf(k));
                }
            }
            var now = new HashSet<(Collider2D, int, Collider2D, int)>();
            var hits = new List<(Collider2D, Collider2D, bool)>();
            for (int i = 0; i < cols.Count; i++)
            {
                for (int j = i + 1; j < cols.Count; j++)
                {
                    if (!ReferenceEquals(cols[i].go, cols[j].go) && Touch(shapes[i], shapes[j]))
                    {
                        var key = (cols[i], cols[i].gen, cols[j], cols[j].gen);
                        now.Add(key);
                        hits.Add((cols[i], cols[j], !contacts.Contains(key)));
                    }
                }
            }
            // Contacts that have ended are dropped here without a message, whereas Unity sends
            // OnTriggerExit2D for them.
            contacts = now;
            foreach ((Collider2D a, Collider2D b, bool enter) in hits)
            {
                if (enter)
                {
                    Deliver(a, b, "OnTriggerEnter2D");
                    Deliver(b, a, "OnTriggerEnter2D");
                }
                Deliver(a, b, "OnTriggerStay2D");
                Deliver(b, a, "OnTriggerStay2D");
            }
        }

        static void Deliver(Collider2D self, Collider2D other, string message)
        {
            foreach (Component c in self.go.comps.ToArray())
            {
                if (On(self) && On(other) && c is MonoBehaviour b && Engine.Runs(b))
                {
                    Engine.Send(b, message, other);
                }
            }
        }

        static Shape ShapeOf(Collider2D k)
        {
            Transform t = k.transform;
            Vector3 s = t.lossyScale;
            Quaternion q = t.rotation;
            Vector2 off = k.offset;
            var sh = new Shape { c = t.position + q * new Vector3(off.x * s.x, off.y * s.y, 0f) };
            if (k is BoxCollider2D box)
            {
                sh.ax = ((Vector2)(q * Vector3.right)).normalized;
                sh.ay = ((Vector2)(q * Vector3.up)).normalized;
                sh.hx = box.size.x * Math.Abs(s.x) / 2f;
                sh.hy = box.size.y * Math.Abs(s.y) / 2f;
            }
            else
            {
                sh.circle = true;
                sh.r = k is CircleCollider2D cc ? cc.radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)) : 0f;
            }
            return sh;
        }

        static bool Touch(Shape a, Shape b)
        {
            if (a.circle && b.circle)
            {
                return (a.c - b.c).sqrMagnitude <= (a.r + b.r) * (a.r + b.r);
            }
            if (a.circle || b.circle)
            {
                Shape c = a.circle ? a : b, box = a.circle ? b : a;
                Vector2 d = c.c - box.c;
                float lx = Vector2.Dot(d, box.ax), ly = Vector2.Dot(d, box.ay);
                float dx = lx - Mathf.Clamp(lx, -box.hx, box.hx), dy = ly - Mathf.Clamp(ly, -box.hy, box.hy);
                return dx * dx + dy * dy <= c.r * c.r;
            }
            foreach (Vector2 axis in new[] { a.ax, a.ay, b.ax, b.ay })
            {
                float reach = Extent(a, axis) + Extent(b, axis);
                if (Math.Abs(Vector2.Dot(b.c - a.c, axis)) > reach)
                {
                    return false;
                }
            }
            return true;
        }

        static float Extent(Shape s, Vector2 axis) => s.hx * Math.Abs(Vector2.Dot(s.ax, axis)) + s.hy * Math.Abs(Vector2.Dot(s.ay, axis));
    }
}
