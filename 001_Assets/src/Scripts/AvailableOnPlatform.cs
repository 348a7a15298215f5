/*
 * Destroys its GameObject on start unless the available entry indexed by the current
 * RuntimePlatform value is true.
 */
using UnityEngine;

public class AvailableOnPlatform : MonoBehaviour {
	public bool [] available;
	void Awake(){
		if (!available[(int)Application.platform])
			Destroy(gameObject);
	}
}
