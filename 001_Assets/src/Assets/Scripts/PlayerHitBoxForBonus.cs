/*
 * Each frame, looks for a bonus bullet that overlaps the player's hitbox in the bonus mover's
 * quadtree. It hands the first match in sorted order to the player, then destroys that bullet.
 */
using UnityEngine;

public class PlayerHitBoxForBonus : MonoBehaviour
{
    private Player p_;
    public Player p
    {
        get
        {
            if (!p_)
            {
                p_ = GetComponentInParent<Player>();
            }
            return p_;
        }
    }

    public BonusRegister bonuses;

    int[] tab;
    static int nalive = 0;
    void Update()
    {
        if (tab == null)
        {
            tab = new int[2048];
        }
        BulletMover bm = ConfigIngame.I.bonusMover;

        Vector2 pos = bm.bullets.to01Position(p.transform.localPosition);
        float margin = 0.1f;
        // Same search square as the damage hitbox: HitboxSize plus a 0.1 margin on every side.
        Rect r = new Rect(pos - (Player.HitboxSize + margin) * Vector2.one, (margin + Player.HitboxSize) * Vector2.one*2);

        int n;
        bm.q.find(r, tab, out n);
        System.Array.Sort(tab, 0, n, RecComparer.instance);
        for (int i = 0; i < n; i++)
        {
            Bullets.BulletData bd = bm.bullets.bullets[tab[i]];

            float die_size = bm.bullets.s[bd.sprite].contentSize * bd.size;

            if (hit(bd, die_size, pos))
            {
                // The bonus list uses the same slot index as the bullet. The huge damage makes the
                // destroy certain, and the break limits pickups to one per frame.
                p.Bonus(bonuses.Bonuses[tab[i]], bd.center);
                bm.HasBeenHit(tab[i], 100000f, BulletMoverInfo.HitStatus.Destroyed);
                break;
            }
        }
    }

    bool hit(Bullets.BulletData die, float die_size, Vector2 center)
    {
        return ConfigIngame.I.bonusMover.bullets.hit(die.center, die_size, center, Player.HitboxSize);
    }
}
