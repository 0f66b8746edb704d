// Stand-in for the Unity engine (UnityEngine): sprites, textures, meshes, materials and built-in resources, state only. Not Unity's code; only what the game's scripts call.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Sprite : Object
    {
        private Rect m_rect;
        private Vector2 m_pivot;   // normalized, (0.5, 0.5) is the centre
        private float m_pixelsPerUnit;

        internal Sprite() { }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            return new Sprite { m_rect = rect, m_pivot = pivot, m_pixelsPerUnit = pixelsPerUnit, name = texture ? texture.name : "" };
        }

        // Local bounds in world units, around the pivot (0.2 deep, as Unity gives sprites).
        public Bounds bounds
        {
            get
            {
                var size = new Vector3(m_rect.width / m_pixelsPerUnit, m_rect.height / m_pixelsPerUnit, 0.2f);
                var center = new Vector3((0.5f - m_pivot.x) * size.x, (0.5f - m_pivot.y) * size.y, 0f);
                return new Bounds(center, size);
            }
        }
    }

    public class Texture : Object
    {
        protected int m_width, m_height;
        public FilterMode filterMode = FilterMode.Bilinear;
        public int width => m_width;
        public int height => m_height;
    }

    public class Texture2D : Texture
    {
        private Color32[] m_pixels;

        public Texture2D(int width, int height)
        {
            m_width = width;
            m_height = height;
            m_pixels = new Color32[width * height];
        }

        /// <summary>
        /// The format and mip chain are ignored; pixels are always kept as a Color32 array, whereas
        /// Unity stores them in the given format.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height) { }

        public Color32[] GetPixels32()
        {
            return (Color32[])m_pixels.Clone();
        }

        public void SetPixels32(Color32[] colors)
        {
            if (colors == null || colors.Length < m_pixels.Length)
                throw new ArgumentException("Array size must be at least width*height");
            Array.Copy(colors, m_pixels, m_pixels.Length);
        }

        // Uploads to the GPU in Unity; nothing to do here.
        public void Apply() { }
    }

    public class Mesh : Object
    {
        private Vector3[] m_vertices = new Vector3[0];
        private Vector2[] m_uv = new Vector2[0];
        private int[] m_triangles = new int[0];
        private Color32[] m_colors32 = new Color32[0];

        // As in Unity, the getters and setters copy the arrays.
        public Vector3[] vertices
        {
            get => (Vector3[])m_vertices.Clone();
            set => m_vertices = (Vector3[])value.Clone();
        }
        public Vector2[] uv
        {
            get => (Vector2[])m_uv.Clone();
            set { if (CheckSize(value, "uv")) m_uv = (Vector2[])value.Clone(); }
        }
        public Color32[] colors32
        {
            get => (Color32[])m_colors32.Clone();
            set { if (CheckSize(value, "colors32")) m_colors32 = (Color32[])value.Clone(); }
        }
        public int[] triangles
        {
            get => (int[])m_triangles.Clone();
            set
            {
                foreach (int i in value)
                    if (i < 0 || i >= m_vertices.Length)
                    {
                        Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices.");
                        return;
                    }
                m_triangles = (int[])value.Clone();
            }
        }

        private bool CheckSize(Array a, string what)
        {
            if (a.Length == m_vertices.Length) return true;
            Debug.LogError("Mesh." + what + " is out of bounds. The supplied array needs to be the same size as the Mesh.vertices array.");
            return false;
        }

        public void Clear()
        {
            m_vertices = new Vector3[0];
            m_uv = new Vector2[0];
            m_triangles = new int[0];
            m_colors32 = new Color32[0];
        }
    }

    public class Material : Object
    {
        /// <summary>
        /// There is no public constructor here, unlike Unity, where a Material can be built from a
        /// shader or from another material.
        /// </summary>
        internal Material() { }
    }

    public class MaterialPropertyBlock
    {
        internal readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public void SetColor(string name, Color value) { values[name] = value; }
        public void SetTexture(string name, Texture value) { values[name] = value; }
        public void SetFloat(string name, float value) { values[name] = value; }
    }

    public static class Resources
    {
        private static readonly Dictionary<(Type, string), Object> s_builtin = new Dictionary<(Type, string), Object>();

        // One shared object per built-in path, named as the asset ("Sprites-Default.mat" -> "Sprites-Default").
        public static T GetBuiltinResource<T>(string path) where T : Object
        {
            // Any path gets an object here, made on first request and again after it is destroyed,
            // whereas Unity only loads assets that really are among its built-in resources.
            if (!s_builtin.TryGetValue((typeof(T), path), out var obj) || !obj)
            {
                obj = (T)Activator.CreateInstance(typeof(T), true);
                obj.name = System.IO.Path.GetFileNameWithoutExtension(path);
                s_builtin[(typeof(T), path)] = obj;
            }
            return (T)obj;
        }
    }
}
