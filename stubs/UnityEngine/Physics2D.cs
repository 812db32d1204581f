// Stand-in for Unity's 2D physics: Rigidbody2D (velocity, gravity, impulses), circle and box colliders, contact
// messages (OnCollisionEnter2D) between the layer pairs of ProjectSettings/Physics2D.json, bounces off bodiless
// boxes, and Physics2D.Raycast. Bodies move in sub-steps short enough not to pass through a bead or a wall.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LitJson;

namespace UnityEngine
{
    public enum ForceMode2D { Impulse }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float gravityScale = 1;
        /// <summary>
        /// The mode is ignored and bodies have no mass, so an impulse adds straight to velocity,
        /// which Unity does only for a body of mass 1.
        /// </summary>
        public void AddForce(Vector2 f, ForceMode2D mode) => velocity += f;
    }

    public class Collider2D : Behaviour
    {
        internal bool Live => enabledValue && !destroyed && awakened && go.activeInHierarchy;
        /// <summary>
        /// The shape sits at the object's own position, with no offset field as Unity's colliders
        /// have.
        /// </summary>
        internal Vector2 Center => transform.position;
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal float WorldRadius { get { var s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y)); } }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal Vector2 Half { get { var s = transform.lossyScale; return new Vector2(Mathf.Abs(size.x * s.x) / 2, Mathf.Abs(size.y * s.y) / 2); } }
    }

    public class Collision2D
    {
        public GameObject gameObject { get; internal set; }
    }

    public struct RaycastHit2D
    {
        public Vector2 point;
        public Collider2D collider;
        public float distance;
        public static implicit operator bool(RaycastHit2D h) => h.collider != null;
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0, -9.81f);
        static HashSet<(int, int)> pairs;
        static readonly HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
        const float MaxStep = 0.04f;

        static bool Pairs(int a, int b)
        {
            if (pairs == null)
            {
                var file = Path.Combine(AppContext.BaseDirectory, "ProjectSettings", "Physics2D.json");
                if (!File.Exists(file)) return true;
                var j = JsonMapper.ToObject(File.ReadAllText(file));
                gravity = new Vector2((float)(double)j["gravity"][0], (float)(double)j["gravity"][1]);
                pairs = new HashSet<(int, int)>();
                foreach (JsonData p in j["collide"]) { pairs.Add(((int)p[0], (int)p[1])); pairs.Add(((int)p[1], (int)p[0])); }
            }
            return pairs.Contains((a, b));
        }

        internal static void Reset() => touching.Clear();

        internal static void Step(float dt)
        {
            Pairs(0, 0);
            var bodies = Engine.Live<Rigidbody2D>().Where(b => !b.destroyed && b.gameObject.activeInHierarchy).ToList();
            foreach (var b in bodies) { b.velocity += gravity * b.gravityScale * dt; }
            float fastest = bodies.Count == 0 ? 0 : bodies.Max(b => b.velocity.magnitude) * dt;
            int n = Math.Min(200, Math.Max(1, (int)Math.Ceiling(fastest / MaxStep)));
            for (int i = 0; i < n; i++)
            {
                var colliders = Engine.Live<Collider2D>().Where(c => c.Live).ToList();
                foreach (var b in bodies)
                {
                    if (b.destroyed) continue;
                    b.transform.position += (Vector3)(b.velocity * (dt / n));
                    foreach (var own in b.gameObject.components.OfType<Collider2D>().Where(c => c.Live).ToList())
                        foreach (var other in colliders)
                        {
                            if (other.gameObject == b.gameObject || !other.Live || !own.Live) continue;
                            if (!Pairs(own.gameObject.layer, other.gameObject.layer)) continue;
                            Contact(b, own, other);
                        }
                }
                touching.RemoveWhere(p => !p.Item1.Live || !p.Item2.Live || !Overlap(p.Item1, p.Item2, out _, out _));
            }
        }

        static void Contact(Rigidbody2D body, Collider2D own, Collider2D other)
        {
            if (!Overlap(own, other, out var normal, out var depth)) return;
            var key = Key(own, other);
            bool entered = touching.Add(key);
            // Only a box without its own Rigidbody2D pushes a body back; circles and other bodies
            // pass through each other and only exchange messages, unlike Unity, which separates
            // any two colliding bodies.
            if (other is BoxCollider2D && other.GetComponent<Rigidbody2D>() == null)
            {
                // The bounce keeps the full speed, unlike Unity, where a collider with no physics
                // material has zero bounciness.
                if (Vector2.Dot(body.velocity, normal) < 0) body.velocity = Vector2.Reflect(body.velocity, normal);
                body.transform.position += (Vector3)(normal * (depth + 1e-4f));
            }
            if (!entered) return;
            Send(own.gameObject, other);
            Send(other.gameObject, own);
        }

        static (Collider2D, Collider2D) Key(Collider2D a, Collider2D b) => a.GetHashCode() < b.GetHashCode() ? (a, b) : (b, a);

        static void Send(GameObject to, Collider2D from)
        {
            if (to.destroyed || from.gameObject.destroyed) return;
            var c = new Collision2D { gameObject = from.gameObject };
            foreach (var mb in to.components.OfType<MonoBehaviour>().Where(m => m.awakened && !m.destroyed).ToList())
                Engine.Call(mb, "OnCollisionEnter2D", c);
        }

        /// <summary>Whether a touches b; normal points from b toward a, depth is how far they overlap.</summary>
        static bool Overlap(Collider2D a, Collider2D b, out Vector2 normal, out float depth)
        {
            normal = Vector2.zero; depth = 0;
            if (a is CircleCollider2D ca && b is CircleCollider2D cb)
            {
                var d = ca.Center - cb.Center;
                depth = ca.WorldRadius + cb.WorldRadius - d.magnitude;
                normal = d.normalized;
                return depth > 0;
            }
            if (a is BoxCollider2D && b is CircleCollider2D)
            {
                bool r = Overlap(b, a, out normal, out depth);
                normal = -normal;
                return r;
            }
            if (a is CircleCollider2D c && b is BoxCollider2D box)
            {
                var h = box.Half;
                var bc = box.Center;
                var p = c.Center;
                var closest = new Vector2(Mathf.Clamp(p.x, bc.x - h.x, bc.x + h.x), Mathf.Clamp(p.y, bc.y - h.y, bc.y + h.y));
                var d = p - closest;
                if (d.sqrMagnitude > 1e-12f)
                {
                    depth = c.WorldRadius - d.magnitude;
                    normal = d.normalized;
                    return depth > 0;
                }
                float dx = h.x - Mathf.Abs(p.x - bc.x), dy = h.y - Mathf.Abs(p.y - bc.y);
                if (dx < dy) { normal = new Vector2(Math.Sign(p.x - bc.x), 0); depth = dx + c.WorldRadius; }
                else { normal = new Vector2(0, Math.Sign(p.y - bc.y)); depth = dy + c.WorldRadius; }
                return true;
            }
            return false;
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = -1)
        {
            var dir = direction.normalized;
            var best = new RaycastHit2D { distance = float.PositiveInfinity };
            foreach (var c in Engine.Live<Collider2D>())
            {
                // The default mask of -1 includes the Ignore Raycast layer, unlike Unity, whose
                // default mask leaves that layer out.
                if (!c.Live || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                float t = c is CircleCollider2D cc ? RayCircle(origin, dir, cc.Center, cc.WorldRadius) : RayBox(origin, dir, (BoxCollider2D)c);
                if (t >= 0 && t <= distance && t < best.distance) best = new RaycastHit2D { point = origin + dir * t, collider = c, distance = t };
            }
            return best;
        }

        static float RayCircle(Vector2 o, Vector2 d, Vector2 c, float r)
        {
            var m = o - c;
            float b = Vector2.Dot(m, d), q = m.sqrMagnitude - r * r;
            if (q <= 0) return 0;
            float disc = b * b - q;
            if (b > 0 || disc < 0) return -1;
            return -b - Mathf.Sqrt(disc);
        }

        static float RayBox(Vector2 o, Vector2 d, BoxCollider2D box)
        {
            var h = box.Half;
            var c = box.Center;
            float tmin = 0, tmax = float.PositiveInfinity;
            for (int axis = 0; axis < 2; axis++)
            {
                float oa = axis == 0 ? o.x : o.y, da = axis == 0 ? d.x : d.y;
                float lo = (axis == 0 ? c.x - h.x : c.y - h.y), hi = (axis == 0 ? c.x + h.x : c.y + h.y);
                if (Mathf.Abs(da) < 1e-9f) { if (oa < lo || oa > hi) return -1; continue; }
                float t1 = (lo - oa) / da, t2 = (hi - oa) / da;
                if (t1 > t2) { var t = t1; t1 = t2; t2 = t; }
                tmin = Mathf.Max(tmin, t1); tmax = Mathf.Min(tmax, t2);
                if (tmin > tmax) return -1;
            }
            return tmin;
        }
    }
}
