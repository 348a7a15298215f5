using UnityEngine;


/// <summary>
/// use for waves and bullets sequences
/// ScriptableObject
/// T1 type of element considered for serialization (!! INTERFACe)
/// T2 type of element
/// </summary>
public class MultiSeq<T1, T2, T2Interface> : 
  MultiSeqI, IMultiSeq<ISequence<T2Interface>>
  where T1:SequenceScriptableObject<T2, T2Interface> 
  where T2:T2Interface 
  where T2Interface : class 
{
  public T1[] sequences;

  public void ForEach(System.Action<T2Interface> f) { System.Array.ForEach(sequences, x => x.ForEach(f)); }

  public ISequence<T2Interface> this[int i] { get { return sequences[i]; } }

  /// <summary>
  /// Treats null sequences as empty.
  /// </summary>
  public override int Count { get { if (sequences!=null) return sequences.Length; else return 0; } }
  /// <summary>
  /// Each sequence is cast to DataSequences&lt;T2Interface&gt;, so the assets must be of that type.
  /// </summary>
  public override bool Error { get { return System.Array.Exists(sequences, s => Sequences.error((DataSequences<T2Interface>)s)); } }
}
