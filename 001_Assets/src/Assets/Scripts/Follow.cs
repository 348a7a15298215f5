/*
 * Keeps this transform at a fixed offset from a target, in local or world space; locked axes keep
 * their own value. Init records the offset from the current positions, or from customPos entries,
 * and places the object once. LateUpdate then reapplies it every frame. With useCallBack set,
 * LateUpdate acts only for UI while LevelSelector's UI is animating, and otherwise UpdatePos must
 * be called from outside.
 */
using UnityEngine;

public class Follow : MonoBehaviour {
    public Transform target;
    public bool local = true;
    public bool autoInit = true;

	Vector3 offset;
	bool inited;
	public bool lockX;
	public bool lockY;
	public bool lockZ;
    public bool useCallBack;
    public bool isUI;
    Vector3 basePos;
    Vector3 targetBasePos;

    public Vector3[] customPos;


	void Start () {
            if(autoInit)Init();
	}

    void OnEnable()
    {
        if(autoInit)Init();
    }

    public void ReInit()
    {
        inited = false;
        Init();
    }

    void Init()
    {
        if(inited) return;
        // Skipped while inactive; OnEnable retries.
        if(!gameObject.activeInHierarchy) return;
        // customPos[0] replaces this object's base and customPos[1] the target's: (0,0,0) and
        // (0,5,0) give offset y 5, placing this 5 below the target.
        if(customPos != null && customPos.Length > 0)
        {
            basePos = customPos[0];
        }
        else
        {
            basePos = (local)?transform.localPosition:transform.position;
        }
        if(customPos != null && customPos.Length > 1)
        {
            targetBasePos = customPos[1];
        }
        else
        {
            targetBasePos = (local)?target.localPosition:target.position;
        }
        offset = new Vector3(lockX ? targetBasePos.x : targetBasePos.x - basePos.x,
                             lockY ? targetBasePos.y : targetBasePos.y - basePos.y,
                             lockZ ? targetBasePos.z : targetBasePos.z - basePos.z);
        inited = true;

        UpdatePos();
    }

	void LateUpdate () {
       if(useCallBack)
       {
            if(isUI == false || (isUI && LevelSelector.I.ui.inAnim == false))
                return; 
       }
       UpdatePos();
	}

	public void UpdatePos () {
        if(!gameObject.activeInHierarchy) return;
        // Returns at once after the first success; only matters when UpdatePos runs before any
        // Init.
        Init();
        if(local)
            transform.localPosition = new Vector3(lockX ? transform.localPosition.x : target.localPosition.x - offset.x,
             lockY ? transform.localPosition.y : target.localPosition.y - offset.y,
             lockZ ? transform.localPosition.z : target.localPosition.z - offset.z);
        else
            transform.position = new Vector3(lockX ? transform.position.x : target.position.x - offset.x,
             lockY ? transform.position.y : target.position.y - offset.y,
             lockZ ? transform.position.z : target.position.z - offset.z);

    }
}
