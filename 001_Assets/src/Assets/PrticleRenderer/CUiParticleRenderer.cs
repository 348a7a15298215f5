/*
 * Draws particle quads as a UI graphic. Init takes the owner and textures from the render infos,
 * builds the material and computes the world-to-canvas factor. Fill scales each quad by that
 * factor and copies its UVs, corners and colors into fixed arrays. OnPopulateMesh, which the UI
 * system runs after the graphic is marked dirty, emits them as two triangles per quad. Clear just
 * resets the vertex count.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CustomParticle
{
    /// <summary>
    /// Custom particle renderer that uses UI
    /// </summary>
    public class CUiParticleRenderer : MaskableGraphic, IParticleRenderer
    {
        #region PRIVATE_VARIABLES

        /// <summary>
        /// The maxi vertex count.
        /// </summary>
        private static readonly int VERTEX_COUNT = 50000;

        public CParticleRenderer renderer;
        public Texture alphaTexture;
        private int _currentVertexCount = 0;
        /// <summary>
        /// Each array holds 50000 vertices, which is 12500 four-corner quads per frame.
        /// </summary>
        private Vector2[] _vertices = new Vector2[VERTEX_COUNT];
        private Vector2[] _uvs = new Vector2[VERTEX_COUNT];
        private Color32[] _colors = new Color32[VERTEX_COUNT];

        private Vector2 scale;

        #endregion
        #region IParticleRenderer
        public Texture texture
        {
            set;
            get;
        }

        public override Texture mainTexture
        {
            get
            {
                return this.texture;
            }
        }

        /// <summary>
        /// Every read makes a new Material from the shared one.
        /// </summary>
        public override Material defaultMaterial
        {
            get
            {
                return new Material(MaterialSharing.get(renderer.shaderUI, alphaTexture));
            }
        }

        public void Init(RendererInfos infos, Texture t, Texture at)
        {
            this.raycastTarget = false;
            this.renderer = infos.renderer;
            this.texture = t;
            this.alphaTexture = at;
            this.material = defaultMaterial;

            // scale is the inverse canvas scale times screen pixels per unit of infos.screenScale.
            // With canvas scale 1, screenScale (16, 9) and a 1920-wide screen, scale.x is 120.
            Vector2 cScale = renderer.canvas.transform.localScale;
            Vector2 scaleRatio = new Vector2(1 / cScale.x, 1 / cScale.y);

            Vector2 sScale = infos.screenScale;
            Vector2 scaleScreen = new Vector2(1 / sScale.x, 1 / sScale.y);

            scale = new Vector2(
                scaleRatio.x * scaleScreen.x * Screen.width,
                scaleRatio.y * scaleScreen.y * Screen.height);
        }

        public void Clear()
        {
            _currentVertexCount = 0;
        }

        private Vector4 GetDrawingDimensions()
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

            // Each quad becomes two triangles sharing the diagonal from its first to its third
            // corner.
            for (int i = 0; i < _currentVertexCount; i += 4)
            {
                toFill.AddTriangle(i, i + 1, i + 2);
                toFill.AddTriangle(i, i + 2, i + 3);
            }
        }

        /// <summary>
        /// The quad is scaled in place, so the caller's buffer holds canvas values afterwards. Four
        /// UV slots are written whatever vertexQuad's length, so callers pass four corners.
        /// </summary>
        public void Fill(Vector2[] vertexQuad, DefaultRenderInfo renderInfo)
        {
            // Scale it
            for (int i = 0; i < vertexQuad.Length; i++)
            {
                vertexQuad[i].x *= scale.x;
                vertexQuad[i].y *= scale.y;
            }

            // Fill the uvs
            _uvs[_currentVertexCount] = renderInfo.renderBuffer.uv00;
            _uvs[_currentVertexCount + 1] = renderInfo.renderBuffer.uv01;
            _uvs[_currentVertexCount + 2] = renderInfo.renderBuffer.uv11;
            _uvs[_currentVertexCount + 3] = renderInfo.renderBuffer.uv10;

            // Fill the buffer arrays
            for (int j = 0; j < vertexQuad.Length; j++)
            {
                _vertices[_currentVertexCount] = vertexQuad[j];
                _colors[_currentVertexCount] = renderInfo.color;
                ++_currentVertexCount;
            }
        }
    }
}
