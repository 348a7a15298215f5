/*
 * Builds a two-column gradient mesh: bottom colour, then the `pointsMiddle` stops, then the top
 * colour, laid out along y or, when `vertical` is false, along x. `Awake` either adds a
 * `DegUIRenderer` graphic or creates a `DegMeshRenderer` object under the object tagged
 * "MeshContainer". Both draw by calling `PopulateMesh` with their own target rectangle.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Sprites;
public class degradeMesh : MonoBehaviour
{
    public Shader UIshader, MeshShader;
    public Sprite s ;
    Material _material;
    public Material material { get { return _material; } private set { _material = value; } }
    Vector4 uv;
    public pointDeg[] pointsMiddle;
    public Color colorTop = Color.white, colorBottom = Color.white;
    public bool vertical = true;
    public bool UI;

    /// <summary>
    /// Swaps the axes when `vertical` is false, so the same layout code produces a horizontal
    /// gradient.
    /// </summary>
    Vector2 V2(float x, float y) { return vertical ? new Vector2(x, y) : new Vector2(y, x); }
    protected void PopulateMesh(VertexHelper toFill, Vector4 v)
    {
        toFill.Clear();
        
        Vector4 spriteUV = s != null ? DataUtility.GetOuterUV(s) : Vector4.zero;
        // Each column `j` holds N+2 vertices, starting at offset j·(N+2). For example, with N = 1,
        // indices 0–2 form the left column and 3–5 the right.
        for (int j = 0; j <= 1; j++)
        {
            toFill.AddVert(appuv(v, V2( j, 0)), colorBottom, appuv(spriteUV, V2(j, 0)));
            foreach (pointDeg pt in pointsMiddle)
            {
                // `pt.y` is a fraction between bottom (0) and top (1) and sets both the position
                // and the UV.
                toFill.AddVert(appuv(v, V2(j, pt.y)), pt.c, appuv(spriteUV, V2(j, pt.y)));
            }
            toFill.AddVert(appuv(v, V2(j, 1)), colorTop, appuv(spriteUV, V2(j, 1)));
        }

        // Builds N+1 bands. The second pair of triangles repeats the first with reversed winding,
        // so each band is drawn from either side. For example, with N = 1 and i = 0, the triangles
        // are (0,3,1) and (1,3,4).
        for (int i = 0; i <= pointsMiddle.Length; i++)
        {
            toFill.AddTriangle(i, i + pointsMiddle.Length + 2, i + 1);
            toFill.AddTriangle(i + 1, i + pointsMiddle.Length + 2, i + pointsMiddle.Length + 3);

            toFill.AddTriangle(i, i + 1, i + pointsMiddle.Length + 2);
            toFill.AddTriangle(i + 1, i + pointsMiddle.Length + 3, i + pointsMiddle.Length + 2);
        }
    }
    /// <summary>
    /// Linear blend inside the rectangle (x, y, z, w). For example, (0,0,2,4) with point (0.5,0.25)
    /// gives (1,1).
    /// </summary>
    static Vector2 appuv(Vector4 spriteUV, Vector2 ptUV) { return new Vector2((1 - ptUV.x) * spriteUV.x + ptUV.x * spriteUV.z, (1 - ptUV.y) * spriteUV.y + ptUV.y * spriteUV.w); }
    [System.Serializable]
    public struct pointDeg
    {
        public float y;
        public Color c;
    }
    void Awake()
    {
        if(UI){
            DegUIRenderer degUI = gameObject.AddComponent<DegUIRenderer>();
            degUI.raycastTarget = false;
            degUI.dm = this;
            // The material is copied, so later changes to this material leave the shared one
            // untouched.
            Material gMat = new Material(MaterialSharing.get(UIshader));
            degUI.material = gMat;
            material = gMat;
        }else{
            // An object tagged "MeshContainer" must exist in the scene, or this line throws.
            Transform mc = GameObject.FindGameObjectWithTag("MeshContainer").transform;
            GameObject go = new GameObject(name);
            go.transform.SetParent(mc);
            go.layer = mc.gameObject.layer;
            // Later siblings sit nearer in z. For example, sibling index 3 gives z = 97.
            go.transform.localPosition = new Vector3(0,0, 100-transform.GetSiblingIndex());
            go.transform.localScale = Vector3.one;


            DegMeshRenderer deg = go.AddComponent<DegMeshRenderer>();
            deg.init(this);
            material = new Material(MaterialSharing.get(MeshShader));
            // The mesh path requires `s` to be set.
            material.mainTexture = s.texture;
            deg.mr.material = material;

        }
    }
    
    class DegMeshRenderer : MonoBehaviour
    {
        VertexHelper _buffer;
        public MeshRenderer mr;
        public MeshFilter mf;

        Vector4 _gameWindow;
        public degradeMesh dm;

        public void init(degradeMesh dm)
        {
            this.dm = dm;
            mf = gameObject.AddComponent<MeshFilter>();
            mr = gameObject.AddComponent<MeshRenderer>();
            Mesh mesh = new Mesh();
            mf.mesh = mesh;
            
            _buffer = new VertexHelper(mesh);
            ComputeGameWindow();

            OnPopulateMesh();
        }
        /// <summary>
        /// Converts the camera viewport corners (0,0) and (1,1) into local space, so the mesh spans
        /// the whole camera view.
        /// </summary>
        public void ComputeGameWindow()
        {
            Camera cam = Camera.main;
            Vector2 LowerLeft2d = transform.InverseTransformPoint(cam.ViewportToWorldPoint(Vector3.zero));
            Vector2 TopRight2d = transform.InverseTransformPoint(cam.ViewportToWorldPoint(Vector3.one));
            _gameWindow = new Vector4(LowerLeft2d.x, LowerLeft2d.y, TopRight2d.x, TopRight2d.y);
        }
        void OnPopulateMesh()
        {
            _buffer.Clear();
            dm.PopulateMesh(_buffer, _gameWindow);
            _buffer.FillMesh(mf.mesh);
        }
        void ajustScreenSpace()
        {
            // Rebuilds the mesh after recomputing the window, for when the camera or transform has
            // moved.
            ComputeGameWindow();
            OnPopulateMesh();
        }

    }
    class DegUIRenderer : MaskableGraphic
    {
        public degradeMesh dm;

        protected override void OnPopulateMesh(VertexHelper toFill)
        {
            Vector4 v = GetDrawingDimensions();
            dm.PopulateMesh(toFill, v);
        }
        public override Texture mainTexture
        {
            get
            {
                // Without a sprite, the graphic uses the material's texture and falls back to
                // plain white.
                if (dm.s == null)
                {
                    if (material != null && material.mainTexture != null)
                    {
                        return material.mainTexture;
                    }
                    return s_WhiteTexture;
                }
                else
                {
                    return dm.s.texture;
                }
            }
        }
        Vector4 GetDrawingDimensions()
        {
            var padding = dm.s == null ? Vector4.zero : DataUtility.GetPadding(dm.s);
            var size = dm.s == null ? Vector2.one : new Vector2(dm.s.rect.width, dm.s.rect.height);

            Rect r = GetPixelAdjustedRect();

            int spriteW = Mathf.RoundToInt(size.x);
            int spriteH = Mathf.RoundToInt(size.y);

            // Sprite padding is turned into fractions and then mapped into the pixel rectangle.
            // For example, a 100×100 sprite with padding (10,0,10,0) in a rectangle (0,0,200,50)
            // gives (20,0,180,50).
            var spriteBorder = new Vector4(padding.x / spriteW, padding.y / spriteH, (spriteW - padding.z) / spriteW, (spriteH - padding.w) / spriteH);
                spriteBorder = new Vector4(r.x + r.width * spriteBorder.x, r.y + r.height * spriteBorder.y,
                                            r.x + r.width * spriteBorder.z, r.y + r.height * spriteBorder.w);
            return spriteBorder;
        }
    }
}
