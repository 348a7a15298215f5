/*
 * Provides array and list helper extensions and a serializable record of intended changes to a UI
 * element, where each affect flag marks whether its paired new values apply.
 */
using System.Collections.Generic;
using UnityEngine;

public static class ArrayExtension
{
    /// <summary>
    /// Builds a new array one element shorter, copying the items before index and then shifting the
    /// items after it down by one; for example {a,b,c} with index 1 gives {a,c}.
    /// </summary>
    public static T[] RemoveAt<T>(this T[] source, int index)
    {
        T[] dest = new T[source.Length - 1];
        if (index > 0)
            System.Array.Copy(source, 0, dest, 0, index);

        if (index < source.Length - 1)
            System.Array.Copy(source, index + 1, dest, index, source.Length - index - 1);

        return dest;
    }

    public static void shuffle<T>(this List<T> src)
    {
        Utils.shuffle(src);
    }

    /// <summary>
    /// Concatenates the inner lists in order into a new list, leaving the source lists unchanged.
    /// </summary>
    public static List<T> flatten<T>(this List<List<T>> src)
    {
        var lst = new List<T>();
        foreach (var x in src)
        {
            lst.AddRange(x);
        }
        return lst;
    }
}
[System.Serializable]
public class UiElement
{
    public string name;
    public Pan pan;
    public int panIndex;
    
    public bool affectTransition;
    public Pan.Transition newTransition;

    public RectTransform rectTransform;

    public bool affectPosition;
    public Vector3 newPosition;

    //Resizing
    public bool affectSize;
    public bool onlySizeX;
    public bool onlySizeY;
    public Vector2 newSize;

    public bool affectOffset;
    public bool onlyOffsetX;
    public bool onlyOffsetY;
    public Vector2 newOffsetMin;
    public Vector2 newOffsetMax;

    public bool affectAnchor;
    public Vector2 newAnchorMin;
    public Vector2 newAnchorMax;

    public bool affectPivot;
    public Vector2 newPivot;
    
    public bool affectRotation;
    public Quaternion newRotation;

    public bool affectScale;
    public Vector3 newScale;
}
