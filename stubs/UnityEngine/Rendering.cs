// Stand-in for the game engine (UnityEngine): renderers, materials, shaders and meshes. There is no
// graphics device here: each holds the values set on it, and nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Rendering types with no device behind them. Shader property names are turned into ids
    /// counted up from 1, and materials keep the values set on them in a dictionary keyed by those
    /// ids. Renderers hand out their own material copies on first read and take their bounds from a
    /// mesh or a sprite. Meshes hold plain arrays.
    /// </summary>
    public class Shader : Object
    {
        static readonly Dictionary<string, int> propertyIds = new Dictionary<string, int>();

        /// <summary>
        /// Fixed at 2000 here, whereas in Unity it comes from the shader's Queue tag.
        /// </summary>
        public int renderQueue { get; set; } = 2000;

        // The shader of that name; every name is taken as one the build holds.
        public static Shader Find(string name) => new Shader { name = name };

        public static int PropertyToID(string name)
        {
            lock (propertyIds)
            {
                if (!propertyIds.TryGetValue(name, out int id)) propertyIds[name] = id = propertyIds.Count + 1;
                return id;
            }
        }

        public static void WarmupAllShaders() { }
    }

    public class Material : Object
    {
        readonly Dictionary<int, object> properties = new Dictionary<int, object>();
        int m_RenderQueue = -1;

        public Material(Shader shader) { this.shader = shader; name = shader?.name ?? ""; }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            m_RenderQueue = source.m_RenderQueue;
            foreach (var p in source.properties) properties[p.Key] = p.Value;
        }

        public Shader shader { get; set; }
        /// <summary>
        /// Always 1 here, whereas Unity gives the number of passes the shader has.
        /// </summary>
        public int passCount => 1;

        // Readies the pass for drawing on the device: with none, nothing is drawn, and it answers false.
        public bool SetPass(int pass) => false;

        public int renderQueue
        {
            get => m_RenderQueue >= 0 ? m_RenderQueue : shader?.renderQueue ?? 2000;
            set => m_RenderQueue = value;
        }

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public Vector2 mainTextureOffset { get => Get(Shader.PropertyToID("_MainTex_ST.offset"), Vector2.zero); set => SetTextureOffset("_MainTex", value); }

        T Get<T>(int id, T fallback) => properties.TryGetValue(id, out object v) && v is T t ? t : fallback;

        public bool HasProperty(string name) => HasProperty(Shader.PropertyToID(name));
        /// <summary>
        /// True only once a value has been set on this material, whereas Unity answers whether the
        /// shader declares the property.
        /// </summary>
        public bool HasProperty(int nameID) => properties.ContainsKey(nameID);

        public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));
        public Color GetColor(int nameID) => Get(nameID, Color.white);
        public void SetColor(string name, Color value) => SetColor(Shader.PropertyToID(name), value);
        public void SetColor(int nameID, Color value) => properties[nameID] = value;

        public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));
        public float GetFloat(int nameID) => Get(nameID, 0f);
        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);
        public void SetFloat(int nameID, float value) => properties[nameID] = value;


        public Vector4 GetVector(string name) => Get(Shader.PropertyToID(name), Vector4.zero);
        public void SetVector(string name, Vector4 value) => properties[Shader.PropertyToID(name)] = value;
        public void SetVector(int nameID, Vector4 value) => properties[nameID] = value;


        public Texture GetTexture(string name) => GetTexture(Shader.PropertyToID(name));
        public Texture GetTexture(int nameID) => Get<Texture>(nameID, null);
        public void SetTexture(string name, Texture value) => SetTexture(Shader.PropertyToID(name), value);
        public void SetTexture(int nameID, Texture value) => properties[nameID] = value;

        /// <summary>
        /// Offset and scale are kept under their own ids, so GetVector of the name plus "_ST" never
        /// sees them, unlike Unity, where they are the z, w and x, y of that vector.
        /// </summary>
        public void SetTextureOffset(string name, Vector2 value) => properties[Shader.PropertyToID(name + "_ST.offset")] = value;
        public void SetTextureScale(string name, Vector2 value) => properties[Shader.PropertyToID(name + "_ST.scale")] = value;


        public void CopyPropertiesFromMaterial(Material mat)
        {
            foreach (var p in mat.properties) properties[p.Key] = p.Value;
        }
    }

    public class Renderer : Component
    {
        Material[] m_Materials = new Material[0];
        bool m_Instanced;

        public bool enabled { get; set; } = true;
        /// <summary>
        /// Only enabled and active count here; in Unity it also needs some camera to see the
        /// renderer.
        /// </summary>
        public bool isVisible => enabled && gameObject != null && gameObject.activeInHierarchy;
        public int sortingLayerID { get; set; }
        public int sortingOrder { get; set; }
        public bool castShadows { get; set; } = true;
        public bool receiveShadows { get; set; } = true;
        public int lightmapIndex { get; set; } = -1;
        public Vector4 lightmapScaleOffset { get; set; } = new Vector4(1f, 1f, 0f, 0f);
        // The world-space box around what the renderer draws, in its own space.
        public Bounds bounds => LocalBounds.ToWorld(transform);

        internal virtual Bounds LocalBounds => new Bounds(Vector3.zero, Vector3.zero);

        public Material sharedMaterial
        {
            get => m_Materials.Length > 0 ? m_Materials[0] : null;
            set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; m_Instanced = false; }
        }

        public Material[] sharedMaterials
        {
            get => (Material[])m_Materials.Clone();
            set { m_Materials = (Material[])value.Clone(); m_Instanced = false; }
        }

        // Reading material gives this renderer its own copies of the shared materials, as the engine does.
        public Material material
        {
            get { Instance(); return sharedMaterial; }
            set => sharedMaterial = value;
        }

        public Material[] materials
        {
            get { Instance(); return sharedMaterials; }
            set => sharedMaterials = value;
        }

        void Instance()
        {
            if (m_Instanced) return;
            for (int i = 0; i < m_Materials.Length; i++)
                if (m_Materials[i] != null) m_Materials[i] = new Material(m_Materials[i]) { name = m_Materials[i].name + " (Instance)" };
            m_Instanced = true;
        }
    }

    public class MeshRenderer : Renderer
    {
        internal override Bounds LocalBounds => GetComponent<MeshFilter>()?.sharedMesh?.bounds ?? base.LocalBounds;
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }

        internal override Bounds LocalBounds => sharedMesh != null ? sharedMesh.bounds : base.LocalBounds;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;

        internal override Bounds LocalBounds => sprite != null ? sprite.bounds : base.LocalBounds;
    }

    public class Mesh : Object
    {
        /// <summary>
        /// These getters return the stored array itself, unlike Unity, which hands out copies.
        /// Writing into one changes the mesh directly, and a mesh copied by MeshFilter.mesh still
        /// shares its arrays with the shared mesh.
        /// </summary>
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector3[] normals { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Color[] colors { get; set; } = new Color[0];
        public int[] triangles { get; set; } = new int[0];
        public Bounds bounds { get; set; }
        public int vertexCount => vertices.Length;

        public void Clear()
        {
            vertices = new Vector3[0]; normals = new Vector3[0]; uv = new Vector2[0];
            colors = new Color[0]; triangles = new int[0]; bounds = default(Bounds);
        }

        // Reordering for the device's caches: nothing to do with none.
        public void Optimize() { }

        public void RecalculateBounds()
        {
            if (vertices.Length == 0) { bounds = default(Bounds); return; }
            var meshBounds = new Bounds(vertices[0], Vector3.zero);
            foreach (var vertex in vertices) meshBounds.Encapsulate(vertex);
            bounds = meshBounds;
        }

        public void RecalculateNormals()
        {
            var n = new Vector3[vertices.Length];
            for (int i = 0; i + 2 < triangles.Length; i += 3)
            {
                int a = triangles[i], b = triangles[i + 1], c = triangles[i + 2];
                Vector3 face = Vector3.Cross(vertices[b] - vertices[a], vertices[c] - vertices[a]);
                n[a] += face; n[b] += face; n[c] += face;
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            normals = n;
        }
    }

    public class MeshFilter : Component
    {
        Mesh m_Mesh;
        bool m_Instanced;

        public Mesh sharedMesh { get => m_Mesh; set { m_Mesh = value; m_Instanced = false; } }

        // Reading mesh gives this filter its own copy of the shared mesh, as the engine does.
        public Mesh mesh
        {
            get
            {
                if (m_Mesh != null && !m_Instanced)
                {
                    m_Mesh = new Mesh
                    {
                        name = m_Mesh.name + " Instance", vertices = m_Mesh.vertices, normals = m_Mesh.normals, uv = m_Mesh.uv,
                        colors = m_Mesh.colors, triangles = m_Mesh.triangles, bounds = m_Mesh.bounds
                    };
                    m_Instanced = true;
                }
                return m_Mesh;
            }
            set => sharedMesh = value;
        }
    }

    public enum FogMode
    {
        Linear = 1,
        Exponential = 2,
        ExponentialSquared = 3
    }

    public sealed class RenderSettings
    {
        public static bool fog { get; set; }
        public static FogMode fogMode { get; set; } = FogMode.ExponentialSquared;
        public static Color fogColor { get; set; } = Color.gray;
        public static float fogDensity { get; set; } = 0.01f;
        public static float fogStartDistance { get; set; }
        public static float fogEndDistance { get; set; } = 300f;
        public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);
    }

    public sealed class LightmapData
    {
        public Texture2D lightmapFar { get; set; }
        public Texture2D lightmapNear { get; set; }
    }

    public sealed class LightmapSettings
    {
        public static LightmapData[] lightmaps { get; set; } = new LightmapData[0];
    }

    public sealed class StaticBatchingUtility
    {
        // Batching only speeds up drawing; with nothing drawn it leaves the objects as they are.
        public static void Combine(GameObject staticBatchRoot) { }
        public static void Combine(GameObject[] gos, GameObject staticBatchRoot) { }
    }

    public sealed class Graphics
    {
        // No device to draw with: the copy is not made.
        public static void Blit(Texture source, RenderTexture dest) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass = -1) { }
    }

    public sealed class GL
    {
        public const int QUADS = 7;

        // Immediate-mode drawing; with no device the calls draw nothing.
        public static void PushMatrix() { }
        public static void PopMatrix() { }
        public static void LoadOrtho() { }
        public static void LoadIdentity() { }
        public static void Begin(int mode) { }
        public static void End() { }
        public static void Vertex3(float x, float y, float z) { }
        public static void TexCoord3(float x, float y, float z) { }
        public static void Color(Color c) { }
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
    }
}
