/*
 * Finds the Player on this object or on its nearest ancestor, and caches it for subclasses.
 */
using UnityEngine;

public class PlayerComponent : MonoBehaviour
{
    Player player_;
    public Player player
    {
        get
        {
            // The search runs only while the cache is empty, so the next access after
            // ResetPlayerBuffer walks the parents again.
            if (!player_)
            {
                Transform t = transform;
                do
                {
                    player_ = t.GetComponent<Player>();

                    t = t.parent;
                } while (t && !player_);
            }
            return player_;
        }
    }
    public void ResetPlayerBuffer()
    {
        player_ = null;
    }
}
