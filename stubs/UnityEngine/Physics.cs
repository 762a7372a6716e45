// Stand-in for the Unity engine: colliders with world bounds, rigidbodies, queries and the
// trigger / collision / particle messages found by overlapping bounds in each physics step.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force, VelocityChange }

    public abstract class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger;
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>(true);
        /// <summary>
        /// Every query and contact in this stub uses this world-aligned box, built from the eight
        /// transformed corners of the local box. A sphere or capsule therefore acts as its
        /// enclosing box, unlike Unity, which tests the exact shapes.
        /// </summary>
        public Bounds bounds
        {
            get
            {
                var (center, extents) = LocalBox();
                var corners = new List<Vector3>();
                for (int i = 0; i < 8; i++)
                    corners.Add(transform.TransformPoint(center + Vector3.Scale(extents,
                        new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1))));
                return Bounds.FromPoints(corners);
            }
        }
        internal abstract (Vector3 center, Vector3 extents) LocalBox();
        internal bool Active => enabled && !destroyed && gameObject.activeInHierarchy && gameObject.IsLive;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        internal override (Vector3, Vector3) LocalBox() => (center, size / 2);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        internal override (Vector3, Vector3) LocalBox() => (center, Vector3.one * radius);
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f, height = 2f;
        public int direction = 1;
        internal override (Vector3, Vector3) LocalBox()
        {
            float half = Math.Max(height / 2, radius);
            return (center, new Vector3(direction == 0 ? half : radius, direction == 1 ? half : radius, direction == 2 ? half : radius));
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;
        public bool isKinematic, useGravity = true;
        public float mass = 1;

        /// <summary>
        /// The move takes effect at once here, whereas Unity applies MovePosition and MoveRotation
        /// during the next physics step.
        /// </summary>
        public void MovePosition(Vector3 position) => transform.position = position;
        public void MoveRotation(Quaternion rot) => transform.rotation = rot;
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            // Force mode scales by Time.deltaTime, where Unity uses the fixed physics step.
            velocity += mode == ForceMode.Force ? force * Time.deltaTime / mass : force;
        }
        /// <summary>
        /// The position is ignored, so no spin results, while Unity also adds the torque from an
        /// off-centre force.
        /// </summary>
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force) => AddForce(force, mode);

        internal void Integrate(float dt)
        {
            if (isKinematic) return;
            if (useGravity) velocity += Physics.gravity * dt;
            transform.position += velocity * dt;
            if (angularVelocity.sqrMagnitude > 0)
                transform.rotation = Quaternion.AngleAxis(angularVelocity.magnitude * dt * Mathf.Rad2Deg, angularVelocity) * transform.rotation;
        }
    }

    public class Collision
    {
        public Collider collider { get; }
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
        internal Collision(Collider other) => collider = other;
    }

    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
        public Collider collider { get; internal set; }
        public Transform transform => collider?.transform;
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);
        static readonly bool[,] ignored = new bool[32, 32];
        static HashSet<(Collider, Collider, bool)> contacts = new HashSet<(Collider, Collider, bool)>();

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true) => ignored[layer1, layer2] = ignored[layer2, layer1] = ignore;
        internal static void ResetState() { Array.Clear(ignored); contacts.Clear(); gravity = new Vector3(0, -9.81f, 0); }

        static IEnumerable<Collider> Colliders() => Engine.LiveComponents<Collider>().Where(c => c.enabled).ToList();

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default;
            float best = float.PositiveInfinity;
            foreach (var c in Colliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                var b = c.bounds;
                if (b.Contains(ray.origin)) continue;
                float d = b.Raycast(ray);
                if (d < 0 || d > maxDistance || d >= best) continue;
                best = d;
                hitInfo = new RaycastHit { point = ray.GetPoint(d), distance = d, collider = c };
            }
            return hitInfo.collider != null;
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask = DefaultRaycastLayers)
            => Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask = DefaultRaycastLayers)
            => Raycast(new Ray(origin, direction), out _, maxDistance, layerMask);

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = ~0) =>
            Colliders().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0 && SphereTouches(c.bounds, position, radius)).ToArray();

        static bool SphereTouches(Bounds b, Vector3 p, float r) => (Vector3.Max(b.min, Vector3.Min(p, b.max)) - p).sqrMagnitude <= r * r;

        /// <summary>One physics step: bodies and agents move, then contacts are found and reported.</summary>
        internal static void Simulate(float dt)
        {
            foreach (var rb in Engine.LiveComponents<Rigidbody>().ToList()) rb.Integrate(dt);
            foreach (var agent in Engine.LiveComponents<AI.NavMeshAgent>().ToList()) agent.Tick(dt);

            // A particle system has no collider: its cloud's volume raises only OnParticleCollision.
            var all = Colliders().Where(c => c.GetComponent<ParticleSystem>() == null).ToList();
            var boxes = all.Select(c => c.bounds).ToList();
            var bodies = all.Select(c => c.attachedRigidbody).ToList();
            var now = new HashSet<(Collider, Collider, bool)>();
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                {
                    Collider a = all[i], b = all[j];
                    Rigidbody ra = bodies[i], rb = bodies[j];
                    if ((ra == null && rb == null) || (ra != null && ra == rb)) continue;
                    if (ignored[a.gameObject.layer, b.gameObject.layer] || !boxes[i].Intersects(boxes[j])) continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    if (!trigger && (ra == null || ra.isKinematic) && (rb == null || rb.isKinematic)) continue;
                    now.Add((a, b, trigger));
                }
            foreach (var pair in now)
                if (!contacts.Contains(pair)) Report(pair, "Enter");
                else Report(pair, "Stay");
            foreach (var pair in contacts)
                if (!now.Contains(pair) && pair.Item1.Active && pair.Item2.Active && !pair.Item1.bounds.Intersects(pair.Item2.bounds)) Report(pair, "Exit");
            contacts = now;

            foreach (var ps in Engine.LiveComponents<ParticleSystem>().Where(p => p.isPlaying).ToList())
            {
                var volume = ps.GetComponent<Collider>();
                if (volume == null || !volume.Active) continue;
                foreach (var other in all)
                    if (other.gameObject != ps.gameObject && other.Active && volume.Active && !ignored[ps.gameObject.layer, other.gameObject.layer]
                        && volume.bounds.Intersects(other.bounds))
                    {
                        Engine.SendMessage(other.gameObject, "OnParticleCollision", ps.gameObject);
                        Engine.SendMessage(ps.gameObject, "OnParticleCollision", other.gameObject);
                    }
            }
        }

        static void Report((Collider a, Collider b, bool trigger) pair, string phase)
        {
            if (!pair.a.Active || !pair.b.Active) return;
            Send(pair.a, pair.b, pair.trigger, phase);
            if (pair.a.Active && pair.b.Active) Send(pair.b, pair.a, pair.trigger, phase);
        }

        static void Send(Collider self, Collider other, bool trigger, string phase)
        {
            string message = (trigger ? "OnTrigger" : "OnCollision") + phase;
            object arg = trigger ? other : new Collision(other);
            Engine.SendMessage(self.gameObject, message, arg);
            var body = self.attachedRigidbody;
            if (body != null && body.gameObject != self.gameObject) Engine.SendMessage(body.gameObject, message, arg);
        }
    }
}
