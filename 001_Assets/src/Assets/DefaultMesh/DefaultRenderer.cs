/*
 * Routes sprite quads to per-texture child renderers and triggers their redraw. The first time a
 * texture is seen, AddRenderer creates a child GameObject holding either a UI graphic or a mesh
 * component and records it in _library and _map. Later quads for that texture go to the same
 * child. Fill and FillAt turn a render info into four corner positions in the shared _vertexBuffer
 * and hand them to the child, and Draw then asks every child to rebuild. A frame is expected to
 * run Clear, then Fill or FillAt per particle, then Draw.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Default sprite renderer.
/// </summary>
public class DefaultRenderer : MonoBehaviour
{
    #region PUBLIC_VARIABLES

    [Header("Mesh")]
    public Shader shaderMesh;
    [Header("UI")]
    public Shader shaderUI;

    /// <summary>
    /// UI setting.
    /// </summary>
    public bool UIRenderer;

    /// <summary>
    /// The UI.
    /// </summary>
    public Transform uiParent;

    /// <summary>
    /// The canvas.
    /// </summary>
    public Canvas canvas;

    /// <summary>
    /// When set, positions are handled as 0..1 fractions of the view rather than world units:
    /// FillAt removes the engine scale, and UI children map the corners into their own rect.
    /// </summary>
    public bool coordinate01;

    #endregion


    #region PRIVATE_VARIABLES

    /// <summary>
    /// Custom rendererer.
    /// </summary>
    private List<IDefaultRenderer> _library = new List<IDefaultRenderer>();

    /// <summary>
    /// The map of the textures per custom render object.
    /// </summary>
    private Dictionary<Texture, IDefaultRenderer> _map = new Dictionary<Texture, IDefaultRenderer>();

    #endregion

    #region PROTECTED_METHOD

    /// <summary>
    /// A single four-corner buffer is reused for every quad, and children read it during Fill, so
    /// its contents are only valid until the next Fill or FillAt.
    /// </summary>
    protected Vector2[] _vertexBuffer = new Vector2[4];

    protected virtual int GetDepthModifier()
    {
        // Mesh children are placed at z = 50 + this value, so sibling index 3 puts the child at z
        // 47 and each later sibling gets a smaller z.
        return -transform.GetSiblingIndex();
    }

    /// <summary>
    /// Creates a renderer for the texture.
    /// </summary>
    private void AddRenderer(Texture t, Texture at)
    {
        if (UIRenderer)
        {
            // The UI child is stretched over uiParent: anchors 0..1 with zero offsets.
            GameObject go = new GameObject("render " + t, typeof(RectTransform));
            go.transform.SetParent(uiParent);
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = Vector3.one;
            go.layer = gameObject.layer;

            RectTransform rt = go.GetComponent<RectTransform>();
            rt.anchorMax = Vector2.one;
            rt.anchorMin = Vector2.zero;
            rt.offsetMax = rt.offsetMin = Vector2.zero;

            IDefaultUiRenderer r = AddUIComponent(go);
            r.Init(this, t, at, coordinate01);
            _library.Add((IDefaultRenderer)r);
            _map.Add(t, (IDefaultRenderer)r);
        }
        else
        {
            GameObject go = new GameObject(name);

            // A GameObject tagged MeshContainer must exist; without one the lookup returns null
            // and reading .transform throws.
            Transform meshContainer = GameObject.FindGameObjectWithTag("MeshContainer").transform;

            go.transform.SetParent(meshContainer);
            go.layer = meshContainer.gameObject.layer;
            go.transform.localPosition = new Vector3(0, 0, 50 + GetDepthModifier());
            go.transform.localScale = Vector3.one;

            IDefaultMeshRenderer r = AddMeshComponent(go);
            r.Init(shaderMesh, t, at);
            _library.Add((IDefaultRenderer)r);
            _map.Add(t, (IDefaultRenderer)r);
        }
    }

    protected virtual IDefaultUiRenderer AddUIComponent(GameObject go)
    {
        return go.AddComponent<DefaultUiRenderer>();
    }

    protected virtual IDefaultMeshRenderer AddMeshComponent(GameObject go)
    {
        return go.AddComponent<DefaultMeshRenderer>();
    }

    #endregion


    #region PUBLIC_FUNCTION

    /// <summary>
    /// Load the renderer for the target sprite.
    /// </summary>
    /// <param name="s">Sprite</param>
    public void LoadRendererFor(Sprite s)
    {
        // Renderers are keyed only by texture, so the first sprite seen for a texture decides
        // which alpha texture its child uses. The ContainsKey check also keeps _map.Add from
        // throwing on a duplicate key.
        if (!_map.ContainsKey(s.texture))
        {
            AddRenderer(s.texture, s.associatedAlphaSplitTexture);
        }
    }

    public void Clear()
    {
        for (int i = 0; i < _library.Count; i++)
        {
            _library[i].Clear();
        }
    }

    public void FillAt(Vector2 wpos, DefaultRenderInfo renderInfo, CustomParticle.RendererInfos rendererInfos)
    {
        LoadRendererFor(renderInfo.renderBuffer.sprite);
        IDefaultRenderer r = _map[renderInfo.renderBuffer.sprite.texture];

        renderInfo.renderBuffer.ApplyUvs(_vertexBuffer);

        // ApplyUvs has just copied the sprite corners, which are already multiplied by size ratio
        // and engine scale; in 0..1 mode dividing by rendererInfos.scale takes the engine scale
        // back out.
        if (coordinate01)
        {
            for (int i = 0; i < _vertexBuffer.Length; i++)
            {
                _vertexBuffer[i] /= rendererInfos.scale;
            }
        }

        Camera c = Camera.main;
        Vector2 gpos0 = c.ViewportToWorldPoint(Vector3.zero);
        Vector2 gpos1 = c.ViewportToWorldPoint(Vector3.one);
        Vector4 gwindow = new Vector4(gpos0.x, gpos0.y, gpos1.x, gpos1.y);

        Vector2 spos = new Vector2(
            wpos.x * gwindow.w,
            wpos.y * gwindow.z);

        spos += new Vector2(gwindow.x, gwindow.y);

        // h is the view's world height over its width; multiplying x by it keeps a square sprite
        // square in 0..1 space. Example: a view 16 wide and 9 high gives h 0.5625, so corner (0.1,
        // 0.1) at wpos (0.5, 0.5) becomes (0.55625, 0.6).
        float h = (gpos1.y - gpos0.y) / (gpos1.x - gpos0.x);

        for (int i = 0; i < _vertexBuffer.Length; i++)
        {
            _vertexBuffer[i] = Vector2.Scale(_vertexBuffer[i], new Vector2(h, 1)) + wpos;
        }

        r.Fill(_vertexBuffer, renderInfo);
    }

    public void Fill(DefaultRenderInfo renderInfo)
    {
        LoadRendererFor(renderInfo.renderBuffer.sprite);

        IDefaultRenderer r = _map[renderInfo.renderBuffer.sprite.texture];

        renderInfo.renderBuffer.ApplyUvs(_vertexBuffer);

        // Subclasses can change the corners here before they reach the child; the base hook does
        // nothing.
        ApplyOnVertices(_vertexBuffer);
        r.Fill(_vertexBuffer, renderInfo);
    }

    /// <summary>
    /// Applies to all vertices.
    /// </summary>
    /// <param name="vertices">Vertices.</param>
    protected virtual void ApplyOnVertices(Vector2[] vertices)
    {

    }

    /// <summary>
    /// Draw this instance.
    /// </summary>
    public void Draw()
    {
        // UI children are marked dirty so the canvas later calls their OnPopulateMesh, while mesh
        // children rebuild their mesh at once.
        for (int i = 0; i < _library.Count; i++)
        {
            _library[i].SetVerticesDirty();
        }
    }

    #endregion
}
