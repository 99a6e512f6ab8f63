// Stand-in for the engine's physics (UnityEngine), kept plain: colliders are axis-aligned boxes
// in world space; rigidbodies that are not kinematic fall and move by their velocity, and they and
// a CharacterController stop against colliders that have no rigidbody; overlapping colliders get
// the trigger and collision messages; rays hit collider boxes.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        Impulse = 1
    }

    public enum CollisionFlags
    {
        None = 0,
        Below = 4
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        public Rigidbody attachedRigidbody => GetComponent<Rigidbody>();

        /// <summary>
        /// The world box that holds the collider's box as its transform places, turns and scales it.
        /// </summary>
        public Bounds bounds
        {
            get
            {
                LocalBox(out Vector3 center, out Vector3 size);
                Vector3 extents = Vector3.Scale(size * 0.5f, transform.lossyScale);
                Quaternion rotation = transform.rotation;
                Vector3 ax = rotation * new Vector3(extents.x, 0, 0);
                Vector3 ay = rotation * new Vector3(0, extents.y, 0);
                Vector3 az = rotation * new Vector3(0, 0, extents.z);
                var worldExtents = new Vector3(
                    Mathf.Abs(ax.x) + Mathf.Abs(ay.x) + Mathf.Abs(az.x),
                    Mathf.Abs(ax.y) + Mathf.Abs(ay.y) + Mathf.Abs(az.y),
                    Mathf.Abs(ax.z) + Mathf.Abs(ay.z) + Mathf.Abs(az.z));
                return new Bounds(transform.TransformPoint(center), worldExtents * 2);
            }
        }

        internal virtual void LocalBox(out Vector3 center, out Vector3 size)
        {
            center = Vector3.zero;
            size = Vector3.zero;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override void LocalBox(out Vector3 center, out Vector3 size)
        {
            center = this.center;
            size = this.size;
        }
    }

    public class CharacterController : Collider
    {
        public Vector3 center;
        public float height = 2;
        public float radius = 0.5f;

        /// <summary>
        /// Whether the controller stood on a collider after its last Move.
        /// </summary>
        public bool isGrounded { get; private set; }

        public CollisionFlags Move(Vector3 motion)
        {
            var solids = Physics.Solids();
            Physics.Move(this, motion, solids);
            Bounds below = bounds;
            below.center -= new Vector3(0, 0.01f, 0);
            isGrounded = solids.Any(s => below.Overlaps(s.bounds));
            // Unity also reports Sides and Above, but this stub only ever returns Below or None.
            return isGrounded ? CollisionFlags.Below : CollisionFlags.None;
        }

        /// <summary>
        /// The capsule is treated as an upright box, two radii wide and the height tall, while
        /// Unity collides with the capsule shape itself.
        /// </summary>
        internal override void LocalBox(out Vector3 center, out Vector3 size)
        {
            center = this.center;
            size = new Vector3(radius * 2, height, radius * 2);
        }
    }

    public class Rigidbody : Component
    {
        public bool isKinematic;
        public Vector3 velocity;
        /// <summary>
        /// The value is only stored: the physics step never turns a body by it, while Unity rotates
        /// bodies by their angular velocity.
        /// </summary>
        public Vector3 angularVelocity;

        /// <summary>
        /// An impulse changes the velocity at once, a force over the frame; the mass is 1.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) =>
            velocity += force * (mode == ForceMode.Impulse ? 1 : Time.deltaTime);
    }

    public class Collision
    {
        internal Collision(Collider collider)
        {
            this.collider = collider;
        }

        public Collider collider { get; }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;
    }

    public struct LayerMask
    {
        private static readonly string[] _builtIn = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };

        /// <summary>
        /// The engine's built-in layers, then the user layers the host names; -1 for no such layer.
        /// </summary>
        public static int NameToLayer(string layerName)
        {
            int builtIn = System.Array.IndexOf(_builtIn, layerName);
            return builtIn >= 0 ? builtIn : EngineHost._layers.Where(l => l.Value == layerName).Select(l => l.Key).DefaultIfEmpty(-1).First();
        }
    }

    public static class Physics
    {
        public static readonly Vector3 gravity = new Vector3(0, -9.81f, 0);
        private static HashSet<(Collider, Collider)> _triggerPairs = new HashSet<(Collider, Collider)>();

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            bool found = false;
            foreach (var collider in Active())
            {
                // A box the ray starts inside is hit at distance 0 here, while Unity's Raycast
                // does not detect colliders that contain its origin.
                if ((layerMask & (1 << collider.gameObject.layer)) != 0 && collider.bounds.IntersectRay(ray, out float distance) && distance <= maxDistance)
                {
                    maxDistance = distance;
                    hitInfo = new RaycastHit { point = ray.GetPoint(distance), distance = distance, collider = collider };
                    found = true;
                }
            }
            return found;
        }

        private static List<Collider> Active() => EngineHost.Components<Collider>().Where(c => c.enabled && c.gameObject.activeInHierarchy).ToList();

        /// <summary>
        /// The colliders that stop moving things: enabled, solid, and with no rigidbody.
        /// </summary>
        internal static List<Collider> Solids() => Active().Where(IsSolid).ToList();

        private static bool IsSolid(Collider c) => !c.isTrigger && !(c is CharacterController) && c.attachedRigidbody == null;

        /// <summary>
        /// Moves the collider's object one axis at a time; where its box then overlaps a solid, it
        /// is pushed back to touch it. Returns whether anything stopped it.
        /// </summary>
        internal static bool Move(Collider self, Vector3 motion, List<Collider> solids)
        {
            bool blocked = false;
            Transform t = self.transform;
            for (int axis = 0; axis < 3; axis++)
            {
                if (motion[axis] == 0)
                {
                    continue;
                }
                Vector3 p = t.position;
                p[axis] += motion[axis];
                t.position = p;
                if (!self.enabled || self.isTrigger)
                {
                    continue;
                }
                foreach (var solid in solids.Where(s => s != self))
                {
                    Bounds a = self.bounds;
                    Bounds b = solid.bounds;
                    if (a.Overlaps(b))
                    {
                        p = t.position;
                        p[axis] += motion[axis] > 0 ? b.min[axis] - a.max[axis] - 1e-4f : b.max[axis] - a.min[axis] + 1e-4f;
                        t.position = p;
                        blocked = true;
                    }
                }
            }
            return blocked;
        }

        /// <summary>
        /// Moves the bodies, sends the contact messages, then moves the navigation agents.
        /// </summary>
        internal static void Step(float deltaTime)
        {
            var colliders = Active();
            var solids = colliders.Where(IsSolid).ToList();
            foreach (var body in EngineHost.Components<Rigidbody>().Where(b => !b.isKinematic && b.gameObject.activeInHierarchy))
            {
                body.velocity += gravity * deltaTime;
                var collider = body.GetComponent<Collider>();
                if (collider == null)
                {
                    body.transform.position += body.velocity * deltaTime;
                }
                else if (Move(collider, body.velocity * deltaTime, solids))
                {
                    body.velocity = Vector3.zero;
                }
            }

            var touching = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i];
                    Collider b = colliders[j];
                    if (!a.bounds.Overlaps(b.bounds))
                    {
                        continue;
                    }
                    // Unity sends trigger messages only when one of the pair has a Rigidbody or is
                    // a CharacterController. Here any overlap involving a trigger does, even
                    // between two colliders without bodies.
                    if (a.isTrigger || b.isTrigger)
                    {
                        touching.Add((a, b));
                        SendBoth(a, b, _triggerPairs.Contains((a, b)) ? "OnTriggerStay" : "OnTriggerEnter", false);
                    }
                    else if (Moving(a) || Moving(b))
                    {
                        // Only OnCollisionStay is sent, starting from the first overlapping step,
                        // while Unity also sends OnCollisionEnter and OnCollisionExit.
                        SendBoth(a, b, "OnCollisionStay", true);
                    }
                }
            }
            foreach (var (a, b) in _triggerPairs.Where(p => !touching.Contains(p) && colliders.Contains(p.Item1) && colliders.Contains(p.Item2)))
            {
                SendBoth(a, b, "OnTriggerExit", false);
            }
            _triggerPairs = touching;

            foreach (var agent in EngineHost.Components<AI.NavMeshAgent>().Where(a => a.enabled && a.gameObject.activeInHierarchy))
            {
                agent.Step(deltaTime);
            }
        }

        internal static void Reset() => _triggerPairs.Clear();

        private static bool Moving(Collider c) => c.attachedRigidbody != null && !c.attachedRigidbody.isKinematic;

        private static void SendBoth(Collider a, Collider b, string message, bool collision)
        {
            EngineHost.SendToAll(a.gameObject, message, collision ? new Collision(b) : b);
            EngineHost.SendToAll(b.gameObject, message, collision ? new Collision(a) : a);
        }
    }
}
