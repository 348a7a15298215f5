/*
 * Draws dashed lines as UI mesh quads between pairs of RectTransforms. OnPopulateMesh walks the
 * first lockAt roads and turns each endpoint into normalized rect coordinates. fillLine trims each
 * line's ends, splits it into dashes, and bends the dashes along a parabola scaled by curve. It
 * then emits one two-triangle quad per dash, with positions and UVs mapped through appuv. Helpers
 * rescale by the rect's aspect ratio so that lengths and perpendiculars are measured in pixels,
 * and LateUpdate dirties the mesh every frame so the dashes follow moving endpoints.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class pointillés : MaskableGraphic
{
    /// <summary>
    /// Caps how many roads are drawn: only the first min(lockAt, roads.Count) roads are drawn, and
    /// zero or a negative value draws none.
    /// </summary>
    public int lockAt;
    [Serializable]
    public class Road { public RectTransform from; public Vector2 curve; public RectTransform to; }
    public List< Road > roads;
    public Sprite sprite;
    public Vector2 global_dec;
    [Range(-1, 1)]
    public float decalage;
    [Range(0, 1)]
    public float refrom;
    [Range(0, 1)]
    public float reto;

    // fixé en dure, pour enlever les problèmes de taille de pointillées selon la taille de l'ecran :
    public bool fixed_nb_traits = true;
    public int nb_traits_fixed = 6;
    public float max_w_traits = .1f;
    public float size_between = .1f;

    [Range(0f, 1f)]
    public float percentCoupure = .2f;
    public override Texture mainTexture
    {
        get
        {
            return sprite == null ? s_WhiteTexture : sprite.texture;
        }
    }
    public RectTransform me
    {
        get { return GetComponent<RectTransform>(); }
    }

    /// <summary>
    /// In free mode the count is pixel length over dash plus gap: a 300 px line with 10 px dashes
    /// and 5 px gaps gets 20. The caller loops while i &lt; count, so a fractional count such as
    /// 20.4 draws 21 dashes.
    /// </summary>
    float nb_traits(float w)
    {
        if (fixed_nb_traits) return nb_traits_fixed;
        return w / (max_w_traits + size_between); // w renvoi la taille en pixel de la ligne
    }
    Vector2 tolocal(Vector2 size, RectTransform r)
    {
        // Endpoint position relative to this rect's pivot, divided by rect size, with global_dec
        // added as an offset into the space that appuv maps onto the drawing rect.
        Vector3 vv = me.InverseTransformPoint(r.position);
        return global_dec + new Vector2(vv.x / size.x, vv.y / size.y);
    }
    protected int fillLine(Vector2 size, int n, Vector4 v, Vector4 uv, RectTransform from, RectTransform to, VertexHelper toFill, Vector2 curve)
    {
        return fillLine(size, n, v, uv, tolocal(size, from), tolocal(size, to), toFill, curve);
    }
    float penche_factor(int i, float w) // avec w = taille de la ligne en pixel le penche factor pour les elements des extremité,
    {                                   //la ligne sera pliée, de plié mais de plus en plus droite vers l'interieur.
        // x(1 - x) is 0 at both ends and peaks at 0.25 in the middle. With 6 dashes, points 0 and
        // 6 stay on the straight line while point 3 is moved by curve / 4.
        float x = (float)i / nb_traits(w);
        return x * (1 - x);
    }
    Vector2 quatrevingtdix(Vector2 v, Vector2 size)
    {
        // Stretching x by width/height before the (-y, x) swap and undoing it afterwards makes the
        // turn a true 90 degrees in pixels on a non-square rect.
        v = new Vector2(v.x * size.x / size.y, v.y);
        v = new Vector2(-v.y, v.x);
        v = new Vector2(v.x * size.y / size.x, v.y);
        return v;
    }
    float magnitude(Vector2 v, Vector2 size)
    {
        Vector2 tmp = new Vector2(v.x * size.x, v.y * size.y);
        return tmp.magnitude;
    }
    Vector2 normalized(Vector2 v, Vector2 size)
    {
        // Returns a vector whose pixel length equals the rect height, so multiplying by a pixel
        // count divided by size.y gives that many pixels.
        v = new Vector2(v.x * size.x / size.y, v.y);
        v = v.normalized;
        v = new Vector2(v.x * size.y / size.x, v.y);
        return v;
    }
    protected int fillLine(Vector2 size, int n, Vector4 v, Vector4 uv, Vector2 from, Vector2 to, VertexHelper toFill, Vector2 curve)
    {
        Vector2 g = to - from;

        // Both ends are trimmed using the untrimmed g: with refrom 0.1 and reto 0.2, a line from 0
        // to 1 becomes 0.1 to 0.8.
        to = from + g * (1 - reto);
        from = from + g * refrom;
        g = to - from;
        // fin du décalages etc.
        // il s'agit ici de calculer les pointillés que l'on ajoutera au mesh.
        float nb_tr = nb_traits(magnitude(g, size));
        Vector2 v_unit = (to - from) / nb_tr;
        // Fraction of each step left as a gap before the dash. In free mode it is gap / (gap +
        // dash), e.g. 5 / 15 = one third.
        float coupure = fixed_nb_traits ? percentCoupure : size_between / (size_between + max_w_traits);
        float w_tot = magnitude(g, size);
        for (int i = 0; i < nb_tr; i++)
        {
            // Dash i spans from step i + coupure to i + 1, shifted by decalage, which slides every
            // dash by up to one step either way.
            Vector2 first = from + v_unit * ((float)i + coupure + decalage) + curve * penche_factor(i, w_tot);
            Vector2 next = from + v_unit * ((float)i + 1 + decalage) + curve * penche_factor(i + 1, w_tot);

            Vector2 d = quatrevingtdix(next - first, size);
            // In fixed mode the width follows the dash's own perpendicular length; otherwise d
            // becomes max_w_traits pixels wide in total.
            float asked_magnitude = fixed_nb_traits ? d.magnitude : max_w_traits / size.y;
            d = normalized(d, size) * asked_magnitude / 2;

            // Two vertices at the dash start and two at its end; the returned n continues vertex
            // indexing for the next road.
            toFill.AddVert(appuv(v, first - (d)), color, appuv(uv, new Vector2(0, 0)));
            toFill.AddVert(appuv(v, first + (d)), color, appuv(uv, new Vector2(1, 0)));
            toFill.AddVert(appuv(v, next - (d)), color, appuv(uv, new Vector2(0, 1)));
            toFill.AddVert(appuv(v, next + (d)), color, appuv(uv, new Vector2(1, 1)));
            toFill.AddTriangle(n, n + 1, n + 2);
            toFill.AddTriangle(n + 1, n + 2, n + 3);
            n += 4;
        }

        return n;
    }
    Vector2 appuv(Vector4 spriteUV, Vector2 ptUV)
    {
        // Interpolates each axis between (x, y) and (z, w); it is used both for positions in the
        // drawing rect and for UVs inside the sprite's outer UV rect.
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
        Vector4 v = GetDrawingDimensions();
        // Without a sprite all UVs are zero and mainTexture falls back to the white texture.
        Vector4 uv = this.sprite == null ? Vector4.zero : UnityEngine.Sprites.DataUtility.GetOuterUV(this.sprite);
        int n = 0;
        for (int j = 0; j < (lockAt < roads.Count ? lockAt : roads.Count); j++)
            n = fillLine(size, n, v, uv, roads[j].from, roads[j].to, toFill, roads[j].curve);

    }

    Vector4 GetDrawingDimensions()
    {
        Vector4 padding = sprite == null ? Vector4.zero : UnityEngine.Sprites.DataUtility.GetPadding(sprite);
        // Without a sprite the padding is zero and the size is 1, so the full pixel-adjusted rect
        // is used.
        Vector2 size = sprite == null ? Vector2.one : new Vector2(sprite.rect.width, sprite.rect.height);

        Rect r = GetPixelAdjustedRect();

        int spriteW = Mathf.RoundToInt(size.x);
        int spriteH = Mathf.RoundToInt(size.y);

        Vector4 v = new Vector4(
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
