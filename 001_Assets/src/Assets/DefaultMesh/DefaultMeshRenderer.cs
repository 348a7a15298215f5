/*
 * Draws textured quads as one dynamic Unity mesh on this GameObject. Init adds the MeshRenderer
 * and MeshFilter and must run before anything else. After that, each frame needs Clear, then one
 * Fill per quad, then SetVerticesDirty. SetVerticesDirty builds two triangles per four vertices
 * and uploads vertices, UVs, colors and indices to the mesh. The four lists are the only state
 * these three calls share.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Custom particle renderer that uses a mesh
/// </summary>
public class DefaultMeshRenderer : MonoBehaviour, IDefaultMeshRenderer, IDefaultRenderer
{
    #region PRIVATE_VARIABLES

    /// <summary>
    /// The maxi vertex count.
    /// </summary>
    private static readonly int VERTEX_COUNT = 100000;

    /// <summary>
    /// The mesh Renderer
    /// </summary>
    private MeshRenderer _renderer;

    /// <summary>
    /// The filter of the Renderer
    /// </summary>
    private MeshFilter _filter;

    [SerializeField]
    private VertexHelper _buffer;

    private int _triangleIndex;

    [SerializeField]
    private bool _markDynamic = true;

    /// <summary>
    /// The lists are pre-sized for VERTEX_COUNT vertices so filling them does not reallocate, and
    /// SetVerticesDirty passes them straight to the mesh.
    /// </summary>
    List<Vector3> _vertices = new List<Vector3>(VERTEX_COUNT);
    List<Vector2> _uvs = new List<Vector2>(VERTEX_COUNT);
    List<Color32> _colors = new List<Color32>(VERTEX_COUNT);
    List<int> _triangles = new List<int>(VERTEX_COUNT / 2 * 4);

    #endregion

    #region interface
    public Texture texture
    {
        set;
        get;
    }
    public void Init(Shader s, Texture t, Texture alphatex)
    {
        texture = t;

        _renderer = gameObject.AddComponent<MeshRenderer>();
        _filter = gameObject.AddComponent<MeshFilter>();
        Mesh mesh = new Mesh();
        if (_markDynamic)
        {
            mesh.MarkDynamic();
        }
        _filter.mesh = mesh;
        _renderer.material = MaterialSharing.get(s, alphatex);
        _renderer.material.mainTexture = texture;
    }
    /// <summary>
    /// Appends one quad: four UVs in corner order 00, 01, 11, 10, matching the order the caller
    /// fills the corners, and one vertex plus one color per entry of vertexQuad. Each Vector2
    /// corner becomes a Vector3 with z 0. Callers must pass exactly four corners to keep the UV and
    /// vertex lists aligned.
    /// </summary>
    public void Fill(Vector2[] vertexQuad, DefaultRenderInfo renderInfo)
    {
        _uvs.Add(renderInfo.renderBuffer.uv00);
        _uvs.Add(renderInfo.renderBuffer.uv01);
        _uvs.Add(renderInfo.renderBuffer.uv11);
        _uvs.Add(renderInfo.renderBuffer.uv10);

        for (int i = 0; i < vertexQuad.Length; i++)
        {
            _vertices.Add(vertexQuad[i]);
            _colors.Add(renderInfo.color);
        }
    }
    public void Clear()
    {
        _vertices.Clear();
        _triangles.Clear();
        _colors.Clear();
        _uvs.Clear();
    }
    public void SetVerticesDirty()
    {
        // Indices are derived from the vertex count: the quad starting at i gets triangles (i,
        // i+1, i+2) and (i, i+2, i+3), so the second quad gives 4, 5, 6, 4, 6, 7. Indices are
        // appended, so Clear must run before the next call.
        for (int i = 0; i < _vertices.Count; i += 4)
        {
            _triangles.Add(i);
            _triangles.Add(i + 1);
            _triangles.Add(i + 2);
            _triangles.Add(i);
            _triangles.Add(i + 2);
            _triangles.Add(i + 3);
        }

        Mesh m = _filter.mesh;
        m.Clear();
        if (_markDynamic)
        {
            m.MarkDynamic();
        }
        m.SetVertices(_vertices);
        m.SetUVs(0, _uvs);
        m.SetColors(_colors);
        m.SetTriangles(_triangles, 0);
    }
    #endregion
}
