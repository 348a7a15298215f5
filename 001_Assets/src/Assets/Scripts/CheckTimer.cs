/*
 * Invokes a serialized click-event callback about once per second from LateUpdate, timing from
 * Start and from each call.
 */
using UnityEngine;                                 
using UnityEngine.UI;                              

public class CheckTimer : MonoBehaviour           
{
    System.Single lastTimeCheck;
    public Button.ButtonClickedEvent callback;

    void Start()
    {
        Set_LastTime();
    }


    void LateUpdate ()  
	{
	    // Needs strictly more than one second; at a low frame rate the gap grows, and missed
	    // seconds are not caught up.
	    if(Time.time - lastTimeCheck > 1) TickSeconds();
	}

    private void Set_LastTime()
    {
        lastTimeCheck = Time.time;
    }

    private void TickSeconds()
    {
        callback.Invoke();
        Set_LastTime();
    }
}
