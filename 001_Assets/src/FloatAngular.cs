using UnityEngine;

// an angle in radians, shown as a dial: zero is the angle drawn as the origin, steps the snapping divisions of a turn (0: free)
public class FloatAngular : PropertyAttribute {
	public float zero;
	public int steps;
	public FloatAngular(float zero, int steps = 0) {
		this.zero = zero;
		this.steps = steps;
	}
}
