/*
 * Sorts ints in descending order through a lazily created shared instance. `Compare` returns b −
 * a, so 5 comes before 3.
 */
using System.Collections.Generic;

public class RecComparer : IComparer<int> {
	#region singleton
	static RecComparer i;
	public static RecComparer instance {
		get {
			if (i == null) {
				i = new RecComparer();
			}
			return i;
		}
	}
	#endregion
	
	public RecComparer() {}
	
	public int Compare (int a, int b) {
		return b - a;
	}
}
