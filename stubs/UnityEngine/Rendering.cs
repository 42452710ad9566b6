// Stand-in for the Unity engine: rendering state only, nothing is drawn (Camera, Renderer, MeshRenderer, SpriteRenderer, Material,
// Shader, Texture2D with real pixels and PNG through BigGustave, Sprite, TextAsset).
using System;
using System.Collections.Generic;
using BigGustave;

namespace UnityEngine;

/// <summary>
/// Camera maps screen points to world points and rays from its viewport rect, its size or field of
/// view, and its transform; Texture2D stores pixels bottom row first and flips the rows when it
/// reads or writes PNG data.
/// </summary>
public class Camera : Behaviour
{
    /// <summary>
    /// A new camera here is orthographic with size 5, whereas a Camera added in Unity starts in
    /// perspective.
    /// </summary>
    [SerializeField] bool m_Orthographic = true;
    [SerializeField] float m_OrthographicSize = 5, m_FieldOfView = 60, m_Near = 0.3f;
    [SerializeField] Rect m_Rect = new Rect(0, 0, 1, 1);
    float? aspectSet;
    static readonly List<Camera> cams = new List<Camera>();
    internal static void Register(Camera c) { cams.RemoveAll(x => x.destroyed); cams.Add(c); }
    internal static void ResetAll() => cams.Clear();
    public static Camera main { get { foreach (var c in cams) if (c.isActiveAndEnabled && !c.destroyed && !c.go.isAsset && c.go.CompareTag("MainCamera")) return c; return null; } }
    public bool orthographic { get => m_Orthographic; set => m_Orthographic = value; }
    public float orthographicSize { get => m_OrthographicSize; set => m_OrthographicSize = value; }
    public Rect pixelRect => new Rect(m_Rect.x * Screen.width, m_Rect.y * Screen.height, m_Rect.width * Screen.width, m_Rect.height * Screen.height);
    public float aspect { get => aspectSet ?? (pixelRect.height >= 1 ? pixelRect.width / pixelRect.height : 1); set => aspectSet = value; }
    Vector3 ViewportToWorldPoint(Vector3 v)
    {
        float hh = m_Orthographic ? m_OrthographicSize : (float)Math.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad) * v.z;
        var local = new Vector3((v.x - 0.5f) * 2 * hh * aspect, (v.y - 0.5f) * 2 * hh, v.z);
        return transform.position + transform.rotation * local;
    }
    Vector3 ScreenToViewportPoint(Vector3 p) { var r = pixelRect; return new Vector3((p.x - r.x) / r.width, (p.y - r.y) / r.height, p.z); }
    // z of the screen point is the distance along the camera's forward axis
    public Vector3 ScreenToWorldPoint(Vector3 position) => ViewportToWorldPoint(ScreenToViewportPoint(position));
    public Ray ScreenPointToRay(Vector3 position)
    {
        var v = ScreenToViewportPoint(position);
        var origin = ViewportToWorldPoint(new Vector3(v.x, v.y, m_Near));
        return new Ray(origin, m_Orthographic ? transform.forward : origin - transform.position);
    }
}

