/*
 * Bomb weapon that, on use, centers a blast on the player: damage scales with level and range
 * grows by _rangePerTier per tier. Particles and an enemy-collision coroutine are started at
 * separate vertical offsets above the player's center.
 */
using UnityEngine;

[System.Serializable]
public class BombItem : WeaponItem
{
    [SerializeField] float _baseDamage;
    [HeaderAttribute("Progression")]
    [SerializeField] float _rangePerTier;
    [Range(0, 1)]
    [SerializeField] float _offsetLandParticule01 = 0.15f;
    [Range(0, 1)]
    [SerializeField] float _offsetLandCollision01 = 0.15f;

    protected override void OnAction(int level, int tier)
    {
        base.OnAction(level, tier);

        Vector2 center = Player.Current.center01;
        Explode(level, tier, center);
    }

    private void Explode(int level, int tier, Vector2 position)
    {
        int dammage = Mathf.RoundToInt(_baseDamage * ConfigIngame.GetScaleDamage(level));
        float range = _range + _rangePerTier * tier;
        // Particles grow by the fractional range gain, so _range must be nonzero. For example,
        // _range 0.5, _rangePerTier 0.1 and tier 2 give range 0.7 and _particleScale + 0.4.
        float particleScale = _particleScale + (range - _range) / _range;
        Vector2 particleOffset = new Vector2(0, _offsetLandParticule01);
        Vector2 collisionOffset = new Vector2(0, _offsetLandCollision01);

        _particles.ScaledEmit(ConfigIngame.I.particules, position + particleOffset, _particuleTimeScale, particleScale);
        GlobalWeapons.I.StartCoroutine(CollisionBehavior.BombOnEnnemies(_mode, ConfigIngame.I.all_ennemys_config, position + collisionOffset, dammage, range, _collisionTimeScale, _progress));
    }
}
