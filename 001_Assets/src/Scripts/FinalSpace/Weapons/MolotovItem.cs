/*
 * Molotov weapon that, on use, plays a landing sound and drops a fire zone just above the player.
 * Particles and an enemy-damage coroutine start at separate offsets, both sped up or slowed by a
 * per-tier time scale. Hits reported by the coroutine spawn impact particles, throttled per enemy
 * bullet by _minTimeBetweenHit. OnQuit stops the landing sound.
 */
using UnityEngine;

[System.Serializable]
public class MolotovItem : WeaponItem
{
    [SerializeField] EmitParticles _hitParticule;
    [SerializeField] float _minTimeBetweenHit =.2f;

    [HeaderAttribute("Damage")]
    [SerializeField] float _baseDamage = 1000;

    [HeaderAttribute("Progression")]
    [SerializeField] float _timeScalePerTier;

    [HeaderAttribute("Sounds")]
    [SerializeField] RefAudioClip _onLandSound;

    [Range(0,1)]
    [SerializeField] float _offsetLandParticule01 = 0.15f;
    [Range(0,1)] 
    [SerializeField] float _offsetLandCollision01 = 0.15f;

    public override void Preload()
    {
        base.Preload();

        _hitParticule.Preload(ConfigIngame.I.particules_ennemiesExplosion);
        SoundEventManager.I.Preload(_onLandSound);
    }

    protected override void OnAction(int level, int tier)
    {
        base.OnAction(level, tier);

        SoundEventManager.I.Play(_onLandSound);

        int dammage = Mathf.RoundToInt(_baseDamage * ConfigIngame.GetScaleDamage(level));
        // With _timeScalePerTier 0.5 at tier 2 this gives 2, doubling both the collision and
        // particle time scales; range and particle size stay fixed.
        float timeScale = 1 + _timeScalePerTier * tier;
        float collisionTimeScale = _collisionTimeScale * timeScale;
        float particleTimeScale = _particuleTimeScale * timeScale;

        Vector2 playerCenter = Player.Current.center01;
        Vector2 particleOffset = new Vector2(0, _offsetLandParticule01);
        Vector2 collisionOffset = new Vector2(0, _offsetLandCollision01);

        // Called with an enemy config index and a bullet index. Impact effects fire only when more
        // than _minTimeBetweenHit has passed on that enemy's clock since its last hit particle,
        // which is more than 0.2 with the default.
        System.Action<int,int> onHit = (ie, ib) =>
        {
            var enemyConfig = ConfigIngame.I.all_ennemys_config[ie];
            float timeSinceLastHit = enemyConfig.bl.b.papierAMusique.time - enemyConfig.bl.lastHitParticle[ib];
            if (timeSinceLastHit > _minTimeBetweenHit)
            {
                EmitHit(ie, ib);
            }
        };

        _particles.ScaledEmit(ConfigIngame.I.particules, playerCenter+particleOffset,particleTimeScale, _particleScale);
        GlobalWeapons.I.StartCoroutine(CollisionBehavior.MolotovOnEnnemies(_mode, ConfigIngame.I.all_ennemys_config, playerCenter + collisionOffset, dammage, _range, collisionTimeScale, _progress, onHit));
    }

    void EmitHit(int ie, int ib)
    {
        ConfigIngame.I.all_ennemys_config[ie].bl.HasBeenHitImpact(ib);
        Vector2 position = ConfigIngame.I.all_ennemys_config[ie].bm.bullets.bullets[ib].center;
        _hitParticule.Emit(ConfigIngame.I.particules_ennemiesExplosion, position);
    }

    public override void OnQuit()
    {
        base.OnQuit();

        SoundEventManager.I.StopLoopNow(_onLandSound);
    }
}
