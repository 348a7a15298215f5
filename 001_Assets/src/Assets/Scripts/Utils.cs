/*
 * Helpers shared across the game. One group sorts the device by screen size: it measures the
 * smallest screen side in dp, and 600 or 720 dp marks a tablet or a big tablet. Other helpers find
 * a Type by name across every loaded assembly, map, fold and shuffle lists in place, and format a
 * number of seconds as clock text.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public static class Utils
{
    // smallest side of the screen in dp (160 dpi pixels), as Android sorts its screens
    static float smallestWidthDp
    {
        get
        {
            float dpi = AndroidPlugin.Core.dpi(160);
            if (dpi <= 0)
                dpi = 160;
            // When the reported dpi is zero or negative it falls back to 160, so the result is
            // simply the pixel size. Example: 1080x1920 at 480 dpi gives 1080 * 160 / 480 = 360
            // dp, which is below 600, so the device is not a tablet.
            return Mathf.Min(Screen.width, Screen.height) * 160f / dpi;
        }
    }

    // 7'' tablets and more
    public static bool isTablet
    {
        get { return smallestWidthDp >= 600; }
    }

    // 10'' tablets and more
    public static bool isBigTablet
    {
        get { return smallestWidthDp >= 720; }
    }

    public static Type GetTypeByName(string name)
    {
        // For a name that is not assembly-qualified, Type.GetType only searches the calling
        // assembly and mscorlib. The loop then tries each loaded assembly in turn and returns the
        // first match, or null when none has the type.
        Type t = Type.GetType(name);
        if (t != null)
            return t;
        foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
        {
            t = assembly.GetType(name);
            if (t != null)
                return t;
        }
        return null;
    }

    public static List<R> map<T, R>(List<T> l, Func<T, R> f)
    {
        var res = new List<R>(l.Count);
        for (int i = 0; i < l.Count; i++)
            res.Add(f(l[i]));
        return res;
    }

    // Fisher-Yates, in place
    public static void shuffle<T>(IList<T> l)
    {
        // The loop stops at i = 1 because index 0 has nothing left to swap with. Lists of 0 or 1
        // elements come back unchanged.
        for (int i = l.Count - 1; i > 0; i--)
        {
            // The int overload of Range excludes its maximum, so i + 1 lets j equal i and an
            // element may stay in place.
            int j = UnityEngine.Random.Range(0, i + 1);
            T tmp = l[i];
            l[i] = l[j];
            l[j] = tmp;
        }
    }

    // f(...f(f(l[0], l[1]), l[2])..., l[n-1]); the list must not be empty
    public static T fold1<T>(List<T> l, Func<T, T, T> f)
    {
        // An empty list throws here when l[0] is read. A single element is returned without
        // calling f.
        T acc = l[0];
        for (int i = 1; i < l.Count; i++)
            acc = f(acc, l[i]);
        return acc;
    }

    public static string ToTimeMMSS(float seconds)
    {
        // Negative times clamp to 0 and fractions are floored, so 59.9 gives "00:59". Minutes are
        // not capped at 59: 3725 gives "62:05".
        int s = Mathf.Max(0, Mathf.FloorToInt(seconds));
        return string.Format("{0:00}:{1:00}", s / 60, s % 60);
    }

    public static string ToTimeHHMMSS(float seconds)
    {
        int s = Mathf.Max(0, Mathf.FloorToInt(seconds));
        // Example: 3725 s gives 3725 / 3600 = 1, (3725 / 60) % 60 = 2 and 3725 % 60 = 5, which
        // formats as "01:02:05".
        return string.Format("{0:00}:{1:00}:{2:00}", s / 3600, (s / 60) % 60, s % 60);
    }

    public static string ToTimeHHMM(float seconds)
    {
        int s = Mathf.Max(0, Mathf.FloorToInt(seconds));
        // Seconds are dropped rather than rounded: 3725 gives "01:02".
        return string.Format("{0:00}:{1:00}", s / 3600, (s / 60) % 60);
    }

    public static string ToTimeMMSSmmm(int minutes, int seconds, int millis)
    {
        return string.Format("{0:00}:{1:00}.{2:000}", minutes, seconds, millis);
    }
}
