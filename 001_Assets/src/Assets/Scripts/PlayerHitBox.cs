/*
 * Each frame, tests the player's hitbox against every bullet mover listed as a player killer. Each
 * mover's quadtree supplies nearby bullets before the exact hit test runs. On the first hit, the
 * bullet takes damage unless the bonus shield protects, the death is recorded and the player is
 * destroyed. A grace period after each death skips all checks.
 */
using UnityEngine;

public class PlayerHitBox : MonoBehaviour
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
    /// <summary>
    /// Result buffer for quadtree queries, allocated once with 2048 entries on the first check.
    /// </summary>
    int[] tab;

    float invulnerableTime;

    void OnEnable()
    {
        invulnerableTime = 2;
    }

    static int nalive = 0;
    void Update()
    {
        for (int i = 0; i < ConfigIngame.I.playerKiller.Count; i++)
        {
            ConfigIngame.BulletSEnnemyConfig bli = ConfigIngame.I.playerKiller[i];
            check(bli.bm, bli.bl);
        }
    }
    public bool invulnerable
    {
        get
        {
            // True while the global flag is set, or for invulnerableTime units of the music clock
            // after the last recorded death.
            return  Player.invulnerable || Player.timeDeath + invulnerableTime > p.papierAMusique.time;
        }
    }
    void check(BulletMover bm, BulletLife life)
    {
        if (invulnerable)
        {
            return;
        }
       

        if (tab == null)
        {
            tab = new int[2048];
        }

        Vector2 pos = bm.bullets.to01Position(p.transform.localPosition);
        float margin = 0.1f;
        // A square of half-side HitboxSize + 0.1 centred on the player in the mover's 0-1 space;
        // with a HitboxSize of 0.02 each side is 0.24.
        Rect r = new Rect(pos - (Player.HitboxSize + margin) * Vector2.one, (margin + Player.HitboxSize) * Vector2.one*2);

        int n;
        bm.q.find(r, tab, out n);
        System.Array.Sort(tab, 0, n, RecComparer.instance);
        for (int i = 0; i < n; i++)
        {
            Bullets.BulletData bd = bm.bullets.bullets[tab[i]];

            if (life != null)
            {
                // When the mover tracks life, bullets that are already dead are skipped.
                if (life.life[tab[i]] <= 0) { continue; }
            }
            float die_size = bm.bullets.s[bd.sprite].contentSize * bd.size;

            if (hit(bm, bd, die_size, pos))
            {
                if (!GlobalWeapons.I.BonusShield.protecting)
                    bm.HasBeenHit(tab[i], ConfigIngame.I.suicide_damage, BulletMoverInfo.HitStatus.Hit); //to kill current player

                PlayerStats.stats.DeathPlayer(bm.bullets.s[bd.sprite], bd, bm.bullets.kind);
                p.Destroyed();
                // The break limits each mover to one lethal hit per check.
                break;
            }
        }
    }

    bool hit(BulletMover bm, Bullets.BulletData die, float die_size, Vector2 center)
    {
        if (invulnerable)
        {
            return false;
        }

        return bm.bullets.hit(die.center, die_size, center, Player.HitboxSize);
    }
}
