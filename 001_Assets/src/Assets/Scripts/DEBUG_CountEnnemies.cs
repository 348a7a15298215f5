using UnityEngine;
using UnityEngine.UI;

public class DEBUG_CountEnnemies : MonoBehaviour
{
	void Awake()
    {
        #if UNITY_EDITOR
        #else
            DestroyImmediate(this.gameObject);
        #endif
    }
}
