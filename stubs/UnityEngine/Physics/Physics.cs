// Stand-in for Unity's physics (not PhysX): box and sphere colliders with world bounds, Physics.Raycast against
// them, and OnTriggerEnter/Stay/Exit from overlaps on each fixed step. No forces, no collisions response.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum QueryTriggerInteraction
    {
        UseGlobal = 0,
        Ignore = 1,
        Collide = 2
    }

    [Serializable]
    public struct LayerMask
    {
        [SerializeField] private int m_Mask;

        public int value { get => m_Mask; set => m_Mask = value; }

        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };
    }

    public struct Bounds
    {
        public Bounds(Vector3 center, Vector3 size)
        {
            this.center = center;
            extents = size * 0.5f;
        }

        public Vector3 center { get; set; }
        public Vector3 extents { get; set; }
        public Vector3 min => center - extents;
        public Vector3 max => center + extents;

        public bool Intersects(Bounds other)
            => min.x <= other.max.x && max.x >= other.min.x && min.y <= other.max.y && max.y >= other.min.y && min.z <= other.max.z && max.z >= other.min.z;

        public void Encapsulate(Vector3 point)
        {
            Vector3 lo = Vector3.Min(min, point), hi = Vector3.Max(max, point);
            center = (lo + hi) * 0.5f;
            extents = (hi - lo) * 0.5f;
        }
    }

    public struct Ray
    {
        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }

        public Vector3 origin { get; set; }
        public Vector3 direction { get; set; }
    }

    public struct RaycastHit
    {
        public float distance { get; set; }
        public Collider collider { get; set; }
        public Transform transform => collider != null ? collider.transform : null;
    }

    public class Collider : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private bool m_IsTrigger;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public bool isTrigger { get => m_IsTrigger; set => m_IsTrigger = value; }
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

        internal bool IsLive => m_Enabled && !m_Destroyed && gameObject.activeInHierarchy;

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            if (!IsLive || !Intersect(ray, out float distance) || distance > maxDistance) return false;
            hitInfo = new RaycastHit { distance = distance, collider = this };
            return true;
        }

        internal virtual bool Intersect(Ray ray, out float distance)
        {
            distance = 0f;
            return false;
        }

        public virtual Vector3 ClosestPoint(Vector3 position) => bounds.center;
    }

    public class BoxCollider : Collider
    {
        [SerializeField] private Vector3 m_Center = Vector3.zero;
        [SerializeField] private Vector3 m_Size = Vector3.one;

        public Vector3 center { get => m_Center; set => m_Center = value; }
        public Vector3 size { get => m_Size; set => m_Size = value; }

        public override Bounds bounds
        {
            get
            {
                var b = new Bounds(transform.TransformPoint(m_Center), Vector3.zero);
                Vector3 e = m_Size * 0.5f;
                for (int i = 0; i < 8; i++)
                    b.Encapsulate(transform.TransformPoint(m_Center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
                return b;
            }
        }

        // Slab test in the box's own space.
        internal override bool Intersect(Ray ray, out float distance)
        {
            distance = 0f;
            Vector3 o = transform.InverseTransformPoint(ray.origin) - m_Center;
            Vector3 d = transform.InverseTransformVector(ray.direction);
            Vector3 e = m_Size * 0.5f;
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(d[i]) < 1E-8f)
                {
                    if (o[i] < -e[i] || o[i] > e[i]) return false;
                    continue;
                }
                float t1 = (-e[i] - o[i]) / d[i], t2 = (e[i] - o[i]) / d[i];
                if (t1 > t2) (t1, t2) = (t2, t1);
                if (t1 > near) near = t1;
                far = Mathf.Min(far, t2);
                if (near > far) return false;
            }
            if (far < 0f) return false;
            // If the ray starts inside the box, this gives a hit at distance 0. Unity's
            // Physics.Raycast does not detect colliders whose inside the ray starts from.
            distance = Mathf.Max(near, 0f);
            return true;
        }

        public override Vector3 ClosestPoint(Vector3 position)
        {
            Vector3 local = transform.InverseTransformPoint(position) - m_Center;
            Vector3 e = m_Size * 0.5f;
            local = new Vector3(Mathf.Clamp(local.x, -e.x, e.x), Mathf.Clamp(local.y, -e.y, e.y), Mathf.Clamp(local.z, -e.z, e.z));
            return transform.TransformPoint(local + m_Center);
        }
    }

    public class SphereCollider : Collider
    {
        [SerializeField] private Vector3 m_Center = Vector3.zero;
        [SerializeField] private float m_Radius = 0.5f;

        public Vector3 center { get => m_Center; set => m_Center = value; }
        public float radius { get => m_Radius; set => m_Radius = value; }

        internal Vector3 WorldCenter => transform.TransformPoint(m_Center);

        internal float WorldRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return m_Radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
            }
        }

        public override Bounds bounds => new Bounds(WorldCenter, Vector3.one * WorldRadius * 2f);

        internal override bool Intersect(Ray ray, out float distance)
        {
            distance = 0f;
            Vector3 m = ray.origin - WorldCenter;
            float r = WorldRadius;
            float b = Vector3.Dot(m, ray.direction), c = m.sqrMagnitude - r * r;
            if (c > 0f && b > 0f) return false;
            float disc = b * b - c;
            if (disc < 0f) return false;
            // If the ray starts inside the sphere, c is 0 or less, so this gives a hit at distance
            // 0. Unity's Physics.Raycast reports no hit in that case.
            distance = Mathf.Max(-b - Mathf.Sqrt(disc), 0f);
            return true;
        }

        public override Vector3 ClosestPoint(Vector3 position)
        {
            Vector3 worldCenter = WorldCenter;
            float worldRadius = WorldRadius;
            Vector3 offset = position - worldCenter;
            return offset.magnitude <= worldRadius ? position : worldCenter + offset.normalized * worldRadius;
        }
    }

    public static class Physics
    {
        private static HashSet<(Collider, Collider)> s_Overlaps = new HashSet<(Collider, Collider)>();

        public const int DefaultRaycastLayers = -5;

        /// <summary>The nearest collider the ray crosses (the first found among equally near ones).</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            var ray = new Ray(origin, direction);
            bool triggers = queryTriggerInteraction != QueryTriggerInteraction.Ignore;
            bool found = false;
            hitInfo = default;
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if ((layerMask & 1 << c.gameObject.layer) == 0 || c.isTrigger && !triggers) continue;
                if (c.Raycast(ray, out RaycastHit hit, maxDistance) && (!found || hit.distance < hitInfo.distance))
                {
                    hitInfo = hit;
                    found = true;
                }
            }
            return found;
        }

        /// <summary>
        /// The queryTriggerInteraction argument is ignored, so trigger colliders are returned even
        /// with Ignore, unlike Unity.
        /// </summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = -1, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Object.FindObjectsOfType<Collider>().Where(c => c.IsLive && (layerMask & 1 << c.gameObject.layer) != 0
                && (c.ClosestPoint(position) - position).sqrMagnitude <= radius * radius).ToArray();

        internal static bool Overlap(Collider a, Collider b)
        {
            if (a is SphereCollider sa && b is SphereCollider sb)
                return (sa.WorldCenter - sb.WorldCenter).magnitude <= sa.WorldRadius + sb.WorldRadius;
            if (a is SphereCollider s1) return Touches(s1, b);
            if (b is SphereCollider s2) return Touches(s2, a);
            // Two boxes are compared by their world-axis-aligned bounds, so rotated boxes can
            // count as overlapping here when Unity, which tests the boxes themselves, finds no
            // overlap.
            return a.bounds.Intersects(b.bounds);
        }

        // A sphere and another collider: the other's point closest to the sphere's centre is within its radius.
        private static bool Touches(SphereCollider sphere, Collider other)
        {
            Vector3 center = sphere.WorldCenter;
            return (other.ClosestPoint(center) - center).magnitude <= sphere.WorldRadius;
        }

        /// <summary>
        /// Trigger pairs are found without any Rigidbody. Unity sends trigger events only when at
        /// least one of the two colliders has a Rigidbody.
        /// </summary>
        public static void Simulate(float step)
        {
            Collider[] live = Object.FindObjectsOfType<Collider>().Where(c => c.IsLive).ToArray();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < live.Length; i++)
                for (int j = i + 1; j < live.Length; j++)
                    if ((live[i].isTrigger || live[j].isTrigger) && live[i].gameObject != live[j].gameObject && Overlap(live[i], live[j]))
                        now.Add((live[i], live[j]));
            foreach (var pair in now) Send(pair, s_Overlaps.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter");
            foreach (var pair in s_Overlaps.Where(p => !now.Contains(p)).ToArray())
                if (IsLive(pair.Item1) && IsLive(pair.Item2)) Send(pair, "OnTriggerExit");
            s_Overlaps = now;
        }

        private static bool IsLive(Collider c) => !Object.IsNull(c) && c.IsLive;

        private static void Send((Collider a, Collider b) pair, string message)
        {
            Notify(pair.a, pair.b, message);
            Notify(pair.b, pair.a, message);
        }

        // The message goes to the collider's object.
        private static void Notify(Collider self, Collider other, string message)
        {
            // Only active and enabled behaviours get the message here. Unity also sends trigger
            // events to disabled MonoBehaviours.
            foreach (MonoBehaviour mb in self.gameObject.GetComponents<MonoBehaviour>())
                if (mb.isActiveAndEnabled) PlayerLoopStandIn.SendMessageTo(mb, message, other);
        }

        internal static void Reset() => s_Overlaps.Clear();
    }
}
