/*
 * Ties an `Eclair` to this component's enabled state. In demo modes it only anchors `me` to a
 * fixed band: x from 0.4 to 0.6, and y from one third up to the top. Otherwise it sets the
 * eclair's origin to the owning `Player` and shows or hides it.
 */
using UnityEngine;

public class eclairHandler : MonoBehaviour
{
    public Eclair eclair;



    Player player_;
    public RectTransform me;

    public bool demo, staticDemo;
    Player player
    {
        get
        {
            // Walks up from the direct parent and caches the first `Player` found. The object must
            // have a parent.
            if (!player_)
            {
                Transform tr = transform.parent;
                do
                {
                    player_ = tr.GetComponent<Player>();
                    tr = tr.parent;
                } while (tr && !player_);
            }
            return player_;
        }
    }
    void OnEnable()
    {
        if (demo || staticDemo)
        {
            me.anchorMin = new Vector2(0.4f, 1 / 3f);
            me.anchorMax = new Vector2(0.6f, 1);
            me.offsetMin = me.offsetMax = Vector2.zero;
        }
        else
        {
            eclair.origin = player.gameObject;
            eclair.gameObject.SetActive(true);
        }
    }
    void OnDisable()
    {
        if (demo || staticDemo)
        {

        }
        else
        {
            eclair.origin = player.gameObject;
            eclair.gameObject.SetActive(false);
        }
    }
}
