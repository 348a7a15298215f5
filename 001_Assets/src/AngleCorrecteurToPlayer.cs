/*
 * Each frame, turns every on-screen bullet of `bm` toward the current player, but only when the
 * player lies within ±90° of the bullet's heading.
 */
using UnityEngine;

public class AngleCorrecteurToPlayer : MonoBehaviour {
    public BulletMoverDirection bm;
	void Update () {
        // Fraction of the angle difference applied this frame, capped at 1. For example, dt = 0.1
        // gives about 0.63 of the difference.
        float speed = Mathf.Min(1, bm.bullets.papierAMusique.deltaTime * Mathf.PI*2);

            for (int i = 0; i < bm.bullets.count; i++)
            {
                Vector2 pos = bm.bullets.bullets[i].center;
                if (pos.x < 0 || pos.y < 0 || pos.x > 1 || pos.y > 1)
                   continue;

                float angle = Mathf.Atan2(bm.directions[i].y,bm.directions[i].x);
                Player player = Player.Current;
                Vector2 ptepos = bm.bullets.to01Position(player.transform.localPosition);
                Vector2 vdelta = ptepos - pos;

                float angleDelta = Mathf.Atan2(vdelta.y, vdelta.x)  - angle;
                // Wraps the difference into (-π, π]. For example, a raw value of -π/2 becomes 3π/2
                // and then -π/2 again, so the bullet turns the short way.
                angleDelta = (2*Mathf.PI + angleDelta) % (2 * Mathf.PI);
                if (angleDelta > Mathf.PI)angleDelta -= 2 * Mathf.PI;
                   
                if (Mathf.Abs (angleDelta) < Mathf.PI / 2)
                AngleCorrecteur.tourne(bm, i, angleDelta, speed);
            }
	}
}
