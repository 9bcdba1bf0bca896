// Stand-in for the Unity engine's physics (Collider, BoxCollider, Rigidbody, Physics, LayerMask):
// axis-aligned boxes, ray and sphere casts, trigger enter/exit and velocities. Written for this project.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;

        public bool isTrigger { get; set; }

        internal virtual Vector3 LocalSize
        {
            get { return new Vector3(0.5f, 0.5f, 0.5f); }
        }

        internal virtual Vector3 LocalCenter
        {
            get { return new Vector3(0, 0, 0); }
        }

        public Bounds bounds
        {
            get
            {
                // The box turned with its object, then the axis-aligned box around it.
                Vector3 s = transform.lossyScale, local = LocalSize;
                Quaternion r = transform.rotation;
                Vector3 x = r * new Vector3(local.x * s.x, 0, 0), y = r * new Vector3(0, local.y * s.y, 0), z = r * new Vector3(0, 0, local.z * s.z);
                var size = new Vector3(Math.Abs(x.x) + Math.Abs(y.x) + Math.Abs(z.x), Math.Abs(x.y) + Math.Abs(y.y) + Math.Abs(z.y), Math.Abs(x.z) + Math.Abs(y.z) + Math.Abs(z.z));
                return new Bounds(transform.TransformPoint(LocalCenter), size);
            }
        }

        internal bool Live
        {
            get { return !destroyed && enabled && gameObject.activeInHierarchy; }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = new Vector3(1, 1, 1);

        internal Vector3 center { get; set; }

        internal override Vector3 LocalSize
        {
            get { return size; }
        }

        internal override Vector3 LocalCenter
        {
            get { return center; }
        }
    }

    public enum ForceMode
    {
        Impulse
    }

    public class Rigidbody : Component
    {
        internal float drag;

        public Vector3 velocity { get; set; }

        /// <summary>
        /// Adds the force straight to velocity whatever the mode, as if every body had mass 1;
        /// Unity divides an impulse by the body's mass.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode)
        {
            velocity = velocity + force;
        }
    }

    public struct RaycastHit
    {
        internal Collider hitCollider;
        internal float hitDistance;

        public Collider collider
        {
            get { return hitCollider; }
        }
    }

    public static class LayerMask
    {
        internal static readonly Dictionary<string, int> layers = new Dictionary<string, int>();

        public static int NameToLayer(string layerName)
        {
            // Only names put in the layers table resolve; Unity also knows its built-in names such
            // as "Default", which give -1 here unless added.
            return layers.TryGetValue(layerName, out int layer) ? layer : -1;
        }
    }

    public static class Physics
    {
        private static List<(Collider, Collider)> touching = new List<(Collider, Collider)>();

        // The project's layer collision matrix: pairs of layers whose colliders never touch.
        internal static readonly HashSet<(int, int)> ignoredLayers = new HashSet<(int, int)>();

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            // Unlike Unity, whose raycast does not detect a collider that contains the origin,
            // this reports such a collider at distance 0.
            return Cast(origin, 0, direction, out hitInfo, maxDistance, layerMask);
        }

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return Cast(origin, radius, direction, out hitInfo, maxDistance, layerMask);
        }

        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask)
        {
            // The orientation is ignored: an axis-aligned box is tested against each collider's
            // axis-aligned bounds, where Unity turns the box.
            var box = new Bounds(center, halfExtents * 2);
            var found = new List<Collider>();
            foreach (Collider c in Engine.colliders)
            {
                if (c.Live && InMask(c, layerMask) && box.Intersects(c.bounds)) found.Add(c);
            }
            return found.ToArray();
        }

        internal static bool InMask(Collider c, int mask)
        {
            return (mask & (1 << c.gameObject.layer)) != 0;
        }

        // A sphere cast is a ray against boxes grown by the radius. A box the ray starts in is hit
        // at distance 0.
        private static bool Cast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            float len = direction.magnitude;
            if (len == 0) return false;
            Vector3 dir = direction / len;
            float best = float.MaxValue;
            foreach (Collider c in Engine.colliders)
            {
                if (!c.Live || !InMask(c, layerMask)) continue;
                Bounds b = c.bounds;
                // Growing the box by the radius on each axis squares its corners, so a pass near a
                // corner can hit where Unity's rounded sweep misses.
                Vector3 min = b.min - new Vector3(radius, radius, radius);
                Vector3 max = b.max + new Vector3(radius, radius, radius);
                if (Slab(origin, dir, min, max, out float t) && t <= maxDistance && t < best)
                {
                    best = t;
                    hitInfo.hitCollider = c;
                    hitInfo.hitDistance = t;
                }
            }
            return hitInfo.hitCollider != null;
        }

        private static bool Slab(Vector3 o, Vector3 d, Vector3 min, Vector3 max, out float t)
        {
            float tmin = 0, tmax = float.MaxValue;
            t = 0;
            float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, mins = { min.x, min.y, min.z }, maxs = { max.x, max.y, max.z };
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(ds[i]) < 1e-8f)
                {
                    if (os[i] < mins[i] || os[i] > maxs[i]) return false;
                    continue;
                }
                float t1 = (mins[i] - os[i]) / ds[i], t2 = (maxs[i] - os[i]) / ds[i];
                if (t1 > t2) (t1, t2) = (t2, t1);
                tmin = Math.Max(tmin, t1);
                tmax = Math.Min(tmax, t2);
                if (tmin > tmax) return false;
            }
            t = tmin;
            return true;
        }

        // Moves bodies, then sends OnTriggerEnter/OnTriggerExit to both sides of each pair whose
        // boxes start or stop overlapping while one of them is a trigger.
        internal static void Step(float dt)
        {
            foreach (Rigidbody r in Engine.bodies)
            {
                if (r.destroyed || !r.gameObject.activeInHierarchy) continue;
                r.transform.position = r.transform.position + r.velocity * dt;
                r.velocity = r.velocity * Math.Max(0, 1 - r.drag * dt);
            }
            var live = new List<(Collider c, Bounds b)>();
            foreach (Collider c in Engine.colliders)
            {
                if (c.Live) live.Add((c, c.bounds));
            }
            // Ordered by position then creation, so runs repeat exactly.
            live.Sort((p, q) =>
            {
                int byX = p.b.min.x.CompareTo(q.b.min.x);
                return byX != 0 ? byX : p.c.instanceId.CompareTo(q.c.instanceId);
            });
            var now = new List<(Collider, Collider)>();
            for (int i = 0; i < live.Count; i++)
            {
                float maxX = live[i].b.max.x;
                for (int j = i + 1; j < live.Count && live[j].b.min.x <= maxX; j++)
                {
                    Collider a = live[i].c, b = live[j].c;
                    // Unlike Unity, a trigger pair needs no Rigidbody on either side, and solid
                    // pairs get no collision response or OnCollisionEnter.
                    if ((!a.isTrigger && !b.isTrigger) || a.gameObject == b.gameObject || !live[i].b.Intersects(live[j].b)) continue;
                    if (ignoredLayers.Contains((a.gameObject.layer, b.gameObject.layer))) continue;
                    now.Add(a.instanceId < b.instanceId ? (a, b) : (b, a));
                }
            }
            var before = new HashSet<(Collider, Collider)>(touching);
            var after = new HashSet<(Collider, Collider)>(now);
            foreach (var pair in now)
            {
                if (!before.Contains(pair)) Notify(pair, "OnTriggerEnter");
            }
            foreach (var pair in touching)
            {
                if (!after.Contains(pair) && pair.Item1.Live && pair.Item2.Live) Notify(pair, "OnTriggerExit");
            }
            touching = now;
        }

        private static void Notify((Collider a, Collider b) pair, string message)
        {
            Send(pair.a, pair.b, message);
            Send(pair.b, pair.a, message);
        }

        private static void Send(Collider to, Collider other, string message)
        {
            if (!to.Live || !other.Live) return;
            foreach (Component c in to.gameObject.components.ToArray())
            {
                if (c is MonoBehaviour m && !m.destroyed && m.awoken) Engine.Send(m, message, other);
            }
        }

        internal static void Reset()
        {
            touching = new List<(Collider, Collider)>();
        }
    }
}
