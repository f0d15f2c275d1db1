// Stand-in for the engine's physics: box colliders, rays, layers, trigger and collision messages.
// No motion is simulated; a Rigidbody keeps AddForce as velocity.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct Bounds
    {
        public Vector3 center, extents;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size / 2; }
        public Vector3 min => center - extents;
        public Vector3 max => center + extents;
        public bool Contains(Vector3 p) =>
            p.x >= min.x && p.x <= max.x && p.y >= min.y && p.y <= max.y && p.z >= min.z && p.z <= max.z;
        public bool Intersects(Bounds b) =>
            min.x <= b.max.x && max.x >= b.min.x && min.y <= b.max.y && max.y >= b.min.y && min.z <= b.max.z && max.z >= b.min.z;
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public float distance;
    }

    public class Collision
    {
        public Collider collider;
        public GameObject gameObject => collider.gameObject;
    }

    public class Rigidbody : Component
    {
        public bool useGravity = true;
        public Vector3 velocity;
        public Vector3 position { get => transform.position; set => transform.position = value; }
        /// <summary>
        /// AddForce adds the force straight to velocity at once and ignores mass, unlike Unity,
        /// where this overload changes velocity by force over mass across a physics step.
        /// </summary>
        public void AddForce(float x, float y, float z) => velocity += new Vector3(x, y, z);
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        // World-space box around the rotated collider.
        public override Bounds bounds
        {
            get
            {
                Quaternion r = transform.rotation;
                Vector3 e = size / 2, ext = Vector3.zero;
                foreach (Vector3 axis in new[] { new Vector3(e.x, 0, 0), new Vector3(0, e.y, 0), new Vector3(0, 0, e.z) })
                {
                    Vector3 a = r * axis;
                    ext += new Vector3(MathF.Abs(a.x), MathF.Abs(a.y), MathF.Abs(a.z));
                }
                return new Bounds(transform.position + r * center, ext * 2);
            }
        }
    }

    public struct LayerMask
    {
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "Player", "Wall" };
        public static int NameToLayer(string name) => Array.IndexOf(names, name);
        public static int GetMask(params string[] layerNames) => layerNames.Select(NameToLayer).Where(i => i >= 0).Sum(i => 1 << i);
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        static List<Collider> Colliders() => Object.FindObjectsOfType<Collider>().Where(c => c.enabled).ToList();

        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance) =>
            Raycast(ray.origin, ray.direction, out hit, maxDistance);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hit = RaycastAll(origin, direction, maxDistance, layerMask).OrderBy(h => h.distance).FirstOrDefault();
            return hit.collider != null;
        }

        // Every collider the ray enters within maxDistance; one that the ray starts inside is not hit.
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            Vector3 d = direction.normalized;
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (Collider c in Colliders())
            {
                // Rays here, and overlaps in Step, use this axis-aligned box, so a rotated
                // BoxCollider is hit over its enclosing box, unlike Unity, which tests the
                // collider's own oriented shape.
                Bounds b = c.bounds;
                if ((layerMask & (1 << c.gameObject.layer)) == 0 || b.Contains(origin)) continue;
                float near = 0, far = maxDistance;
                bool miss = false;
                for (int i = 0; i < 3 && !miss; i++)
                {
                    float o = i == 0 ? origin.x : i == 1 ? origin.y : origin.z;
                    float v = i == 0 ? d.x : i == 1 ? d.y : d.z;
                    float lo = i == 0 ? b.min.x : i == 1 ? b.min.y : b.min.z;
                    float hi = i == 0 ? b.max.x : i == 1 ? b.max.y : b.max.z;
                    if (MathF.Abs(v) < 1e-8f)
                    {
                        miss = o < lo || o > hi;
                        continue;
                    }
                    float t1 = (lo - o) / v, t2 = (hi - o) / v;
                    near = MathF.Max(near, MathF.Min(t1, t2));
                    far = MathF.Min(far, MathF.Max(t1, t2));
                    miss = near > far + 1e-5f;
                }
                if (!miss) hits.Add(new RaycastHit { collider = c, distance = near });
            }
            return hits.ToArray();
        }

        // Messages go to both sides of a touching pair where at least one side has a Rigidbody.
        internal static void Step()
        {
            List<Collider> all = Colliders();
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < all.Count; i++)
            {
                for (int j = i + 1; j < all.Count; j++)
                {
                    Collider a = all[i], b = all[j];
                    if (a.gameObject == b.gameObject || (a.GetComponent<Rigidbody>() == null && b.GetComponent<Rigidbody>() == null)) continue;
                    if (a.bounds.Intersects(b.bounds)) now.Add((a, b));
                }
            }
            foreach ((Collider a, Collider b) in now)
            {
                bool trigger = a.isTrigger || b.isTrigger, before = touching.Contains((a, b));
                // A collision sends only OnCollisionEnter, unlike Unity, which also sends
                // OnCollisionStay while contact lasts and OnCollisionExit when it ends.
                if (trigger) Message(before ? "OnTriggerStay" : "OnTriggerEnter", a, b, b, a);
                else if (!before) Message("OnCollisionEnter", a, b, new Collision { collider = b }, new Collision { collider = a });
            }
            foreach ((Collider a, Collider b) in touching.Where(p => !now.Contains(p)).ToList())
            {
                if (a != null && b != null && (a.isTrigger || b.isTrigger)) Message("OnTriggerExit", a, b, b, a);
            }
            touching = now;
        }

        static void Message(string message, Collider a, Collider b, object forA, object forB)
        {
            foreach (MonoBehaviour m in a.GetComponents<MonoBehaviour>()) if (m.enabled) m.Send(message, forA);
            foreach (MonoBehaviour m in b.GetComponents<MonoBehaviour>()) if (m.enabled) m.Send(message, forB);
        }

        internal static void Reset() => touching.Clear();
    }
}
