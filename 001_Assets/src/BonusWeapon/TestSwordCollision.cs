/*
 * Interactive check of RigidSword.ClosestPointToRect: each frame it measures the mouse's world
 * position against a rect centred on this object, and the gizmos draw the rect, the closest point
 * and the mouse.
 */
using UnityEngine;


public class TestSwordCollision : MonoBehaviour {
    public Vector2 size;
    public Vector2 closest;
    public Vector2 mouse;
    public void Update()
    {
        // Rect takes its minimum corner, so half the size is subtracted from the centre position.
        Vector2 origin = (Vector2)transform.position - (size / 2f);
        Rect r = new Rect(origin, size);

        Vector2 m = mouse = (Vector2)Camera.main.ScreenToWorldPoint(Input.mousePosition);
        closest = RigidSword.ClosestPointToRect(r, m);
    }


    private void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawCube(transform.position, size);
        Gizmos.color = Color.green;
        Gizmos.DrawWireSphere(closest, 25);
        Gizmos.color = Color.black;
        Gizmos.DrawWireSphere(mouse, 25);
    }
}
