/*
 * Extension helpers: a depth-first search of a GameObject hierarchy by name, a copy of a Color
 * with a new alpha, and a lowercase hex MD5 digest of a string's UTF-8 bytes.
 */
using UnityEngine;

public static class ext{
	/// <summary>
	/// Tests the object itself before its children, recursing into each child in order, so the
	/// first match in depth-first order wins; returns null if nothing in the subtree has that name.
	/// </summary>
	public static GameObject child(this GameObject a, string name){
		if (a.name == name)
			return a;
		for (int i=0; i<a.transform.childCount; i++){
			GameObject go =child (a.transform.GetChild (i).gameObject, name);
			if(go!=null)
				return go;
		}
		return null;
	}

	public static Color alpha(this Color c, float a){
		return new Color (c.r, c.g, c.b, a);
	}

	// a stable name made of the string (hex MD5), e.g. for a cache file
	public static string ToHash(this string s){
		using (var md5 = System.Security.Cryptography.MD5.Create ()) {
			byte[] h = md5.ComputeHash (System.Text.Encoding.UTF8.GetBytes (s));
			var sb = new System.Text.StringBuilder (h.Length * 2);
			for (int i=0; i<h.Length; i++)
				sb.Append (h [i].ToString ("x2"));
			return sb.ToString ();
		}
	}
}
