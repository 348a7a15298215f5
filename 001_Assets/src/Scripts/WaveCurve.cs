/*
 * Describes a path as a chain of parts and maps an integer step to a point across that chain. Each
 * part is a list of 2D points that may loop back to cycleTo, either for nloop passes or forever.
 * The static helpers accept any IWaveCurve, so the asset and WaveCurveFlat, which reads fields in
 * the order Write emits them, share one indexing scheme. Past the last part, points are
 * extrapolated from the final step. into, dicho and middle find the fractional steps where the
 * offset curve enters and leaves the unit square, and Length01 returns the span between them.
 */
using System;
using UnityEngine;
using WimpNet;

public class WaveCurve : ScriptableObject, IWaveCurve
{
    [Serializable]
    public class WaveCurvePart
    {
        public Vector2[] curve;

        //-1= infini
        public int cycleTo;
        public int nloop;

        public bool[] _passif;


        public WaveCurvePart()
        {
        }
        public WaveCurvePart(NetStream stream)
        {
            curve = stream.ReadTab(SerialisationTools.ReadVector2);
            _passif = stream.ReadBools();
            cycleTo = stream.ReadInt();
            nloop = stream.ReadInt();
        }

        public void Write(NetStream stream)
        {
            stream.WriteTab(SerialisationTools.WriteVector2, curve);
            stream.WriteBools(_passif);
            stream.WriteInt(cycleTo);
            stream.WriteInt(nloop);
        }

    /// <summary>
    /// Past the end of a cycling part, i wraps into cycleTo..end. With 5 points and cycleTo 2 the
    /// cycle holds 3, so i = 7 maps to 2 + 5 % 3 = 4 and i = 8 maps back to 2.
    /// </summary>
    public Vector2 this[int i]
    {
        get
        {
            if (i >= curve.Length && cycleTo != -1)
            {
                int len2 = curve.Length - cycleTo;
                int i0 = i;
                i = cycleTo + ((i - cycleTo) % len2);
                if (i >= curve.Length || i < 0)
                {
                    Debug.LogError("oi = " + i0 + " size = " + len2);
                }
            }
            if (i >= curve.Length || i < 0)
            {
                Debug.LogError("i=" + i + " cuve.L=" + curve.Length + " " + cycleTo);
            }
            return curve[i];
        }
    }
    public bool passif(int i)
    {
        if (i >= curve.Length && cycleTo != -1)
        {
            int len2 = curve.Length - cycleTo;
            int i0 = i;
            i = cycleTo + ((i - cycleTo) % len2);
            if (i >= curve.Length || i < 0)
            {
                Debug.LogError("oi = " + i0 + " size = " + len2);
            }
        }
        if (i >= curve.Length || i < 0)
        {
            Debug.LogError("i=" + i + " cuve.L=" + curve.Length + " " + cycleTo);
        }
        // Missing or too-short flags count as not passive.
        if (_passif == null || i >= _passif.Length || i < 0)
        {
            return false;
        }
        return _passif[i];
    }
    public Vector2 last { get { return curve[curve.Length - 1]; } }
    /// <summary>
    /// Continues the line through the last two points. With last (1,1) and previous (0.8,1),
    /// after(0) is (1.2,1) and after(1) is (1.4,1); a single-point part stays where it is.
    /// </summary>
    public Vector2 after(int i)
    {
        if (infinit)
        {
            Debug.LogError("after dans une courbe infinie ??");
        }
        Vector2 l = last;
        if (curve.Length == 1)
        {
            return l;
        }
        Vector2 d = l - curve[curve.Length - 2];
        return l + d * (i + 1);
    }

