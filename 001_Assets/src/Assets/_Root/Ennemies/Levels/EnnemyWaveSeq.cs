/*
 * Serializable asset holding a sequence of enemy waves; its error check is delegated to
 * Sequences.error.
 */
using UnityEngine;


[System.Serializable]
public class EnnemyWaveSeq : SequenceScriptableObject<EnnemyWaveRoot, IEnnemyWaveRoot>  {
	public override bool error {
		get {
			return Sequences.error(this);
		}
	}
}
