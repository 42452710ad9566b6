// Stand-in for the Unity engine: rendering state only, nothing is drawn (Camera, Renderer, MeshRenderer, SpriteRenderer, Material,
// Shader, Texture2D with real pixels and PNG through BigGustave, ImageConversion, Sprite, TextAsset, Mesh/MeshFilter).
using System;
using System.Collections.Generic;
using BigGustave;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour
    {
        [SerializeField] bool m_Orthographic = true;
        [SerializeField] float m_OrthographicSize = 5, m_FieldOfView = 60, m_Near = 0.3f, m_Far = 1000, m_Depth;
        [SerializeField] Color m_BackgroundColor = new Color(0.19f, 0.3f, 0.47f, 0);
        [SerializeField] Rect m_Rect = new Rect(0, 0, 1, 1);
        [SerializeField] int m_CullingMask = -1;
        [SerializeField] CameraClearFlags m_ClearFlags = CameraClearFlags.Skybox;
        float? aspectSet;
        static readonly List<Camera> cams = new List<Camera>();
        internal static void Register(Camera c) { cams.RemoveAll(x => x.destroyed); cams.Add(c); }
        internal static void ResetAll() => cams.Clear();

        /// <summary>The first enabled camera on an active object tagged "MainCamera".</summary>
        public static Camera main { get { foreach (var c in cams) if (c.isActiveAndEnabled && !c.destroyed && !c.go.isAsset && c.go.CompareTag("MainCamera")) return c; return null; } }
        public static Camera current => main;
        public static Camera[] allCameras => cams.FindAll(c => c.isActiveAndEnabled && !c.destroyed && !c.go.isAsset).ToArray();
        public static int allCamerasCount => allCameras.Length;

        public bool orthographic { get => m_Orthographic; set => m_Orthographic = value; }
        public float orthographicSize { get => m_OrthographicSize; set => m_OrthographicSize = value; }
        public float fieldOfView { get => m_FieldOfView; set => m_FieldOfView = value; }
        public float nearClipPlane { get => m_Near; set => m_Near = value; }
        public float farClipPlane { get => m_Far; set => m_Far = value; }
        public float depth { get => m_Depth; set => m_Depth = value; }
        public Color backgroundColor { get => m_BackgroundColor; set => m_BackgroundColor = value; }
        public CameraClearFlags clearFlags { get => m_ClearFlags; set => m_ClearFlags = value; }
        public int cullingMask { get => m_CullingMask; set => m_CullingMask = value; }
        public Rect rect { get => m_Rect; set => m_Rect = value; }
        public Rect pixelRect => new Rect(m_Rect.x * Screen.width, m_Rect.y * Screen.height, m_Rect.width * Screen.width, m_Rect.height * Screen.height);
        public int pixelWidth => (int)pixelRect.width;
        public int pixelHeight => (int)pixelRect.height;
        public float aspect { get => aspectSet ?? (pixelHeight > 0 ? pixelRect.width / pixelRect.height : 1); set => aspectSet = value; }
        public void ResetAspect() => aspectSet = null;

        float TanHalf => (float)Math.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad);
        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            float hh = m_Orthographic ? m_OrthographicSize : TanHalf * v.z;
            var local = new Vector3((v.x - 0.5f) * 2 * hh * aspect, (v.y - 0.5f) * 2 * hh, v.z);
            return transform.position + transform.rotation * local;
        }
        public Vector3 WorldToViewportPoint(Vector3 w)
        {
            var l = Quaternion.Inverse(transform.rotation) * (w - transform.position);
            float hh = m_Orthographic ? m_OrthographicSize : TanHalf * l.z;
            if (hh == 0) hh = 1e-6f;
            return new Vector3(l.x / (2 * hh * aspect) + 0.5f, l.y / (2 * hh) + 0.5f, l.z);
        }
        public Vector3 ScreenToViewportPoint(Vector3 p) { var r = pixelRect; return new Vector3((p.x - r.x) / r.width, (p.y - r.y) / r.height, p.z); }
        public Vector3 ViewportToScreenPoint(Vector3 v) { var r = pixelRect; return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z); }
        /// <summary>z of the screen point is the distance along the camera's forward axis.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position) => ViewportToWorldPoint(ScreenToViewportPoint(position));
        public Vector3 WorldToScreenPoint(Vector3 position) => ViewportToScreenPoint(WorldToViewportPoint(position));
        public Ray ViewportPointToRay(Vector3 v)
        {
            var origin = ViewportToWorldPoint(new Vector3(v.x, v.y, m_Near));
            return new Ray(origin, m_Orthographic ? transform.forward : origin - transform.position);
        }
        public Ray ScreenPointToRay(Vector3 position) => ViewportPointToRay(ScreenToViewportPoint(position));
    }

    internal static class Rendering
    {
        /// <summary>World axis-aligned box around a local box carried through the transform.</summary>
        internal static Bounds WorldBounds(Transform t, Bounds local)
        {
            var b = new Bounds(t.TransformPoint(local.center), Vector3.zero);
            var e = local.extents;
            for (int i = 0; i < 8; i++)
                b.Encapsulate(t.TransformPoint(local.center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
            return b;
        }
    }

    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material[] m_Materials = new Material[1];
        [SerializeField] int m_SortingOrder;
        [SerializeField] string m_SortingLayerName = "Default";
        [SerializeField] internal Bounds m_LocalBounds = new Bounds(Vector3.zero, Vector3.one);
        bool ownsMaterial;
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public bool isVisible => m_Enabled && go.activeInHierarchy;
        public int sortingOrder { get => m_SortingOrder; set => m_SortingOrder = value; }
        public string sortingLayerName { get => m_SortingLayerName; set => m_SortingLayerName = value; }
        public int sortingLayerID { get; set; }
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public bool receiveShadows { get; set; } = true;
        /// <summary>The first use makes this renderer's own copy of the shared material, named "&lt;name&gt; (Instance)".</summary>
        public Material material
        {
            get
            {
                if (m_Materials.Length == 0 || m_Materials[0] == null) return null;
                if (!ownsMaterial) { var m = new Material(m_Materials[0]); m.name = m_Materials[0].name + " (Instance)"; m_Materials[0] = m; ownsMaterial = true; }
                return m_Materials[0];
            }
            set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; ownsMaterial = true; }
        }
        public Material sharedMaterial
        {
            get => m_Materials.Length > 0 ? m_Materials[0] : null;
            set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; ownsMaterial = false; }
        }
        public Material[] sharedMaterials { get => (Material[])m_Materials.Clone(); set { m_Materials = (Material[])(value ?? new Material[0]).Clone(); ownsMaterial = false; } }
        public Material[] materials
        {
            get
            {
                if (!ownsMaterial) { for (int i = 0; i < m_Materials.Length; i++) if (m_Materials[i] != null) { var m = new Material(m_Materials[i]); m.name = m_Materials[i].name + " (Instance)"; m_Materials[i] = m; } ownsMaterial = true; }
                return (Material[])m_Materials.Clone();
            }
            set { m_Materials = (Material[])(value ?? new Material[0]).Clone(); ownsMaterial = true; }
        }
        /// <summary>The box of the drawn mesh in the object's space (a unit box unless set).</summary>
        public virtual Bounds localBounds { get => m_LocalBounds; set => m_LocalBounds = value; }
        public Bounds bounds => Rendering.WorldBounds(transform, localBounds);
    }

    public class MeshRenderer : Renderer { }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public int[] triangles { get; set; } = new int[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Bounds bounds { get; set; } = new Bounds(Vector3.zero, Vector3.one);
        public void RecalculateBounds()
        {
            if (vertices.Length == 0) { bounds = new Bounds(); return; }
            var b = new Bounds(vertices[0], Vector3.zero); foreach (var v in vertices) b.Encapsulate(v); bounds = b;
        }
        public void RecalculateNormals() { }
    }
    public class MeshFilter : Component
    {
        [SerializeField] Mesh m_Mesh;
        public Mesh sharedMesh { get => m_Mesh; set => m_Mesh = value; }
        public Mesh mesh { get => m_Mesh; set => m_Mesh = value; }
    }

    public enum SpriteDrawMode { Simple = 0, Sliced = 1, Tiled = 2 }
    public enum SpriteMaskInteraction { None, VisibleInsideMask, VisibleOutsideMask }

    public class SpriteRenderer : Renderer
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_FlipX, m_FlipY;
        [SerializeField] SpriteDrawMode m_DrawMode;
        [SerializeField] Vector2 m_Size = Vector2.one;
        static Material spritesDefault;
        /// <summary>As in Unity, a new SpriteRenderer draws with the shared "Sprites-Default" material.</summary>
        public SpriteRenderer()
        {
            if (!spritesDefault) { spritesDefault = new Material(Shader.Find("Sprites/Default")); spritesDefault.name = "Sprites-Default"; }
            sharedMaterial = spritesDefault;
        }
        public Sprite sprite { get => m_Sprite; set { m_Sprite = value; if (value != null && m_DrawMode == SpriteDrawMode.Simple) m_Size = value.bounds.size; } }
        public Color color { get => m_Color; set => m_Color = value; }
        public bool flipX { get => m_FlipX; set => m_FlipX = value; }
        public bool flipY { get => m_FlipY; set => m_FlipY = value; }
        public SpriteDrawMode drawMode { get => m_DrawMode; set => m_DrawMode = value; }
        public Vector2 size { get => m_Size; set => m_Size = value; }
        public SpriteMaskInteraction maskInteraction { get; set; }
        public override Bounds localBounds
        {
            get
            {
                if (m_DrawMode != SpriteDrawMode.Simple) return new Bounds(Vector3.zero, new Vector3(m_Size.x, m_Size.y, 0));
                return m_Sprite != null ? m_Sprite.bounds : new Bounds();
            }
            set => base.localBounds = value;
        }
    }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> known = new Dictionary<string, Shader>();
        public static Shader Find(string name) { if (!known.TryGetValue(name, out var s)) known[name] = s = new Shader { name = name }; return s; }
        public static int PropertyToID(string name) => name.GetHashCode();
        public int renderQueue { get; set; } = 2000;
    }

    public class Material : Object
    {
        [SerializeField] Shader m_Shader;
        [NonSerialized] Dictionary<string, object> props = new Dictionary<string, object>();
        [NonSerialized] HashSet<string> keywords = new HashSet<string>();
        public Material(Shader shader) { m_Shader = shader; name = shader != null ? shader.name : ""; }
        public Material(Material source) { CopyPropertiesFromMaterial(source); m_Shader = source.m_Shader; name = source.name; }
        Material() { }
        public Shader shader { get => m_Shader; set => m_Shader = value; }
        public int renderQueue { get; set; } = 2000;
        public string[] shaderKeywords { get => new List<string>(keywords).ToArray(); set => keywords = new HashSet<string>(value ?? new string[0]); }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public Vector2 mainTextureOffset { get => Get("_MainTex_ST_o", Vector2.zero); set => props["_MainTex_ST_o"] = value; }
        public Vector2 mainTextureScale { get => Get("_MainTex_ST_s", Vector2.one); set => props["_MainTex_ST_s"] = value; }
        T Get<T>(string n, T d) => props.TryGetValue(n, out var v) && v is T t ? t : d;
        public bool HasProperty(string name) => props.ContainsKey(name) || name == "_Color" || name == "_MainTex";
        public void SetColor(string name, Color value) => props[name] = value;
        public Color GetColor(string name) => Get(name, Color.white);
        public void SetTexture(string name, Texture value) => props[name] = value;
        public Texture GetTexture(string name) => Get<Texture>(name, null);
        public void SetFloat(string name, float value) => props[name] = value;
        public float GetFloat(string name) => Get(name, 0f);
        public void SetInt(string name, int value) => props[name] = (float)value;
        public int GetInt(string name) => (int)Get(name, 0f);
        public void SetVector(string name, Vector4 value) => props[name] = value;
        public Vector4 GetVector(string name) => Get(name, Vector4.zero);
        public void EnableKeyword(string keyword) => keywords.Add(keyword);
        public void DisableKeyword(string keyword) => keywords.Remove(keyword);
        public bool IsKeywordEnabled(string keyword) => keywords.Contains(keyword);
        public void CopyPropertiesFromMaterial(Material mat) { props = new Dictionary<string, object>(mat.props); keywords = new HashSet<string>(mat.keywords); renderQueue = mat.renderQueue; }
    }

    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2, MirrorOnce = 3 }
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, R16 = 9, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14, RGBAFloat = 20, ETC2_RGBA8 = 47 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;
        public int anisoLevel { get; set; } = 1;
        public float mipMapBias { get; set; }
    }

    /// <summary>Real pixels, row 0 at the bottom as in Unity. New textures are opaque white.</summary>
    public sealed class Texture2D : Texture
    {
        [SerializeField] int m_Width, m_Height;
        [SerializeField] TextureFormat m_Format;
        [SerializeField] Color32[] m_Pixels;
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) { Init(width, height); m_Format = textureFormat; }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear) : this(width, height, textureFormat, mipChain) { }
        Texture2D() { }
        void Init(int w, int h)
        {
            if (w < 0 || h < 0) throw new ArgumentException("Texture dimensions must be positive");
            m_Width = w; m_Height = h; m_Pixels = new Color32[w * h];
            for (int i = 0; i < m_Pixels.Length; i++) m_Pixels[i] = new Color32(255, 255, 255, 255);
        }
        internal void CopyPixelsFrom(Texture2D t) { m_Width = t.m_Width; m_Height = t.m_Height; m_Pixels = (Color32[])t.m_Pixels.Clone(); }
        public override int width { get => m_Width; set => throw new NotSupportedException("Texture2D width is read-only; use Resize"); }
        public override int height { get => m_Height; set => throw new NotSupportedException("Texture2D height is read-only; use Resize"); }
        public TextureFormat format => m_Format;
        public bool isReadable => true;
        public int mipmapCount => 1;
        public static Texture2D whiteTexture => new Texture2D(4, 4);
        public static Texture2D blackTexture { get { var t = new Texture2D(4, 4); var p = t.m_Pixels; for (int i = 0; i < p.Length; i++) p[i] = new Color32(0, 0, 0, 0); return t; } }

        int Index(int x, int y)
        {
            if (wrapMode == TextureWrapMode.Clamp) { x = Mathf.Clamp(x, 0, m_Width - 1); y = Mathf.Clamp(y, 0, m_Height - 1); }
            else { x = ((x % m_Width) + m_Width) % m_Width; y = ((y % m_Height) + m_Height) % m_Height; }
            return y * m_Width + x;
        }
        public Color GetPixel(int x, int y) => m_Width == 0 || m_Height == 0 ? Color.clear : (Color)m_Pixels[Index(x, y)];
        public Color GetPixelBilinear(float u, float v) => GetPixel((int)Math.Floor(u * m_Width), (int)Math.Floor(v * m_Height));
        public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < m_Width && y < m_Height) m_Pixels[y * m_Width + x] = color; }
        public Color32[] GetPixels32() => (Color32[])m_Pixels.Clone();
        public Color32[] GetPixels32(int miplevel) => GetPixels32();
        public void SetPixels32(Color32[] colors) => SetPixels32(colors, 0);
        public void SetPixels32(Color32[] colors, int miplevel)
        {
            if (colors == null || colors.Length < m_Pixels.Length) throw new ArgumentException("SetPixels32 called with invalid number of pixels in the array");
            Array.Copy(colors, m_Pixels, m_Pixels.Length);
        }
        public void SetPixels32(int x, int y, int blockWidth, int blockHeight, Color32[] colors, int miplevel = 0)
        {
            for (int j = 0; j < blockHeight; j++) for (int i = 0; i < blockWidth; i++) SetPixel(x + i, y + j, colors[j * blockWidth + i]);
        }
        public Color[] GetPixels() => Array.ConvertAll(m_Pixels, c => (Color)c);
        public Color[] GetPixels(int miplevel) => GetPixels();
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight, int miplevel = 0)
        {
            var r = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++) for (int i = 0; i < blockWidth; i++) r[j * blockWidth + i] = GetPixel(x + i, y + j);
            return r;
        }
        public void SetPixels(Color[] colors, int miplevel = 0)
        {
            if (colors == null || colors.Length < m_Pixels.Length) throw new ArgumentException("SetPixels called with invalid number of pixels in the array");
            for (int i = 0; i < m_Pixels.Length; i++) m_Pixels[i] = colors[i];
        }
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors, int miplevel = 0)
        {
            for (int j = 0; j < blockHeight; j++) for (int i = 0; i < blockWidth; i++) SetPixel(x + i, y + j, colors[j * blockWidth + i]);
        }
        public void Apply() { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable = false) { }
        public bool Resize(int width, int height) { Init(width, height); return true; }
        public bool Resize(int width, int height, TextureFormat format, bool hasMipMap) { Init(width, height); m_Format = format; return true; }
        public bool Reinitialize(int width, int height) => Resize(width, height);

        /// <summary>PNG rows run top to bottom; Unity's row 0 is the bottom one.</summary>
        public byte[] EncodeToPNG()
        {
            var b = PngBuilder.Create(m_Width, m_Height, true);
            for (int y = 0; y < m_Height; y++)
                for (int x = 0; x < m_Width; x++)
                {
                    var c = m_Pixels[(m_Height - 1 - y) * m_Width + x];
                    b.SetPixel(new Pixel(c.r, c.g, c.b, c.a, false), x, y);
                }
            return b.Save();
        }
        /// <summary>Replaces size and pixels with the PNG's; false (texture unchanged) when the data is no PNG.</summary>
        public bool LoadImage(byte[] data) => LoadImage(data, false);
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            if (data == null || data.Length == 0) return false;
            Png png;
            try { png = Png.Open(data); } catch (Exception) { return false; }
            int w = png.Width, h = png.Height;
            var px = new Color32[w * h];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    var p = png.GetPixel(x, y);
                    px[(h - 1 - y) * w + x] = new Color32(p.R, p.G, p.B, p.A);
                }
            m_Width = w; m_Height = h; m_Pixels = px; m_Format = TextureFormat.RGBA32;
            return true;
        }
    }

    public static class ImageConversion
    {
        public static byte[] EncodeToPNG(this Texture2D tex) => tex.EncodeToPNG();
        public static bool LoadImage(this Texture2D tex, byte[] data, bool markNonReadable) => tex.LoadImage(data, markNonReadable);
        public static bool LoadImage(this Texture2D tex, byte[] data) => tex.LoadImage(data);
    }

    public enum SpriteMeshType { FullRect = 0, Tight = 1 }

    public sealed class Sprite : Object
    {
        [SerializeField] Texture2D m_Texture;
        [SerializeField] Rect m_Rect;
        [SerializeField] Vector2 m_Pivot;
        [SerializeField] float m_PixelsPerUnit = 100;
        [SerializeField] Vector4 m_Border;
        Sprite() { }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f, uint extrude = 0, SpriteMeshType meshType = SpriteMeshType.Tight, Vector4 border = default)
        {
            if (texture == null) return null;
            return new Sprite { m_Texture = texture, m_Rect = rect, m_Pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), m_PixelsPerUnit = pixelsPerUnit, m_Border = border };
        }
        public Texture2D texture => m_Texture;
        public Rect rect => m_Rect;
        public Rect textureRect => m_Rect;
        /// <summary>In pixels, from the rect's bottom-left corner.</summary>
        public Vector2 pivot => m_Pivot;
        public float pixelsPerUnit => m_PixelsPerUnit;
        public Vector4 border => m_Border;
        public Bounds bounds
        {
            get
            {
                var size = new Vector3(m_Rect.width / m_PixelsPerUnit, m_Rect.height / m_PixelsPerUnit, 0);
                var center = new Vector3((m_Rect.width / 2 - m_Pivot.x) / m_PixelsPerUnit, (m_Rect.height / 2 - m_Pivot.y) / m_PixelsPerUnit, 0);
                return new Bounds(center, size);
            }
        }
    }

    public class TextAsset : Object
    {
        [SerializeField] string m_Text = "";
        public TextAsset() { }
        public TextAsset(string text) { m_Text = text ?? ""; }
        public string text => m_Text;
        public byte[] bytes => System.Text.Encoding.UTF8.GetBytes(m_Text);
        public override string ToString() => m_Text;
    }
}
