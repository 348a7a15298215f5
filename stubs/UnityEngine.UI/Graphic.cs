// Stand-in for UnityEngine.UI's graphics (Unity is not here): Graphic, MaskableGraphic, Image, RawImage, Text,
// the mesh effects and VertexHelper. Nothing is drawn: a dirty graphic is rebuilt at the end of the frame by calling
// its OnPopulateMesh, and the vertices it gives are kept in its CanvasRenderer's mesh.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        protected static Texture2D s_WhiteTexture = new Texture2D(1, 1) { name = "UnityWhite" };
        static Material s_DefaultUI;
        public static Material defaultGraphicMaterial { get { return s_DefaultUI ?? (s_DefaultUI = new Material((Shader)null) { name = "Default UI Material" }); } }

        [SerializeField] protected Material m_Material;
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_RaycastTarget = true;
        [NonSerialized] Mesh workerMesh;

        public virtual Color color { get { return m_Color; } set { m_Color = value; SetVerticesDirty(); } }
        public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
        public virtual Material defaultMaterial { get { return defaultGraphicMaterial; } }
        public virtual Material material { get { return m_Material != null ? m_Material : defaultMaterial; } set { m_Material = value; SetMaterialDirty(); } }
        public virtual Texture mainTexture { get { return s_WhiteTexture; } }
        public RectTransform rectTransform { get { return (RectTransform)transform; } }
        public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }
        public CanvasRenderer canvasRenderer { get { return GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>(); } }

        public virtual void SetAllDirty() { SetVerticesDirty(); SetMaterialDirty(); }
        public virtual void SetVerticesDirty() { EngineLoop.dirtyGraphics.Add(this); }
        /// <summary>
        /// Empty here, while Unity queues the graphic for a material rebuild.
        /// </summary>
        public virtual void SetMaterialDirty() { }

        protected override void OnEnable() { SetAllDirty(); }
        /// <summary>
        /// Empty here, while Unity clears the renderer and removes the graphic from its rebuild and
        /// raycast registries.
        /// </summary>
        protected override void OnDisable() { }

        /// <summary>
        /// Returns the rect as it is, while Unity snaps it to pixels on a pixel-perfect canvas.
        /// </summary>
        public Rect GetPixelAdjustedRect() { return rectTransform.rect; }

        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            var r = GetPixelAdjustedRect();
            Color32 c = color;
            vh.Clear();
            vh.AddVert(new Vector3(r.xMin, r.yMin), c, new Vector2(0, 0));
            vh.AddVert(new Vector3(r.xMin, r.yMax), c, new Vector2(0, 1));
            vh.AddVert(new Vector3(r.xMax, r.yMax), c, new Vector2(1, 1));
            vh.AddVert(new Vector3(r.xMax, r.yMin), c, new Vector2(1, 0));
            vh.AddTriangle(0, 1, 2);
            vh.AddTriangle(2, 3, 0);
        }

        /// <summary>What the canvas does before it draws: fill the mesh from OnPopulateMesh and the mesh effects.</summary>
        public virtual void Rebuild()
        {
            var vh = new VertexHelper();
            OnPopulateMesh(vh);
            if (workerMesh == null) workerMesh = new Mesh();
            vh.FillMesh(workerMesh);
            canvasRenderer.SetMesh(workerMesh);
        }

        /// <summary>
        /// Sets the color at once and ignores the duration, time scale and alpha flags, unlike
        /// Unity, which tweens the color over the duration.
        /// </summary>
        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha) { canvasRenderer.SetColor(targetColor); }
    }

    public abstract class MaskableGraphic : Graphic
    {
        public bool maskable { get; set; } = true;
    }

    /// <summary>
    /// Uses the base quad with full UVs, ignoring the sprite rect, type and fillAmount, unlike
    /// Unity, which meshes according to the image type.
    /// </summary>
    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        [SerializeField] Sprite m_Sprite;
        [SerializeField] Type m_Type;
        [SerializeField] float m_FillAmount = 1f;
        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; SetAllDirty(); } }
        public Type type { get { return m_Type; } set { m_Type = value; SetVerticesDirty(); } }
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); SetVerticesDirty(); } }
        public override Texture mainTexture { get { return m_Sprite != null ? m_Sprite.texture : s_WhiteTexture; } }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] Texture m_Texture;
        [SerializeField] Rect m_UVRect = new Rect(0, 0, 1, 1);
        public Texture texture { get { return m_Texture; } set { m_Texture = value; SetMaterialDirty(); } }
        public Rect uvRect { get { return m_UVRect; } set { m_UVRect = value; SetVerticesDirty(); } }
        public override Texture mainTexture { get { return m_Texture != null ? m_Texture : s_WhiteTexture; } }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = "";
        [SerializeField] Font m_Font;
        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; SetVerticesDirty(); } }
        public Font font { get { return m_Font; } set { m_Font = value; SetAllDirty(); } }
        public int fontSize { get; set; } = 14;
        public FontStyle fontStyle { get; set; }
        public TextAnchor alignment { get; set; }
        public bool resizeTextForBestFit { get; set; }
        /// <summary>
        /// A rough estimate of half the font size per character. Unity measures the text with its
        /// font.
        /// </summary>
        public virtual float preferredWidth { get { return m_Text.Length * fontSize * 0.5f; } }
        public virtual float preferredHeight { get { return m_Text.Split('\n').Length * fontSize; } }
        public override Texture mainTexture { get { return font != null && font.material != null ? font.material.mainTexture : s_WhiteTexture; } }
        /// <summary>
        /// Gives no vertices at all here, whereas Unity builds a quad for each glyph.
        /// </summary>
        protected override void OnPopulateMesh(VertexHelper vh) { vh.Clear(); }
    }

    /// <summary>
    /// Only holds its values, while Unity's Shadow and Outline add offset copies of the graphic's
    /// vertices.
    /// </summary>
    public class Shadow : UIBehaviour
    {
        [SerializeField] Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);
        [SerializeField] Vector2 m_EffectDistance = new Vector2(1f, -1f);
        public Color effectColor { get { return m_EffectColor; } set { m_EffectColor = value; } }
        public Vector2 effectDistance { get { return m_EffectDistance; } set { m_EffectDistance = value; } }
    }
    public class Outline : Shadow { }

    public struct UIVertex
    {
        public Vector3 position;
        public Vector3 normal;
        public Color32 color;
        public Vector4 uv0;
    }

    public class VertexHelper : IDisposable
    {
        readonly List<UIVertex> verts = new List<UIVertex>();
        readonly List<int> indices = new List<int>();
        public VertexHelper() { }
        public VertexHelper(Mesh m)
        {
            var v = m.vertices; var c = m.colors32; var uv = m.uv;
            for (int i = 0; i < v.Length; i++)
                AddVert(v[i], i < c.Length ? c[i] : new Color32(255, 255, 255, 255), i < uv.Length ? uv[i] : Vector2.zero);
            indices.AddRange(m.triangles);
        }
        public void Clear() { verts.Clear(); indices.Clear(); }
        public void AddVert(Vector3 position, Color32 color, Vector2 uv0)
        {
            verts.Add(new UIVertex { position = position, color = color, uv0 = uv0, normal = new Vector3(0, 0, -1) });
        }
        public void AddVert(UIVertex v) { verts.Add(v); }
        public void AddTriangle(int idx0, int idx1, int idx2) { indices.Add(idx0); indices.Add(idx1); indices.Add(idx2); }
        public void FillMesh(Mesh mesh)
        {
            mesh.Clear();
            var pos = new Vector3[verts.Count]; var col = new Color32[verts.Count]; var uv = new Vector2[verts.Count];
            for (int i = 0; i < verts.Count; i++) { pos[i] = verts[i].position; col[i] = verts[i].color; uv[i] = verts[i].uv0; }
            mesh.vertices = pos; mesh.colors32 = col; mesh.uv = uv; mesh.triangles = indices.ToArray();
        }
        public void Dispose() { }
    }
}
