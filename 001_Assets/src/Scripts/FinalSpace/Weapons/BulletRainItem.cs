/*
 * Active weapon that takes over the player's fire for a time. OnAction asks GlobalWeapons to start
 * an override that calls StartFire, which resets the shot data and subscribes OnTick to the music
 * clock. OnTick fires on each tick until the elapsed time passes duration, and then Stop
 * unsubscribes and ends the override.
 */
using UnityEngine;

[System.Serializable]
public class BulletRainItem : WeaponItem
{
    [HeaderAttribute("Progression")]
    [SerializeField] BulletWeaponMultiSeq[] _weaponPerTier;
    [SerializeField] float _duration;
    [SerializeField] float _durationGainPerLevel;

    Player.BulletShotData bsd;
    float _startTime;

    /// <summary>
    /// Taken from the bullet sprite of the first item in the current tier's first sequence, cast to
    /// BulletWeaponScriptable.
    /// </summary>
    public override Color hitboxColor => (_weaponPerTier[Data.GetItemTiers(Data.WeaponType.Actif, index)][0].getItem(0) as BulletWeaponScriptable).bulletSprite.color[0];
    private float duration => _duration + _durationGainPerLevel * Data.GetItemLevel(Data.WeaponType.Actif, index);

    public override void Preload()
    {
        base.Preload();

        _weaponPerTier[Data.GetItemTiers(Data.WeaponType.Actif, index)].Preload();
    }

    protected override void OnAction(int level, int tier)
    {
        GlobalWeapons.I.ActiveStartOverrideWeapon(StartFire, true, hitboxColor, duration);
    }

    private void StartFire()
    {
        // The shot data is built once, on the first fire, and reused; later starts only reset it.
        if (bsd == null)
        {
            bsd = new Player.BulletShotData();
            bsd.seqs = _weaponPerTier[Data.GetItemTiers(Data.WeaponType.Actif, index)];
        }

        bsd.Reset(PapierAMusique.I(mode));
        _startTime = PapierAMusique.I(mode).time;
        PapierAMusique.I(mode).tickCallbacks += OnTick;
    }

    private void OnTick(float lastTickTime)
    {
        float timePassed = PapierAMusique.I(mode).time - _startTime;
        // duration is read again on every tick, so it follows the current item level.
        if (timePassed > duration)
        {
            Stop(true);
        }
        else
        {
            bsd.Tick(Player.Current.transform, ConfigIngame.I.playersBulletSpawnConfig);
        }

    }

    void Stop(bool doWingsAnim)
    {
        PapierAMusique.I(mode).tickCallbacks -= OnTick;
        GlobalWeapons.I.ActiveStopOverrideWeapon(null, doWingsAnim);
    }
    
    public override void OnPlayerDeath()
    {
        base.OnPlayerDeath();

        Stop(false);
    }
}
