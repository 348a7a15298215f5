/*
 * Active weapon that, while in use, replaces the player's normal fire through GlobalWeapons,
 * firing the current tier's bullet sequences on every music tick. StartFire is handed over as the
 * override callback; it resets the shot data, records the start time and subscribes OnTick. Firing
 * ends through Stop once elapsed time exceeds duration, or when the player dies.
 */
using UnityEngine;

using System;
using Random = UnityEngine.Random;

using UnityEngine.UI;

[Serializable]
public class TurtleSpikeItem : WeaponItem {
    /// <summary>
    /// Colour comes from the first bullet sprite of the first sequence at the current tier.
    /// </summary>
    public override Color hitboxColor => (_weaponPerTier[Data.GetItemTiers(Data.WeaponType.Actif, index)][0].getItem(0) as BulletWeaponScriptable).bulletSprite.color[0];

    [SerializeField, Header("Progression")] BulletWeaponMultiSeq[] _weaponPerTier;

    [SerializeField] float _duration;
    [SerializeField] float _durationGainPerLevel;

    /// <summary>
    /// Grows linearly with level: 5 s base plus 0.5 s per level at level 4 gives 7 s.
    /// </summary>
    float duration => _duration + _durationGainPerLevel * Data.GetItemLevel(Data.WeaponType.Actif, index);

    public override void Preload() {
        base.Preload();

        _weaponPerTier[Data.GetItemTiers(Data.WeaponType.Actif, index)].Preload();
    }

    protected override void OnAction(int level, int tier) {
        GlobalWeapons.I.ActiveStartOverrideWeapon(StartFire, false, hitboxColor, duration);
    }
    
    Player.BulletShotData bsd = null;
    protected void StartFire() {
        // The shot data is built on the first use only and reset on each later start.
        if (bsd == null) {
            bsd = new Player.BulletShotData();
            bsd.seqs = _weaponPerTier[Data.GetItemTiers(Data.WeaponType.Actif, index)];
        }

        bsd.Reset(PapierAMusique.I(mode));
        _startTime = PapierAMusique.I(mode).time;

        
        PapierAMusique.I(mode).tickCallbacks += OnTick;
    }

    float _startTime = 0f;
    void OnTick(float lastTickTime) {
        var time = PapierAMusique.I(mode).time - _startTime;
        // Stop unsubscribes this handler and ends the override, so it is removed from inside its
        // own callback.
        if (time > duration) Stop();
        else bsd.Tick(Player.Current.transform, ConfigIngame.I.playersBulletSpawnConfig);
    }

    void Stop() {
        PapierAMusique.I(mode).tickCallbacks -= OnTick;
        GlobalWeapons.I.ActiveStopOverrideWeapon();
    }

    public override void OnPlayerDeath() {
        base.OnPlayerDeath();
        Stop();
    }
}
