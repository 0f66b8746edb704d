// Stand-in for the Unity engine (UnityEngine): Rigidbody, moved by the stand-in's physics step (Physics.Simulate).
// Not Unity's code; only what the game's scripts and the scenes use.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public float mass = 1f;
        public float drag;
        public bool useGravity = true;
        public bool isKinematic;
        Vector3 m_velocity, m_force, m_impulse;     // force and impulse wait for the next physics step, as in Unity
        internal readonly List<Collider> m_colliders = new List<Collider>();   // its colliders (filled by the physics snapshot)

        public Vector3 velocity { get { return m_velocity; } set { m_velocity = value; } }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            float m = mass > 0f ? mass : 1f;
            switch (mode)
            {
                case ForceMode.Force: m_force += force / m; break;
                case ForceMode.Acceleration: m_force += force; break;
                case ForceMode.Impulse: m_impulse += force / m; break;
                default: m_impulse += force; break;
            }
        }

        protected internal override void OnComponentAdded() { Physics.s_dirty = true; }
        protected internal override void OnComponentCopied(Component original, System.Func<object, object> remap) { Physics.s_dirty = true; }

        // v += a*dt (+ impulses), drag as v *= 1 - drag*dt, then the position moves by v*dt.
        internal void Integrate(float dt)
        {
            Vector3 accel = m_force, dv = m_impulse;
            m_force = m_impulse = Vector3.zero;
            if (isKinematic) return;
            if (useGravity) accel += Physics.gravity;
            Vector3 v = (m_velocity + accel * dt + dv) * System.Math.Max(0f, 1f - drag * dt);
            m_velocity = v;
            transform.position += v * dt;
        }
    }
}
