// Stand-in for the Unity engine's physics (UnityEngine): Rigidbody integrates velocity and forces under gravity,
// colliders have world bounds, trigger colliders send OnTriggerEnter/Stay/Exit, a character controller's move
// reports the solid colliders it ends up touching; nothing else collides.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityStandardAssets.Vehicles.Car;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity physics in a simple form. Each fixed step, Physics.Step gathers the
    /// rigidbodies of active scene objects and lets each enabled CarController drive its body. It
    /// then integrates velocity, gravity and drag, and compares axis-aligned world bounds to send
    /// trigger enter, stay and exit messages through Messages. Forces build up in each Rigidbody
    /// until the next Integrate. The car picked during the step, with a Player tag preferred, is
    /// what a wheel with no body of its own reads for being grounded.
    /// </summary>
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32,
        FreezeRotationZ = 64, FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
    }

    public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

    public class Rigidbody : Component
    {
        private Vector3 velocityValue;
        private Vector3 angularVelocityValue;
        private Vector3 pendingVelocity;
        private Vector3 pendingAngular;
        private bool sleeping;
        internal float? floor;

        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public float maxAngularVelocity { get; set; } = 7f;
        public RigidbodyConstraints constraints { get; set; }
        public Vector3 centerOfMass { get; set; }
        public Vector3 worldCenterOfMass { get { return transform.TransformPoint(centerOfMass); } }

        public Vector3 velocity { get { return velocityValue; } set { velocityValue = value; sleeping = false; } }

        public Vector3 position { get { return transform.position; } set { transform.position = value; } }

        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

        public void Sleep()
        {
            sleeping = true;
            velocityValue = angularVelocityValue = pendingVelocity = pendingAngular = Vector3.zero;
        }

        private float Mass { get { return Mathf.Max(mass, 1e-7f); } }

        private static Vector3 Change(Vector3 amount, ForceMode mode, float inertia)
        {
            switch (mode)
            {
                case ForceMode.Force: return amount * (Time.fixedDeltaTime / inertia);
                case ForceMode.Acceleration: return amount * Time.fixedDeltaTime;
                case ForceMode.Impulse: return amount / inertia;
                default: return amount;
            }
        }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            pendingVelocity += Change(force, mode, Mass);
            sleeping = false;
        }

        public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force) { AddForce(new Vector3(x, y, z), mode); }

        public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force) { AddForce(transform.rotation * force, mode); }

        public void AddRelativeForce(float x, float y, float z, ForceMode mode = ForceMode.Force) { AddRelativeForce(new Vector3(x, y, z), mode); }

        // The inertia is taken as the mass: no inertia tensor from the shapes here.
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            pendingAngular += Change(torque, mode, Mass);
            sleeping = false;
        }

        public void AddTorque(float x, float y, float z, ForceMode mode = ForceMode.Force) { AddTorque(new Vector3(x, y, z), mode); }

        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
        {
            Vector3 from = explosionPosition - Vector3.up * upwardsModifier;
            Vector3 direction = worldCenterOfMass - from;
            float distance = direction.magnitude;
            if (explosionRadius > 0f && distance > explosionRadius)
                return;
            float falloff = explosionRadius > 0f ? 1f - distance / explosionRadius : 1f;
            AddForce((distance > 0f ? direction / distance : Vector3.up) * (explosionForce * falloff), mode);
        }

        internal void Integrate(float dt)
        {
            if (isKinematic)
            {
                pendingVelocity = pendingAngular = Vector3.zero;
                return;
            }
            if (sleeping)
                return;
            Vector3 v = velocityValue + pendingVelocity;
            Vector3 w = angularVelocityValue + pendingAngular;
            pendingVelocity = pendingAngular = Vector3.zero;
            if (useGravity)
                v += Physics.gravity * dt;
            v *= Mathf.Clamp01(1f - drag * dt);
            w = Vector3.ClampMagnitude(w * Mathf.Clamp01(1f - angularDrag * dt), maxAngularVelocity);
            RigidbodyConstraints c = constraints;
            v = new Vector3((c & RigidbodyConstraints.FreezePositionX) != 0 ? 0f : v.x, (c & RigidbodyConstraints.FreezePositionY) != 0 ? 0f : v.y,
                (c & RigidbodyConstraints.FreezePositionZ) != 0 ? 0f : v.z);
            w = new Vector3((c & RigidbodyConstraints.FreezeRotationX) != 0 ? 0f : w.x, (c & RigidbodyConstraints.FreezeRotationY) != 0 ? 0f : w.y,
                (c & RigidbodyConstraints.FreezeRotationZ) != 0 ? 0f : w.z);
            Vector3 p = transform.position + v * dt;
            if (floor.HasValue && p.y <= floor.Value)
            {
                // A driven car stays on the height it started at: the ground that is not here holds it.
                p.y = floor.Value;
                v.y = Mathf.Max(v.y, 0f);
                w = Vector3.zero;
            }
            velocityValue = v;
            angularVelocityValue = w;
            transform.position = p;
            if (w.sqrMagnitude > 0f)
                transform.rotation = Quaternion.AngleAxis(w.magnitude * dt * Mathf.Rad2Deg, w.normalized) * transform.rotation;
        }

        internal bool OnFloor { get { return !floor.HasValue || transform.position.y <= floor.Value + 0.05f; } }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public Rigidbody attachedRigidbody { get { return gameObject.GetComponentInParent<Rigidbody>(); } }
        public Bounds bounds { get { return WorldBounds(); } }

        internal virtual Bounds WorldBounds() { return new Bounds(transform.position, Vector3.zero); }

        // Position and lossy scale of the transform; its rotation is ignored.
        internal Bounds Box(Vector3 center, Vector3 size)
        {
            Vector3 s = transform.lossyScale;
            Vector3 scaled = Vector3.Scale(size, s);
            return new Bounds(transform.position + Vector3.Scale(center, s), new Vector3(Mathf.Abs(scaled.x), Mathf.Abs(scaled.y), Mathf.Abs(scaled.z)));
        }

        internal Bounds Ball(Vector3 center, float radius)
        {
            Vector3 s = transform.lossyScale;
            float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z));
            return new Bounds(transform.position + Vector3.Scale(center, s), Vector3.one * (2f * r));
        }

        internal Bounds Capsule(Vector3 center, float radius, float height, int direction)
        {
            Vector3 size = Vector3.one * (2f * radius);
            size[direction] = Mathf.Max(height, 2f * radius);
            return Box(center, size);
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal override Bounds WorldBounds() { return Box(center, size); }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }

        internal override Bounds WorldBounds()
        {
            if (sharedMesh == null || sharedMesh.bounds.size == Vector3.zero)
                return Box(Vector3.zero, Vector3.one);
            return Box(sharedMesh.bounds.center, sharedMesh.bounds.size);
        }
    }

    public class CharacterController : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        /// <summary>
        /// Always false here, while Unity's isGrounded is true when the last Move touched something
        /// below.
        /// </summary>
        public bool isGrounded { get { return false; } }
        public Vector3 velocity { get; private set; }

        // Nothing stops the move here: it is made whole; the solid colliders it then touches get reported
        // to the controller's scripts (OnControllerColliderHit).
        public CollisionFlags Move(Vector3 motion)
        {
            transform.position += motion;
            velocity = Time.deltaTime > 0f ? motion / Time.deltaTime : Vector3.zero;
            Bounds mine = WorldBounds();
            foreach (Collider other in Physics.SceneColliders().Where(c => !c.isTrigger && c.gameObject != gameObject && c.WorldBounds().Intersects(mine)))
            {
                // point and normal are never set, so they stay zero vectors, unlike the contact
                // point and surface normal Unity reports.
                var hit = new ControllerColliderHit { controller = this, collider = other, moveDirection = motion.normalized, moveLength = motion.magnitude };
                foreach (MonoBehaviour behaviour in gameObject.components.OfType<MonoBehaviour>().Where(b => !b.destroyed).ToList())
                    Messages.Call(behaviour, "OnControllerColliderHit", hit);
            }
            // Always None here, while Unity returns the Sides, Above or Below flags the move
            // collided on.
            return CollisionFlags.None;
        }

        internal override Bounds WorldBounds() { return Capsule(center, radius, height, 1); }
    }

    public class ControllerColliderHit
    {
        public CharacterController controller { get; internal set; }
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public Vector3 moveDirection { get; internal set; }
        public float moveLength { get; internal set; }
        public GameObject gameObject { get { return collider.gameObject; } }
        public Transform transform { get { return collider.transform; } }
        public Rigidbody rigidbody { get { return collider.attachedRigidbody; } }
    }

    public struct WheelFrictionCurve
    {
        public float extremumSlip { get; set; }
        public float extremumValue { get; set; }
        public float asymptoteSlip { get; set; }
        public float asymptoteValue { get; set; }
        public float stiffness { get; set; }
    }

    public class WheelCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float mass { get; set; } = 20f;
        public WheelFrictionCurve forwardFriction { get; set; } = new WheelFrictionCurve { extremumSlip = 0.4f, extremumValue = 1f, asymptoteSlip = 0.8f, asymptoteValue = 0.5f, stiffness = 1f };
        public WheelFrictionCurve sidewaysFriction { get; set; } = new WheelFrictionCurve { extremumSlip = 0.2f, extremumValue = 1f, asymptoteSlip = 0.5f, asymptoteValue = 0.75f, stiffness = 1f };
        public float motorTorque { get; set; }
        public float brakeTorque { get; set; }
        public float steerAngle { get; set; }

        // The car this wheel carries; a scene's wheel that no car holds (a placeholder) goes with the player's car.
        private Rigidbody Car { get { return attachedRigidbody ?? Physics.MainCar; } }

        /// <summary>
        /// This is not a downward cast as in Unity. It is true when there is no car body at all,
        /// and otherwise while that body has no floor or sits within 0.05 of its floor height.
        /// </summary>
        public bool isGrounded { get { Rigidbody body = Car; return body == null || body.OnFloor; } }

        internal override Bounds WorldBounds() { return Ball(center, radius); }
    }

    public class Joint : Component
    {
    }

    public class ConfigurableJoint : Joint { }

    public static class Physics
    {
        private static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        private static BoxCollider ground;

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        // The rigidbody of the player's car, found at each step.
        internal static Rigidbody MainCar { get; private set; }

        // What a grounded wheel stands on: an object of no scene, as the track's ground is not here.
        internal static Collider Ground
        {
            get
            {
                if (ground == null)
                {
                    var go = new GameObject("Ground", true);
                    ground = (BoxCollider)go.AddComponentInternal(typeof(BoxCollider));
                    ground.size = new Vector3(100000f, 1f, 100000f);
                }
                return ground;
            }
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = -1)
        {
            // Each collider is tested by its axis-aligned world box, not its true shape, so a
            // rotated box or a sphere can be reported where Unity finds no overlap.
            return SceneColliders().Where(c => InMask(c, layerMask) && Meets(c.WorldBounds(), position, radius)).ToArray();
        }

        private static bool InMask(Collider c, int layerMask) { return ((1 << (c.gameObject.layer & 31)) & layerMask) != 0; }

        private static bool Meets(Bounds b, Vector3 center, float radius)
        {
            Vector3 lo = b.min, hi = b.max;
            var closest = new Vector3(Mathf.Clamp(center.x, lo.x, hi.x), Mathf.Clamp(center.y, lo.y, hi.y), Mathf.Clamp(center.z, lo.z, hi.z));
            return (closest - center).sqrMagnitude <= radius * radius;
        }

        private static bool Live(Collider c) { return c && c.enabled && c.gameObject.activeInHierarchy; }

        internal static List<Collider> SceneColliders()
        {
            return World.Objects.Where(g => !g.destroyed && g.IsInScene && g.activeInHierarchy)
                .SelectMany(g => g.components.OfType<Collider>()).Where(c => !c.destroyed && c.enabled).ToList();
        }

        /// <summary>One fixed step: cars drive, bodies move, then the trigger messages.</summary>
        internal static void Step(float dt)
        {
            var bodies = new List<Rigidbody>();
            foreach (GameObject go in World.Objects.Where(g => !g.destroyed && g.IsInScene && g.activeInHierarchy))
                bodies.AddRange(go.components.OfType<Rigidbody>().Where(b => !b.destroyed));
            List<Collider> colliders = SceneColliders();
            var attached = colliders.ToDictionary(c => c, c => c.attachedRigidbody);
            Rigidbody mainCar = null;
            foreach (Rigidbody body in bodies)
            {
                if (body.gameObject.isPlaceholder && body.GetComponentsInChildren<Collider>(true).Length == 0)
                {
                    // The prefab that a placeholder stands for would have given its body a collider.
                    var box = (BoxCollider)body.gameObject.AddComponentInternal(typeof(BoxCollider));
                    colliders.Add(box);
                    attached[box] = body;
                }
                foreach (CarController car in body.gameObject.GetComponents<CarController>())
                {
                    if (!car.isActiveAndEnabled)
                        continue;
                    if (mainCar == null || body.CompareTag("Player") && !mainCar.CompareTag("Player"))
                        mainCar = body;
                    if (!body.isKinematic)
                        car.Drive(body, dt);
                }
                body.Integrate(dt);
            }
            MainCar = mainCar;
            Triggers(colliders, attached);
        }

        private static void Triggers(List<Collider> colliders, Dictionary<Collider, Rigidbody> attached)
        {
            var bounds = colliders.ToDictionary(c => c, c => c.WorldBounds());
            var now = new HashSet<(Collider, Collider)>();
            foreach (Collider a in colliders.Where(c => attached[c] != null))
            {
                foreach (Collider b in colliders)
                {
                    Rigidbody other = attached[b];
                    if (a == b || other == attached[a] || !a.isTrigger && !b.isTrigger || a.gameObject == b.gameObject)
                        continue;
                    if (other != null && b.GetInstanceID() < a.GetInstanceID())
                        continue;
                    if (bounds[a].Intersects(bounds[b]))
                        now.Add((a, b));
                }
            }
            var previous = touching.ToList();
            touching.Clear();
            touching.UnionWith(now);
            foreach (var pair in previous.Where(p => !now.Contains(p) && !now.Contains((p.Item2, p.Item1))))
            {
                if (Live(pair.Item1) && Live(pair.Item2))
                    Notify(pair.Item1, pair.Item2, "OnTriggerExit");
            }
            var before = new HashSet<(Collider, Collider)>(previous);
            foreach (var pair in now)
                Notify(pair.Item1, pair.Item2, before.Contains(pair) || before.Contains((pair.Item2, pair.Item1)) ? "OnTriggerStay" : "OnTriggerEnter");
        }

        private static void Notify(Collider a, Collider b, string message)
        {
            Deliver(a, b, message);
            Deliver(b, a, message);
        }

        // To the collider's object and, when the body is elsewhere in the hierarchy, to the body's object too.
        private static void Deliver(Collider self, Collider other, string message)
        {
            if (!Live(self) || !Live(other))
                return;
            Send(self.gameObject, other, message);
            Rigidbody body = self.attachedRigidbody;
            if (body != null && body.gameObject != self.gameObject)
                Send(body.gameObject, other, message);
        }

        private static void Send(GameObject go, Collider other, string message)
        {
            foreach (MonoBehaviour behaviour in go.components.OfType<MonoBehaviour>().ToList())
            {
                if (!behaviour.destroyed && Messages.Has(behaviour, message))
                    Messages.Call(behaviour, message, other);
            }
        }
    }
}
