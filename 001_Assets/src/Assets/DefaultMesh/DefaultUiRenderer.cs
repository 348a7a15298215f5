/*
 * Draws quads as a UI graphic inside a canvas. Init stores the owner, textures and material, and
 * computes the factor that turns world-unit corners into canvas units. Fill converts each quad,
 * either by that factor or by mapping 0..1 values into the graphic's rect, and copies it into
 * fixed arrays. OnPopulateMesh, which the UI system runs after the graphic is marked dirty, emits
 * those vertices as two triangles per quad. Clear only resets the count, so old array entries are
 * overwritten in the next frame.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Custom particle renderer that uses UI
/// </summary>
public class DefaultUiRenderer : MaskableGraphic, IDefaultRenderer, IDefaultUiRenderer
{
    #region PRIVATE_VARIABLES

    /// <summary>
    /// The maxi vertex count.
    /// </summary>
    private static readonly int VERTEX_COUNT = 50000;

    /// <summary>
    /// The renderer
    /// </summary>
    public DefaultRenderer renderer;

    /// <summary>
    /// The alpha texture for the blending mode.
    /// </summary>
    public Texture alphaTexture;

    /// <summary>
    /// The current vertex count.
    /// </summary>
    private int _currentVertexCount = 0;

    /// <summary>
    /// Vertex buffer.
    /// </summary>
    private Vector2[] _vertices = new Vector2[VERTEX_COUNT];

    /// <summary>
    /// UV buffer.
    /// </summary>
    private Vector2[] _uvs = new Vector2[VERTEX_COUNT];

    /// <summary>
    /// Colors.
    /// </summary>
    private Color32[] _colors = new Color32[VERTEX_COUNT];

    /// <summary>
    /// Game object window
    /// </summary>
    private Vector4 _gameWindow;

    /// <summary>
    /// Drawing dimensions
    /// </summary>
    private Vector4 _drawingDimension;

    /// <summary>
    /// The particle engine scale.
    /// </summary>
    private Vector2 scale;

    /// <summary>
    /// Chooses between scaling corners by scale and mapping them as 0..1 values into the rect.
    /// </summary>
    public bool coordinate01;

    #endregion

    #region interface
    public Texture texture
    {
        set;
        get;
    }
    public override Texture mainTexture
    {
        get
        {
            return texture;
        }
    }
    /// <summary>
    /// Each read builds a new Material from the shared one, so Init reads it once and assigns the
    /// result.
    /// </summary>
    public override Material defaultMaterial
    {
        get
        {
            return new Material(MaterialSharing.get(renderer.shaderUI, alphaTexture));
        }
    }

    /// <summary>
    /// The rect corners are captured once in Init; Fill reads the rect again on each call instead.
    /// </summary>
    public Vector4 drawingDimension
    {
        get
        {
            return _drawingDimension;
        }
    }

    public void Init(DefaultRenderer p, Texture t, Texture at, bool coordinate01)
    {
        raycastTarget = false;

        renderer = p;
        texture = t;
        alphaTexture = at;
        material = defaultMaterial;
        this.coordinate01 = coordinate01;

        // scale maps world units to canvas units as inverse canvas scale times screen pixels per
        // world unit. Example: canvas scale 0.01 and a 16 by 9 world view on a 1920 by 1080 screen
        // give scale.x = 100 * 1920 / 16 = 12000.
        Vector2 cScale = renderer.canvas.transform.localScale;
        Vector2 scaleRatio = new Vector2(1 / cScale.x, 1 / cScale.y);

        Camera c = Camera.main;

        Vector2 gpos0 = c.ViewportToWorldPoint(Vector3.zero);
        Vector2 gpos1 = c.ViewportToWorldPoint(Vector3.one);
        _gameWindow = new Vector4(gpos0.x, gpos0.y, gpos1.x, gpos1.y);

        float w = _gameWindow.w - _gameWindow.y;

        Vector2 ws = new Vector2(_gameWindow.z - _gameWindow.x, w);
        Vector2 scaleScreen = new Vector2(1 / ws.x, 1 / ws.y);

        scale = new Vector2(
            scaleRatio.x * scaleScreen.x * Screen.width,
            scaleRatio.y * scaleScreen.y * Screen.height);

        _drawingDimension = GetDrawingDimensions();
    }

    public void Clear()
    {
        _currentVertexCount = 0;
    }

    /// <summary>
    /// Returns the pixel-adjusted rect as (xMin, yMin, xMax, yMax).
    /// </summary>
    public Vector4 GetDrawingDimensions()
    {
        Rect p = GetPixelAdjustedRect();
        return new Vector4(
            p.x,
            p.y,
            p.x + p.width,
            p.y + p.height);
    }

    #endregion

    protected override void OnPopulateMesh(VertexHelper toFill)
    {
        toFill.Clear();

        for (int i = 0; i < _currentVertexCount; i++)
        {
            toFill.AddVert(_vertices[i], _colors[i], _uvs[i]);
        }

        // A quad starts every four vertices. Corners 0 to 3 are bottom-left, top-left, top-right
        // and bottom-right, so the two triangles share the diagonal from corner 0 to corner 2.
        for (int i = 0; i < _currentVertexCount; i += 4)
        {
            toFill.AddTriangle(i, i + 1, i + 2);
            toFill.AddTriangle(i, i + 2, i + 3);
        }
    }
    /// <summary>
    /// Interpolates inside the rect: pt (0.25, 0.5) in a rect (0, 0, 800, 600) gives (200, 300).
    /// </summary>
    private Vector2 AppuvWidth(Vector4 dimension, Vector2 pt)
    {
        return new Vector2(
            (1 - pt.x) * dimension.x + pt.x * dimension.z,
            (1 - pt.y) * dimension.y + pt.y * dimension.w);
    }

    public void Fill(Vector2[] vertexQuad, DefaultRenderInfo renderInfo)
    {
        // Corners are converted in place, so the caller's buffer holds canvas positions
        // afterwards, even when the quad is then dropped.
        if (!coordinate01)
        {
            for (int i = 0; i < vertexQuad.Length; i++)
            {
                vertexQuad[i].x *= scale.x;
                vertexQuad[i].y *= scale.y;
            }
        }
        else
        {
            Vector4 dimension = GetDrawingDimensions();
            for (int i = 0; i < vertexQuad.Length; i++)
            {
                vertexQuad[i] = AppuvWidth(dimension, vertexQuad[i]);
            }
        }
        

        // Four UV slots are always written, so room for at least four vertices is required. With
        // 49998 vertices stored, a four-corner quad would reach 50002 and is skipped.
        if (_currentVertexCount + Mathf.Max(4, vertexQuad.Length) > VERTEX_COUNT)
        {
            return;
        }

        _uvs[_currentVertexCount] = renderInfo.renderBuffer.uv00;
        _uvs[_currentVertexCount + 1] = renderInfo.renderBuffer.uv01;
        _uvs[_currentVertexCount + 2] = renderInfo.renderBuffer.uv11;
        _uvs[_currentVertexCount + 3] = renderInfo.renderBuffer.uv10;

        for (int j = 0; j < vertexQuad.Length; j++)
        {
            _vertices[_currentVertexCount] = vertexQuad[j];
            _colors[_currentVertexCount] = renderInfo.color;
            ++_currentVertexCount;
        }
    }
}
