/*
 * Non-generic ScriptableObject base exposing a sequence count and an error flag.
 */
using UnityEngine;

public abstract class MultiSeqI : ScriptableObject {
  public abstract int Count { get; }
  public abstract bool Error { get; }
}
