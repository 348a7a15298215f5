using UnityEngine;
using UnityEngine.UI;

public class DEBUG_SkipInfiniteStage : MonoBehaviour
{
    public void Click_DebugSkipStage()
    {
    }

	private void Awake ()
    {
        #if UNITY_EDITOR
        
        #else
        DestroyImmediate(this.gameObject);
        #endif
	}
}
