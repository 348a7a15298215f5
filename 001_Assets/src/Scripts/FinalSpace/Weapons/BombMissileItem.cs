/*
 * Active weapon that fires a burst of bullets over music ticks and blasts enemies wherever each
 * bullet explodes. OnAction builds fresh shot data from the tier's sequence, sets a shot budget
 * and subscribes OnTick. OnTick counts the ticks where Tick reports true and unsubscribes once the
 * budget is spent. OnBulletExplode reads the stored tier and level and calls Explode, which plays
 * a sound, emits scaled particles and starts an enemy-damage coroutine.
 */
using UnityEngine;

[System.Serializable]
public class BombMissileItem : WeaponItem
{
    [HeaderAttribute("Damage")]
    [SerializeField] float _baseDamage = 3000;
    
    [HeaderAttribute("Progression")]
    [SerializeField] float _rangePerTier;
    [SerializeField] BulletWeaponMultiSeq[] _weaponPerTier;
    
    [HeaderAttribute("Sounds")]
    [SerializeField] RefAudioClip _onExplosionSound;

    Player.BulletShotData bsd;
    int nshot;

    protected override void OnAction(int level, int tier)
    {
        base.OnAction(level, tier);

        bsd = new Player.BulletShotData();
        bsd.seqs = _weaponPerTier[tier];
        bsd.Reset(PapierAMusique.I(mode));

        // The budget is twice the first sequence's count, so a count of 3 allows 6 counted ticks.
        nshot = _weaponPerTier[tier][0].count * 2;

        PapierAMusique.I(mode).tickCallbacks += OnTick;
    }

    public override void Preload()
    {
        base.Preload();

        SoundEventManager.I.Preload(_onExplosionSound);
        _weaponPerTier[Data.GetItemTiers(Data.WeaponType.Actif, index)].Preload();
    }

    private void Explode(int level, int tier, Vector2 position)
    {
        SoundEventManager.I.PlayLocked(_onExplosionSound);

        int dammage = Mathf.RoundToInt(_baseDamage * ConfigIngame.GetScaleDamage(level));
        float range = _range + _rangePerTier * tier;
        float particleScale = _particleScale + (range - _range) / _range;

        _particles.ScaledEmit(ConfigIngame.I.particules, position, _particuleTimeScale, particleScale);
        GlobalWeapons.I.StartCoroutine(CollisionBehavior.BombOnEnnemies(_mode, ConfigIngame.I.all_ennemys_config, position, dammage, range, _collisionTimeScale, _progress));
    }

    private void OnTick(float lastTickTime)
    {
        if (bsd.Tick(Player.Current.transform, ConfigIngame.I.playersBulletSpawnConfig))
        {
            nshot -= 1;
            if (nshot <= 0)
            {
                PapierAMusique.I(mode).tickCallbacks -= OnTick;
            }
        }
    }

    public override void OnBulletExplode(Vector2 position, float angular)
    {
        // The local names are swapped, so Explode still receives the item level as level and the
        // tier as tier.
        int level = Data.GetItemTiers(Data.WeaponType.Actif, index);
        int tier = Data.GetItemLevel(Data.WeaponType.Actif, index);

        Explode(tier, level, position);
    }

}
