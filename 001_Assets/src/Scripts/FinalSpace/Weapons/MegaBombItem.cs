/*
 * Mega bomb that, on use, plays its sound and then acts from the player's center. It damages
 * enemies with a level-scaled blast and clears bullets in a separate EMP wave with its own range,
 * time scale and curve.
 */
using UnityEngine;

[System.Serializable]
public class MegaBombItem : WeaponItem
{
    [SerializeField] BulletMoverDirection[] _bulletTargets;

    [HeaderAttribute("For EMP")]
    [SerializeField] float _empRange;
    [SerializeField] AnimationCurve _empProgress;


    [HeaderAttribute("Damage")]
    [SerializeField] float _baseDamage = 5000;

    [HeaderAttribute("Progression")]
    [SerializeField] float _rangePerTier;
    [SerializeField] float _empTimeScale = 1;

    protected override void OnAction(int level, int tier)
    {
        base.OnAction(level, tier);

        SoundLibrary.instance.PlayInGameSound("MegaBomb",0);

        int dammage = Mathf.RoundToInt(_baseDamage * ConfigIngame.GetScaleDamage(level));
        float range = _range + _rangePerTier * tier;
        // Both ranges grow by the same _rangePerTier.
        float empRange = _empRange + _rangePerTier * tier;
        // Equals _particleScale * range / _range, so _range must be nonzero; a range twice _range
        // doubles the particle scale.
        float adaptativeScale = _particleScale + (range - _range) / _range * _particleScale;

        Vector2 center = Player.Current.center01;


        _particles.ScaledEmit(ConfigIngame.I.particules, center, _particuleTimeScale, adaptativeScale);
        GlobalWeapons.I.StartCoroutine(CollisionBehavior.BombOnEnnemies(_mode, ConfigIngame.I.all_ennemys_config, center, dammage, range, _collisionTimeScale, _progress));
        GlobalWeapons.I.StartCoroutine(CollisionBehavior.MolotovOnBullets(_mode, _bulletTargets, center, 1000000000, empRange, _empTimeScale,_empProgress));
    }
}
