// Stand-in for Unity's Rigidbody: body state kept; forces change velocity at once, nothing is integrated.
using System;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        private float bodyMass = 1f;

        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public float maxAngularVelocity { get; set; } = 7f;
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }

        public float mass
        {
            get { return bodyMass; }
            set { bodyMass = Math.Max(value, 1E-07f); }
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

        public void MovePosition(Vector3 position)
        {
            transform.position = position;
        }

        public void MoveRotation(Quaternion rot)
        {
            transform.rotation = rot;
        }

        private Vector3 VelocityChange(Vector3 amount, ForceMode mode)
        {
            switch (mode)
            {
                case ForceMode.Force: return amount * (Time.fixedDeltaTime / bodyMass);
                case ForceMode.Acceleration: return amount * Time.fixedDeltaTime;
                case ForceMode.Impulse: return amount / bodyMass;
                default: return amount;
            }
        }

        /// <summary>
        /// Velocity changes at once in this stub, while Unity stores the force and applies it in
        /// the next physics step.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (!isKinematic)
                velocity += VelocityChange(force, mode);
        }

        /// <summary>
        /// Torque goes straight into angular velocity with no inertia tensor, unlike Unity, which
        /// scales torque by the body's inertia.
        /// </summary>
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic)
                return;
            angularVelocity = Vector3.ClampMagnitude(angularVelocity + VelocityChange(torque, mode), maxAngularVelocity);
        }

        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
        {
            Vector3 center = position;
            Vector3 from = explosionPosition - Vector3.up * upwardsModifier;
            Vector3 dir = center - from;
            float dist = Vector3.Distance(center, explosionPosition);
            float scale = 1f;
            if (explosionRadius > 0f)
            {
                if (dist > explosionRadius)
                    return;
                scale = 1f - dist / explosionRadius;
            }
            AddForce(dir.normalized * (explosionForce * scale), mode);
        }
    }
}
