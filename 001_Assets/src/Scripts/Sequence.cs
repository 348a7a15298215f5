/*
 * Implements run-length sequences in which items[i] fills Length[i] consecutive positions. An
 * index is wrapped by the total count and then resolved by walking the runs. The static Sequences
 * helpers hold that logic and work on any DataSequences. Both the editor-side
 * SequenceScriptableObject and the stream-built SequenceFlat implement DataSequences, so their
 * indexers, counts and error checks behave alike. The length and item arrays are stored separately
 * and must line up one to one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using WimpNet;

public static class Sequences
{
    /// <summary>
    /// Reports a problem when any item is null, when the two arrays differ in size, or when any run
    /// has length 0.
    /// </summary>
    public static bool error<T>(DataSequences<T> t)
    {
        for (int i = 0; i < t.ItemsLength; i++)
        {
            if (t.getItem(i) == null)
            {
                return true;
            }
        }
        return (t.Length.Length != t.ItemsLength || Array.Exists(t.Length, i => i == 0));
    }
    /// <summary>
    /// Stops at the first null item and returns only the results converted before it, each built
    /// from an item and its run length.
    /// </summary>
    public static List<A> ConvertAll<T, A>(DataSequences<T> t, Func<T, int, A> f)
    {
        List<A> l = new List<A>();
        for (int i = 0; i < t.ItemsLength; i++)
        {
            if (t.getItem(i) == null)
            {
                return l;
            }
            l.Add(f(t.getItem(i), t.Length[i]));
        }
        return l;
    }
    public static int count(IList<int> Length)
    {
        int acc = 0;
        for (int i = 0, c = Length.Count; i < c; i++)
        {
            acc += Length[i];
        }
        return acc;
    }

    public static int count<T>(DataSequences<T> t)
    {
        return count(t.Length);
    }

    /// <summary>
    /// Returns the position where the run holding index0 starts. With Length {2,3} and index0 = 7:
    /// 7 % 5 = 2, the first run of 2 is skipped, and acc = 2.
    /// </summary>
    public static int Step<T>(DataSequences<T> t, int index0)
    {
        int index = index0 % count(t);
        int acc = 0;
        int i = 0;
        for (; i < t.Length.Length && index >= t.Length[i]; ++i)
        {
            index -= t.Length[i];
            acc += t.Length[i];
        }
        if (i >= t.ItemsLength || i < 0)
        {
            Debug.Log("i=" + i + " coun = " + t.ItemsLength + " count = " + count(t) + " index = " + index + " index0=" + index0);
        }
        return acc;
    }

    /// <summary>
    /// With Length {2,3} and items {A,B}, index 7 wraps to 2; the first run absorbs 2, leaving 0,
    /// so B is returned. A run index past the item array yields default(T) instead of throwing.
    /// </summary>
    public static T Access<T>(DataSequences<T> t, int index)
    {
        if (count(t) == 0)
        {
            Debug.LogError("count = 0 ???");
            return t.getItem(0);
        }
        index = index % count(t);
        int i = 0;
        for (; i < t.Length.Length && index >= t.Length[i]; ++i)
        {
            index -= t.Length[i];
        }
        if (i >= t.ItemsLength || i < 0)
        {
            return default(T);
        }
        return t.getItem(i);
    }
    /// <summary>
    /// Same walk as the DataSequences overload, but for a separate item list and length list.
    /// </summary>
    public static T Access<T>(IList<T> t, IList<int> length, int index)
    {
        int c = count(length);
        if (c == 0)
        {
            Debug.LogError("count = 0 ???");
            return t[0];
        }
        index = index % c;
        int i = 0;
        for (; i < length.Count && index >= length[i]; i++)
        {
            index -= length[i];
        }
        if (i >= t.Count || i < 0)
        {
            return default(T);
        }
        return t[i];
    }

}

/// <summary>
/// Non-generic base exposing count and error without the item type; error stays abstract in the
/// generic subclass as well.
/// </summary>
public abstract class SequenceScriptableObjectEI : ScriptableObject
{
    public abstract int count { get; }
    public abstract bool error { get; }
}

public abstract class SequenceScriptableObject<Timpl, TInterface> : SequenceScriptableObjectEI, ISequence<TInterface>, DataSequences<TInterface> where Timpl : TInterface where TInterface : class
{
    /// <summary>
    /// Empties both arrays together so their sizes still match.
    /// </summary>
    public void clean()
    {
        length = new int[0];
        items = new Timpl[0];
    }
    public Timpl[] items;
    [SerializeField]
    private int[] length;
    public void ForEach(Action<TInterface> f)
    {
        Array.ForEach(items, x => f(x));
    }
    public TInterface getItem(int i)
    {
        return items[i];
    }
    public int ItemsLength
    {
        get
        {
            return items.Length;
        }
    }
    public int[] Length
    {
        get
        {
            return length;
        }
        set
        {
            length = value;
        }
    }
    public override int count
    {
        get
        {
            return Sequences.count(this);
        }
    }
    public TInterface this[int index]
    {
        get
        {
            return Sequences.Access(this, index);
        }
    }
}


public class SequenceFlat<T> : ISequence<T>, DataSequences<T>
{
    private T[] items;
    private int[] length;
    public SequenceFlat(NetStream stream, Func<NetStream, T> ReadT)
    {
        // The lengths are read first and the items after them, each item decoded with ReadT.
        length = stream.ReadShortsToIntShortLength();
        items = stream.ReadTabSmallLength<T>(ReadT);
    }
    public SequenceFlat()
    {
    }
    public T getItem(int i)
    {
        return items[i];
    }
    public int ItemsLength
    {
        get
        {
            return items.Length;
        }
    }

    /// <summary>
    /// Copies the items into a new array but keeps a reference to seq's Length array, so later
    /// changes to that array show through in the copy.
    /// </summary>
    public static SequenceFlat<T> ConvertFrom(ISequence<T> seq)
    {
        T[] copy = new T[seq.ItemsLength];
        for (int i = 0; i < copy.Length; i++)
        {
            copy[i] = seq.getItem(i);
        }
        return new SequenceFlat<T>
        {
            items = copy,
            length = seq.Length
        };
    }

    /// <summary>
    /// The length array is shared with the source, not copied.
    /// </summary>
    public SequenceFlat<T2> ConvertAll<T2>(Converter<T, T2> f)
    {
        return new SequenceFlat<T2>
        {
            items = Array.ConvertAll(items, f),
            length = length
        };
    }
    public void ForEach(Action<T> f)
    {
        Array.ForEach(items, f);
    }
    public T[] Items { get { return items; } }
    public int[] Length { get { return length; } }
    public int count
    {
        get
        {
            return Sequences.count(this);
        }
    }
    public T this[int index]
    {
        get
        {
            return Sequences.Access(this, index);
        }
    }
    public bool error
    {
        get
        {
            return Sequences.error(this);
        }
    }
}
