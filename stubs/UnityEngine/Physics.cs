// Stand-in for UnityEngine's physics: Rigidbody, colliders and CharacterController hold their state; queries test collider bounds; nothing is simulated.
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
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2,
        FreezePositionY = 4,
        FreezePositionZ = 8,
        FreezeRotationX = 16,
        FreezeRotationY = 32,
        FreezeRotationZ = 64,
        FreezePosition = 14,
        FreezeRotation = 112,
        FreezeAll = 126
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
        [SerializeField]
        float _mass = 1f;
        [SerializeField]
        bool _useGravity = true;
        [SerializeField]
        bool _isKinematic;
        [SerializeField]
        bool _detectCollisions = true;
        [SerializeField]
        Vector3 _velocity;
        [SerializeField]
        Vector3 _angularVelocity;

        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public RigidbodyConstraints constraints { get; set; }
        public Quaternion inertiaTensorRotation { get; set; } = Quaternion.identity;
        public Vector3 inertiaTensor { get; set; } = Vector3.one;
        public Vector3 centerOfMass { get; set; }
        public bool freezeRotation { get; set; }
        public float maxAngularVelocity { get; set; } = 7f;
        bool _sleeping;

        public float mass
        {
            get { return _mass; }
            set { _mass = value; }
        }

        public bool useGravity
        {
            get { return _useGravity; }
            set { _useGravity = value; }
        }

        public bool isKinematic
        {
            get { return _isKinematic; }
            set { _isKinematic = value; }
        }

        public bool detectCollisions
        {
            get { return _detectCollisions; }
            set { _detectCollisions = value; }
        }

        public Vector3 velocity
        {
            get { return _velocity; }
            set { _velocity = value; }
        }

        public Vector3 angularVelocity
        {
            get { return _angularVelocity; }
            set { _angularVelocity = value; }
        }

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

        public Vector3 worldCenterOfMass
        {
            get { return transform.TransformPoint(centerOfMass); }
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

        public void AddForce(Vector3 force)
        {
            AddForce(force, ForceMode.Force);
        }

        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (!_isKinematic)
            {
                _velocity += Change(force, mode, _mass);
                _sleeping = false;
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
            AddForce(force, mode);
        }

        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
        {
            Vector3 d = position - explosionPosition;
            float dist = d.magnitude;
            if (explosionRadius > 0f && dist > explosionRadius)
            {
                return;
            }
            float scale = explosionRadius > 0f ? 1f - dist / explosionRadius : 1f;
            Vector3 dir = dist > 0f ? d / dist : Vector3.up;
            AddForce((dir + Vector3.up * upwardsModifier).normalized * explosionForce * scale, mode);
        }

        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            if (!_isKinematic)
            {
                _angularVelocity += Change(torque, mode, _mass);
                _sleeping = false;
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

        public void Sleep()
        {
            _sleeping = true;
        }

        public void WakeUp()
        {
            _sleeping = false;
        }

        public bool IsSleeping()
        {
            return _sleeping;
        }
    }

    public class Collider : Component
    {
        [SerializeField]
        bool _enabled = true;
        [SerializeField]
        bool _isTrigger;

        public bool enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }

        public bool isTrigger
        {
            get { return _isTrigger; }
            set { _isTrigger = value; }
        }

        public float contactOffset { get; set; } = 0.01f;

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

        public Vector3 ClosestPointOnBounds(Vector3 position)
        {
            return bounds.ClosestPoint(position);
        }

        public Vector3 ClosestPoint(Vector3 position)
        {
            return bounds.ClosestPoint(position);
        }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default(RaycastHit);
            if (!_enabled || !bounds.IntersectRay(ray, out float distance) || distance > maxDistance)
            {
                return false;
            }
            hitInfo = new RaycastHit(this, ray.GetPoint(distance), -ray.direction, distance);
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        [SerializeField]
        Vector3 _center;
        [SerializeField]
        Vector3 _size = Vector3.one;

        public Vector3 center
        {
            get { return _center; }
            set { _center = value; }
        }

        public Vector3 size
        {
            get { return _size; }
            set { _size = value; }
        }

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

        public Vector3 center
        {
            get { return _center; }
            set { _center = value; }
        }

        public float radius
        {
            get { return _radius; }
            set { _radius = value; }
        }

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
        [SerializeField]
        Vector3 _center;
        [SerializeField]
        float _radius = 0.5f;
        [SerializeField]
        float _height = 2f;
        [SerializeField]
        int _direction = 1;

        public Vector3 center
        {
            get { return _center; }
            set { _center = value; }
        }

        public float radius
        {
            get { return _radius; }
            set { _radius = value; }
        }

        public float height
        {
            get { return _height; }
            set { _height = value; }
        }

        public int direction
        {
            get { return _direction; }
            set { _direction = value; }
        }

        internal override Vector3 LocalCenter()
        {
            return _center;
        }

        internal override Vector3 LocalSize()
        {
            Vector3 size = Vector3.one * (_radius * 2f);
            size[_direction] = Mathf.Max(_height, _radius * 2f);
            return size;
        }
    }

    public class MeshCollider : Collider
    {
        public bool convex { get; set; }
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
        [SerializeField]
        bool _detectCollisions = true;

        public float slopeLimit { get; set; } = 45f;
        public float stepOffset { get; set; } = 0.3f;
        public float skinWidth { get; set; } = 0.08f;
        public float minMoveDistance { get; set; }
        public Vector3 velocity { get; private set; }
        public CollisionFlags collisionFlags { get; private set; }

        public bool isGrounded
        {
            get { return (collisionFlags & CollisionFlags.Below) != 0; }
        }

        public bool detectCollisions
        {
            get { return _detectCollisions; }
            set { _detectCollisions = value; }
        }

        public Vector3 center
        {
            get { return _center; }
            set { _center = value; }
        }

        public float radius
        {
            get { return _radius; }
            set { _radius = value; }
        }

        public float height
        {
            get { return _height; }
            set { _height = value; }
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
            if (motion.y <= 0f && to.y <= groundHeight)
            {
                to.y = groundHeight;
                flags = CollisionFlags.Below;
            }
            transform.position = to;
            velocity = Time.deltaTime > 0f ? (to - from) / Time.deltaTime : Vector3.zero;
            collisionFlags = flags;
            return flags;
        }

        public bool SimpleMove(Vector3 speed)
        {
            Vector3 motion = new Vector3(speed.x, 0f, speed.z) * Time.deltaTime + Physics.gravity * Time.deltaTime * Time.deltaTime;
            Move(motion);
            return isGrounded;
        }
    }

    public struct ContactPoint
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public Collider thisCollider { get; internal set; }
        public Collider otherCollider { get; internal set; }
        public float separation { get; internal set; }
    }

    public class Collision
    {
        public Collision()
        {
        }

        public Collision(Collider other, Vector3 relativeVelocity = default(Vector3))
        {
            collider = other;
            this.relativeVelocity = relativeVelocity;
            Vector3 p = other != null ? other.bounds.center : Vector3.zero;
            contacts = new[] { new ContactPoint { point = p, normal = Vector3.up, otherCollider = other } };
        }

        public Collider collider { get; set; }
        public Vector3 relativeVelocity { get; set; }
        public Vector3 impulse { get; set; }
        public ContactPoint[] contacts { get; set; } = new ContactPoint[0];

        public Rigidbody rigidbody
        {
            get { return collider != null ? collider.attachedRigidbody : null; }
        }

        public Transform transform
        {
            get { return rigidbody != null ? rigidbody.transform : collider?.transform; }
        }

        public GameObject gameObject
        {
            get { return transform?.gameObject; }
        }
    }

    public class ControllerColliderHit
    {
        public CharacterController controller { get; set; }
        public Collider collider { get; set; }
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public Vector3 moveDirection { get; set; }
        public float moveLength { get; set; }

        public Rigidbody rigidbody
        {
            get { return collider != null ? collider.attachedRigidbody : null; }
        }

        public GameObject gameObject
        {
            get { return collider?.gameObject; }
        }

        public Transform transform
        {
            get { return collider?.transform; }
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
        internal RaycastHit(Collider collider, Vector3 point, Vector3 normal, float distance)
        {
            this.collider = collider;
            this.point = point;
            this.normal = normal;
            this.distance = distance;
        }

        public Collider collider { get; private set; }
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }

        public Transform transform
        {
            get { return collider?.transform; }
        }

        public Rigidbody rigidbody
        {
            get { return collider != null ? collider.attachedRigidbody : null; }
        }
    }

    public struct LayerMask
    {
        static readonly List<string> _layers = new List<string>
        {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", ""
        };

        int _mask;

        public int value
        {
            get { return _mask; }
            set { _mask = value; }
        }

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
                if (index < 0 && _layers.Count < 32)
                {
                    _layers.Add(layerName);
                    index = _layers.Count - 1;
                }
                return index;
            }
        }

        public static string LayerToName(int layer)
        {
            lock (_layers)
            {
                return layer >= 0 && layer < _layers.Count ? _layers[layer] : "";
            }
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames)
            {
                int layer = NameToLayer(n);
                if (layer >= 0)
                {
                    mask |= 1 << layer;
                }
            }
            return mask;
        }
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 4;
        public const int DefaultRaycastLayers = -5;
        public const int AllLayers = -1;
        static readonly HashSet<(int, int)> _ignoredPairs = new HashSet<(int, int)>();
        static readonly HashSet<(int, int)> _ignoredLayers = new HashSet<(int, int)>();

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
        public static bool queriesHitTriggers { get; set; } = true;

        static IEnumerable<Collider> Colliders(int layerMask, QueryTriggerInteraction triggers)
        {
            bool hitTriggers = triggers == QueryTriggerInteraction.Collide || (triggers == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
            return Object.FindObjectsOfType<Collider>().Where(c => c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0 && (hitTriggers || !c.isTrigger));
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
            return hits.OrderBy(h => h.distance).ToArray();
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return RaycastAll(new Ray(origin, direction), maxDistance, layerMask, queryTriggerInteraction);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            RaycastHit[] hits = RaycastAll(ray, maxDistance, layerMask, queryTriggerInteraction);
            hitInfo = hits.Length > 0 ? hits[0] : default(RaycastHit);
            return hits.Length > 0;
        }

        public static bool Raycast(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Raycast(ray, out RaycastHit hit, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Raycast(new Ray(origin, direction), out RaycastHit hit, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Linecast(start, end, out RaycastHit hit, layerMask, queryTriggerInteraction);
        }

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Raycast(start, end - start, out hitInfo, (end - start).magnitude, layerMask, queryTriggerInteraction);
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Colliders(layerMask, queryTriggerInteraction).Where(c => c.bounds.SqrDistance(position) <= radius * radius).ToArray();
        }

        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation = default(Quaternion), int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            var box = new Bounds(center, halfExtents * 2f);
            return Colliders(layerMask, queryTriggerInteraction).Where(c => c.bounds.Intersects(box)).ToArray();
        }

        public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return OverlapSphere(position, radius, layerMask, queryTriggerInteraction).Length > 0;
        }

        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
        {
            var key = (Math.Min(collider1.GetInstanceID(), collider2.GetInstanceID()), Math.Max(collider1.GetInstanceID(), collider2.GetInstanceID()));
            if (ignore)
            {
                _ignoredPairs.Add(key);
            }
            else
            {
                _ignoredPairs.Remove(key);
            }
        }

        public static bool GetIgnoreCollision(Collider collider1, Collider collider2)
        {
            return _ignoredPairs.Contains((Math.Min(collider1.GetInstanceID(), collider2.GetInstanceID()), Math.Max(collider1.GetInstanceID(), collider2.GetInstanceID())));
        }

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            var key = (Math.Min(layer1, layer2), Math.Max(layer1, layer2));
            if (ignore)
            {
                _ignoredLayers.Add(key);
            }
            else
            {
                _ignoredLayers.Remove(key);
            }
        }

        public static bool GetIgnoreLayerCollision(int layer1, int layer2)
        {
            return _ignoredLayers.Contains((Math.Min(layer1, layer2), Math.Max(layer1, layer2)));
        }
    }
}
