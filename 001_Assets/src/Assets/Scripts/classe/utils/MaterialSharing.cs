using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Caches materials by shader name, and optionally by alpha texture name. Weak references let
/// unused entries be collected, and same-named shaders share an entry.
/// </summary>
public class MaterialSharing
{
    static Dictionary<string, WeakReference> dict;

    static Dictionary<string, Dictionary<string, WeakReference>> dict2;

    static Material get(string name, Dictionary<string, WeakReference> dict, Shader s)
    {
        if (dict == null)
            dict = new Dictionary<string, WeakReference>();
        if (dict.ContainsKey(name))
        {
            WeakReference r = dict[name];
            if (r.IsAlive)
            {
                Material mat = r.Target as Material;
                // Unity's bool check also rejects a destroyed material that is still referenced.
                if (mat)
                    return mat;
            }
            Material m = new Material(s);
            dict[name] = new WeakReference(m);
            return m;
        }
        else
        {
            Material m = new Material(s);
            dict.Add(name, new WeakReference(m));
            return m;
        }
    }
    /// <summary>
    /// Can be called to cached material. Material are shared.
    /// </summary>
    /// <returns>The material.</returns>
    /// <param name="s">S.</param>
    public static Material get(Shader s)
    {
        if (dict == null)
            dict = new Dictionary<string, WeakReference>();
        return get(s.name, dict, s);
    }

    static Material newM(Shader s, Texture alphatexture)
    {
        Material m = new Material(s);
        configure(m, alphatexture);
        return m;
    }
    static void configure(Material m, Texture alphatexture)
    {
        if (alphatexture != null)
        {
            // Without an alpha texture the material is left unchanged.
            m.EnableKeyword("USE_SPLIT_ALPHA");
            m.EnableKeyword("ETC1_EXTERNAL_ALPHA");
            m.SetTexture("_AlphaTex", alphatexture);
        }

    }


    static int count<A, B, C>(Dictionary<A, Dictionary<B, C>> d)
    {
        if (d == null)
            return 0;
        int sum = 0;
        foreach (var x in d)
            sum += x.Value.Count;
        return sum;
    }
    static int count<A, B>(Dictionary<A, B> d)
    {
        if (d == null)
            return 0;
        return d.Count;
    }

    /// <summary>
    /// Can be called to cached material. Material are shared.
    /// Work like your material is alpha otherwise call material.SetAlpha
    /// </summary>
    /// <returns>The material.</returns>
    /// <param name="s">S.</param>
    /// <param name="alphatexture">Alphatexture.</param>
    public static Material get(Shader s, Texture alphatexture)
    {
        if (alphatexture == null)
            return get(s);
        if (dict2 == null)
            dict2 = new Dictionary<string, Dictionary<string, WeakReference>>();
        if (dict2.ContainsKey(s.name))
        {
            Material r = get(alphatexture.name, dict2[s.name],s);
            // Applied again on every cache hit.
            configure(r,alphatexture);
            return r;
        }
        else
        {
            Dictionary<string, WeakReference> d = new Dictionary<string, WeakReference>();
            dict2.Add(s.name, d);
            Material m = newM(s, alphatexture);
            d.Add(alphatexture.name, new WeakReference(m));
            return m;
        }
    }
    /// <summary>
    /// Change the material of the graphic. Do "it" Clone before the resulting Material.
    /// </summary>
    /// <param name="m">M.</param>
    /// <param name="s">S.</param>
    public static Material SetMat(MaskableGraphic m, Shader s)
    {
        Material mat = get(s);
        // The graphic gets its own copy, so edits don't reach the cached instance.
        mat = new Material(mat);
        m.material = mat;
        return mat;
    }
    /// <summary>
    /// Set the material of the given graphic. Work like if everything is convert to alpha. do "it" Clone the resulting Material
    /// </summary>
    /// <param name="m">M.</param>
    /// <param name="s">S.</param>
    /// <param name="alphatexture">Alphatexture.</param>
    public static Material SetMat(MaskableGraphic m, Shader s, Texture alphatexture)
    {
        Material mat = get(s,alphatexture);
        // With an alpha texture, the cached material itself is assigned. Changes to it affect
        // every graphic sharing that shader and texture name.
        if (alphatexture == null)
            mat = new Material(mat);
        m.material = mat;
        return mat;
    }
}
