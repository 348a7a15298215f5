/*
 * Active weapon that fires the current tier's bullets from the player for a fixed number of
 * successful ticks. Each bullet that explodes calls back into OnBulletExplode, which plays a
 * sound, emits scaled particles and starts a bomb coroutine damaging enemies in range. OnTick
 * unsubscribes itself once the shot budget is spent.
 */
using UnityEngine;

using System;
using Random = UnityEngine.Random;

using UnityEngine.UI;

[Serializable]
public class TurtleTargetItem : WeaponItem {
    public override Color hitboxColor => (_weaponPerTier[Data.GetItemTiers(Data.WeaponType.Actif, index)][0].getItem(0) as BulletWeaponScriptable).bulletSprite.color[0];

    [SerializeField] int _shot;

    [SerializeField, Header("Progression")] BulletWeaponMultiSeq[] _weaponPerTier;
    
    [SerializeField] float _rangePerTier;
    

    [SerializeField, Header("Damage")] float _baseDamage = 3000;

    [SerializeField, Header("Sounds")] RefAudioClip _onExplosionSound;

    public override void Preload() {
        base.Preload();

        _weaponPerTier[Data.GetItemTiers(Data.WeaponType.Actif, index)].Preload();
    }

    Player.BulletShotData bsd = null;
    int nshot;
    protected override void OnAction(int level, int tier) {
        base.OnAction(level, tier);

        // Fresh shot data on every use, built from the tier passed in rather than the stored one.
        bsd = new Player.BulletShotData();
        bsd.seqs = _weaponPerTier[tier];

        bsd.Reset(PapierAMusique.I(mode));

        // Shot budget is the first sequence's count × _shot, so 3 × 2 gives 6 ticks that fire.
        nshot = _weaponPerTier[tier][0].count * _shot;

        PapierAMusique.I(mode).tickCallbacks += OnTick;
    }

    void OnTick(float lastTickTime) {
        // Only ticks where Tick reports a shot consume the budget.
        if (bsd.Tick(Player.Current.transform, ConfigIngame.I.playersBulletSpawnConfig)) {
            nshot--;
            if (nshot <= 0) PapierAMusique.I(mode).tickCallbacks -= OnTick;
        }
    }
    
    void Stop() {
        PapierAMusique.I(mode).tickCallbacks -= OnTick;
        GlobalWeapons.I.ActiveStopOverrideWeapon();
    }

    public override void OnPlayerDeath() {
        base.OnPlayerDeath();
        Stop();
    }

    public override void OnBulletExplode(Vector2 position, float angular) {
        var tier = Data.GetItemTiers(Data.WeaponType.Actif, index);
        var level = Data.GetItemLevel(Data.WeaponType.Actif, index);
        Explode(level, tier, position);
    }

    
    void Explode(int level, int tier, Vector2 position) {
        SoundEventManager.I.PlayLocked(_onExplosionSound);

  		var damage = Mathf.RoundToInt(_baseDamage * ConfigIngame.GetScaleDamage(level));

        // Range grows per tier, and particle scale grows by the range's relative increase: _range
        // 2, _rangePerTier 0.5 and tier 2 give range 3 and scale _particleScale + 0.5.
        var explosionRange = _range + _rangePerTier * tier;
        var particuleScale = _particleScale + (explosionRange - _range) / _range;
	
        _particles.ScaledEmit(ConfigIngame.I.particules, position, _particuleTimeScale, particuleScale);

        // exploding on ennemys
        GlobalWeapons.I.StartCoroutine(CollisionBehavior.BombOnEnnemies(_mode, ConfigIngame.I.all_ennemys_config, position, damage, explosionRange, _collisionTimeScale, _progress));
    }
}
