/*
 * When a hit leaves entry i with no life and its wave slot is filled, passes that wave enemy's
 * ragIncrement to RagBar.Killed. The hit status is returned unchanged, and added bullets keep
 * their index.
 */
using UnityEngine;

public class RagBarOnKilled : BulletMoverInfo
{
    public BulletLife bl;
    public BonusSpawner wavesRef;

    public override HitStatus HasBeenHit(int i, float damage, HitStatus status)
    {
        if (bl.life[i] <= 0f)
        {
            if (wavesRef.waves[i] != null)
            {
                RagBar.I.Killed(wavesRef.waves[i].ennemy.ragIncrement);
            }
        }
        return status;
    }

    public override int AddBullet(int indice, IBulletWeaponScriptable weapon, int bonusLevel)
    {
        return indice;
    }
}
