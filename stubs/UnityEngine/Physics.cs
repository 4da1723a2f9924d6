// Stand-in for Unity's physics: box/sphere colliders from their bounds, rigidbodies moved each fixed step and stopped by static colliders, ray and sphere queries, trigger and collision messages, layers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        Impulse = 1,
        VelocityChange = 2
    }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2,
        FreezePositionY = 4,
        FreezePositionZ = 8,
        FreezeRotationX = 16,
        FreezeRotationY = 32,
        FreezeRotationZ = 64,
        FreezeRotation = 112,
        FreezeAll = 126
    }

    public class PhysicMaterial : Object
    {
        public float bounciness;
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public PhysicMaterial material;
        [NonSerialized] internal Bounds box;
        [NonSerialized] internal Rigidbody body;

        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

        // Spheres report their world centre and radius; boxes return false.
        internal virtual bool Sphere(out Vector3 center, out float radius)
        {
            center = Vector3.zero;
            radius = 0f;
            return false;
        }

        internal static float MaxAbs(Vector3 v) { return Mathf.Max(Mathf.Abs(v.x), Mathf.Max(Mathf.Abs(v.y), Mathf.Abs(v.z))); }

        // World box around a local box turned and scaled by the transform.
        internal Bounds LocalBox(Vector3 center, Vector3 size)
        {
            Quaternion r = transform.rotation;
            Vector3 h = Vector3.Scale(transform.lossyScale, size) * 0.5f;
            Vector3 ax = r * new Vector3(h.x, 0f, 0f), ay = r * new Vector3(0f, h.y, 0f), az = r * new Vector3(0f, 0f, h.z);
            Vector3 extents = new Vector3(
                Mathf.Abs(ax.x) + Mathf.Abs(ay.x) + Mathf.Abs(az.x),
                Mathf.Abs(ax.y) + Mathf.Abs(ay.y) + Mathf.Abs(az.y),
                Mathf.Abs(ax.z) + Mathf.Abs(ay.z) + Mathf.Abs(az.z));
            return new Bounds(transform.TransformPoint(center), extents * 2f);
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        public override Bounds bounds { get { return LocalBox(center, size); } }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;

        public override Bounds bounds
        {
            get
            {
                Sphere(out Vector3 c, out float r);
                return new Bounds(c, Vector3.one * (2f * r));
            }
        }

        internal override bool Sphere(out Vector3 worldCenter, out float worldRadius)
        {
            worldCenter = transform.TransformPoint(center);
            worldRadius = radius * MaxAbs(transform.lossyScale);
            return true;
        }
    }

    public class Rigidbody : Component
    {
        public float mass = 1f;
        public float drag;
        public bool useGravity = true;
        public bool isKinematic;
        public RigidbodyConstraints constraints;
        [NonSerialized] public Vector3 velocity;
        [NonSerialized] internal Vector3 pendingVelocity;

        public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }

        // Forces take effect at the next fixed step.
        public void AddForce(Vector3 force, ForceMode mode)
        {
            switch (mode)
            {
                case ForceMode.Force: pendingVelocity += force * (Time.fixedDeltaTime / mass); break;
                case ForceMode.Impulse: pendingVelocity += force / mass; break;
                default: pendingVelocity += force; break;
            }
        }
    }

    public class Collision
    {
        /// <summary>
        /// Holds only the other collider; Unity's Collision also reports contact points, impulse
        /// and relative velocity, which have no counterpart here.
        /// </summary>
        public Collision(Collider other) { collider = other; }

        public Collider collider { get; }
        public Rigidbody rigidbody { get { return collider.attachedRigidbody; } }
        public GameObject gameObject { get { return rigidbody != null ? rigidbody.gameObject : collider.gameObject; } }
        public Transform transform { get { return gameObject.transform; } }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider;

        public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
        public Transform transform { get { return rigidbody != null ? rigidbody.transform : collider != null ? collider.transform : null; } }
    }

    public struct LayerMask
    {
        // The project's layer table (Unity's built-in layers, then the game's own from 8).
        static readonly string[] names =
        {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
            "Terrain", "Enemy", "EnemyDead", "Player", "OnlineEnemy", "", "", "",
            "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", ""
        };

        int mask;

        public int value { get { return mask; } }

        public static implicit operator int(LayerMask m) { return m.mask; }
        public static implicit operator LayerMask(int value) { return new LayerMask { mask = value }; }

        public static int NameToLayer(string layerName) { return string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(names, layerName); }

        public static int GetMask(params string[] layerNames)
        {
            int result = 0;
            foreach (string n in layerNames)
            {
                int layer = NameToLayer(n);
                if (layer >= 0)
                {
                    result |= 1 << layer;
                }
            }
            return result;
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        const float Contact = 0.005f;
        const float Penetration = 1e-4f;

        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
        static Dictionary<(int, int, bool), (Collider, Collider)> touching = new Dictionary<(int, int, bool), (Collider, Collider)>();

        internal static void Reset()
        {
            gravity = new Vector3(0f, -9.81f, 0f);
            touching.Clear();
        }

        static List<Collider> ActiveColliders()
        {
            List<Collider> list = new List<Collider>();
            foreach (GameObject go in Engine.Objects())
            {
                if (go.activeInHierarchy)
                {
                    foreach (Component c in go.components)
                    {
                        if (c is Collider col && col.enabled)
                        {
                            list.Add(col);
                        }
                    }
                }
            }
            return list;
        }

        // Moves the bodies, then sends trigger and collision messages for the pairs that touch.
        internal static void Step(float dt)
        {
            List<Collider> colliders = ActiveColliders();
            List<Collider> statics = new List<Collider>();
            List<Collider> moving = new List<Collider>();
            foreach (Collider c in colliders)
            {
                c.body = c.attachedRigidbody;
                c.box = c.bounds;
                (c.body == null ? statics : moving).Add(c);
            }
            foreach (GameObject go in Engine.Objects())
            {
                foreach (Rigidbody rb in go.GetComponents<Rigidbody>())
                {
                    if (go.activeInHierarchy && !rb.isKinematic)
                    {
                        Integrate(rb, dt, moving.FindAll(c => !c.isTrigger && c.body == rb), statics);
                    }
                }
            }
            foreach (Collider c in moving)
            {
                c.box = c.bounds;
            }

            // Pairs with at least one rigidbody: triggers, or solid pairs where one body is not kinematic.
            Dictionary<(int, int, bool), (Collider, Collider)> now = new Dictionary<(int, int, bool), (Collider, Collider)>();
            for (int i = 0; i < moving.Count; i++)
            {
                Collider a = moving[i];
                Rigidbody ra = a.body;
                for (int j = i + 1 - moving.Count; j < statics.Count; j++)
                {
                    Collider b = j < 0 ? moving[moving.Count + j] : statics[j];
                    Rigidbody rb = b.body;
                    bool trigger = a.isTrigger || b.isTrigger;
                    if (ra == rb || (!trigger && ra.isKinematic && (rb == null || rb.isKinematic)))
                    {
                        continue;
                    }
                    if (Touch(a, b, Contact))
                    {
                        now[(Math.Min(a.GetInstanceID(), b.GetInstanceID()), Math.Max(a.GetInstanceID(), b.GetInstanceID()), trigger)] = (a, b);
                    }
                }
            }
            foreach (KeyValuePair<(int, int, bool), (Collider, Collider)> pair in now)
            {
                Notify(pair.Value.Item1, pair.Value.Item2, pair.Key.Item3, touching.ContainsKey(pair.Key) ? "Stay" : "Enter");
            }
            // No Exit when one of the two was destroyed, disabled or deactivated, as in Unity.
            foreach (KeyValuePair<(int, int, bool), (Collider, Collider)> pair in touching)
            {
                Collider a = pair.Value.Item1, b = pair.Value.Item2;
                if (!now.ContainsKey(pair.Key) && a && b && a.enabled && b.enabled && a.gameObject.activeInHierarchy && b.gameObject.activeInHierarchy)
                {
                    Notify(a, b, pair.Key.Item3, "Exit");
                }
            }
            touching = now;
        }

        static void Notify(Collider a, Collider b, bool trigger, string when)
        {
            Deliver(a, trigger ? "OnTrigger" + when : "OnCollision" + when, trigger ? (object)b : new Collision(b));
            Deliver(b, trigger ? "OnTrigger" + when : "OnCollision" + when, trigger ? (object)a : new Collision(a));
        }

        // To the collider's object and to its rigidbody's object.
        static void Deliver(Collider self, string message, object other)
        {
            Engine.Send(self.gameObject, message, other);
            Rigidbody body = self.attachedRigidbody;
            if (body != null && body.gameObject != self.gameObject)
            {
                Engine.Send(body.gameObject, message, other);
            }
        }

        /// <summary>
        /// Only the position is moved: no angular velocity is kept, so a body never turns and the
        /// FreezeRotation flags change nothing, whereas Unity also rotates rigidbodies.
        /// </summary>
        static void Integrate(Rigidbody rb, float dt, List<Collider> own, List<Collider> statics)
        {
            Vector3 v = rb.velocity + rb.pendingVelocity;
            rb.pendingVelocity = Vector3.zero;
            if (rb.useGravity)
            {
                v += gravity * dt;
            }
            v *= 1f / (1f + rb.drag * dt);
            RigidbodyConstraints c = rb.constraints;
            if ((c & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0f;
            if ((c & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0f;
            if ((c & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0f;

            Vector3 delta = v * dt;
            if (own.Count > 0)
            {
                Bounds body = own[0].box;
                foreach (Collider col in own)
                {
                    body.Encapsulate(col.box.min);
                    body.Encapsulate(col.box.max);
                }
                // Moves axis by axis (vertical first) and stops or bounces at the face of any static collider.
                foreach (int axis in new[] { 1, 0, 2 })
                {
                    float d = delta[axis];
                    if (d == 0f)
                    {
                        continue;
                    }
                    body.center += AxisVector(axis, d);
                    // Only colliders without a rigidbody block a moving body, so two rigidbodies
                    // pass through each other, unlike Unity, which also resolves contacts between
                    // bodies.
                    foreach (Collider s in statics)
                    {
                        Bounds sb = s.box;
                        if (!s.isTrigger && Penetrates(body, sb))
                        {
                            // Bounciness is read from the first own collider's material alone, the
                            // static collider's material is ignored and there is no friction;
                            // Unity combines both colliders' materials, averaging unless set
                            // otherwise, applies friction and skips bounces slower than its bounce
                            // threshold.
                            float push = d > 0f ? body.max[axis] - sb.min[axis] : body.min[axis] - sb.max[axis];
                            push = d > 0f ? Mathf.Min(push, d) : Mathf.Max(push, d);
                            body.center -= AxisVector(axis, push);
                            d -= push;
                            // A bouncy body turns back at the face; others stop there.
                            v[axis] = own[0].material != null ? -v[axis] * own[0].material.bounciness : 0f;
                        }
                    }
                    delta[axis] = d;
                }
            }
            rb.transform.position += delta;
            rb.velocity = v;
        }

        static Vector3 AxisVector(int axis, float value)
        {
            Vector3 v = Vector3.zero;
            v[axis] = value;
            return v;
        }

        static bool Penetrates(Bounds a, Bounds b)
        {
            for (int i = 0; i < 3; i++)
            {
                if (a.max[i] - b.min[i] <= Penetration || b.max[i] - a.min[i] <= Penetration)
                {
                    return false;
                }
            }
            return true;
        }

        static bool Touch(Collider a, Collider b, float tolerance)
        {
            Bounds ab = a.box, bb = b.box;
            Vector3 d = ab.center - bb.center, reach = ab.extents + bb.extents;
            if (Mathf.Abs(d.x) > reach.x + tolerance || Mathf.Abs(d.y) > reach.y + tolerance || Mathf.Abs(d.z) > reach.z + tolerance)
            {
                return false;
            }
            bool sa = a.Sphere(out Vector3 ca, out float ra);
            bool sb = b.Sphere(out Vector3 cb, out float rb);
            if (sa && sb)
            {
                return Vector3.Distance(ca, cb) <= ra + rb + tolerance;
            }
            if (sa || sb)
            {
                Bounds box = sa ? bb : ab;
                Vector3 c = sa ? ca : cb;
                return Vector3.Distance(box.ClosestPoint(c), c) <= (sa ? ra : rb) + tolerance;
            }
            // Two boxes count as touching whenever their world axis-aligned bounds overlap, so a
            // rotated box reaches further than its real shape; Unity tests the oriented shapes.
            return true;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo)
        {
            return Raycast(origin, direction, out hitInfo, Mathf.Infinity, DefaultRaycastLayers);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            return Raycast(origin, direction, out hitInfo, maxDistance, DefaultRaycastLayers);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, DefaultRaycastLayers);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
        }

        // The nearest collider (triggers too) on the mask; colliders around the origin are not hit.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            Ray ray = new Ray(origin, direction);
            if (direction.sqrMagnitude < 1e-12f)
            {
                return false;
            }
            float best = maxDistance;
            bool found = false;
            foreach (Collider c in ActiveColliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0)
                {
                    continue;
                }
                Bounds b = c.bounds;
                float distance;
                Vector3 normal;
                if (c.Sphere(out Vector3 center, out float radius))
                {
                    Vector3 toCenter = center - origin;
                    float along = Vector3.Dot(toCenter, ray.direction);
                    float off = toCenter.sqrMagnitude - along * along;
                    if (toCenter.sqrMagnitude <= radius * radius || off > radius * radius)
                    {
                        continue;
                    }
                    distance = along - Mathf.Sqrt(radius * radius - off);
                    if (distance < 0f)
                    {
                        continue;
                    }
                    normal = (ray.GetPoint(distance) - center).normalized;
                }
                else
                {
                    // A box is hit where the ray enters its world axis-aligned bounds, and the
                    // normal is the nearest face of those bounds; for a rotated BoxCollider, Unity
                    // uses the oriented box, so the point and normal can differ.
                    if (!b.IntersectRay(ray, out distance))
                    {
                        continue;
                    }
                    Vector3 p = ray.GetPoint(distance);
                    normal = Vector3.zero;
                    float nearest = float.MaxValue;
                    for (int i = 0; i < 3; i++)
                    {
                        float toMin = Mathf.Abs(p[i] - b.min[i]), toMax = Mathf.Abs(p[i] - b.max[i]);
                        if (toMin < nearest) { nearest = toMin; normal = AxisVector(i, -1f); }
                        if (toMax < nearest) { nearest = toMax; normal = AxisVector(i, 1f); }
                    }
                }
                if (distance <= best)
                {
                    best = distance;
                    found = true;
                    hitInfo = new RaycastHit { point = ray.GetPoint(distance), normal = normal, distance = distance, collider = c };
                }
            }
            return found;
        }

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo)
        {
            Vector3 d = end - start;
            return Raycast(start, d, out hitInfo, d.magnitude, DefaultRaycastLayers);
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            List<Collider> found = new List<Collider>();
            foreach (Collider c in ActiveColliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0)
                {
                    continue;
                }
                // Boxes are measured against their axis-aligned bounds here as well, so a rotated
                // box can be found from further away than in Unity.
                bool hit = c.Sphere(out Vector3 center, out float r)
                    ? Vector3.Distance(center, position) <= r + radius
                    : Vector3.Distance(c.bounds.ClosestPoint(position), position) <= radius;
                if (hit)
                {
                    found.Add(c);
                }
            }
            return found.ToArray();
        }
    }
}
