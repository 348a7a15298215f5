/*
 * Turns this object to face the cam transform every frame, after Update.
 */
using UnityEngine;

public class LookAt : MonoBehaviour
{
    public Transform cam;

    void LateUpdate()
    {
        transform.LookAt(cam);
    }

}
