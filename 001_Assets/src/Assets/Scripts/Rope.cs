/*
 * Draws bowed strips from each from[i] to to[i] as one UI mesh, rebuilt every LateUpdate so that
 * moving endpoints are followed. Endpoints are turned into fractions of this rect. Each strip is
 * split into 10 segments bowed by penche, which peaks at the midpoint. The strip is 0.015 units
 * thick, coloured with color along one edge and color2 along the other.
 */
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine;

public class Rope : MaskableGraphic
{
    public List<RectTransform> from;
    public List<RectTransform> to;
    public Sprite s;
    public Vector2 penche;
    public Color color2;

    public RectTransform me
    {
        get
        {
            return GetComponent<RectTransform>();
        }
    }

    
    /// <summary>
    /// Divides the target's offsetMin by this rect's size, giving a fraction of the rect.
    /// </summary>
    Vector2 tolocal(Vector2 size, RectTransform r)
    {
        var t = r.offsetMin;
        return new Vector2 (t.x / size.x, t.y / size.y );

    }

    protected int fillLine(Vector2 size, int n, Vector4 v, Vector4 uv, RectTransform from, RectTransform to, VertexHelper toFill)
    {
        return fillLine(size, n, v, uv, tolocal(size,from), tolocal(size, to), toFill);
    }


    /// <summary>
    /// A parabola: 0 at both ends and 1 in the middle. i=5 of 10 gives 0.5 × 0.5 × 4 = 1.
    /// </summary>
    float penche_factor(int i, float ntraits)
    {
        var x = i / ntraits;
        return x * (1f - x) * 4f;
    }

    protected int fillLine(Vector2 size, int n, Vector4 v, Vector4 uv, Vector2 from, Vector2 to, VertexHelper toFill)
    {

        var ntraits = 10;
        var diffprec = (to - from) / ntraits;

        // Runs 11 times, giving 11 vertex pairs and 10 quads. At i=10 the next point lies past the
        // end and only sets the direction.
        for (int i = 0; i <= ntraits; i++)
        {
            Vector2 prev = from + diffprec * i + penche * penche_factor(i, ntraits);
            Vector2 next = from + diffprec * (i + 1) + penche * penche_factor(i + 1, ntraits);
            var perp = next - prev;
            // The perpendicular is taken in scaled rect space, so the width runs at right angles
            // on non-square rects. It is then turned back into fractions.
            perp = new Vector2(perp.x * size.x, perp.y * size.y);
            perp = new Vector2(-perp.y, perp.x);
            perp = new Vector2(perp.x / size.x, perp.y / size.y);
            perp = perp.normalized * 0.015f;
            toFill.AddVert(appuv(v, prev - perp), color, appuv(uv,new Vector2(0,0)));
            toFill.AddVert(appuv(v, prev + perp), color2, appuv(uv, new Vector2(1, 0)));
            if (i > 0)
            {
                // Joins this vertex pair to the previous one. n is the index of the first vertex
                // of the current pair.
                toFill.AddTriangle(n - 2, n - 1, n);
                toFill.AddTriangle(n - 1, n , n + 1);
            }

            n += 2;
        }

        // Returns the next free vertex index, so that successive strips share one mesh.
        return n;

    }

    /// <summary>
    /// Maps a 0–1 point into the rect (x,y)-(z,w). It is used both for vertex positions in the
    /// drawing rect and for sprite UVs.
    /// </summary>
    Vector2 appuv(Vector4 spriteUV, Vector2 ptUV)
    {
        return new Vector2((1 - ptUV.x) * spriteUV.x + ptUV.x * spriteUV.z, (1 - ptUV.y) * spriteUV.y + ptUV.y * spriteUV.w);
    }

    void LateUpdate()
    {
        SetVerticesDirty();
    }

    protected override void OnPopulateMesh(VertexHelper toFill)
    {
        toFill.Clear();

        Vector2 size = me.rect.size;
        var v = GetDrawingDimensions();
        // Without a sprite, all UVs collapse to zero.
        var uv = s != null ? UnityEngine.Sprites.DataUtility.GetOuterUV(s) : Vector4.zero;


        var n = 0;
        // from and to are paired by index, so to needs at least as many entries as from.
        for (int i = 0; i < from.Count; i++)
        {
            n = fillLine(size, n, v, uv, from[i], to[i], toFill);
        }
    }


    /// <summary>
    /// Shrinks the pixel-adjusted rect by the sprite's padding, as fractions of the sprite size.
    /// Without a sprite the whole rect is used.
    /// </summary>
    Vector4 GetDrawingDimensions()
    {
        var padding = s == null ? Vector4.zero : UnityEngine.Sprites.DataUtility.GetPadding(s);
        var size = s == null ? Vector2.one : new Vector2(s.rect.width, s.rect.height);

        var r = GetPixelAdjustedRect();
        int spriteW = Mathf.RoundToInt(size.x);
        int spriteH = Mathf.RoundToInt(size.y);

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
