/*
 * Holds start, end and step values set in the Inspector; Awake does nothing.
 */
using UnityEngine;

public class TestDifficulty : MonoBehaviour {
	public int start;
	public int end;
	public int step;
	void Awake () {
	}
}
