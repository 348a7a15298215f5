/*
 * Puts the player into a weighted test group, keeps it in PlayerPrefs so it stays fixed, and
 * reports group and version when the component wakes.
 */
using UnityEngine;

public class ABTesting : MonoBehaviour {

	public int ngroups;
	public int[] repartitions;
	int group_;
	public string version;

	public int group {
		get {
			// 0 means no group yet, both in memory and in PlayerPrefs, so real groups are numbered
			// from 1.
			if (this.group_ == 0) {
				this.group_ = PlayerPrefs.GetInt ("abtesting_group");
				if (this.group_ == 0) {
					int s = 0;
					foreach (int v in this.repartitions) {
						s += v;
					}
					// With repartitions {1,3}, s=4: a roll of 0 gives group 1, and a roll of 1 to
					// 3 gives group 2.
					int roll = Random.Range (0, s);
					for (int g = 0; g < ngroups; g++) {
						if (roll < repartitions [g]) {
							this.group_ = g + 1;
							break;
						} else
							roll -= repartitions [g];
					}

					PlayerPrefs.SetInt ("abtesting_group", this.group_);
					PlayerPrefs.Save ();
				}
			}
			return this.group_;
		}
	}

	void Awake() {
		PluginScript.Instance.track ("ABTesting/group"+this.group+"/version"+this.version);
	}

}
