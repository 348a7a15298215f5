/*
 * Stores a run-length sequence in which items[i] repeats length[i] times. The indexer maps a
 * position, wrapped by the total count, to its item. Step maps a position to where its run starts.
 * A sequence is in error when the two arrays differ in size or any run is zero.
 */
using UnityEngine;
using System;

public class SequenceScriptableObject<T> : SequenceScriptableObjectEI where T : class
{
    [SerializeField]
    T[] items;
    [SerializeField]
    int[] length;
    /// <summary>
    /// Seq (a)*2 (b)*5 (cccc)*8
    /// </summary>
    public override bool error
    {
        get
        {
            // Zero-length runs are flagged because both lookups step past them and never return
            // that item.
            return length.Length != items.Length || Array.Exists(length, i => i == 0);
        }
    }
    public int itemsLength
    {
        get
        {
            return items.Length;
        }
    }

    public T GetItem(int index)
    {
        return items[index];
    }
    public int GetLength(int index)
    {
        return length[index];
    }

    public override int count
    {
        get
        {
            // Lengths {2,5,8} give a count of 15.
            int r = 0;
            foreach (var i in length)
                r += i;
            return r;
        }
    }
    /// <summary>
    /// return the first index of the item at the given position.
    /// </summary>
    /// <param name="index0">index of first argument in seq.</param>
    public int Step(int index0)
    {
        // A count of 0 makes this modulo throw DivideByZeroException.
        int index=index0 % count;

        int r = 0,i=0;
        // With lengths {2,5,8} and index0 18, index is 3; run 0 subtracts 2, leaving 1, which is
        // below 5, so this returns 2.
        for (; i < length.Length && index >= length[i]; i++)
        {
            index -=  length[i];
            r += length[i];
        }
        if (i >= items.Length || i < 0)
        {
            Debug.Log("i=" + i + " coun = " + items.Length +
                " count = " + count + " index = " + index + " index0=" + index0);
        }

        return r;
    }
    public T this[int index]
    {
        get
        {
            if (count == 0)
            {
                Debug.LogError("count = 0 ???");
                // When every run is zero there is no position to map, so it logs and falls back to
                // the first item.
                return items[0];
            }
            index %= count;
            int i = 0;
            for (; i < length.Length && index >= length[i]; index -= length[i], i++) ;

            if (i >= items.Length || i < 0)
            {
                // This is reached when length has more entries than items.
                return null;
            }

            return items[i];
        }
    }
}
