// Stand-in for the Ultimate Isometric Toolkit's physics (IsoRigidbody, IsoCollider, IsoPhysics, ...) and the few
// UnityEngine physics types they use: axis-aligned boxes in iso space, no gravity, no collision response.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Assets.UltimateIsometricToolkit.Scripts.Core;
using UltimateIsometricToolkit.physics;
using UnityEngine;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        Acceleration = 5,
        Impulse = 1,
        VelocityChange = 2,
    }

    public enum QueryTriggerInteraction
    {
        UseGlobal = 0,
        Ignore = 1,
        Collide = 2,
    }

    /// <summary>
    /// Added by IsoRigidbody at its first physics step; its state is the IsoRigidbody's.
    /// </summary>
    public class Rigidbody : Component
    {
        private IsoRigidbody Body
        {
            get { return GetComponent<IsoRigidbody>(); }
        }

        public Vector3 velocity
        {
            get { return Body.Velocity; }
            set { Body.Velocity = value; }
        }

        public bool isKinematic
        {
            get { return Body.IsKinematic; }
            set { Body.IsKinematic = value; }
        }

        public float mass
        {
            get { return Body.Mass; }
            set { Body.Mass = value; }
        }
    }
}

namespace UltimateIsometricToolkit.physics
{
    [RequireComponent(typeof(IsoTransform))]
    public class IsoRigidbody : MonoBehaviour
    {
        private Vector3 _velocity;
        private Vector3 _force;
        private bool _isKinematic;
        private float _mass = 1f;

        public Vector3 Velocity
        {
            get { return _velocity; }
            set { _velocity = value; }
        }

        public bool IsKinematic
        {
            get { return _isKinematic; }
            set { _isKinematic = value; }
        }

        public float Mass
        {
            get { return _mass; }
            set { _mass = value; }
        }

        /// <summary>
        /// The setter ignores its value and the getter is always false, so gravity can never be
        /// turned on, unlike Unity's Rigidbody, which keeps its useGravity setting.
        /// </summary>
        public bool useGravity
        {
            get { return false; }
            set { }
        }

        /// <summary>
        /// Null until the first physics step after the component was added.
        /// </summary>
        public Rigidbody Rigidbody
        {
            get { return GetComponent<Rigidbody>(); }
        }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (_isKinematic)
            {
                return;
            }
            switch (mode)
            {
                case ForceMode.Force:
                    _force += force / _mass;
                    break;
                case ForceMode.Acceleration:
                    _force += force;
                    break;
                case ForceMode.Impulse:
                    _velocity += force / _mass;
                    break;
                case ForceMode.VelocityChange:
                    _velocity += force;
                    break;
            }
        }

        internal void Step(float dt)
        {
            if (GetComponent<Rigidbody>() == null)
            {
                gameObject.AddComponent<Rigidbody>();
            }
            if (_isKinematic)
            {
                _force = Vector3.zero;
                return;
            }
            _velocity += _force * dt;
            _force = Vector3.zero;
            var iso = GetComponent<IsoTransform>();
            if (iso != null && _velocity != Vector3.zero)
            {
                iso.Position += _velocity * dt;
            }
        }
    }

    /// <summary>
    /// An axis-aligned box in iso space centred on the IsoTransform's Position. Its Size is the IsoTransform's
    /// until set.
    /// </summary>
    public abstract class IsoCollider : MonoBehaviour
    {
        private Vector3 _size;
        private bool _sizeSet;
        private bool _isTrigger;

        public Vector3 Size
        {
            get
            {
                if (_sizeSet)
                {
                    return _size;
                }
                var iso = IsoTransform;
                return iso != null ? iso.Size : Vector3.one;
            }
            set
            {
                _size = value;
                _sizeSet = true;
            }
        }

        public bool IsTrigger
        {
            get { return _isTrigger; }
            set { _isTrigger = value; }
        }

        /// <summary>
        /// The IsoTransform on this object or, for a collider on a child, on the nearest parent.
        /// </summary>
        public IsoTransform IsoTransform
        {
            get { return GetComponentInParent<IsoTransform>(); }
        }

        internal bool Live
        {
            get { return this != null && enabled && gameObject.activeInHierarchy && IsoTransform != null; }
        }

        internal Vector3 Min
        {
            get { return IsoTransform.Position - Size / 2f; }
        }

        internal Vector3 Max
        {
            get { return IsoTransform.Position + Size / 2f; }
        }
    }

    public class IsoBoxCollider : IsoCollider
    {
    }

    /// <summary>
    /// Treated as its bounding box.
    /// </summary>
    public class IsoCapsuleCollider : IsoCollider
    {
    }

    public class IsoCollision
    {
        public IsoCollision(IsoCollider other)
        {
            collider = other;
            isoTransform = other.IsoTransform;
            gameObject = other.gameObject;
        }

        public IsoCollider collider { get; private set; }

        public IsoTransform isoTransform { get; private set; }

        public GameObject gameObject { get; private set; }
    }
}

