// Stand-in for the Unity engine (UnityEngine): renderers, state only (nothing is drawn). Not Unity's code; only what the game's scripts call.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        // Renderer is a Component with its own enabled flag, as in Unity.
        public bool enabled = true;
        public int sortingLayerID;
        public int sortingOrder;
        public Material sharedMaterial;
        private Dictionary<string, object> m_block;

        // No geometry of its own: an empty box at the position.
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

        public void GetPropertyBlock(MaterialPropertyBlock dest)
        {
            dest.values.Clear();
            if (m_block != null)
                foreach (var kv in m_block) dest.values[kv.Key] = kv.Value;
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            m_block = properties == null ? null : new Dictionary<string, object>(properties.values);
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;

        // The sprite's box scaled by the transform (rotation ignored); an empty box at the position without a sprite.
        public override Bounds bounds
        {
            get
            {
                if (!sprite) return base.bounds;
                Vector3 scale = transform.lossyScale;
                Bounds b = sprite.bounds;
                return new Bounds(transform.position + Vector3.Scale(b.center, scale), Vector3.Scale(b.size, scale));
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class TrailRenderer : Renderer
    {
        public float time = 5f;
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
    }
}
