/*
 * Push weapon that, for _duration on the chosen clock, sweeps a point from the player's position
 * straight up to y = 1. It shoves every target bullet sideways, away from that point.
 */
using System.Collections;
using UnityEngine;

[System.Serializable]
public class SplitItem : WeaponItem
{
    [SerializeField] float _duration = 2;
    [SerializeField] float _strength = 0.05f;
    [SerializeField] BulletMoverDirection[] _targets;


    [HeaderAttribute("Progression")]
    [SerializeField] int _scaleTimePerlevel;
    [SerializeField] float _rangePerTier;

    protected override void OnAction(int level, int tier)
    {
        base.OnAction(level, tier);

        Vector2 playerPos = Player.Current.center01;
        GlobalWeapons.I.StartCoroutine(SplitIE(playerPos));
    }

    IEnumerator SplitIE(Vector2 playerPos)
    {
        float start = PapierAMusique.I(_mode).time;
        while (PapierAMusique.I(_mode).time - start < _duration)
        {
            var f = Mathf.Clamp01((PapierAMusique.I(_mode).time - start) / _duration);
            // The sweep is linear: with player y 0.2, at halfway (f 0.5) the point sits at y 0.6.
            var position = new Vector2(playerPos.x, playerPos.y + (1 - playerPos.y) * f);


            foreach (var target in _targets)
            {
                for (int i = target.bullets.count - 1; i >= 0; i--)
                {
                    var vec = target.bullets.bullets[i].center - position;
                    float d = vec.magnitude;
                    // Force falls with the cube of distance, and Scale keeps only x, so bullets
                    // move horizontally only.
                    float force = 1 / (d * d * d);

                    target.Move(i, force * Vector2.Scale(new Vector2(1, 0), vec) * _strength * PapierAMusique.I(_mode).deltaTime);
                }
                            
            }

            // Yielding resumes the loop on the next frame.
            yield return false;
        }
    }
}
