// Stand-in for the Unity engine (UnityEngine): Collider and BoxCollider, axis-aligned boxes (rotation ignored).
// Not Unity's code; only what the game's scripts, the scenes and the tilemap stand-in use.
using System;

namespace UnityEngine
{
    public abstract class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        static int s_lastId;
        internal readonly int m_id = ++s_lastId;
        internal Vector3 m_min, m_max;     // world box, refreshed by the physics step and queries
        internal Rigidbody m_body;         // the body it moves with (as of the last snapshot)
        internal int m_stamp, m_query;

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody rb = t.GetComponent<Rigidbody>();
                    if (rb) return rb;
                }
                return null;
            }
        }

        internal abstract void UpdateBox();

        internal bool Live { get { return !m_destroyed && enabled && m_gameObject.activeInHierarchy; } }

        protected internal override void OnComponentAdded() { Physics.s_dirty = true; }
        protected internal override void OnComponentCopied(Component original, Func<object, object> remap) { Physics.s_dirty = true; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
        public Vector3 center;

        internal override void UpdateBox()
        {
            Vector3 c = transform.TransformPoint(center), s = transform.lossyScale;
            Vector3 h = new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), Math.Abs(size.z * s.z)) * 0.5f;
            m_min = c - h;
            m_max = c + h;
        }
    }
}
