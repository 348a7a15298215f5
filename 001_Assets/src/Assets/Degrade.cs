/*
 * Gradient graphic that draws its rect, optionally textured by a sprite, as a strip of quads.
 * Vertex colours run from colorBottom through the middle stops to colorTop, along y or, with
 * vertical off, along x. OnPopulateMesh lays two rows of vertices, one per side, each from
 * position 0 through the stops to 1.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Sprites;

public class Degrade : MaskableGraphic
{
    public Sprite s;

    [System.Serializable]
    public struct pointDeg
    {
        public float y;
        public Color c;
    }
    public pointDeg[] pointsMiddle;
    public Color colorTop = Color.white;
    public Color colorBottom = Color.white;
    public bool vertical = true;

    private Vector4 uv;

    Vector2 V2(float x, float y)
    {
        return vertical ? new Vector2(x, y) : new Vector2(y, x);
    }

    protected override void OnPopulateMesh(VertexHelper toFill)
    {
        toFill.Clear();
        // A draw for dimensions of the sprite
        Vector4 dimensions = GetDrawingDimensions();
        // A draw for UV of the sprite
        Vector4 uvDim = s != null ? DataUtility.GetOuterUV(s) : Vector4.zero;

        // Vertices 0..n+1 form the first side and n+2..2n+3 the second, where n is the number of
        // middle stops; stops are placed in array order, so they must rise from 0 to 1 for bands
        // not to overlap.
        for(int i = 0; i <= 1; i++)
        {
            toFill.AddVert(appuv(dimensions, V2(i, 0)), colorBottom, appuv(uvDim, V2(i, 0)));
            foreach(var p in pointsMiddle)
                toFill.AddVert(appuv(dimensions, V2(i, p.y)), p.c, appuv(uvDim, V2(i, p.y)));
            toFill.AddVert(appuv(dimensions, V2(i, 1)), colorTop, appuv(uvDim, V2(i, 1)));
        }
        for(int i = 0; i <= pointsMiddle.Length; i++)
        {
            // Two triangles join step i on both sides; with one stop, i=0 gives (0,1,3),(1,3,4)
            // and i=1 gives (1,2,4),(2,4,5).
            toFill.AddTriangle(i, i+1, i+pointsMiddle.Length+2);
            toFill.AddTriangle(i+1, i+pointsMiddle.Length+2, i+pointsMiddle.Length+3);
        }
    }
    Vector2 appuv(Vector4 spriteUV, Vector2 ptUV)
    {
        // Maps a 0..1 point into a (minX,minY,maxX,maxY) box; box (-50,-20,50,20) and point
        // (0.5,0.25) give (0,-10).
        return new Vector2((1 - ptUV.x) * spriteUV.x + ptUV.x * spriteUV.z, (1 - ptUV.y) * spriteUV.y + ptUV.y * spriteUV.w);
    }
    public override Texture mainTexture
    {
        get
        {
            if (s == null)
            {
                if (material != null && material.mainTexture != null)
                {
                    return material.mainTexture;
                }
                return s_WhiteTexture;
            }

            return s.texture;
        }
    }
    private Vector4 GetDrawingDimensions()
    {
        var padding = s == null ? Vector4.zero : DataUtility.GetPadding(s);
        var size = s == null ? Vector2.zero : new Vector2(s.rect.width, s.rect.height);

        var r = GetPixelAdjustedRect();
        int spriteW = Mathf.RoundToInt(size.x);
        int spriteH = Mathf.RoundToInt(size.y);

        // Without a sprite the full pixel-adjusted rect is used; otherwise it is inset by the
        // sprite padding as a fraction of sprite size, so padding 10 on a 100-wide sprite moves
        // the left edge 10% in.
        if (spriteW == 0 || spriteH == 0)
            return new Vector4(r.x, r.y, r.x + r.width, r.y + r.height);

        var v = new Vector4(
            padding.x / spriteW,
            padding.y / spriteH,
            (spriteW - padding.z) / spriteW,
            (spriteH - padding.w) / spriteH);

        v = new Vector4(
            r.x + r.width * v.x,
            r.y + r.height * v.y,
            r.x + r.width * v.z,
            r.y + r.height * v.w
        );

        return v;
    }
}
