/*
 * Laser weapon that, on use, hands a duration, clock mode, hitbox color and tier-based size to the
 * shared HandleLaserWeapon. It stops the laser without the wings animation on player death and
 * preloads its sound.
 */
using UnityEngine;

[System.Serializable]
public class MonoLaserItem : WeaponItem
{
    [SerializeField] HandleLaserWeapon _laser;
    [SerializeField] BulletMoverDirection[] _targets;

    [HeaderAttribute("Progression")]
    [SerializeField] float _durationGainPerLevel;
    [SerializeField] float[] _scaleSizeByTier;

    [SerializeField] float _duration = 2;
    [SerializeField] Color _hitboxColor;
    public override Color hitboxColor => _hitboxColor;
    /// <summary>
    /// Duration grows with level: 2 plus 0.5 per level gives 3.5 at level 3.
    /// </summary>
    private float duration => _duration + _durationGainPerLevel * Data.GetItemLevel(Data.WeaponType.Actif, index);

    protected override void OnAction(int level, int tier)
    {
        base.OnAction(level, tier);

        Vector2 position = Player.Current.center01;
        StartLaser(position, _scaleSizeByTier[tier]);
    }

    void StartLaser(Vector2 posPlayer, float scale)
    {
        _laser.Init(duration, _mode, null, hitboxColor, scale);
    }

    public override void OnPlayerDeath()
    {
        base.OnPlayerDeath();
        _laser.Stop(false);
    }

    public override void Preload()
    {
        base.Preload();

        _laser.Preload();
    }
}