namespace Assets.UltimateIsometricToolkit.Scripts.physics
{
    public struct IsoRaycastHit
    {
        public IsoRaycastHit(IsoCollider collider)
        {
            Collider = collider;
            IsoTransform = collider.IsoTransform;
        }

        public IsoCollider Collider { get; private set; }

        public IsoTransform IsoTransform { get; private set; }
    }

    public static class IsoPhysics
    {
        /// <summary>
        /// Pairs of colliders that overlapped at the last step (for Enter versus Stay).
        /// </summary>
        private static HashSet<Pair> _touching = new HashSet<Pair>();

        public static IsoRaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance, int layerMask,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            var hits = new List<IsoRaycastHit>();
            foreach (var collider in LiveColliders())
            {
                // UseGlobal is handled like Collide here, so triggers are hit; in Unity, UseGlobal
                // follows Physics.queriesHitTriggers.
                if ((layerMask & (1 << collider.gameObject.layer)) == 0
                    || (collider.IsTrigger && queryTriggerInteraction == QueryTriggerInteraction.Ignore))
                {
                    continue;
                }
                if (SweepHits(origin, direction.normalized, maxDistance, radius, collider.Min, collider.Max))
                {
                    hits.Add(new IsoRaycastHit(collider));
                }
            }
            return hits.ToArray();
        }

