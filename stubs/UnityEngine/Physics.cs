// Stand-in for the Unity engine: plain physics. Bodies fall and move by their velocity, spheres
// rest on axis-aligned boxes and push each other apart, contacts and triggers send their messages
// once when they start, and rays hit the nearest collider.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's physics with a fixed step. Step moves each non-kinematic body that shares
    /// an object with an active collider by gravity and velocity. It then resolves the dynamic
    /// spheres against boxes and other spheres, and reports each new contact through Touch.
    /// </summary>
    public sealed class Rigidbody : Component
    {
        /// <summary>
        /// Unlike Unity's Rigidbody, there is no mass, drag or useGravity here.
        /// </summary>
        public Vector3 velocity;
        public bool isKinematic;
    }

    public class Collider : Component
    {
        public bool isTrigger;
        public Vector3 center;
    }

    public sealed class SphereCollider : Collider
    {
        public float radius = 0.5f;

        internal float WorldRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            }
        }
    }

    public sealed class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;

        internal void Bounds(out Vector3 min, out Vector3 max)
        {
            Vector3 c = transform.TransformPoint(center), s = transform.lossyScale;
            Vector3 half = new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), Math.Abs(size.z * s.z)) / 2;
            min = c - half;
            max = c + half;
        }

        internal Vector3 Closest(Vector3 p)
        {
            Bounds(out Vector3 min, out Vector3 max);
            return new Vector3(Math.Clamp(p.x, min.x, max.x), Math.Clamp(p.y, min.y, max.y), Math.Clamp(p.z, min.z, max.z));
        }
    }

    public struct ContactPoint
    {
        public Vector3 point;
    }

    public sealed class Collision
    {
        public GameObject gameObject;
        public Transform transform;
        public ContactPoint[] contacts;
    }

    public struct Ray
    {
        public Vector3 origin, direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public float distance;
    }

    public static class Physics
    {
        static readonly Vector3 gravity = new Vector3(0, -9.81f, 0);
        static List<Collider> colliders = new List<Collider>();
        static HashSet<(int, int)> touching = new HashSet<(int, int)>();

        internal static void Reset()
        {
            colliders = new List<Collider>();
            touching = new HashSet<(int, int)>();
        }

        internal static void Register(Component c)
        {
            if (c is Collider collider)
                colliders.Add(collider);
        }

        internal static void Unregister(Component c)
        {
            if (c is Collider collider)
                colliders.Remove(collider);
        }

        internal static void Step()
        {
            Collider[] active = colliders.FindAll(c => c.gameObject.activeInHierarchy).ToArray();
            // The colliders whose body moves this step.
            Dictionary<Collider, Rigidbody> dynamic = new Dictionary<Collider, Rigidbody>();
            foreach (Collider c in active)
                if (c.GetComponent<Rigidbody>() is Rigidbody body && !body.isKinematic)
                    dynamic[c] = body;
            foreach (Rigidbody body in dynamic.Values.Distinct())
            {
                body.velocity += gravity * Time.fixedDeltaTime;
                body.transform.position += body.velocity * Time.fixedDeltaTime;
            }
            HashSet<(int, int)> now = new HashSet<(int, int)>();
            foreach (Collider c in active)
            {
                if (!(c is SphereCollider sphere) || !dynamic.TryGetValue(c, out Rigidbody body))
                    continue;
                foreach (Collider other in active)
                {
                    if (other == c || !c.gameObject.activeInHierarchy || !other.gameObject.activeInHierarchy)
                        continue;
                    Vector3 p = sphere.transform.TransformPoint(sphere.center);
                    float r = sphere.WorldRadius;
                    if (other is BoxCollider box)
                    {
                        Vector3 closest = box.Closest(p), d = p - closest;
                        float dist = d.magnitude;
                        if (dist > r + 1e-3f)
                            continue;
                        if (box.isTrigger)
                        {
                            Touch(now, sphere, box, null);
                            continue;
                        }
                        Vector3 n = dist > 1e-5f ? d / dist : Vector3.up;
                        if (dist < 1e-5f)
                        {
                            box.Bounds(out Vector3 min, out Vector3 max);
                            p.y = max.y;
                        }
                        sphere.transform.position = p + n * (r - (dist < 1e-5f ? 0 : dist)) - sphere.center;
                        float into = Vector3.Dot(body.velocity, n);
                        if (into < 0)
                            body.velocity -= n * into;
                        Touch(now, sphere, box, closest);
                    }
                    else if (other is SphereCollider ball && (ball.id > sphere.id || !dynamic.ContainsKey(ball)))
                    {
                        // isTrigger is not read for spheres, so two touching spheres are pushed
                        // apart and get OnCollisionEnter. Unity would send OnTriggerEnter if
                        // either of them were a trigger.
                        Vector3 q = ball.transform.TransformPoint(ball.center), d = p - q;
                        float dist = d.magnitude, reach = r + ball.WorldRadius;
                        if (dist > reach + 1e-3f)
                            continue;
                        Vector3 n = dist > 1e-5f ? d / dist : new Vector3(1, 0, 0);
                        float push = Math.Max(0, reach - dist);
                        if (dynamic.ContainsKey(ball))
                        {
                            sphere.transform.position += n * (push / 2);
                            ball.transform.position -= n * (push / 2);
                        }
                        else
                            sphere.transform.position += n * push;
                        Touch(now, sphere, ball, q + n * ball.WorldRadius);
                    }
                }
            }
            touching = now;
        }

        // Sends the enter messages to both sides when a contact starts.
        static void Touch(HashSet<(int, int)> now, Collider a, Collider b, Vector3? point)
        {
            (int, int) key = a.id < b.id ? (a.id, b.id) : (b.id, a.id);
            // Only the enter messages exist here. Unity also sends OnCollisionStay,
            // OnCollisionExit, OnTriggerStay and OnTriggerExit.
            if (!now.Add(key) || touching.Contains(key))
                return;
            if (point == null)
            {
                Engine.Send(a.gameObject, "OnTriggerEnter", b);
                Engine.Send(b.gameObject, "OnTriggerEnter", a);
                return;
            }
            ContactPoint[] contacts = { new ContactPoint { point = point.Value } };
            Engine.Send(a.gameObject, "OnCollisionEnter", new Collision { gameObject = b.gameObject, transform = b.transform, contacts = contacts });
            Engine.Send(b.gameObject, "OnCollisionEnter", new Collision { gameObject = a.gameObject, transform = a.transform, contacts = contacts });
        }

        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask)
        {
            return Raycast(ray.origin, ray.direction, out hit, maxDistance, layerMask);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance)
        {
            // A mask of ~0 includes the Ignore Raycast layer, which Unity's overload without a
            // mask leaves out.
            return Raycast(origin, direction, out hit, maxDistance, ~0);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask)
        {
            hit = default(RaycastHit);
            Vector3 dir = direction.normalized;
            float best = maxDistance;
            foreach (Collider c in colliders.ToArray())
            {
                if (!c.gameObject.activeInHierarchy || (layerMask & (1 << c.gameObject.layer)) == 0)
                    continue;
                float t = c is SphereCollider s ? HitSphere(s, origin, dir) : HitBox((BoxCollider)c, origin, dir);
                if (t >= 0 && t <= best)
                {
                    best = t;
                    hit = new RaycastHit { collider = c, point = origin + dir * t, distance = t };
                }
            }
            return !(hit.collider is null);
        }

        // Distance along the ray, or -1 for a miss or a ray that starts inside.
        static float HitSphere(SphereCollider s, Vector3 origin, Vector3 dir)
        {
            Vector3 m = origin - s.transform.TransformPoint(s.center);
            float r = s.WorldRadius, b = Vector3.Dot(m, dir), c = Vector3.Dot(m, m) - r * r;
            if (c <= 0 || b > 0)
                return -1;
            float disc = b * b - c;
            return disc < 0 ? -1 : -b - (float)Math.Sqrt(disc);
        }

        static float HitBox(BoxCollider box, Vector3 origin, Vector3 dir)
        {
            box.Bounds(out Vector3 min, out Vector3 max);
            float[] o = { origin.x, origin.y, origin.z }, d = { dir.x, dir.y, dir.z };
            float[] lo = { min.x, min.y, min.z }, hi = { max.x, max.y, max.z };
            float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
            bool inside = true;
            for (int i = 0; i < 3; i++)
            {
                if (o[i] < lo[i] || o[i] > hi[i])
                    inside = false;
                if (Math.Abs(d[i]) < 1e-8f)
                {
                    if (o[i] < lo[i] || o[i] > hi[i])
                        return -1;
                    continue;
                }
                float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                enter = Math.Max(enter, Math.Min(t1, t2));
                exit = Math.Min(exit, Math.Max(t1, t2));
            }
            if (inside || enter > exit || enter < 0)
                return -1;
            return enter;
        }
    }
}
