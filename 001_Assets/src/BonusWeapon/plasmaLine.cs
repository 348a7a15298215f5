/*
 * Draws a waving vertical band as a UI graphic, rebuilding the mesh every frame because LateUpdate
 * marks the vertices dirty. x(i) gives the horizontal centre, from 0 to 1, of sample i along the
 * height, with the wave picked by modeI. x1 and x2 turn that centre into inner edges according to
 * Mode, and appuv maps these unit points into the drawing rect and the sprite UVs. OnPopulateMesh
 * builds either rows of four vertices split into `repeat` scrolling texture segments, or a single
 * zigzag strip. Colours come from colors indexed by level.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Sprites;

public class plasmaLine : MaskableGraphic {
    public bool demo;
    public bool staticDemo;
    public Shader shader;
    public enum Mode
    {
        Line,
        Filled
    }
    /// <summary>
    /// Demo, static demo, an active weapon or a missing player all use entry 0 of colors.
    /// </summary>
    public int level { get { if (demo || staticDemo || activeWeapon || Player.Current == null) return 0; return Player.Current.powerUpLevel; } }
    public Mode mode;
    public int modeI;
    public float speed = 15;
    public Sprite s;
    [HideInInspector]
    public bool activeWeapon = false;

    public int count;

    public int npoints = 5;
    public float lineWidth = 0.05f;
    public float speedup = 1.5f;

    Noise noise;

    public float deltatime;

    public bool beaucouptriangles;

    public int repeat;

    public bool colored;

    public bool disableColoration;

    public static Color Color0x(int c)
    {
        // convert from 0xRRGGBBAA
        int r = c & 0xff;
        int g = (c >> 8) & 0xff;
        int b = (c >> 16) & 0xff;
        int a = (c >> 24) & 0xff;

        return new Color(a / 256f, b / 256f, g / 256f, r / 256f);
    }

    public Color[] colors = new Color[] { Color0x(0x74CFFF), Color0x(0x6A851FF), Color0x(0x77248EFF) };

    /// <summary>
    /// colorDebut and colorFin both return the same entry, so the gradients built from them are
    /// flat.
    /// </summary>
    public Color colorDebut(int level)
    {
        return colors[level];
    }
    public Color colorFin(int level)
    {
        return colors[level];
    }

    protected override void Awake()
    {
        // With raycastTarget off, the band does not block UI raycasts.
        raycastTarget = false;

        if (shader != null)
        {
            MaterialSharing.SetMat(this, shader, s != null ? s.associatedAlphaSplitTexture : null);
        }
        base.Awake();

        if (color != colors[level]) color = colors[level];
    }

    public float x(float i)
    {
        // A static demo freezes the wave at time 0. deltatime shifts the phase.
        float t = staticDemo ? 0 : Time.time;
        float f = i / count;
        switch (modeI)
        {
            case 0:
                // The envelope i * (count - i) / count² is 0 at both ends and 0.25 at mid-height.
                // With count 10, i = 5 keeps x within 0.25..0.75.
                return 0.5f - Mathf.Cos(((t + deltatime) * speed) - f * npoints) * i / count * (count - i) / count;
            case 1:
                // Here the amplitude grows linearly from 0 at the bottom to 0.5 at the top.
                return 0.5f - Mathf.Cos(((t + deltatime) * speed) + f * npoints) * i / count * 0.5f;
            case 2:
                return 0.5f;
            case 3:
                float s = Mathf.Sin(((t+deltatime)*speed) + f * npoints);
                // Raising the sine to the fifth power keeps its sign but sharpens the peaks, with
                // the same end-pinned envelope as case 0.
                return 0.5f + s * s*s*s*s * i/count*(count - i) / count;

            default:
                // The noise object is created on first use, and the time term is wrapped at 90.
                if (noise == null) noise = new Noise(count + 2, 200);
                return 0.5f + noise.perlin(f * npoints, ((t + deltatime) * speed) % 90f) / 2f;
        }
    }

    public float dec(float i)
    {
        float x0 = x(i);
        // Equals min(x, 1 - x), the distance from the edge nearest to the wave. For example, x 0.8
        // gives 0.2.
        return 0.5f - Mathf.Abs(x0 - 0.5f);
    }

    public float x1(float i)
    {
        switch(mode)
        {
            // In Line mode the two edges are lineWidth apart around the wave. With width 0.05 and
            // x 0.5 they are 0.475 and 0.525, and they stay within 0.025..0.975.
            case Mode.Line: return x(i) * (1 - lineWidth * 2) + lineWidth / 2;
            // In Filled mode the margins on both sides are equal, and they shrink as the wave
            // nears either edge.
            case Mode.Filled: return dec(i) * lineWidth;
        }
        return 0.5f;
    }
    public float x2(float i)
    {
        switch (mode)
        {
            case Mode.Line: return x(i) * (1 - lineWidth * 2) + lineWidth * 3 / 2;
            case Mode.Filled: return 1 - dec(i) * lineWidth;
        }
        return 0.5f;
    }

    void LateUpdate()
    {
        SetVerticesDirty();
        if (color != colors[level]) color = colors[level];
    }

    public Color colorLerp(Color a, Color b, float f)
    {
        return Color.Lerp(a, b, f);
    }

    float Higrequeuv(int i)
    {
        float time = staticDemo ? 0 : Time.time;
        // ti falls from 1 toward -1 and wraps every 2 units of i + 5t, so the returned v slides
        // within 0.2..0.6. At t = 0, i = 0 gives 0.6 and i = 1 gives 0.4.
        float ti = 1 - ((i + time * 5f) % 2);
        return 0.4f + ti*0.2f;
    }
    float HigrequeuvBCP(float i, int part)
    {
        // Position of sample i within segment `part`, as a 0..1 fraction. With count 20 and repeat
        // 4, i = 7 in part 1 gives (7 - 5) * 4 / 20 = 0.4.
        float x = (float)(part*count) / (float)(repeat);
        return (i - x) * repeat/count;
    }

    void addPTLine(VertexHelper toFill, float i, Vector4 v, Vector4 uv, float higreque, float higrequeuv)
    {
        // Each row adds four vertices at x 0, x1, x2 and 1 with u 0, .3, .7 and 1. The triangle
        // loop depends on row r starting at vertex 4r.
        Color c = Color.white;
        if (disableColoration)
        {
            // With coloration disabled the row stays white and only takes the gradient's alpha.
            c.a = colorLerp(colorDebut(level), colorFin(level), higreque).a;
        }
        else
        {
            c = colored ? color : colorLerp(colorDebut(level), colorFin(level), higreque);
        }

        c = new Color(c.r, c.g, c.b, c.a);
        toFill.AddVert(appuv(v, new Vector2(0f, higreque)), c, appuv(uv, new Vector2(0f, higrequeuv)));
        toFill.AddVert(appuv(v, new Vector2(x1(i), higreque)), c, appuv(uv, new Vector2(.3f, higrequeuv)));
        toFill.AddVert(appuv(v, new Vector2(x2(i), higreque)), c, appuv(uv, new Vector2(.7f, higrequeuv)));
        toFill.AddVert(appuv(v, new Vector2(1f, higreque)), c, appuv(uv, new Vector2(1f, higrequeuv)));
    }


    int nextPartMod(float i, float dec)
    {
        // Integer division gives the segment length in samples, so count has to be at least
        // repeat. The dec argument plays no part here.
        return (int)i %  (count / repeat);
    }
    /// <summary>
    /// assez obscur UI, idée : chaque repeat doit être créé indépendemment
    /// pour avoir les coordonnées de texture voulues
    /// </summary>
    bool nextPart(float i, float dec)
    {
        // True at the sample where the scrolling offset puts a segment boundary.
        return nextPartMod(i, dec) == (int)dec;
    }

    protected override void OnPopulateMesh(VertexHelper toFill)
    {
        toFill.Clear();
        // While the player cannot shoot, the mesh stays empty unless the band is in demo or
        // active-weapon use.
        if (Player.Current != null && !Player.Current.CanShoot && !activeWeapon && !demo && !staticDemo)
            return;
        Vector4 v = GetDrawingDimensions();
        Vector4 uv = s != null ? DataUtility.GetOuterUV(s) : Vector4.zero;
        int borne = count;


        if (beaucouptriangles)
        {
            int part = 1;
            float time = staticDemo ? 0 : Time.time;
            // Scroll offset in samples, cycling through one segment length every 1 / speedup
            // seconds.
            float dec = ((time * speedup) % 1f) * count / repeat;
            int lpart = -1;
            float h = HigrequeuvBCP(-dec, lpart);
            float ldec = h;
            addPTLine(toFill, 0, v, uv, 0, h);
            // Starting at dec % 1 shifts every row by the fractional part of the scroll, while the
            // first and last rows stay pinned to the band's ends.
            for (float i = dec%1; i < borne; i+=1f)
            {
                float f = i / borne;
                h = HigrequeuvBCP(i-dec, lpart);
                // Values just above 1 are clamped to 1, and anything past the tolerance is logged
                // first.
                if (h > 1.001)
                {
                    Debug.LogError("i=" + i + " dec=" + dec + " part=" + lpart + " hp=" + h + " prev=" + ldec + " mod=" + nextPartMod(i-1, dec));
                    h = 1f;
                }
                addPTLine(toFill, i, v, uv, f, h);
                ldec = h;
                part += 1;

                
                if (nextPart(i, dec))
                {
                    // A second row at the same height with v 0 starts the next segment, so the
                    // texture restarts at the boundary instead of interpolating across it.
                    addPTLine(toFill, i, v, uv, f, 0);
                    part += 1;
                    lpart += 1;
                    ldec = 0;
                }
            }
            addPTLine(toFill, borne, v, uv, 1, HigrequeuvBCP(borne-dec, lpart));
            part += 1;

            // part ends up as the row count, and each pair of consecutive rows is joined by six
            // triangles covering three quads.
            for (int i = 0; i < part-1; i++)
            {
                toFill.AddTriangle(i * 4, i * 4 + 4, i * 4 + 5);
                toFill.AddTriangle(i * 4, i * 4 + 1, i * 4 + 5);
                toFill.AddTriangle(i * 4 + 1, i * 4 + 2, i * 4 + 5);
                toFill.AddTriangle(i * 4 + 2, i * 4 + 5, i * 4 + 6);
                toFill.AddTriangle(i * 4 + 2, i * 4 + 3, i * 4 + 6);
                toFill.AddTriangle(i * 4 + 3, i * 4 + 6, i * 4 + 7);
            }
        }
        else
        {
            // The strip has two bottom vertices, count - 2 alternating edge vertices and two top
            // vertices, which is count + 2 in all and matches the count triangles added below.
            toFill.AddVert(appuv(v, new Vector2(x2(0), 0)), colorDebut(level), appuv(uv, new Vector2(0, 0)));
            toFill.AddVert(appuv(v, new Vector2(x1(0), 0)), colorDebut(level), appuv(uv, new Vector2(1, 0)));
            for (int i = 1; i < borne - 1; i++)
            {
                float f = (float)i / (count - 1);
                float h = Higrequeuv(i);
                Color c = colorLerp(colorDebut(level), colorFin(level), f);
                if (i % 2 == 0)
                {
                    toFill.AddVert(appuv(v, new Vector2(x1(i), f)), c, appuv(uv, new Vector2(0, h)));
                }
                else
                {
                    toFill.AddVert(appuv(v, new Vector2(x2(i), f)), c, appuv(uv, new Vector2(1, h)));
                }
            }
            toFill.AddVert(appuv(v, new Vector2(x2(0), 1)), colorFin(level), appuv(uv, new Vector2(1, 1)));
            toFill.AddVert(appuv(v, new Vector2(x1(0), 1)), colorFin(level), appuv(uv, new Vector2(0, 1)));

            for (int i = 0; i < count; i++)
            {
                toFill.AddTriangle(i, i + 1, i + 2);
            }
        }
    }

    Vector2 appuv(Vector4 spriteUV, Vector2 ptUV)
    {
        // Maps a unit point into the rect (minX, minY, maxX, maxY). With (0, 0, 100, 200), the
        // point (0.5, 0.25) gives (50, 50).
        return new Vector2((1f - ptUV.x) * spriteUV.x + ptUV.x * spriteUV.z, (1f - ptUV.y) * spriteUV.y + ptUV.y * spriteUV.w);
    }


    /// <summary>
    /// Texture to be used.
    /// </summary>
    public override Texture mainTexture
    {
        get
        {
            // Without a sprite the material's texture is used, and the built-in white texture when
            // the material has none.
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
        var size = s == null ? Vector2.one : new Vector2(s.rect.width, s.rect.height);

        Rect r = GetPixelAdjustedRect();
        int spriteW = Mathf.RoundToInt(size.x);
        int spriteH = Mathf.RoundToInt(size.y);

        // Turns the sprite's padding into fractions of its size and maps them into the
        // pixel-adjusted rect. With no sprite the full rect is used.
        var v = new Vector4(padding.x / spriteW,
                padding.y / spriteH,
                (spriteW - padding.z) / spriteW,
                (spriteH - padding.w) / spriteH);
        v = new Vector4(r.x + r.width * v.x, r.y + r.height * v.y, r.x + r.width * v.z, r.y + r.height * v.w);

        return v;
    }
}
