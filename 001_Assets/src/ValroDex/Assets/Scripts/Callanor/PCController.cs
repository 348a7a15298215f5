/*
 * Holds a single key code set in the inspector and adds no behaviour of its own.
 */
using UnityEngine;

public class PcController : MonoBehaviour {
	public KeyCode ActiveWeapon;
}
