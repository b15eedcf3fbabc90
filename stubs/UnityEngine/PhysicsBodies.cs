// Plain stand-in for Unity's physics (UnityEngine): rigid bodies, integrated by Physics.Simulate. Not PhysX.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Rigidbody collects forces and torques as accelerations and velocity changes, and
    /// Physics.Simulate applies them once per step through Integrate.
    /// </summary>
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    public class Rigidbody : Component
    {
        internal static readonly List<Rigidbody> all = new List<Rigidbody>();
        public Rigidbody() { all.Add(this); }

        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public float maxAngularVelocity { get; set; } = 7f;
        public Vector3 centerOfMass { get; set; }
        [field: NonSerialized] public Vector3 velocity { get; set; }
        [field: NonSerialized] public Vector3 angularVelocity { get; set; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }

        // accumulated until the next step: accelerations (per second) and instant velocity changes
        [NonSerialized] Vector3 acc, dv, angAcc, dw;
        [NonSerialized] Quaternion? moveRot;

        internal float InvMass => 1f / Mathf.Max(mass, 1e-7f);

        // solid sphere inertia from the collider on this object (Unity derives it from the colliders), else 1
        float Inertia()
        {
            var c = GetComponent<Collider>();
            float r = c != null ? c.WorldRadius : 0f;
            return r > 0f ? Mathf.Max(0.4f * Mathf.Max(mass, 1e-7f) * r * r, 1e-7f) : 1f;
        }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            switch (mode)
            {
                case ForceMode.Force: acc += force * InvMass; break;
                case ForceMode.Acceleration: acc += force; break;
                case ForceMode.Impulse: dv += force * InvMass; break;
                default: dv += force; break;
            }
        }
        public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force) => AddForce(transform.TransformDirection(force), mode);
        public void AddRelativeForce(float x, float y, float z, ForceMode mode = ForceMode.Force) => AddRelativeForce(new Vector3(x, y, z), mode);

        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            switch (mode)
            {
                case ForceMode.Force: angAcc += torque / Inertia(); break;
                case ForceMode.Acceleration: angAcc += torque; break;
                case ForceMode.Impulse: dw += torque / Inertia(); break;
                default: dw += torque; break;
            }
        }
        public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force) => AddTorque(transform.TransformDirection(torque), mode);
        public void AddRelativeTorque(float x, float y, float z, ForceMode mode = ForceMode.Force) => AddRelativeTorque(new Vector3(x, y, z), mode);

        // Unity: pushes away from the explosion, falling off linearly to zero at the radius (radius 0: no falloff)
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
        {
            Vector3 com = transform.TransformPoint(centerOfMass);
            float dist = (com - explosionPosition).magnitude;
            if (explosionRadius > 0f && dist > explosionRadius) return;
            explosionPosition.y -= upwardsModifier;
            Vector3 dir = com - explosionPosition;
            if (dir.sqrMagnitude < 1e-12f) return;
            float falloff = explosionRadius > 0f ? 1f - dist / explosionRadius : 1f;
            AddForce(dir.normalized * (explosionForce * falloff), mode);
        }

        public void MoveRotation(Quaternion rot) => moveRot = rot;

        /// <summary>
        /// Unlike Unity, which adds gravity to a rigidbody by default, no gravity is applied here,
        /// so a body speeds up only from the forces and torques added to it.
        /// </summary>
        internal void Integrate(float dt)
        {
            Transform t = transform;
            if (moveRot.HasValue) { t.rotation = moveRot.Value; moveRot = null; }
            Vector3 v = (velocity + acc * dt + dv) * (1f / (1f + drag * dt));
            Vector3 w = (angularVelocity + angAcc * dt + dw) * (1f / (1f + angularDrag * dt));
            acc = dv = angAcc = dw = Vector3.zero;
            float ws = w.magnitude;
            if (ws > maxAngularVelocity) { w *= maxAngularVelocity / ws; ws = maxAngularVelocity; }
            velocity = v; angularVelocity = w;
            if (v.sqrMagnitude > 0f) t.position += v * dt;
            if (ws > 1e-9f)
            {
                Quaternion q = Quaternion.AngleAxis(ws * dt * Mathf.Rad2Deg, w / ws) * t.rotation;
                float n = Mathf.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
                t.rotation = new Quaternion(q.x / n, q.y / n, q.z / n, q.w / n);
            }
        }
    }
}
