/*
 * A simpler dashed-line graphic in which from[j] and to[j] are paired by index, and each endpoint
 * is taken from its offsetMin divided by the rect size. Every line gets exactly nb_traits dashes
 * of fixed half-width, with gaps of 0.2 dash length, emitted as two-triangle quads through appuv
 * in the same way as the bending version.
 */
using UnityEngine;
using UnityEngine.UI;

public class pointillésBase : MaskableGraphic
{
    public System.Collections.Generic.List<RectTransform> from;
    public System.Collections.Generic.List<RectTransform> to;
    public Sprite s;
    public int nb_traits = 10;

    public RectTransform me
    {
        get { return GetComponent<RectTransform>(); }
    }

    Vector2 tolocal(Vector2 size, RectTransform r)
    {
        Vector2 p = r.offsetMin;
        return new Vector2(p.x / size.x, p.y / size.y);
    }
    protected int fillLine(Vector2 size, int n, Vector4 v, Vector4 uv, RectTransform from, RectTransform to, VertexHelper toFill)
    {
        return fillLine(size, n, v, uv, tolocal(size, from), tolocal(size, to), toFill);
    }
    protected int fillLine(Vector2 size, int n, Vector4 v, Vector4 uv, Vector2 from, Vector2 to, VertexHelper toFill)
    {
        Vector2 g = to - from;

        // Number of gaps between the dashes.
        int nb_tr = nb_traits - 1;
        // Rotates the line direction by 90 degrees in pixel space and converts it back, so the
        // dash width is perpendicular on a non-square rect.
        g = new Vector2(g.x * size.x, g.y * size.y);
        g = new Vector2(-g.y, g.x);
        g = new Vector2(g.x / size.x, g.y / size.y);

        float percentCoupure = 0.2f;
        // Divides the line so the dashes and their gaps fill it exactly. With 10 dashes the
        // divisor is 10 + 0.2 * 9 = 11.8, and the last dash starts at 9 * 1.2 = 10.8 and ends at
        // 11.8, right on to.
        Vector2 v_unit = (to - from) / (this.nb_traits + percentCoupure * nb_tr);

        // Half-width of each dash is 0.015 in normalized rect units.
        g = g.normalized * 0.015f;
        for (int i = 0; i < this.nb_traits; i++)
        {
            Vector2 first = from + v_unit * (float)i * (1 + percentCoupure);
            Vector2 next = first + v_unit;

            toFill.AddVert(appuv(v, first - g), color, appuv(uv, new Vector2(0, 0)));
            toFill.AddVert(appuv(v, first + g), color, appuv(uv, new Vector2(1, 0)));
            toFill.AddVert(appuv(v, next - g), color, appuv(uv, new Vector2(0, 1)));
            toFill.AddVert(appuv(v, next + g), color, appuv(uv, new Vector2(1, 1)));
            toFill.AddTriangle(n, n + 1, n + 2);
            toFill.AddTriangle(n + 1, n + 2, n + 3);
            n += 4;
        }

        return n;
    }
    Vector2 appuv(Vector4 spriteUV, Vector2 ptUV)
    {
        return new Vector2((1 - ptUV.x) * spriteUV.x + ptUV.x * spriteUV.z, (1 - ptUV.y) * spriteUV.y + ptUV.y * spriteUV.w);
    }

    protected override void OnPopulateMesh(VertexHelper toFill)
    {
        toFill.Clear();
        Vector2 size = me.rect.size;
        Vector4 v = GetDrawingDimensions();
        Vector4 uv = this.s == null ? Vector4.zero : UnityEngine.Sprites.DataUtility.GetOuterUV(this.s);
        int n = 0;
        // Iterates over from.Count, so to must have at least as many entries as from.
        for (int j = 0; j < from.Count; j++)
            n = fillLine(size, n, v, uv, from[j], to[j], toFill);

    }

    Vector4 GetDrawingDimensions()
    {
        Vector4 padding = this.s == null ? Vector4.zero : UnityEngine.Sprites.DataUtility.GetPadding(this.s);
        Vector2 size = this.s == null ? Vector2.one : new Vector2(this.s.rect.width, this.s.rect.height);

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
