/*
 * Each frame moves transforms toward this object at speed units per second: every non-current
 * player when unselected, otherwise the equipped passive or the current player.
 */
using UnityEngine;

public class MoveHere : MonoBehaviour{
    public bool passif;
    public bool unselected;
    public float speed = 5;

    void Update() {
        if (unselected) {
            foreach (Player p in Menu.I.players) {
                if (p == Player.Current) continue;
                p.transform.position = Vector3.MoveTowards(p.transform.position, transform.position, Time.deltaTime * speed);
            }
        } else {
            Transform t = passif ? Menu.I.passifs[Menu.I.currentPassif].transform : Player.Current.transform;
            t.position = Vector3.MoveTowards(t.position, transform.position, Time.deltaTime * speed);
        }
    }
}
