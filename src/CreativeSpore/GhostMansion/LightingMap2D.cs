/*
 * Renders a grid of coloured light over the scene as a mesh with one quad per cell. Each cell is
 * darkened through vertex alpha, and that darkness is lifted where lights reach. BuildMesh lays
 * out the quads and sizes the colour buffers. UpdateLights then restores the baked base colours,
 * floods each active light outward in four mirrored quadrants, patches the light's centre row and
 * column, and writes the colours to the mesh. In the editor this runs from Update and shows the
 * raw result; in play mode it runs from FixedUpdate and the shown colours ease toward the new
 * ones.
 */
using CreativeSpore.SuperTilemapEditor;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CreativeSpore.GhostMansion
{

    [RequireComponent(typeof(MeshRenderer)), RequireComponent(typeof(MeshFilter))]
    [ExecuteInEditMode]
    public class LightingMap2D : MonoBehaviour
    {
        /// <summary>
        /// Searches the scene again whenever nothing is cached or the cached component was
        /// destroyed, since Unity's == null is also true for destroyed objects.
        /// </summary>
        public static LightingMap2D Instance
        {
            get
            {
                if (s_instance == null) s_instance = FindObjectOfType<LightingMap2D>();
                return s_instance;
            }
        }
        private static LightingMap2D s_instance;

        /// <summary>
        /// Grid cell coordinates. Being a struct, a dequeued copy is independent, so
        /// CalculateQuadrant can negate it without changing what is still queued.
        /// </summary>
        struct Point
        {
            public int x;
            public int y;

            public Point(int x, int y) { this.x = x; this.y = y; }

            public static Point Zero = new Point(0, 0);

            public override string ToString() { return "(" + x + "," + y + ")"; }
        }
        /// <summary>
        /// Settings of one light. position is the light's cell, refreshed from transform in
        /// UpdateLights for tracked lights and fixed for baked ones. value is the brightness at
        /// that cell, with 255 fully lit. Each step away costs straightDispersion, or
        /// wallDispersion instead when leaving a wall cell, and a diagonal step also costs
        /// diagonalDispersion. With these defaults a neighbour gets 223 and a diagonal neighbour
        /// 207.
        /// </summary>
        [System.Serializable]
        class Light2D
        {
            public Transform transform;
            public Point position = Point.Zero;
            public Color32 color32 = Color.white;
            public int radius = 10;
            public byte value = 255;
            public int wallDispersion = 192;
            public int straightDispersion = 32;
            public int diagonalDispersion = 16;
        }

        /// <summary>
        /// Used both for the quad size in BuildMesh and to map a light's position to a cell, which
        /// keeps the mesh and the lighting aligned.
        /// </summary>
        public Vector2 CellSize = new Vector2(0.24f, 0.24f);
        /// <summary>
        /// Changing the grid size needs BuildMesh again, because every colour buffer and the wall
        /// map are sized from these values there.
        /// </summary>
        public int GridWidth = 60;
        public int GridHeight = 60;
        public Color TintColor = Color.white;

        [Range(0, 32)]
        public float Smooth;
        [Range(0f, 1f)]
        public float AmbientColorSaturation;

        [SortingLayer]
        [SerializeField]
        int m_sortingLayer;
        [SerializeField]
        int m_orderInLayer;
        [SerializeField]
        Texture2D m_pixelTexture;
        [SerializeField]
        bool[] m_mapWalls = new bool[1];
        [SerializeField]
        List<Light2D> m_lights = new List<Light2D>();

        /// <summary>
        /// Each buffer holds four entries per cell, one per quad vertex, so cell (x, y) starts at
        /// (y * GridWidth + x) * 4. Alpha is darkness: a cell's light value is 255 minus alpha.
        /// Baked is the static base, m_colors32 the result of the current update, and
        /// m_smoothColors what is shown in play mode.
        /// </summary>
        Color32[] m_bakedColors32;
        Color32[] m_smoothColors;
        Color32[] m_colors32;

        MeshRenderer m_meshRenderer;
        MeshFilter m_meshFilter;


        /// <summary>
        /// Work queue for the flood fill, static and so shared by every instance; each quadrant
        /// clears it before starting.
        /// </summary>
        static Queue<Point> pointsToBeCalculated = new Queue<Point>(50);


        /// <summary>
        /// Building the mesh here also resets the baked colours to full darkness.
        /// </summary>
        void Start()
        {
            Initialize();
            BuildMesh();
        }

        void Initialize()
        {
            m_meshFilter = GetComponent<MeshFilter>();
            m_meshRenderer = GetComponent<MeshRenderer>();

            // Supplies _MainTex with a single white texel when no texture is assigned.
            if (m_pixelTexture == null)
            {
                m_pixelTexture = new Texture2D(1, 1);
                m_pixelTexture.SetPixels32(new Color32[] { new Color32(255, 255, 255, 255) });
                m_pixelTexture.Apply();
            }
        }

        /// <summary>
        /// Outside play mode, any inspector change reruns Start, so grid size, cell size and
        /// sorting settings take effect at once.
        /// </summary>
        private void OnValidate()
        {
            if (!Application.isPlaying)
            {
                Start();
            }
        }

        /// <summary>
        /// Material properties are pushed every frame so tint and smoothing edits show immediately;
        /// lighting is recomputed here only outside play mode, since FixedUpdate does it while
        /// playing.
        /// </summary>
        void Update()
        {
            UpdateMaterialPropertyBlock();

            if (!Application.isPlaying)
            {
                UpdateLights();
            }
        }

        PlayerBehaviour player;
        void FixedUpdate()
        {
            if(Application.isPlaying)
                UpdateLights();

            if (!player)
                player = FindObjectOfType<PlayerBehaviour>();
            
            // Scales the first light in m_lights by the player's health. Lerp clamps Health / 4 to
            // 0..1, so health 0 gives 96, health 4 or more gives 255, and health 2 gives 175.5,
            // rounded to 176.
            if(player)
                m_lights[0].value = (byte) Mathf.RoundToInt(Mathf.Lerp(96, 255, player.HealthBhv.Health / 4f));
        }

        /// <summary>
        /// Adds a tracked light, or overwrites the settings of the one already following the same
        /// transform, so repeated calls do not add duplicates. Its cell is taken from the transform
        /// at the next UpdateLights.
        /// </summary>
        public void AddLight(Transform transform, Color32 color32, int radius, byte value, int wallDispersion, int straightDispersion, int diagonalDispersion)
        {
            var light = m_lights.FirstOrDefault(x => x.transform == transform);
            if (light == null)
            {
                light = new Light2D();
                m_lights.Add(light);
            }
            light.transform = transform;
            light.color32 = color32;
            light.radius = radius;
            light.value = value;
            light.wallDispersion = wallDispersion;
            light.straightDispersion = straightDispersion;
            light.diagonalDispersion = diagonalDispersion;
        }

        /// <summary>
        /// Copies the flags only when the array has exactly one entry per cell, as sized by
        /// BuildMesh, indexed x + y * GridWidth; otherwise it logs and keeps the current walls.
        /// </summary>
        public void SetWallMap(bool[] wallMap)
        {
            if (m_mapWalls.Length == wallMap.Length)
                System.Array.Copy(wallMap, m_mapWalls, m_mapWalls.Length);
            else
                Debug.LogError("Wall map has a wrong size " + wallMap.Length + ". Should be " + m_mapWalls.Length);
        }

        /// <summary>
        /// Resets the baked base to opaque black, removing lights added with BakeLight; the change
        /// shows after the next UpdateLights copies it into m_colors32.
        /// </summary>
        public void ClearBackedLights()
        {
            m_bakedColors32 = Enumerable.Repeat(new Color32(0, 0, 0, 255), GridWidth * GridHeight * 4).ToArray();
        }

        /// <summary>
        /// Lights the baked base directly at cell (gx, gy), with no transform. UpdateLight writes
        /// into m_colors32, so the buffers are swapped for the call and restored afterwards.
        /// Several baked lights accumulate, each one only brightening cells.
        /// </summary>
        public void BakeLight(int gx, int gy, Color32 color32, int radius, byte value, int wallDispersion, int straightDispersion, int diagonalDispersion)
        {
            var light = new Light2D()
            {
                position = new Point(gx, gy),
                color32 = color32,
                radius = radius,
                value = value,
                wallDispersion = wallDispersion,
                straightDispersion = straightDispersion,
                diagonalDispersion = diagonalDispersion,
            };
            var tmpColors = m_colors32;
            m_colors32 = m_bakedColors32;
            UpdateLight(light);
            m_colors32 = tmpColors;
        }

        /// <summary>
        /// Adds a tracked light with a random colour, radius 6 and the Light2D default dispersions;
        /// unlike AddLight it does not look for an existing entry.
        /// </summary>
        public void AddLightDebug(Transform transform)
        {
            m_lights.Add(new Light2D()
            {
                transform = transform,
                radius = 6,
                value = 255,
                color32 = new Color32((byte)Random.Range(0, 256), (byte)Random.Range(0, 256), (byte)Random.Range(0, 256), 255)
            });
        }

        private Material FindDefaultSpriteMaterial()
        {
            return Resources.GetBuiltinResource<Material>("Sprites-Default.mat");
        }

        MaterialPropertyBlock m_matPropBlock;
        /// <summary>
        /// Reads the renderer's current block first so that other properties already set on it
        /// survive, then overwrites only these four.
        /// </summary>
        void UpdateMaterialPropertyBlock()
        {
            if (m_matPropBlock == null)
            {
                m_matPropBlock = new MaterialPropertyBlock();
            }

            m_meshRenderer.GetPropertyBlock(m_matPropBlock);
            m_matPropBlock.SetColor("_Color", TintColor);
            m_matPropBlock.SetTexture("_MainTex", m_pixelTexture);
            m_matPropBlock.SetFloat("_Smooth", Smooth);
            m_matPropBlock.SetFloat("_AmbientColorSaturation", AmbientColorSaturation);
            m_meshRenderer.SetPropertyBlock(m_matPropBlock);
        }

        
        /// <summary>
        /// Moves a0 part of the way toward a1: shift s weights a1 by 2^s/256 and a0 by the rest, so
        /// the default 4 gives (16*a1 + 240*a0) &gt;&gt; 8, and 0 toward 255 becomes 15. Values
        /// that already agree after &gt;&gt; shift jump straight to a1, which stops truncation from
        /// stalling: 250 toward 255 would compute 250 again, but both are 15 after &gt;&gt; 4.
        /// Shifts outside 1 to 7 return a1 at once.
        /// </summary>
        byte _mixedColorComponent(byte a0, byte a1, int shift=4)
        {
            if (a0 >> shift == a1 >> shift)
                return a1;
            switch(shift)
            {
                case 1:
                    return (byte)(((a1 << 1) + (a0 << 1) + (a0 << 2) + (a0 << 3) + (a0 << 4) + (a0 << 5) + (a0 << 6) + (a0 << 7)) >> 8);
                case 2:
                    return (byte)(((a1 << 2) + (a0 << 2) + (a0 << 3) + (a0 << 4) + (a0 << 5) + (a0 << 6) + (a0 << 7)) >> 8);
                case 3:
                    return (byte)(((a1 << 3) + (a0 << 3) + (a0 << 4) + (a0 << 5) + (a0 << 6) + (a0 << 7)) >> 8);
                case 4:
                    return (byte)(((a1 << 4) + (a0 << 4) + (a0 << 5) + (a0 << 6) + (a0 << 7)) >> 8);
                case 5:
                    return (byte)(((a1 << 5) + (a0 << 5) + (a0 << 6) + (a0 << 7)) >> 8);
                case 6:
                    return (byte)(((a1 << 6) + (a0 << 6) + (a0 << 7)) >> 8);
                case 7:
                    return (byte)(((a1 << 7) + (a0 << 7)) >> 8);
                default:
                    return a1;
            }
        }

        void UpdateLights()
        {
            // Every call starts again from the baked base, so tracked lights leave no trace from
            // one update to the next.
            Mesh mesh = m_meshFilter.sharedMesh;

            System.Array.Copy(m_bakedColors32, m_colors32, m_bakedColors32.Length);
            for (int i = 0; i < m_lights.Count; ++i)
            {
                Light2D light = m_lights[i];
                // Lights without a transform, or whose own object is inactive, are skipped;
                // activeSelf does not look at the parents.
                if (light.transform != null && light.transform.gameObject.activeSelf)
                {
                    // The position is taken into this object's local space, where the grid's first
                    // cell starts at the origin, before being turned into a cell.
                    var lightpos = transform.InverseTransformPoint(light.transform.position);
                    light.position.x = BrushUtil.GetGridX(lightpos, CellSize);
                    light.position.y = BrushUtil.GetGridY(lightpos, CellSize);

                    UpdateLight(light);
                }
            }

            // In play mode each channel of every vertex eases toward its new value, about a
            // sixteenth of the gap per call, so lights fade in and out rather than snapping.
            if (Application.isPlaying)
            {
                for (int i = 0; i < m_colors32.Length; ++i)
                {
                    var c0 = m_smoothColors[i];
                    var c1 = m_colors32[i];
                    c0.a = _mixedColorComponent(c0.a, c1.a, 4);
                    c0.r = _mixedColorComponent(c0.r, c1.r, 4);
                    c0.g = _mixedColorComponent(c0.g, c1.g, 4);
                    c0.b = _mixedColorComponent(c0.b, c1.b, 4);
                    m_smoothColors[i] = c0;
                }
                mesh.colors32 = m_smoothColors;
            }
            else
            {
                mesh.colors32 = m_colors32;
            }
        }

        /// <summary>
        /// A light whose own cell lies outside the grid adds nothing, even if its radius would
        /// reach into it. The four quadrants share the light's row and column, which SmoothCross
        /// then patches.
        /// </summary>
        void UpdateLight(Light2D light)
        {
            if (light.position.x >= 0 && light.position.x < GridWidth && light.position.y >= 0 && light.position.y < GridHeight)
            {
                CalculateQuadrant(light, false, false);
                CalculateQuadrant(light, true, false);
                CalculateQuadrant(light, false, true);
                CalculateQuadrant(light, true, true);
                SmoothCross(light);
            }
        }

        /// <summary>
        /// Along the light's row, within radius - 1 cells, each cell is offered the dimmer of the
        /// cells directly above and below; along its column, the dimmer of left and right.
        /// SetLightValue keeps only brighter values, so this raises only cross cells darker than
        /// both sides, such as cells behind a wall on the axis: above 150, below 120 and axis 40
        /// becomes 120. Each pass is skipped when the light sits on a grid edge.
        /// </summary>
        void SmoothCross(Light2D light)
        {
            int minX = Mathf.Max(0, light.position.x - light.radius + 1);
            int maxX = Mathf.Min(GridWidth - 1, light.position.x + light.radius - 1);
            int minY = Mathf.Max(0, light.position.y - light.radius + 1);
            int maxY = Mathf.Min(GridHeight - 1, light.position.y + light.radius - 1);

            int pos1 = light.position.y + 1;
            int pos2 = light.position.y - 1;
            if (pos1 < GridHeight && pos2 >= 0)
                for (int x = minX; x <= maxX; ++x)
                {
                    SetLightValue(x, light.position.y, Mathf.Min(GetLightValue(x, pos1), GetLightValue(x, pos2)), light.color32);
                }

            pos1 = light.position.x + 1;
            pos2 = light.position.x - 1;
            if (pos1 < GridWidth && pos2 >= 0)
                for (int y = minY; y <= maxY; ++y)
                {
                    SetLightValue(light.position.x, y, Mathf.Min(GetLightValue(pos1, y), GetLightValue(pos2, y)), light.color32);
                }
        }

        /// <summary>
        /// Floods light into one quadrant from the light's cell. Queued points are local and
        /// non-negative; flipX and flipY mirror them into the left or lower quadrant for each read
        /// and write, then back before queuing. maxX and maxY cap the local range at the radius and
        /// at the grid edge on that side: a light at x 3 with radius 10 gets maxX 4 when flipped,
        /// covering cells 3 down to 0. A cell is queued again whenever a later path brightens it.
        /// </summary>
        void CalculateQuadrant(Light2D light, bool flipX, bool flipY)
        {
            pointsToBeCalculated.Clear();
            pointsToBeCalculated.Enqueue(new Point(0, 0));
            // SetLightValue ignores this write when the light's cell is already brighter.
            SetLightValue(light.position.x, light.position.y, light.value, light.color32);

            int maxX = flipX ? Mathf.Min(light.position.x + 1, light.radius) : Mathf.Min(GridWidth - light.position.x, light.radius);
            int maxY = flipY ? Mathf.Min(light.position.y + 1, light.radius) : Mathf.Min(GridHeight - light.position.y, light.radius);

            int iterCount = 0;

            while (pointsToBeCalculated.Count > 0)
            {
                Point p = pointsToBeCalculated.Dequeue();
                var adj_straight = new Point(p.x, p.y + 1);
                var adj_diagonal = new Point(p.x + 1, p.y + 1);
                var adj_straight2 = new Point(p.x + 1, p.y);
                
                if (flipX)
                {
                    p.x = -p.x;
                }
                if (flipY)
                {
                    p.y = -p.y;
                }

                // The value leaving the current cell: wall cells subtract wallDispersion and other
                // cells straightDispersion.
                int mapvalue = GetLightValue(p, light.position);

                if (GetMapWalls(p, light.position))
                {
                    mapvalue -= light.wallDispersion;
                }
                else
                {
                    mapvalue -= light.straightDispersion;
                }

                if (adj_straight.x < maxX && adj_straight.y < maxY)
                {
                    if (flipX)
                    {
                        adj_straight.x = -adj_straight.x;
                    }
                    if (flipY)
                    {
                        adj_straight.y = -adj_straight.y;
                    }

                    byte adjvalue = GetLightValue(adj_straight, light.position);
                    // Cells on the light's row or column, where a local coordinate is 0, are
                    // queued even when not brighter. An earlier quadrant has already lit this
                    // shared axis, so without this exception the later quadrants would never
                    // spread out from it.
                    if (adjvalue < mapvalue || adj_straight.x == 0 || adj_straight.y == 0)
                    {
                        SetLightValue(adj_straight, light.position, mapvalue, light.color32);
                        if (flipX)
                        {
                            adj_straight.x = -adj_straight.x;
                        }
                        if (flipY)
                        {
                            adj_straight.y = -adj_straight.y;
                        }
                        pointsToBeCalculated.Enqueue(adj_straight); iterCount++;
                    }
                }

                if (adj_straight2.x < maxX && adj_straight2.y < maxY)
                {
                    if (flipX)
                    {
                        adj_straight2.x = -adj_straight2.x;
                    }
                    if (flipY)
                    {
                        adj_straight2.y = -adj_straight2.y;
                    }

                    byte adjvalue = GetLightValue(adj_straight2, light.position);
                    if (adjvalue < mapvalue || adj_straight2.x == 0 || adj_straight2.y == 0)
                    {
                        SetLightValue(adj_straight2, light.position, mapvalue, light.color32);
                        if (flipX)
                        {
                            adj_straight2.x = -adj_straight2.x;
                        }
                        if (flipY)
                        {
                            adj_straight2.y = -adj_straight2.y;
                        }
                        pointsToBeCalculated.Enqueue(adj_straight2); iterCount++;
                    }
                }

                // Diagonal steps cost extra and get no axis exception, since a diagonal neighbour
                // always has both local coordinates of at least 1.
                mapvalue -= light.diagonalDispersion;

                if (adj_diagonal.x < maxX && adj_diagonal.y < maxY)
                {
                    if (flipX)
                    {
                        adj_diagonal.x = -adj_diagonal.x;
                    }
                    if (flipY)
                    {
                        adj_diagonal.y = -adj_diagonal.y;
                    }

                    byte adjvalue = GetLightValue(adj_diagonal, light.position);
                    if (adjvalue < mapvalue)
                    {
                        SetLightValue(adj_diagonal, light.position, mapvalue, light.color32);
                        if (flipX)
                        {
                            adj_diagonal.x = -adj_diagonal.x;
                        }
                        if (flipY)
                        {
                            adj_diagonal.y = -adj_diagonal.y;
                        }
                        pointsToBeCalculated.Enqueue(adj_diagonal); iterCount++;
                    }
                }
            }
        }

        /// <summary>
        /// p is a local offset from the light cell at offset. Callers keep the sum inside the grid
        /// through maxX and maxY.
        /// </summary>
        bool GetMapWalls(Point p, Point offset)
        {
            return m_mapWalls[(p.x + offset.x) + (p.y + offset.y) * GridWidth];
        }

        byte GetLightValue(Point position, Point offset)
        {
            int gx = position.x + offset.x;
            int gy = position.y + offset.y;
            return GetLightValue(gx, gy);
        }
        /// <summary>
        /// Reads the first of the cell's four vertices; all four hold the same colour because
        /// SetLightValue writes them together.
        /// </summary>
        byte GetLightValue(int gx, int gy)
        {
            int idx = (gy * GridWidth + gx) * 4;
            if (idx < 0 || idx >= m_colors32.Length)
                Debug.Log("GetLightValue");
            return (byte)(255 - m_colors32[idx].a);
        }

        void SetLightValue(Point position, Point offset, int value, Color32 color32)
        {
            int gx = position.x + offset.x;
            int gy = position.y + offset.y;
            SetLightValue(gx, gy, value, color32);
        }
        /// <summary>
        /// Blends the light in only when it brightens the cell, meaning lower alpha. The old colour
        /// keeps alpha/256 and the light adds value/256, so a black cell lit by white at 255 gets
        /// alpha 0 and red (255 * 255) &gt;&gt; 8 = 254. A value clamped to 0 gives alpha 255,
        /// which can never pass the alpha test.
        /// </summary>
        void SetLightValue(int gx, int gy, int value, Color32 color32)
        {
            if (value < 0) value = 0;
            int idx = (gy * GridWidth + gx) * 4;
            int alpha = 255 - value;
            if (alpha < m_colors32[idx].a)
            {
                Color32 col = m_colors32[idx]; // bkg cell color
                col.r = (byte)((col.r * alpha + color32.r * value) >> 8);
                col.g = (byte)((col.g * alpha + color32.g * value) >> 8);
                col.b = (byte)((col.b * alpha + color32.b * value) >> 8);
                col.a = (byte)alpha;
                m_colors32[idx] = m_colors32[idx+1] = m_colors32[idx + 2] = m_colors32[idx + 3] = col;
            }
        }

        /// <summary>
        /// Builds one quad per cell in local space, row by row from the bottom left, so cell (x, y)
        /// owns vertices (y * GridWidth + x) * 4 to + 3, the same indexing the light buffers use.
        /// With 0.24 cells, cell (2, 1) spans x 0.48 to 0.72. It also resets every colour buffer to
        /// opaque black, discarding baked lights.
        /// </summary>
        [ContextMenu("BuildMesh")]
        public void BuildMesh()
        {
            Initialize();
            if (!m_meshFilter.sharedMesh)
            {
                m_meshFilter.sharedMesh = new Mesh();
                // DontSave keeps the generated mesh from being saved with the scene; Start builds
                // it again.
                m_meshFilter.sharedMesh.hideFlags = HideFlags.DontSave;
                m_meshFilter.sharedMesh.name = name + "_mesh";
            }
            if (!m_meshRenderer.sharedMaterial)
            {
                m_meshRenderer.sharedMaterial = FindDefaultSpriteMaterial();
            }

            m_meshRenderer.sortingLayerID = m_sortingLayer;
            m_meshRenderer.sortingOrder = m_orderInLayer;

            UpdateMaterialPropertyBlock();

            Mesh mesh = m_meshFilter.sharedMesh;
            mesh.Clear();

            Vector3[] vertices = new Vector3[4 * GridWidth * GridHeight];
            Vector2[] uv = new Vector2[vertices.Length];
            int[] triangles = new int[6 * GridWidth * GridHeight];

            int vIdx = 0;
            int tIdx = 0;
            for (int y = 0; y < GridHeight; ++y)
            {
                for (int x = 0; x < GridWidth; ++x)
                {
                    // update mesh
                    float left = x * CellSize.x;
                    float bottom = y * CellSize.y;
                    float right = left + CellSize.x;
                    float top = bottom + CellSize.y;
                    int baseVertexIdx = vIdx;
                    // Vertex order per quad is bottom-left, bottom-right, top-left, top-right; the
                    // triangle indices and uv corners below rely on it.
                    vertices[vIdx++] = new Vector3(left, bottom, 0);
                    vertices[vIdx++] = new Vector3(right, bottom, 0);
                    vertices[vIdx++] = new Vector3(left, top, 0);
                    vertices[vIdx++] = new Vector3(right, top, 0);
                    triangles[tIdx++] = baseVertexIdx + 3;
                    triangles[tIdx++] = baseVertexIdx;
                    triangles[tIdx++] = baseVertexIdx + 2;
                    triangles[tIdx++] = baseVertexIdx;
                    triangles[tIdx++] = baseVertexIdx + 3;
                    triangles[tIdx++] = baseVertexIdx + 1;
                    uv[baseVertexIdx + 0] = new Vector2(0, 0);
                    uv[baseVertexIdx + 1] = new Vector2(1, 0);
                    uv[baseVertexIdx + 2] = new Vector2(0, 1);
                    uv[baseVertexIdx + 3] = new Vector2(1, 1);

                }
            }

            mesh.vertices = vertices;
            mesh.uv = uv;
            mesh.triangles = triangles;
            m_bakedColors32 = Enumerable.Repeat(new Color32(0, 0, 0, 255), vertices.Length).ToArray();
            mesh.colors32 = m_bakedColors32;
            
            m_colors32 = new Color32[m_bakedColors32.Length];
            // Play-mode smoothing starts from darkness, so lights fade in after a rebuild.
            m_smoothColors = new Color32[m_bakedColors32.Length];
            System.Array.Copy(m_bakedColors32, m_smoothColors, m_bakedColors32.Length);

            // The wall map is replaced only when its length no longer matches the grid, so
            // existing walls survive a rebuild of the same size.
            if (m_mapWalls == null || m_mapWalls.Length != (GridWidth * GridHeight))
                m_mapWalls = new bool[GridWidth * GridHeight];
        }
    }
}
