// Stand-in for Unity's physics, kept plain: axis-aligned boxes (rotation is ignored), gravity and forces on
// non-kinematic bodies, which come to rest on top of the colliders their layer collides with, and the
// trigger and collision messages (Enter, Stay, Exit) sent to both objects.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force }

    public class Collider : Component
    {
        public bool isTrigger;
        public bool enabled = true;
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
        internal virtual Vector3 Center => transform.position;
        internal virtual Vector3 Size => Vector3.zero;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        internal override Vector3 Center => transform.TransformPoint(center);

        internal override Vector3 Size
        {
            get
            {
                Vector3 s = Vector3.Scale(size, transform.lossyScale);
                return new Vector3(System.Math.Abs(s.x), System.Math.Abs(s.y), System.Math.Abs(s.z));
            }
        }
    }

    public class Rigidbody : Component
    {
        public bool isKinematic;
        public bool useGravity = true;
        public float mass = 1;
        public Vector3 velocity;
        private Vector3 _force;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) => _force += force;

        internal void Integrate(float deltaTime)
        {
            velocity += ((useGravity ? Physics.gravity : Vector3.zero) + _force / mass) * deltaTime;
            _force = Vector3.zero;
            transform.position += velocity * deltaTime;
        }
    }

    /// <summary>
    /// Carries only the other collider, where Unity's Collision also reports contact points,
    /// impulse and relative velocity.
    /// </summary>
    public class Collision
    {
        public Collider collider { get; internal set; }
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        private static readonly HashSet<(int, int)> Ignored = new HashSet<(int, int)>();
        private static HashSet<(Collider, Collider, bool)> _touching = new HashSet<(Collider, Collider, bool)>();

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            foreach (var pair in new[] { (layer1, layer2), (layer2, layer1) })
            {
                if (ignore)
                    Ignored.Add(pair);
                else
                    Ignored.Remove(pair);
            }
        }

        public static bool GetIgnoreLayerCollision(int layer1, int layer2) => Ignored.Contains((layer1, layer2));

        internal static void Reset()
        {
            Ignored.Clear();
            _touching.Clear();
        }

        private static bool Collide(Collider a, Collider b) => !GetIgnoreLayerCollision(a.gameObject.layer, b.gameObject.layer);

        private static bool Overlap(Collider a, Collider b)
        {
            Vector3 d = a.Center - b.Center, s = (a.Size + b.Size) / 2;
            return System.Math.Abs(d.x) < s.x && System.Math.Abs(d.y) < s.y && System.Math.Abs(d.z) < s.z;
        }

        internal static void Simulate(float deltaTime)
        {
            List<Collider> colliders = Engine.objects.Where(o => o.activeInHierarchy)
                .SelectMany(o => o.components.OfType<Collider>()).Where(c => c.enabled).ToList();
            Dictionary<Collider, Rigidbody> bodyOf = colliders.ToDictionary(c => c, c => c.attachedRigidbody);
            var now = new HashSet<(Collider, Collider, bool)>();
            foreach (Rigidbody body in bodyOf.Values.Where(b => b != null && !b.isKinematic).Distinct().ToList())
            {
                body.Integrate(deltaTime);
                foreach (Collider own in colliders.Where(c => !c.isTrigger && bodyOf[c] == body))
                {
                    foreach (Collider other in colliders.Where(c => !c.isTrigger && bodyOf[c] != body && Collide(own, c) && Overlap(own, c)))
                    {
                        // Whatever side the boxes meet from, the body is moved straight up until
                        // its bottom reaches the other's top, where Unity pushes them apart along
                        // the shallowest overlap.
                        float lift = other.Center.y + other.Size.y / 2 - (own.Center.y - own.Size.y / 2);
                        body.transform.position += new Vector3(0, lift, 0);
                        // All of the velocity is cleared on contact, sideways motion too, where
                        // Unity's solver keeps the motion along the surface, subject to friction.
                        body.velocity = Vector3.zero;
                        now.Add((own, other, false));
                    }
                }
            }
            foreach (Collider t in colliders.Where(c => c.isTrigger))
            {
                foreach (Collider o in colliders.Where(o => o != t && !(o.isTrigger && o.id < t.id)))
                {
                    bool oneBody = bodyOf[t] != null || bodyOf[o] != null;
                    if (oneBody && bodyOf[t] != bodyOf[o] && Collide(t, o) && Overlap(t, o))
                        now.Add((t, o, true));
                }
            }
            foreach (var pair in now)
                Send(pair, _touching.Contains(pair) ? "Stay" : "Enter");
            foreach (var pair in _touching.Where(p => !now.Contains(p) && Alive(p.Item1) && Alive(p.Item2)).ToList())
                Send(pair, "Exit");
            _touching = now;
        }

        private static bool Alive(Collider c) => c != null && c.enabled && c.gameObject.activeInHierarchy;

        private static void Send((Collider a, Collider b, bool trigger) pair, string phase)
        {
            if (pair.trigger)
            {
                Engine.Send(pair.a.gameObject, "OnTrigger" + phase, pair.b);
                Engine.Send(pair.b.gameObject, "OnTrigger" + phase, pair.a);
            }
            else
            {
                Engine.Send(pair.a.gameObject, "OnCollision" + phase, new Collision { collider = pair.b });
                Engine.Send(pair.b.gameObject, "OnCollision" + phase, new Collision { collider = pair.a });
            }
        }
    }
}
