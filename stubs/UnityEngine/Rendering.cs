// Stand-in for Unity's rendering types (textures, materials, shaders, renderers, meshes, particles, cameras, animator): they keep values and draw nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextureFormat { RGBA32 = 4, ARGB32 = 5 }

    public class Texture : Object
    {
        internal int w = 2, h = 2;
        public virtual int width { get { return w; } set { w = value; } }
        public virtual int height { get { return h; } set { h = value; } }
    }

    public class Texture2D : Texture
    {
        Color[] pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            w = width; h = height;
            pixels = new Color[width * height];
        }

        public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < w && y < h) pixels[y * w + x] = color; }
        public Color[] GetPixels() { return (Color[])pixels.Clone(); }
        public void Apply() { }
        /// <summary>
        /// This does nothing in the stub, unlike Unity, which copies pixels from the screen into
        /// the texture.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY) { }
        // Image bytes are kept, not decoded.
        public bool LoadImage(byte[] data) { encoded = data; return data != null && data.Length > 0; }
        /// <summary>
        /// This returns the bytes last given to LoadImage, or an empty array, and does not encode
        /// the pixels. Unity encodes the texture's current pixels, so SetPixel changes would show
        /// up there.
        /// </summary>
        public byte[] EncodeToPNG() { return encoded ?? new byte[0]; }
        internal byte[] encoded;
    }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

        public static Shader Find(string name)
        {
            // Any name gives a shader here, cached per name, unlike Unity, which returns null for
            // a shader it cannot find.
            if (!shaders.TryGetValue(name, out var s)) shaders[name] = s = new Shader { name = name };
            return s;
        }
        public static void WarmupAllShaders() { }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> props = new Dictionary<string, object>();

        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : "Default-Material"; }
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            renderQueue = source.renderQueue;
            foreach (var p in source.props) props[p.Key] = p.Value;
        }

        public Shader shader { get; set; }
        public int renderQueue { get; set; } = 2000;
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

        T Get<T>(string key, T fallback) { return props.TryGetValue(key, out var v) && v is T t ? t : fallback; }

        // The standard properties exist on every material; others once they are set.
        public bool HasProperty(string name) { return name == "_Color" || name == "_MainTex" || props.ContainsKey(name); }
        public Color GetColor(string name) { return Get(name, Color.white); }
        public void SetColor(string name, Color value) { props[name] = value; }
        public void SetInt(string name, int value) { props[name] = value; }
        public void SetTextureOffset(string name, Vector2 value) { props[name + "_ST_offset"] = value; }
        /// <summary>
        /// This always reports success and renders nothing.
        /// </summary>
        public bool SetPass(int pass) { return true; }
    }

    public class Renderer : Component
    {
        Material[] mats = { new Material((Shader)null) };

        public bool enabled { get; set; } = true;
        public Material sharedMaterial
        {
            get { return mats.Length > 0 ? mats[0] : null; }
            set { if (mats.Length == 0) mats = new Material[1]; mats[0] = value; }
        }
        public Material[] sharedMaterials { get { return (Material[])mats.Clone(); } set { mats = value ?? new Material[0]; } }
        // The first access gives the renderer its own copy, as in Unity.
        bool ownMaterial;
        public Material material
        {
            get
            {
                if (!ownMaterial && sharedMaterial != null) { sharedMaterial = new Material(sharedMaterial); ownMaterial = true; }
                return sharedMaterial;
            }
            set { sharedMaterial = value; ownMaterial = true; }
        }
        public int sortingOrder { get; set; }
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        Vector3[] points = new Vector3[2];
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public void SetPosition(int index, Vector3 position) { points[index] = position; }
        public void SetPositions(Vector3[] positions) { points = (Vector3[])positions.Clone(); }
    }

    public class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5f;
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public void Clear() { }
    }

    public sealed class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public int[] triangles { get; set; } = new int[0];
    }

    public class MeshFilter : Component
    {
        Mesh m;
        public Mesh sharedMesh { get { return m; } set { m = value; } }
    }

    public class ParticleSystem : Component
    {
        bool playing;
        public bool isPlaying { get { return playing; } }
        public bool isStopped { get { return !playing; } }
        public void Play() { playing = true; }
    }

    // Screen <-> world: a linear orthographic mapping around the camera's position.
    public class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                foreach (var c in FindObjectsOfType<Camera>()) if (c.enabled && c.gameObject.tag == "MainCamera") return c;
                return null;
            }
        }

        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public float orthographicSize { get; set; } = 1f;

        float UnitsPerPixel { get { return orthographicSize * 2f / Screen.height; } }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float u = UnitsPerPixel;
            var c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) * u, c.y + (p.y - Screen.height / 2f) * u, c.z + p.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            float u = UnitsPerPixel;
            var c = transform.position;
            return new Vector3((w.x - c.x) / u + Screen.width / 2f, (w.y - c.y) / u + Screen.height / 2f, w.z - c.z);
        }
        public Vector3 ScreenToViewportPoint(Vector3 p) { return new Vector3(p.x / Screen.width, p.y / Screen.height, p.z); }
        /// <summary>
        /// The ray always points along world forward from the mapped point and ignores the camera's
        /// rotation, unlike Unity, which follows the camera's orientation.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 p) { return new Ray(ScreenToWorldPoint(p), Vector3.forward); }
    }

    public struct AnimatorStateInfo
    {
        public int fullPathHash { get; internal set; }
        public float normalizedTime { get; internal set; }
    }

    // One state per layer whose normalized time runs with game time at 'speed' (clips are 1 second long).
    public class Animator : Behaviour
    {
        int state;
        float baseNormalized, baseTime, spd = 1f;

        float Now { get { return baseNormalized + (Time.time - baseTime) * spd; } }

        public float speed { get { return spd; } set { baseNormalized = Now; baseTime = Time.time; spd = value; } }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { fullPathHash = state, normalizedTime = Now };
        }
        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            state = stateNameHash;
            baseNormalized = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
            baseTime = Time.time;
        }
    }

    public class TextAsset : Object
    {
        internal byte[] data = new byte[0];
        public string text { get { return System.Text.Encoding.UTF8.GetString(data); } }
        public byte[] bytes { get { return data; } }
        public override string ToString() { return text; }
    }

    public class ScriptableObject : Object
    {
    }

    // Built-in resources: a path loads a blank prefab placeholder named after its last part.
    public static class Resources
    {
        public static Object Load(string path) { return Load(path, typeof(GameObject)); }
        public static Object Load(string path, System.Type systemTypeInstance)
        {
            var name = path.Substring(path.LastIndexOf('/') + 1);
            // A GameObject or Object load succeeds even for a path with no asset, where Unity
            // gives null. Any other type always gives null here.
            if (systemTypeInstance == typeof(GameObject) || systemTypeInstance == typeof(Object)) return GameObject.CreatePlaceholder(name);
            return null;
        }
        /// <summary>
        /// The operation is finished as soon as it is returned, with nothing unloaded.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }
    }

    public static class GL
    {
        public const int LINES = 1;
        public static void Begin(int mode) { }
        public static void End() { }
        public static void Color(Color c) { }
        public static void Vertex3(float x, float y, float z) { }
        public static void PushMatrix() { }
        public static void PopMatrix() { }
        public static void MultMatrix(Matrix4x4 m) { }
    }
}
