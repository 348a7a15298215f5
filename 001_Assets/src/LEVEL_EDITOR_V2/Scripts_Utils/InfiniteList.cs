/*
 * Produces an unbounded sequence indexed by position. The raw value (v0 + i·incr)·times^i is
 * rounded to as few significant digits as keep it distinct from its neighbours' values rounded the
 * same way.
 */
using UnityEngine;
using System;

[Serializable]
public class InfiniteList
{
    public int v0 = 1;
    public int incr = 1;
    public float times = 1.05f;
    

    private static float raw(int i, int v0, int incr, float times)
    {
        // Exp(Log(times)·i) is times to the power i, so with the defaults index 20 gives 21 ·
        // 1.05^20 ≈ 55.7.
        return (v0 + i * incr) * Mathf.Exp(Mathf.Log(times) * i);
    }

    private static int compute(int i, int v0, int incr, float times)
    {
        var rawcurr = raw(i, v0, incr, times);
        var rawprv = raw(i - 1, v0, incr, times);
        var rawnxt = raw(i + 1, v0, incr, times);
        int accuracy = 0;
        // Accuracy starts at one significant digit and rises to at most four. With the defaults at
        // i = 20, both 55.7 and 61.3 (at i = 21) round to 60. Accuracy therefore rises to 1, and
        // the result is 56 against 51 and 61.
        while (accuracy <= 2 && (arrondit(rawcurr, accuracy) == arrondit(rawprv, accuracy) || arrondit(rawcurr, accuracy) == arrondit(rawnxt, accuracy)))
            accuracy++;
        return arrondit(rawcurr, accuracy);
    }




    public int this[int i]
    {
        get
        {
            return compute(i, v0, incr, times);
        }
    }


    private static int arrondit(float f, int r)
    {
        
        // d is the power of ten to round to: 55.7 with r = 0 gives d = 1, a step of 10. When d ≤ 0
        // the value is simply rounded to an integer.
        float d = (Mathf.Floor(Mathf.Log10(f)) - r);
 
        if (d <= 0)
            return Mathf.RoundToInt(f);
        int stepD = Mathf.RoundToInt(Mathf.Exp(Mathf.Log(10) * (d)));
        
        return Mathf.RoundToInt(f / stepD) * stepD;
    }

    public static string debug(int v0, int incr, float times)
    {
        string s = string.Empty;
        // Lists the first 25 values for the given parameters, separated by spaces and ending with
        // a trailing space.
        for (int i = 0; i < 25; ++i)
        {
            s += compute(i, v0, incr, times).ToString() + " ";
        }
        return s;
    }
}
