/*
 * Holds inspector references to a button, the player transform, a PreGoodJob and several Pan
 * panels grouped under headers. `FinishLevel` has no body.
 */
using UnityEngine;

public class PassLevelHack : MonoBehaviour {
	[Header("Linking")]
	public AdvancedButton button;
	public Transform player;
	public PreGoodJob preGoodJob;
	
	[Header("To disable")]
	public Pan TutoBase;
	public Pan TutoBonus;
	public Pan TopUI;
	public Pan HelpItems;
	public Pan FingerAnim;
	public Pan StartPlaying;

	void FinishLevel () {
	}
}