public class Renderer : Component
{
    [SerializeField] bool m_Enabled = true;
    [SerializeField] Material[] m_Materials = new Material[1];
    bool ownsMaterial;
    public bool enabled { get => m_Enabled; set => m_Enabled = value; }
    // the first use makes this renderer's own copy of the shared material, named "<name> (Instance)"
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
    public virtual Bounds localBounds => new Bounds(Vector3.zero, Vector3.one);
    public Bounds bounds
    {
        get
        {
            var t = transform;
            var local = localBounds;
            var b = new Bounds(t.TransformPoint(local.center), Vector3.zero);
            var e = local.extents;
            for (int i = 0; i < 8; i++)
                b.Encapsulate(t.TransformPoint(local.center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
            return b;
        }
    }
}

/// <summary>
/// MeshRenderer adds nothing here, so its bounds are always the unit cube around the object's
/// origin carried through its transform, while Unity's bounds come from the mesh.
/// </summary>
public class MeshRenderer : Renderer { }

public class SpriteRenderer : Renderer
{
    [SerializeField] Sprite m_Sprite;
    [SerializeField] Vector2 m_Size = Vector2.one;
    static Material spritesDefault;
    // as in Unity, a new SpriteRenderer draws with the shared "Sprites-Default" material
    public SpriteRenderer()
    {
        if (!spritesDefault) { spritesDefault = new Material(Shader.Find("Sprites/Default")); spritesDefault.name = "Sprites-Default"; }
        sharedMaterial = spritesDefault;
    }
    public Sprite sprite { get => m_Sprite; set { m_Sprite = value; if (value != null) m_Size = value.bounds.size; } }
    public Vector2 size { get => m_Size; set => m_Size = value; }
    public override Bounds localBounds => m_Sprite != null ? m_Sprite.bounds : new Bounds();
}

public sealed class Shader : Object
{
    static readonly Dictionary<string, Shader> known = new Dictionary<string, Shader>();
    /// <summary>
    /// Any name yields a shader, which is created and cached on the first request, whereas Unity's
    /// Shader.Find returns null for a name it does not know.
    /// </summary>
    public static Shader Find(string name) { if (!known.TryGetValue(name, out var s)) known[name] = s = new Shader { name = name }; return s; }
}

public class Material : Object
{
    [SerializeField] Shader m_Shader;
    [NonSerialized] Dictionary<string, object> props = new Dictionary<string, object>();
    public Material(Shader shader) { m_Shader = shader; name = shader != null ? shader.name : ""; }
    public Material(Material source) { props = new Dictionary<string, object>(source.props); m_Shader = source.m_Shader; name = source.name; }
    public Color color { get => props.TryGetValue("_Color", out var v) && v is Color c ? c : Color.white; set => props["_Color"] = value; }
    public Texture mainTexture { get => props.TryGetValue("_MainTex", out var v) ? v as Texture : null; set => props["_MainTex"] = value; }
}

public class Texture : Object { }

// real pixels, row 0 at the bottom as in Unity; new textures are opaque white
public sealed class Texture2D : Texture
{
    [SerializeField] int m_Width, m_Height;
    [SerializeField] Color32[] m_Pixels;
    public Texture2D(int width, int height)
    {
        if (width < 0 || height < 0) throw new ArgumentException("Texture dimensions must be positive");
        m_Width = width;
        m_Height = height;
        m_Pixels = new Color32[width * height];
        for (int i = 0; i < m_Pixels.Length; i++) m_Pixels[i] = new Color32(255, 255, 255, 255);
    }
    Texture2D() { }
    internal void CopyPixelsFrom(Texture2D t) { m_Width = t.m_Width; m_Height = t.m_Height; m_Pixels = (Color32[])t.m_Pixels.Clone(); }
    public Color32[] GetPixels32() => (Color32[])m_Pixels.Clone();
    public void SetPixels32(Color32[] colors)
    {
        if (colors == null || colors.Length < m_Pixels.Length) throw new ArgumentException("SetPixels32 called with invalid number of pixels in the array");
        Array.Copy(colors, m_Pixels, m_Pixels.Length);
    }
    /// <summary>
    /// Does nothing here, where Unity uploads the pixel changes to the GPU.
    /// </summary>
    public void Apply() { }
    // PNG rows run top to bottom; Unity's row 0 is the bottom one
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
    // replaces size and pixels with the PNG's; false (texture unchanged) when the data is no PNG
    public bool LoadImage(byte[] data)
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
        m_Width = w;
        m_Height = h;
        m_Pixels = px;
        return true;
    }
}

public sealed class Sprite : Object
{
    [SerializeField] Rect m_Rect;
    [SerializeField] Vector2 m_Pivot;
    [SerializeField] float m_PixelsPerUnit = 100;
    Sprite() { }
    public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
    {
        if (texture == null) return null;
        // The texture is only checked for null and is not stored, so the sprite keeps no link to
        // it, unlike Unity's Sprite.texture.
        return new Sprite { m_Rect = rect, m_Pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), m_PixelsPerUnit = pixelsPerUnit };
    }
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
}
