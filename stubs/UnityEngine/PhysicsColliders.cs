// Plain stand-in for Unity's physics (UnityEngine): colliders are spheres scaled by their transform; contacts.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public abstract class Collider : Component
    {
        internal static readonly List<Collider> all = new List<Collider>();
        static int nextId;
        [NonSerialized] internal readonly int id = ++nextId;
        protected Collider() { all.Add(this); }

        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

        internal abstract float LocalRadius { get; }
        internal abstract Vector3 LocalCenter { get; }
        internal Vector3 WorldCenter => transform.TransformPoint(LocalCenter);
        internal float WorldRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return LocalRadius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
            }
        }
        internal bool Active => enabled && gameObject != null && gameObject.activeInHierarchy;

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            return Active && Physics.CastOne(this, ray.origin, ray.direction, 0f, maxDistance, ref hitInfo);
        }
    }

    public class SphereCollider : Collider
    {
        public float radius { get; set; } = 0.5f;
        public Vector3 center { get; set; }
        internal override float LocalRadius => radius;
        internal override Vector3 LocalCenter => center;
    }

    // a capsule counts as a sphere of its radius
    public class CapsuleCollider : Collider
    {
        public float radius { get; set; } = 0.5f;
        public Vector3 center { get; set; }
        internal override float LocalRadius => radius;
        internal override Vector3 LocalCenter => center;
    }

    /// <summary>
    /// Unity's ContactPoint also names the two colliders and gives their separation, but this stub
    /// keeps only the point and the normal.
    /// </summary>
    public struct ContactPoint
    {
        internal ContactPoint(Vector3 point, Vector3 normal) { this.point = point; this.normal = normal; }
        public Vector3 point { get; }
        public Vector3 normal { get; }
    }

    // what the receiver hit: the other collider and its body; contacts[0].normal points towards the receiver
    public class Collision
    {
        internal Collision(Collider other, Vector3 relativeVelocity, ContactPoint[] contacts)
        {
            collider = other; rigidbody = other.attachedRigidbody;
            this.relativeVelocity = relativeVelocity; this.contacts = contacts;
        }
        public Collider collider { get; }
        public Rigidbody rigidbody { get; }
        public GameObject gameObject => rigidbody != null ? rigidbody.gameObject : collider.gameObject;
        public Transform transform => gameObject.transform;
        public Vector3 relativeVelocity { get; }
        public ContactPoint[] contacts { get; }
    }
}
