// Stand-in for Unity's rendering, audio and canvas types (Unity is not here): they hold what the game gives them;
// nothing is drawn or heard. Textures, sprites, clips and fonts that the repo lacks are blank placeholders.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp, Mirror, MirrorOnce }
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum TextAlignment { Left, Center, Right }

    public class Texture : Object
    {
        public virtual int width { get; set; } = 1;
        public virtual int height { get; set; } = 1;
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
        public int anisoLevel { get; set; } = 1;
    }

    public class Texture2D : Texture
    {
        Color32[] pixels;
        public Texture2D() : this(1, 1) { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; pixels = new Color32[width * height]; }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain, bool linear) : this(width, height) { }
        /// <summary>
        /// An array of any length is stored as it is; Unity rejects a pixel array whose length does
        /// not match width times height.
        /// </summary>
        public void SetPixels32(Color32[] colors) { pixels = (Color32[])colors.Clone(); }
        public Color32[] GetPixels32() { return (Color32[])pixels.Clone(); }
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        /// <summary>Reads the size from a PNG header; the pixels stay blank.</summary>
        public bool LoadImage(byte[] data)
        {
            // Only data with the PNG signature is accepted, so JPEG data returns false here, while
            // Unity decodes JPEG as well.
            if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
            width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
            height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            pixels = new Color32[width * height];
            return true;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Texture2D associatedAlphaSplitTexture { get { return null; } }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;
        public Vector4 border { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite { texture = texture, rect = rect, pivot = Vector2.Scale(pivot, rect.size), pixelsPerUnit = pixelsPerUnit };
        }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Every name gives a new shader here, while Unity returns null for a shader it cannot
        /// find.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> props = new Dictionary<string, object>();
        readonly HashSet<string> keywords = new HashSet<string>();
        public Shader shader { get; set; }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source.shader; props = new Dictionary<string, object>(source.props); keywords = new HashSet<string>(source.keywords); }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public void SetColor(string name, Color value) { props[name] = value; }
        public Color GetColor(string name) { return props.TryGetValue(name, out var v) ? (Color)v : Color.white; }
        public void SetFloat(string name, float value) { props[name] = value; }
        public float GetFloat(string name) { return props.TryGetValue(name, out var v) ? (float)v : 0f; }
        public void SetTexture(string name, Texture value) { props[name] = value; }
        public Texture GetTexture(string name) { return props.TryGetValue(name, out var v) ? (Texture)v : null; }
        public void EnableKeyword(string keyword) { keywords.Add(keyword); }
    }

    public sealed class Mesh : Object
    {
        /// <summary>
        /// These properties return and keep the stored arrays themselves, so editing a returned
        /// array changes the mesh; Unity's getters return copies, and its triangle setter checks
        /// indices against the vertex count.
        /// </summary>
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector3[] normals { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Color[] colors { get { return Array.ConvertAll(colors32, c => (Color)c); } set { colors32 = Array.ConvertAll(value, c => (Color32)c); } }
        public Color32[] colors32 { get; set; } = new Color32[0];
        public int[] triangles { get; set; } = new int[0];
        public int vertexCount { get { return vertices.Length; } }
        public void MarkDynamic() { }
        public void Clear() { Clear(true); }
        public void Clear(bool keepVertexLayout) { vertices = new Vector3[0]; normals = new Vector3[0]; uv = new Vector2[0]; colors32 = new Color32[0]; triangles = new int[0]; }
        public void SetVertices(List<Vector3> inVertices) { vertices = inVertices.ToArray(); }
        /// <summary>
        /// Channels other than 0 are silently dropped; Unity stores UVs in the higher channels too.
        /// </summary>
        public void SetUVs(int channel, List<Vector2> uvs) { if (channel == 0) uv = uvs.ToArray(); }
        public void SetColors(List<Color> inColors) { colors = inColors.ToArray(); }
        public void SetColors(List<Color32> inColors) { colors32 = inColors.ToArray(); }
        /// <summary>
        /// The submesh index is ignored and the list replaces the only triangle list, whereas Unity
        /// writes to the given submesh.
        /// </summary>
        public void SetTriangles(List<int> inTriangles, int submesh) { triangles = inTriangles.ToArray(); }
        public void SetTriangles(int[] inTriangles, int submesh) { triangles = (int[])inTriangles.Clone(); }
    }

    public class MeshFilter : Component
    {
        [SerializeField] Mesh m_Mesh;
        /// <summary>
        /// The assigned mesh is returned as it is, so every filter sharing it sees changes; Unity's
        /// mesh getter first duplicates a shared mesh for this filter.
        /// </summary>
        public Mesh mesh { get { return m_Mesh ?? (m_Mesh = new Mesh()); } set { m_Mesh = value; } }
    }

    public class Renderer : Component
    {
        [SerializeField] Material m_Material;
        public bool enabled { get; set; } = true;
        /// <summary>
        /// material returns the same object as sharedMaterial, so changing it changes every
        /// renderer that shares it; Unity's material getter makes a per-renderer copy on first use.
        /// </summary>
        public Material material { get { return m_Material; } set { m_Material = value; } }
        public Material sharedMaterial { get { return m_Material; } set { m_Material = value; } }
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
    }
    public class MeshRenderer : Renderer { }
    public class SpriteRenderer : Renderer { public Sprite sprite { get; set; } public Color color { get; set; } = Color.white; }
    public class TrailRenderer : Renderer { public float time { get; set; } = 5f; public void Clear() { } }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public bool isPaused { get; private set; }
        public void Play() { isPlaying = true; isPaused = false; }
        public void Pause() { isPaused = true; isPlaying = false; }
        public void Stop() { isPlaying = false; isPaused = false; }
    }

    public class RuntimeAnimatorController : Object { }
    public class Animator : Behaviour { public RuntimeAnimatorController runtimeAnimatorController { get; set; } }

    public class Collider2D : Behaviour { }
    public class PolygonCollider2D : Collider2D { public Vector2[] points { get; set; } = new Vector2[0]; }

    public class Camera : Behaviour
    {
        /// <summary>
        /// Any active Camera counts here, the first one found; Unity's main is the first enabled
        /// camera tagged MainCamera.
        /// </summary>
        public static Camera main { get { return FindObjectOfType<Camera>(); } }
        public float orthographicSize { get; set; } = 5f;
        public float aspect { get { return (float)Screen.width / Screen.height; } }
        Vector3 Center { get { return transform.position; } }
        /// <summary>
        /// The mapping ignores the camera's rotation and has no perspective projection, so it
        /// matches Unity only for an unrotated orthographic camera looking along +z.
        /// </summary>
        public Vector3 ViewportToWorldPoint(Vector3 p)
        {
            float h = orthographicSize * 2f, w = h * aspect;
            return new Vector3(Center.x + (p.x - 0.5f) * w, Center.y + (p.y - 0.5f) * h, Center.z + p.z);
        }
        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            float h = orthographicSize * 2f, w = h * aspect;
            return new Vector3((p.x - Center.x) / w + 0.5f, (p.y - Center.y) / h + 0.5f, p.z - Center.z);
        }
        public Vector3 ScreenToViewportPoint(Vector3 p) { return new Vector3(p.x / Screen.width, p.y / Screen.height, p.z); }
        public Vector3 ScreenToWorldPoint(Vector3 p) { return ViewportToWorldPoint(ScreenToViewportPoint(p)); }
    }

    public sealed class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public bool overrideSorting { get; set; }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }

    public sealed class CanvasRenderer : Component
    {
        Color color = Color.white;
        Mesh mesh;
        public void SetColor(Color c) { color = c; }
        public Color GetColor() { return color; }
        public void SetAlpha(float a) { color.a = a; }
        public void SetMesh(Mesh m) { mesh = m; }
        public Mesh GetMesh() { return mesh; }
    }

    public class AudioClip : Object
    {
        public float length { get; set; } = 1f;
        public int frequency { get; set; } = 44100;
    }
    public sealed class AudioListener : Behaviour { public static float volume { get; set; } = 1f; public static bool pause { get; set; } }

    /// <summary>Plays nothing, but keeps its clip, volume and a play position that advances with Time.</summary>
    public sealed class AudioSource : Behaviour
    {
        float startedAt, pausedAt;
        bool playing, paused;
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool isPlaying
        {
            get
            {
                if (!playing || paused) return false;
                if (!loop && clip != null && time >= clip.length) playing = false;
                return playing;
            }
        }
        public float time
        {
            get { float t = paused ? pausedAt : (Time.time - startedAt) * pitch; return loop && clip != null && clip.length > 0 ? t % clip.length : t; }
            set { startedAt = Time.time - value / (pitch == 0 ? 1 : pitch); pausedAt = value; }
        }
        public void Play() { playing = true; paused = false; startedAt = Time.time; }
        public void Stop() { playing = false; paused = false; }
        public void Pause() { if (playing) { pausedAt = time; paused = true; } }
    }

    public struct CharacterInfo
    {
        public int index, size;
        public FontStyle style;
        public int advance, glyphWidth, glyphHeight, minX, maxX, minY, maxY;
        public Vector2 uvBottomLeft, uvBottomRight, uvTopLeft, uvTopRight;
    }

    /// <summary>A font with no glyph images: each character is a box of half its size wide.</summary>
    public sealed class Font : Object
    {
        public static event Action<Font> textureRebuilt;
        public Material material { get; set; } = new Material(Shader.Find("UI/Default Font")) { mainTexture = new Texture2D(1, 1) };
        public void RequestCharactersInTexture(string characters, int size = 0, FontStyle style = FontStyle.Normal) { }
        /// <summary>
        /// Always returns true; Unity returns false for a character that has not been requested
        /// into the font texture.
        /// </summary>
        public bool GetCharacterInfo(char ch, out CharacterInfo info, int size, FontStyle style)
        {
            int s = size <= 0 ? 14 : size;
            info = new CharacterInfo { index = ch, size = s, style = style, advance = s / 2, glyphWidth = s / 2, glyphHeight = s, minX = 0, maxX = s / 2, minY = 0, maxY = s, uvTopRight = Vector2.one, uvBottomRight = new Vector2(1, 0), uvTopLeft = new Vector2(0, 1) };
            return true;
        }
        internal static void Rebuilt(Font f) { textureRebuilt?.Invoke(f); }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
    }

    public class GUIStyleState { public Color textColor { get; set; } }
    /// <summary>
    /// The copy constructor copies nothing, so the new style has default font size, style and text
    /// colour; Unity's copies all settings of the source style.
    /// </summary>
    public class GUIStyle { public int fontSize { get; set; } public FontStyle fontStyle { get; set; } public GUIStyleState normal { get; set; } = new GUIStyleState(); public GUIStyle() { } public GUIStyle(GUIStyle other) { } }
    public class GUIContent { public string text; public GUIContent() { } public GUIContent(string text) { this.text = text; } }
    public static class GUI
    {
        public static void Label(Rect position, string text) { }
        public static void Label(Rect position, string text, GUIStyle style) { }
        public static void Label(Rect position, GUIContent content, GUIStyle style) { }
    }

    /// <summary>No network here: every request ends with an error.</summary>
    public sealed class WWW : IDisposable
    {
        public WWW(string url) { this.url = url; }
        public string url { get; private set; }
        public bool isDone { get { return true; } }
        public string error { get { return "no network in the engine stand-in"; } }
        public string text { get { return ""; } }
        public byte[] bytes { get { return new byte[0]; } }
        public Texture2D texture { get { return null; } }
        public void Dispose() { }
    }
}

namespace UnityEngine.Sprites
{
    public static class DataUtility
    {
        public static Vector4 GetOuterUV(Sprite sprite)
        {
            if (sprite == null || sprite.texture == null) return new Vector4(0, 0, 1, 1);
            var r = sprite.rect; float w = sprite.texture.width, h = sprite.texture.height;
            return new Vector4(r.xMin / w, r.yMin / h, r.xMax / w, r.yMax / h);
        }
        public static Vector4 GetInnerUV(Sprite sprite)
        {
            if (sprite == null || sprite.texture == null) return new Vector4(0, 0, 1, 1);
            var r = sprite.rect; var b = sprite.border; float w = sprite.texture.width, h = sprite.texture.height;
            return new Vector4((r.xMin + b.x) / w, (r.yMin + b.y) / h, (r.xMax - b.z) / w, (r.yMax - b.w) / h);
        }
        public static Vector4 GetPadding(Sprite sprite) { return Vector4.zero; }
    }
}

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }
}
