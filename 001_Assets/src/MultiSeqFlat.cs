using System;
using System.Linq;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// use for waves and bullets sequences
/// T type of element considered for serialization
/// </summary>
public class MultiSeqFlat<T> : 
  IMultiSeq<ISequence<T>> 
  where T:class 
{
  public SequenceFlat<int>[] sequences_int;
  public SequenceFlat<T>[] sequences;

  /// <summary>
  /// Reads only index sequences. sequences stays null until Convert, so Count is 0 and ForEach
  /// cannot run before then.
  /// </summary>
  public MultiSeqFlat(WimpNet.NetStream stream) {
    sequences_int=
      stream.ReadTabSmallLength(
        s=>new SequenceFlat<int>(s, 
          s2=>SerialisationTools.ReadIndice(s2))
        );
  }

  /// <summary>
  /// uses the indices of sequences_int to create the actual sequences of elements
  /// </summary>
  public void Convert(IList<T> tab) {
    sequences=Array.ConvertAll(sequences_int, s => s.ConvertAll(x => { 
      // The log names the bad index before the lookup itself fails.
      if (x<0 || x>=tab.Count) 
        Debug.LogError("invalid index : "+x+"("+GetType()+")");
      return tab[x]; 
    }));
  }

  public void ForEach(Action<T> f) { Array.ForEach(sequences, x => x.ForEach(f)); }

  public ISequence<T> this[int i] { get { return sequences[i]; } }

  public int Count {
    get {
      if (sequences!=null) return sequences.Length; else return 0;
    }
  }

  public bool Error { 
    get {
      // Valid only after Convert.
      return Array.Exists(sequences, s => Sequences.error(s));
    } 
  }
}
