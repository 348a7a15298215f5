/*
 * Abstract bases let code handle sequences of any item type the same way.
 * SequenceScriptableObjectEI exposes a sequence's total count, error flag and item count.
 * MultiSeqI adds indexed access to a set of such sequences with their Count and Error.
 * MultiSeq<T1,T2> implements MultiSeqI over a serialized array of concrete typed sequences.
 */
using UnityEngine;
using System;


public abstract class SequenceScriptableObjectEI : ScriptableObject
{

    public abstract int count
    {
        get;
    }
    public abstract bool error
    {
        get;
    }
    public abstract int itemsLength
    {
        get;
    }

}

public abstract class MultiSeqI : ScriptableObject
{
    public abstract SequenceScriptableObjectEI this[int i]
    {
        get;
    }
    public abstract int Count
    {
        get;
    }
    public abstract bool Error
    {
        get;
    }

}
public class MultiSeq<T1, T2> : MultiSeqI where T1 : SequenceScriptableObject<T2> where T2 : ScriptableObject
{
    public T1[] sequences;
    public override SequenceScriptableObjectEI this[int i]
    {
        get
        {
            return sequences[i];
        }
    }
    public override int Count
    {
        get
        {
            // An unassigned array gives a Count of 0.
            return sequences?.Length ?? 0;
        }
    }
    public override bool Error
    {
        get
        {
            // True as soon as any one sequence reports an error.
            return Array.Exists(sequences, s => s.error);
        }
    }
}
