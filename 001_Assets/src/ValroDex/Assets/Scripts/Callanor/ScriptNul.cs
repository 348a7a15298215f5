/*
 * Keeps its GameObject active only when the last played mode, world and level all match the
 * inspector values, in which case it logs an error naming the object. Otherwise it deactivates
 * itself in `Awake`. Also declares a serializable preference type for IngameMode.
 */
using UnityEngine;

public class ScriptNul : MonoBehaviour {
	public IngameMode enabledMode;
	public int enabledWorld;
	public int enabledLevel;

	void Awake () {
		if (
				Data.I.pref_lastMode.val == enabledMode &&
				Data.I.pref_lastWorld.val == enabledWorld &&
				Data.I.pref_lastLevel.val == enabledLevel
		) {
			Debug.LogError("ATENTION !!! Y A DU CACA D'ACTIF !\n" + name);
		} else {
			gameObject.SetActive(false);
		}
	}
}

[System.Serializable]
public class PlayerPreferenceEnumIngameMode : PlayerPreferenceEnum<IngameMode > { }
