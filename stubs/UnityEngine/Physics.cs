// Plain stand-in of the Unity engine's physics: capsule (on the Y axis), box (axis-aligned) and
// sphere colliders, rays, and rigid bodies that fall, move by their velocity, are pushed out
// of colliders without a body and lose their sliding speed to friction on what they rest on.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force, VelocityChange }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider;
        public Transform transform => collider.transform;
        public Rigidbody rigidbody => collider.attachedRigidbody;
    }

    public class Collision
    {
        public Collider collider;
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
    }

    public abstract class Collider : Component
    {
        public bool enabled = true;

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; !(t is null); t = t.parent)
                    if (t.GetComponent<Rigidbody>() is Rigidbody body) return body;
                return null;
            }
        }

        internal Vector3 worldCenter => transform.position;
        internal abstract bool Contains(Vector3 p);
        internal abstract bool Ray(Vector3 origin, Vector3 dir, out float t, out Vector3 normal);
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
        /// <summary>
        /// Bounds come from the transform's position and size alone, ignoring its rotation and
        /// scale. The sphere and capsule radii below are not scaled either. In Unity, colliders
        /// follow their transform's rotation and scale.
        /// </summary>
        internal Vector3 min => worldCenter - size / 2;
        internal Vector3 max => worldCenter + size / 2;

        internal override bool Contains(Vector3 p)
        {
            for (int i = 0; i < 3; i++) if (p[i] < min[i] || p[i] > max[i]) return false;
            return true;
        }

        internal override bool Ray(Vector3 o, Vector3 d, out float t, out Vector3 normal)
        {
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            normal = Vector3.zero;
            t = 0;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-8f) { if (o[i] < min[i] || o[i] > max[i]) return false; continue; }
                float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
                if (t1 > t2) (t1, t2) = (t2, t1);
                if (t1 > near) { near = t1; normal = Vector3.zero; normal[i] = -Math.Sign(d[i]); }
                far = Math.Min(far, t2);
            }
            t = near;
            return near <= far && near >= 0;
        }
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
        internal override bool Contains(Vector3 p) => (p - worldCenter).magnitude <= radius;
        internal override bool Ray(Vector3 o, Vector3 d, out float t, out Vector3 normal) =>
            Physics.RaySphere(o, d, worldCenter, radius, out t, out normal);
    }

    public class CapsuleCollider : Collider
    {
        public float radius = 0.5f;
        public float height = 2f;
        internal float half => Math.Max(height / 2 - radius, 0);
        internal Vector3 Closest(Vector3 p) { Vector3 c = worldCenter; return new Vector3(c.x, Mathf.Clamp(p.y, c.y - half, c.y + half), c.z); }
        internal override bool Contains(Vector3 p) => (p - Closest(p)).magnitude <= radius;

        internal override bool Ray(Vector3 o, Vector3 d, out float t, out Vector3 normal)
        {
            Vector3 c = worldCenter;
            bool any = false;
            t = float.PositiveInfinity;
            normal = Vector3.zero;
            // The side: a circle in the xz plane.
            float a = d.x * d.x + d.z * d.z, b = 2 * (d.x * (o.x - c.x) + d.z * (o.z - c.z));
            float k = (o.x - c.x) * (o.x - c.x) + (o.z - c.z) * (o.z - c.z) - radius * radius, disc = b * b - 4 * a * k;
            if (a > 1e-8f && disc >= 0)
            {
                float ts = (-b - (float)Math.Sqrt(disc)) / (2 * a);
                Vector3 p = o + d * ts;
                if (ts >= 0 && Math.Abs(p.y - c.y) <= half) { any = true; t = ts; normal = new Vector3(p.x - c.x, 0, p.z - c.z).normalized; }
            }
            foreach (float end in new[] { c.y - half, c.y + half })
                if (Physics.RaySphere(o, d, new Vector3(c.x, end, c.z), radius, out float te, out Vector3 ne) && te < t)
                { any = true; t = te; normal = ne; }
            return any;
        }
    }

    public class Rigidbody : Component
    {
        public float mass = 1f;
        public Vector3 velocity;
        public bool freezeRotation;

        // Force: the change of velocity is force / mass times the step; VelocityChange: the vector itself.
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) =>
            velocity += mode == ForceMode.Force ? force / mass * Engine.step : force;

        /// <summary>
        /// The position is ignored, so an off-centre force adds no spin here. In Unity it also
        /// applies torque.
        /// </summary>
        public void AddForceAtPosition(Vector3 force, Vector3 position) => AddForce(force);
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        static readonly Vector3 gravity = new Vector3(0, -9.81f, 0);
        const float friction = 0.6f;
        static readonly List<(Collider, Collider)> ignored = new List<(Collider, Collider)>();

        public static void IgnoreCollision(Collider a, Collider b) => ignored.Add((a, b));

        static IEnumerable<Collider> Colliders() =>
            Engine.SceneObjects().SelectMany(g => g.components.OfType<Collider>()).Where(c => c.enabled).ToList();

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hit = new RaycastHit { distance = float.PositiveInfinity };
            Vector3 d = direction.normalized;
            foreach (Collider c in Colliders())
            {
                // Never a collider that holds the ray's start.
                if ((layerMask & (1 << c.gameObject.layer)) == 0 || c.Contains(origin)) continue;
                if (c.Ray(origin, d, out float t, out Vector3 normal) && t <= maxDistance && t < hit.distance)
                    hit = new RaycastHit { point = origin + d * t, normal = normal, distance = t, collider = c };
            }
            return !(hit.collider is null);
        }

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hit, int layerMask = DefaultRaycastLayers) =>
            Raycast(start, end - start, out hit, (end - start).magnitude, layerMask);

        // True when a collider without a body stands between two points (used by Pathfinding).
        internal static bool Blocked(Vector3 start, Vector3 end) =>
            Colliders().Any(c => c.attachedRigidbody is null && !c.Contains(start) &&
                c.Ray(start, (end - start).normalized, out float t, out _) && t <= (end - start).magnitude);

        internal static bool RaySphere(Vector3 o, Vector3 d, Vector3 c, float r, out float t, out Vector3 normal)
        {
            Vector3 m = o - c;
            float b = Vector3.Dot(m, d), k = Vector3.Dot(m, m) - r * r, disc = b * b - k;
            t = -b - (float)Math.Sqrt(Math.Max(disc, 0));
            normal = (o + d * t - c).normalized;
            return disc >= 0 && t >= 0;
        }

        // Each step a body falls and moves by its velocity; one that touches or sinks into a
        // collider without a body is pushed out, its speed into it dropped, one resting on it from
        // above loses friction x 9.81 x the step of its horizontal speed, down to zero, and both
        // hear OnCollisionStay.
        internal static void Simulate(float dt)
        {
            // Bodies are tested only against colliders without a body, so two rigid bodies pass
            // through each other here. Only OnCollisionStay is ever sent; Unity also sends
            // OnCollisionEnter and OnCollisionExit.
            List<Collider> statics = Colliders().Where(c => c.attachedRigidbody is null).ToList();
            foreach (Rigidbody body in Engine.SceneObjects().SelectMany(g => g.components.OfType<Rigidbody>()).ToList())
            {
                if (body.destroyed) continue;
                body.velocity += gravity * dt;
                body.transform.position += body.velocity * dt;
                Collider own = body.GetComponent<Collider>();
                if (own is null || !own.enabled) continue;
                foreach (Collider other in statics)
                {
                    if (ignored.Any(p => (p.Item1 == own && p.Item2 == other) || (p.Item1 == other && p.Item2 == own))) continue;
                    if (!Touch(own, other, out Vector3 normal, out float depth)) continue;
                    if (depth > 0) body.transform.position += normal * depth;
                    float into = Vector3.Dot(body.velocity, normal);
                    if (into < 0) body.velocity -= normal * into;
                    Vector3 slide = new Vector3(body.velocity.x, 0, body.velocity.z);
                    if (normal.y > 0.5f && slide.magnitude > 0)
                        body.velocity -= slide * Math.Min(1, friction * -gravity.y * dt / slide.magnitude);
                    Engine.Send(new[] { body.gameObject }, "OnCollisionStay", new Collision { collider = other }, SendMessageOptions.DontRequireReceiver);
                    Engine.Send(new[] { other.gameObject }, "OnCollisionStay", new Collision { collider = own }, SendMessageOptions.DontRequireReceiver);
                }
            }
        }

        // A body's capsule or sphere against a collider without a body: the way out and how deep.
        static bool Touch(Collider own, Collider other, out Vector3 normal, out float depth)
        {
            normal = Vector3.up;
            depth = 0;
            Vector3 c = own.worldCenter;
            float r, half = 0;
            // A body whose own collider is a box never touches anything here, because Touch
            // returns false for it. In Unity, box colliders on rigid bodies collide.
            if (own is CapsuleCollider cap) { r = cap.radius; half = cap.half; }
            else if (own is SphereCollider sph) r = sph.radius;
            else return false;
            float y0 = c.y - half, y1 = c.y + half;
            Vector3 onOwn, onOther;
            if (other is BoxCollider box)
            {
                Vector3 min = box.min, max = box.max;
                float qy = y1 < min.y ? min.y : y0 > max.y ? max.y : Mathf.Clamp(c.y, Math.Max(y0, min.y), Math.Min(y1, max.y));
                onOther = new Vector3(Mathf.Clamp(c.x, min.x, max.x), qy, Mathf.Clamp(c.z, min.z, max.z));
                onOwn = new Vector3(c.x, Mathf.Clamp(qy, y0, y1), c.z);
                if ((onOwn - onOther).magnitude < 1e-6f)
                {
                    // The axis is inside the box: out through the nearest face.
                    var ways = new[] { (Vector3.up, max.y - y0 + r), (-Vector3.up, y1 - min.y + r), (new Vector3(1, 0, 0), max.x - c.x + r),
                        (new Vector3(-1, 0, 0), c.x - min.x + r), (Vector3.forward, max.z - c.z + r), (-Vector3.forward, c.z - min.z + r) };
                    (normal, depth) = ways.OrderBy(w => w.Item2).First();
                    return true;
                }
            }
            else
            {
                Vector3 oc = other.worldCenter;
                var oCap = other as CapsuleCollider;
                float or = oCap is null ? ((SphereCollider)other).radius : oCap.radius, oh = oCap is null ? 0 : oCap.half;
                float y = Mathf.Clamp(c.y, oc.y - oh, oc.y + oh);
                onOther = new Vector3(oc.x, y, oc.z);
                onOwn = new Vector3(c.x, Mathf.Clamp(y, y0, y1), c.z);
                r += or;
            }
            Vector3 gap = onOwn - onOther;
            float dist = gap.magnitude;
            if (dist > r + 0.01f) return false;
            normal = dist > 1e-6f ? gap / dist : Vector3.up;
            depth = r - dist;
            return true;
        }
    }
}