    public bool infinit
    {
        get
        {
            return (cycleTo != -1 && nloop == -1);
        }
    }
    /// <summary>
    /// Number of steps the part covers. With 5 points, cycleTo 2 and nloop 3 it is 2 + 3 * 3 = 11;
    /// an endless loop counts as 15.
    /// </summary>
    public int len
    {
        get
        {
            if (cycleTo == -1)
            {
                return curve.Length;
            }
            if (nloop == -1)
            {
                return 15;
            }
            int len2 = curve.Length - cycleTo;
            return cycleTo + len2 * nloop;
        }
    }
}
bool IWaveCurve.bezier { get { return bezier; } }
float IWaveCurve.limit { get { return limit; } }
bool IWaveCurve.debug { get { return debug; } }

WaveCurve.WaveCurvePart[] IWaveCurve.parts { get { return parts; } }

public float limit = 0.1f;

/// <summary>
/// Sums the part lengths and stops at the first endless part, adding its len of 15.
/// </summary>
public static int Length(IWaveCurve wave)
{
    int acc = 0;
    foreach (var p in wave.parts)
    {
        if (p.infinit)
        {
            return acc + p.len;
        }
        acc += p.len;
    }
    return acc;
}

public static int LengthEdit(IWaveCurve iwc)
{
    int acc = 0;
    foreach (var p in iwc.parts)
    {
        if (p.infinit)
        {
            // Here an endless part counts as two passes over its points plus 2.
            return acc + p.curve.Length * 2 + 2;
        }
        acc += p.len;
    }
    return acc;
}

/// <summary>
/// Subtracts each finite part's len until i falls inside a part; an endless part takes the
/// remainder directly, because its indexer wraps. With lens 4 and 3, i = 9 leaves 2 after both
/// parts and returns the last part's after(2).
/// </summary>
public static Vector2 access(IWaveCurve w, int i)
{
    if (i < 0)
    {
        Debug.LogError(i + " < 0");
    }

    foreach (var p in w.parts)
    {
        if (p.infinit)
        {
            return p[i];
        }
        int len = p.len;
        if (i < len)
        {
            return p[i];
        }
        i -= len;
        if (i < 0)
        {
            Debug.LogError(i + " < 0");
        }
    }
    return w.parts[w.parts.Length - 1].after(i);
}
public Vector2 this[int i]
{
    get
    {
        return access(this, i);
    }
}
public static bool passif(IWaveCurve wave, int i)
{
    if (i < 0)
    {
        Debug.LogError(i + " < 0");
    }
    foreach (var p in wave.parts)
    {
        if (p.infinit)
        {
            return p.passif(i);
        }
        int len = p.len;
        if (i < len)
        {
            return p.passif(i);
        }
        i -= len;
        if (i < 0)
        {
            Debug.LogError(i + " < 0");
        }
    }
    // Steps past every part count as passive.
    return true;

}

/// <summary>
/// The cast truncates toward zero, so c = -0.5 samples from point 0 with fraction -0.5. The sample
/// is shifted by dec and tested against 0..1 on both axes.
/// </summary>
static bool into(IWaveCurve wave, Vector2 dec, float c, bool debug)
{
    int i = (int)c;
    if (i < 0)
    {
        Debug.LogError(i + " < 0");
    }
    Vector2 p = dec + BulletEnnemyMover.f(wave[i], wave[i + 1], wave[i + 2], wave[i + 3], c - i);
    return p.x >= 0 && p.y >= 0 && p.x <= 1f && p.y <= 1f;
}
/// <summary>
/// Bisection that assumes a has state a_into and keeps the half whose ends differ in into state.
/// Once the gap is below 0.01, it returns the end on a's side.
/// </summary>
static float dicho(IWaveCurve wave, Vector2 dec, float a, float b, bool a_into, bool debug = false)
{
    if (a > b)
    {
        Debug.LogError(a + " > " + b);
    }
    if (Mathf.Abs(b - a) < 0.01)
    {
        return a;
    }
    float c = (a + b) / 2;
    bool o = into(wave, dec, c, debug);
    if (a_into == o)
    {
        return dicho(wave, dec, c, b, a_into, debug);
    }
    else
    {
        return dicho(wave, dec, a, c, a_into, debug);
    }
}

public static bool infinite(IWaveCurve wave)
{
    return wave.parts[wave.parts.Length - 1].infinit;
}

/// <summary>
/// Scans from 0.1 in steps of 0.02 up to Length + 10 for the first sample inside the square; 0
/// means none was found.
/// </summary>
public static float middle(IWaveCurve wave, Vector2 dec)
{
    int l = Length(wave);
    for (float i = 0.1f; i <= l + 10; i += 0.02f)
    {
        if (into(wave, dec, i, false))
        {
            return i;
        }
    }
    return 0;
}

/// <summary>
/// Entry point: bisects from -0.5, taken as outside, up to the first inside sample.
/// </summary>
public static float from(IWaveCurve wave, Vector2 dec)
{
    return dicho(wave, dec, -0.5f, middle(wave, dec), false);
}
/// <summary>
/// Exit point: bisects from the first inside sample up to Length + 10 and returns the last inside
/// parameter, within 0.01.
/// </summary>
public static float to(IWaveCurve wave, Vector2 dec)
{
    return dicho(wave, dec, middle(wave, dec), Length(wave) + 10, true, wave.debug);
}
public static float Length01(IWaveCurve wave, Vector2 dec)
{
    if (infinite(wave))
    {
        Debug.LogError("calling length in infinite curve");
        return float.PositiveInfinity;
    }
    else
    {
        return to(wave, dec) - from(wave, dec);
    }
}

public bool bezier;
public WaveCurvePart[] parts;
public bool debug;
public void Write(NetStream stream)
{
    stream.WriteFloat(limit);
    stream.WriteBool(bezier);
    stream.WriteBool(debug);
    // The parts come last; WaveCurveFlat reads limit, bezier, debug and parts in this same order.
    stream.WriteTab<WaveCurvePart>((s, x) => x.Write(s), parts);
}
}

public class WaveCurveFlat : IWaveCurve
{
    public WaveCurveFlat(NetStream stream)
    {
        limit = stream.ReadFloat();
        bezier = stream.ReadBool();
        debug = stream.ReadBool();
        parts = stream.ReadTab(s => new WaveCurve.WaveCurvePart(s));
    }
    public float limit { get; private set; }
    public bool bezier { get; private set; }
    public bool debug { get; private set; }

    public WaveCurve.WaveCurvePart[] parts { get; private set; }

    public Vector2 this[int i]
    {
        get
        {
            return WaveCurve.access(this, i);
        }
    }
}
