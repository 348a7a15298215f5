/*
 * Removes its own GameObject as soon as it awakes.
 */
using UnityEngine;

public class KillIfNoTestMode : MonoBehaviour {

	void Awake () {
        Destroy(this.gameObject);
	}
}
