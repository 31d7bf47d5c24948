// Stand-in for UnityEngine's physics: each fixed step rigidbodies fall by velocity and gravity onto the "Terrain" floor and overlapping collider bounds raise the trigger and collision messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        Acceleration = 5,
        Impulse = 1,
        VelocityChange = 2
    }

    public enum QueryTriggerInteraction
    {
        UseGlobal,
        Ignore,
        Collide
    }

    [Flags]
    public enum CollisionFlags
    {
        None = 0,
        Sides = 1,
        Above = 2,
        Below = 4
    }

    public class Rigidbody : Component
    {
        public float mass = 1f;
        public bool useGravity = true;
        public bool isKinematic;
        public bool detectCollisions = true;
        public Vector3 velocity;
        public Vector3 angularVelocity;

        public Quaternion inertiaTensorRotation { get; set; } = Quaternion.identity;

        public Vector3 position
        {
            get { return transform.position; }
            set { transform.position = value; }
        }

        public Quaternion rotation
        {
            get { return transform.rotation; }
            set { transform.rotation = value; }
        }

        static Vector3 Change(Vector3 force, ForceMode mode, float mass)
        {
            float m = mass > 0f ? mass : 1f;
            switch (mode)
            {
                case ForceMode.Force:
                    return force * (Time.fixedDeltaTime / m);
                case ForceMode.Acceleration:
                    return force * Time.fixedDeltaTime;
                case ForceMode.Impulse:
                    return force / m;
                default:
                    return force;
            }
        }

        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (!isKinematic)
            {
                // Velocity changes at once, not at the next simulation step as in Unity, and a
                // mass of zero or less counts as 1.
                velocity += Change(force, mode, mass);
            }
        }

        public void AddForce(float x, float y, float z)
        {
            AddForce(new Vector3(x, y, z), ForceMode.Force);
        }

        public void AddForce(float x, float y, float z, ForceMode mode)
        {
            AddForce(new Vector3(x, y, z), mode);
        }

        public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            AddForce(transform.TransformDirection(force), mode);
        }

        public void AddRelativeForce(float x, float y, float z, ForceMode mode = ForceMode.Force)
        {
            AddRelativeForce(new Vector3(x, y, z), mode);
        }

        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
        {
            // position is ignored, so no torque results as it would in Unity.
            AddForce(force, mode);
        }

        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            if (!isKinematic)
            {
                // Torque is divided by mass, not by the inertia tensor as in Unity, and Step never
                // turns angularVelocity into rotation.
                angularVelocity += Change(torque, mode, mass);
            }
        }

        public void AddTorque(float x, float y, float z, ForceMode mode = ForceMode.Force)
        {
            AddTorque(new Vector3(x, y, z), mode);
        }

        public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            AddTorque(transform.TransformDirection(torque), mode);
        }

        public void AddRelativeTorque(float x, float y, float z, ForceMode mode = ForceMode.Force)
        {
            AddRelativeTorque(new Vector3(x, y, z), mode);
        }

        public void MovePosition(Vector3 position)
        {
            transform.position = position;
        }

        public void MoveRotation(Quaternion rot)
        {
            transform.rotation = rot;
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        public Rigidbody attachedRigidbody
        {
            get { return transform.GetComponentsInParent<Rigidbody>(true).FirstOrDefault(); }
        }

        public Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                Vector3 size = LocalSize();
                // The center and size are scaled but not rotated, so a rotated collider's box is
                // not widened to enclose it as Unity's bounds are.
                return new Bounds(transform.TransformPoint(LocalCenter()), new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), Mathf.Abs(size.z * s.z)));
            }
        }

        internal virtual Vector3 LocalCenter()
        {
            return Vector3.zero;
        }

        internal virtual Vector3 LocalSize()
        {
            return Vector3.one;
        }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default(RaycastHit);
            // Tests the ray against the bounds box, not the collider's true shape as Unity does.
            if (!enabled || !bounds.IntersectRay(ray, out float distance) || distance > maxDistance)
            {
                return false;
            }
            hitInfo = new RaycastHit(this, ray.GetPoint(distance), distance);
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        [SerializeField]
        Vector3 _center;
        [SerializeField]
        Vector3 _size = Vector3.one;

        internal override Vector3 LocalCenter()
        {
            return _center;
        }

        internal override Vector3 LocalSize()
        {
            return _size;
        }
    }

    public class SphereCollider : Collider
    {
        [SerializeField]
        Vector3 _center;
        [SerializeField]
        float _radius = 0.5f;

        internal override Vector3 LocalCenter()
        {
            return _center;
        }

        internal override Vector3 LocalSize()
        {
            return Vector3.one * (_radius * 2f);
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        [SerializeField]
        float _radius = 0.5f;
        public float height = 2f;
        [SerializeField]
        int _direction = 1;

        internal override Vector3 LocalCenter()
        {
            return center;
        }

        internal override Vector3 LocalSize()
        {
            Vector3 size = Vector3.one * (_radius * 2f);
            size[_direction] = Mathf.Max(height, _radius * 2f);
            return size;
        }
    }

    public class CharacterController : Collider
    {
        public static float groundHeight { get; set; }

        [SerializeField]
        Vector3 _center;
        [SerializeField]
        float _radius = 0.5f;
        [SerializeField]
        float _height = 2f;
        public bool detectCollisions = true;

        public CollisionFlags collisionFlags { get; private set; }

        public bool isGrounded
        {
            get { return (collisionFlags & CollisionFlags.Below) != 0; }
        }

        internal override Vector3 LocalCenter()
        {
            return _center;
        }

        internal override Vector3 LocalSize()
        {
            return new Vector3(_radius * 2f, Mathf.Max(_height, _radius * 2f), _radius * 2f);
        }

        public CollisionFlags Move(Vector3 motion)
        {
            if (!enabled || !gameObject.activeInHierarchy)
            {
                return CollisionFlags.None;
            }
            Vector3 from = transform.position;
            Vector3 to = from + motion;
            CollisionFlags flags = CollisionFlags.None;
            // Only clamps to the static groundHeight; no collider is swept against, and Sides or
            // Above never comes back, unlike Unity's Move.
            if (motion.y <= 0f && to.y <= groundHeight)
            {
                to.y = groundHeight;
                flags = CollisionFlags.Below;
            }
            transform.position = to;
            collisionFlags = flags;
            return flags;
        }
    }

    public class Collision
    {
        public Collider collider { get; set; }

        public Rigidbody rigidbody
        {
            get { return collider != null ? collider.attachedRigidbody : null; }
        }

        public Transform transform
        {
            get { return rigidbody != null ? rigidbody.transform : collider?.transform; }
        }
    }

    public struct Ray
    {
        Vector3 _direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            _direction = direction.normalized;
        }

        public Vector3 origin { get; set; }

        public Vector3 direction
        {
            get { return _direction; }
            set { _direction = value.normalized; }
        }

        public Vector3 GetPoint(float distance)
        {
            return origin + _direction * distance;
        }

        public override string ToString()
        {
            return "Origin: " + origin + ", Dir: " + _direction;
        }
    }

    public struct RaycastHit
    {
        internal RaycastHit(Collider collider, Vector3 point, float distance)
        {
            this.collider = collider;
            this.point = point;
            this.distance = distance;
        }

        public Collider collider { get; private set; }
        public Vector3 point { get; set; }
        public float distance { get; set; }

        public Transform transform
        {
            get { return collider?.transform; }
        }
    }

    public struct LayerMask
    {
        static readonly List<string> _layers = new List<string>
        {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", ""
        };

        int _mask;

        public static implicit operator int(LayerMask mask)
        {
            return mask._mask;
        }

        public static implicit operator LayerMask(int intVal)
        {
            return new LayerMask { _mask = intVal };
        }

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName))
            {
                return -1;
            }
            lock (_layers)
            {
                int index = _layers.IndexOf(layerName);
                // An unknown name is added as a new layer while fewer than 32 exist; Unity returns
                // -1 for it.
                if (index < 0 && _layers.Count < 32)
                {
                    _layers.Add(layerName);
                    index = _layers.Count - 1;
                }
                return index;
            }
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
        public static bool queriesHitTriggers { get; set; } = true;

        static IEnumerable<Collider> Colliders(int layerMask, QueryTriggerInteraction triggers)
        {
            bool hitTriggers = triggers == QueryTriggerInteraction.Collide || (triggers == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
            return Object.FindObjectsOfType<Collider>().Where(c => c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0 && (hitTriggers || !c.isTrigger));
        }

        static readonly HashSet<(Collider, Collider)> _touching = new HashSet<(Collider, Collider)>();

        static bool Overlap(Bounds a, Bounds b)
        {
            return a.min.x <= b.max.x && b.min.x <= a.max.x && a.min.y <= b.max.y && b.min.y <= a.max.y && a.min.z <= b.max.z && b.min.z <= a.max.z;
        }

        static bool Moving(Rigidbody rb)
        {
            // Because detectCollisions is required here, a body with it off also stops falling in
            // Step, whereas Unity keeps simulating it.
            return rb != null && !rb.isKinematic && rb.detectCollisions;
        }

        static void Send(Collider c, string message, object arg)
        {
            c.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            Rigidbody rb = c.attachedRigidbody;
            if (rb != null && rb.gameObject != c.gameObject)
            {
                rb.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            }
        }

        internal static void Step(float dt)
        {
            // Bodies land only on enabled non-trigger colliders tagged Terrain, matched by x and
            // height but not z, and landing zeroes all velocity; bodies never push each other
            // apart as Unity's contacts do.
            Collider[] floors = Object.FindObjectsOfType<Collider>().Where(c => c.enabled && !c.isTrigger && c.CompareTag("Terrain")).ToArray();
            foreach (Rigidbody rb in Object.FindObjectsOfType<Rigidbody>().Where(Moving))
            {
                if (rb.useGravity)
                {
                    rb.velocity += gravity * dt;
                }
                rb.position += rb.velocity * dt;
                Collider[] own = rb.GetComponentsInChildren<Collider>().Where(c => c.enabled && !c.isTrigger && c.attachedRigidbody == rb).ToArray();
                float bottom = own.Length > 0 ? own.Min(c => c.bounds.min.y) : rb.position.y;
                Vector3 p = rb.position;
                Collider floor = floors.FirstOrDefault(f => f.bounds.min.x <= p.x && p.x <= f.bounds.max.x && f.bounds.min.y <= bottom && bottom < f.bounds.max.y);
                if (floor != null && rb.velocity.y <= 0f)
                {
                    rb.position += new Vector3(0f, floor.bounds.max.y - bottom, 0f);
                    rb.velocity = Vector3.zero;
                    rb.angularVelocity = Vector3.zero;
                }
            }
            Collider[] live = Object.FindObjectsOfType<Collider>().Where(c => c.enabled && !(c is CharacterController cc && !cc.detectCollisions)).ToArray();
            Bounds[] bounds = live.Select(c => c.bounds).ToArray();
            Rigidbody[] bodies = live.Select(c => c.attachedRigidbody).ToArray();
            var now = new HashSet<(Collider, Collider)>();
            var entered = new List<(Collider, Collider)>();
            for (int i = 0; i < live.Length; i++)
            {
                for (int j = i + 1; j < live.Length; j++)
                {
                    bool trigger = live[i].isTrigger || live[j].isTrigger;
                    // A trigger pair counts even with no rigidbody on either side, while Unity
                    // raises trigger messages only when one has a rigidbody.
                    if ((bodies[i] != null && bodies[i] == bodies[j]) || (!trigger && !Moving(bodies[i]) && !Moving(bodies[j])) || !Overlap(bounds[i], bounds[j]))
                    {
                        continue;
                    }
                    var pair = (live[i], live[j]);
                    now.Add(pair);
                    if (!_touching.Contains(pair))
                    {
                        entered.Add(pair);
                    }
                }
            }
            var exited = _touching.Where(p => !now.Contains(p) && p.Item1 && p.Item2 && p.Item1.enabled && p.Item2.enabled && p.Item1.gameObject.activeInHierarchy && p.Item2.gameObject.activeInHierarchy).ToArray();
            _touching.Clear();
            _touching.UnionWith(now);
            foreach (var (a, b) in entered)
            {
                if (a.isTrigger || b.isTrigger)
                {
                    Send(a, "OnTriggerEnter", b);
                    Send(b, "OnTriggerEnter", a);
                }
                else
                {
                    Send(a, "OnCollisionEnter", new Collision { collider = b });
                    Send(b, "OnCollisionEnter", new Collision { collider = a });
                }
            }
            // Only enter and trigger-exit messages are sent; Unity also sends OnTriggerStay,
            // OnCollisionStay and OnCollisionExit.
            foreach (var (a, b) in exited.Where(p => p.Item1.isTrigger || p.Item2.isTrigger))
            {
                Send(a, "OnTriggerExit", b);
                Send(b, "OnTriggerExit", a);
            }
        }

        internal static void Reset()
        {
            _touching.Clear();
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            var hits = new List<RaycastHit>();
            foreach (Collider c in Colliders(layerMask, queryTriggerInteraction))
            {
                if (c.Raycast(ray, out RaycastHit hit, maxDistance))
                {
                    hits.Add(hit);
                }
            }
            // Hits are sorted by distance here; Unity leaves the order of RaycastAll undefined.
            return hits.OrderBy(h => h.distance).ToArray();
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return RaycastAll(new Ray(origin, direction), maxDistance, layerMask, queryTriggerInteraction);
        }
    }
}