        public static IsoRaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            // With a radius of zero, the sweep also hits colliders that contain the ray's origin,
            // which Unity's raycasts do not detect.
            return SphereCastAll(ray.origin, 0f, ray.direction, maxDistance, layerMask, queryTriggerInteraction);
        }

        /// <summary>
        /// Moves the rigidbodies, then sends the trigger and collision messages of every overlapping pair.
        /// </summary>
        internal static void StandInStep(float dt)
        {
            // Nothing moves or collides unless StandInStep is called, whereas Unity steps its
            // physics itself at each fixed update.
            foreach (var body in Object.FindObjectsOfType<IsoRigidbody>())
            {
                if (body.enabled && body.gameObject.activeInHierarchy)
                {
                    body.Step(dt);
                }
            }

            var boxes = new List<Box>();
            foreach (var collider in LiveColliders())
            {
                boxes.Add(new Box(collider));
            }
            var touching = new HashSet<Pair>();
            var entered = new List<Pair>();
            // Every pair of live colliders is tested, with or without a rigidbody, while Unity
            // sends trigger and collision messages only when at least one of the two has a
            // rigidbody.
            for (int i = 0; i < boxes.Count; i++)
            {
                for (int j = i + 1; j < boxes.Count; j++)
                {
                    if (boxes[i].Overlaps(boxes[j]))
                    {
                        var pair = new Pair(boxes[i].Collider, boxes[j].Collider);
                        touching.Add(pair);
                        entered.Add(pair);
                    }
                }
            }
            var before = _touching;
            _touching = touching;
            // Only pairs that overlap now get messages: nothing is sent when a pair separates, and
            // two solid colliders get no Stay message, unlike Unity, which sends Exit messages and
            // OnCollisionStay.
            foreach (var pair in entered)
            {
                if (pair.A == null || pair.B == null)
                {
                    continue;
                }
                bool enter = !before.Contains(pair);
                if (pair.A.IsTrigger || pair.B.IsTrigger)
                {
                    string message = enter ? "OnIsoTriggerEnter" : "OnIsoTriggerStay";
                    Send(pair.A, message, pair.B);
                    Send(pair.B, message, pair.A);
                }
                else if (enter)
                {
                    Send(pair.A, "OnIsoCollisionEnter", new IsoCollision(pair.B));
                    Send(pair.B, "OnIsoCollisionEnter", new IsoCollision(pair.A));
                }
            }
        }

        internal static void StandInReset()
        {
            _touching = new HashSet<Pair>();
            SortingStrategy.StandInReset();
        }

        private static List<IsoCollider> LiveColliders()
        {
            var colliders = new List<IsoCollider>();
            foreach (var collider in Object.FindObjectsOfType<IsoCollider>())
            {
                if (collider.Live)
                {
                    colliders.Add(collider);
                }
            }
            return colliders;
        }

        /// <summary>
        /// Sends to the collider's object and, as Unity does, to its rigidbody's object when that is a parent.
        /// </summary>
        private static void Send(IsoCollider receiver, string message, object argument)
        {
            receiver.gameObject.SendMessage(message, argument, SendMessageOptions.DontRequireReceiver);
            var body = receiver.GetComponentInParent<IsoRigidbody>();
            if (body != null && body.gameObject != receiver.gameObject)
            {
                body.gameObject.SendMessage(message, argument, SendMessageOptions.DontRequireReceiver);
            }
        }

        /// <summary>
        /// Whether a sphere of the radius, moved from origin along the unit direction for the distance, meets the
        /// box: a slab test against the box grown by the radius gives the candidate stretch, and a search along
        /// that stretch for the least distance to the box (convex in the travel) settles the rounded corners.
        /// </summary>
        private static bool SweepHits(Vector3 origin, Vector3 direction, float distance, float radius, Vector3 min, Vector3 max)
        {
            float tMin = 0f;
            float tMax = direction == Vector3.zero ? 0f : distance;
            for (int axis = 0; axis < 3; axis++)
            {
                float o = Axis(origin, axis), d = Axis(direction, axis);
                float lo = Axis(min, axis) - radius, hi = Axis(max, axis) + radius;
                if (Mathf.Abs(d) < 1e-6f)
                {
                    if (o < lo || o > hi)
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (lo - o) / d, t2 = (hi - o) / d;
                tMin = Mathf.Max(tMin, Mathf.Min(t1, t2));
                tMax = Mathf.Min(tMax, Mathf.Max(t1, t2));
                if (tMin > tMax)
                {
                    return false;
                }
            }
            if (radius <= 0f)
            {
                return true;
            }
            for (int i = 0; i < 60; i++)
            {
                float m1 = tMin + (tMax - tMin) / 3f, m2 = tMax - (tMax - tMin) / 3f;
                if (SqrDistance(origin + direction * m1, min, max) < SqrDistance(origin + direction * m2, min, max))
                {
                    tMax = m2;
                }
                else
                {
                    tMin = m1;
                }
            }
            return SqrDistance(origin + direction * tMin, min, max) <= radius * radius + 1e-5f;
        }

        private static float SqrDistance(Vector3 point, Vector3 min, Vector3 max)
        {
            float sum = 0f;
            for (int axis = 0; axis < 3; axis++)
            {
                float v = Axis(point, axis), lo = Axis(min, axis), hi = Axis(max, axis);
                float excess = v < lo ? lo - v : v > hi ? v - hi : 0f;
                sum += excess * excess;
            }
            return sum;
        }

        private static float Axis(Vector3 v, int axis)
        {
            return axis == 0 ? v.x : axis == 1 ? v.y : v.z;
        }

        /// <summary>
        /// A collider's box in iso space for one step.
        /// </summary>
        private struct Box
        {
            public readonly IsoCollider Collider;
            public readonly Vector3 Min;
            public readonly Vector3 Max;
            public readonly IsoRigidbody Body;

            public Box(IsoCollider collider)
            {
                Collider = collider;
                Min = collider.Min;
                Max = collider.Max;
                Body = collider.GetComponentInParent<IsoRigidbody>();
            }

            /// <summary>
            /// Boxes that only touch (such as neighbouring tiles) do not overlap; colliders of one body never meet.
            /// </summary>
            public bool Overlaps(Box other)
            {
                const float Epsilon = 1e-4f;
                return Min.x < other.Max.x - Epsilon && other.Min.x < Max.x - Epsilon
                    && Min.y < other.Max.y - Epsilon && other.Min.y < Max.y - Epsilon
                    && Min.z < other.Max.z - Epsilon && other.Min.z < Max.z - Epsilon
                    && (Body == null || Body != other.Body);
            }
        }

        /// <summary>
        /// An unordered pair of colliders, compared by reference.
        /// </summary>
        private struct Pair : System.IEquatable<Pair>
        {
            public readonly IsoCollider A;
            public readonly IsoCollider B;

            public Pair(IsoCollider a, IsoCollider b)
            {
                A = a;
                B = b;
            }

            public bool Equals(Pair other)
            {
                return (ReferenceEquals(A, other.A) && ReferenceEquals(B, other.B))
                    || (ReferenceEquals(A, other.B) && ReferenceEquals(B, other.A));
            }

            public override bool Equals(object obj)
            {
                return obj is Pair && Equals((Pair)obj);
            }

            public override int GetHashCode()
            {
                return RuntimeHelpers.GetHashCode(A) ^ RuntimeHelpers.GetHashCode(B);
            }
        }
    }
}
