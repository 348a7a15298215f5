using UnityEngine;

public static class ext{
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
}
