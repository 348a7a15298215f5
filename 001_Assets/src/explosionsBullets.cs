/*
 * Runs timed per-bullet events on a bullet pool. `OnTick` counts down `eventTime` on each music
 * tick and, at zero, fires the bullet's reactions. `interception` fires the same reactions
 * immediately, apart from the timer, the decoration change and removal, when another bullet
 * destroys this one.
 */
using UnityEngine;
public class explosivesBullet : MonoBehaviour
{
    public BulletMoverEvent bme;
    public BulletMoverDirection bm;
    public bool preview, isStatic;
    public Particule particule;
    public bool player;
    private bool _init;
    void Awake()
    {
        Init();
    }
    public void Init()
    {
        // `_init` prevents a second subscription if `Init` is called again. Static instances never
        // subscribe.
        if (!_init && bme != null)
        {
            _init = true;
            if (!isStatic) bme.b.papierAMusique.tickCallbacks += OnTick;
        }
    }

    void OnDestroy()
    {
        if (bme.b.papierAMusique) bme.b.papierAMusique.tickCallbacks -= OnTick;
    }
    public void interception(int i)
    {
        if (bme.launchActif[i] != -1) ActiveW(i);
        if (bme.launchExplosion[i] != -1) LaunchExplosion(i);
        // `cntEvent` advances after each use, giving every shot from a bullet a growing sequence
        // number.
        if (bme.doEventOnDestroy[i] && ConfigIngame.I != null) Player.BulletShotData0<BulletWeaponMultiSeq>.CircleShoot(bme.eventWeapon[i], (player ? ConfigIngame.I.playersBulletSpawnConfig : ConfigIngame.I.ennemyBulletSpawnConfig)[bme.eventWeapon[i].bulletsIndex], bme.cntEvent[i]++, bme.b.bullets[i].center, Mathf.Atan2(bm.directions[i].y,bm.directions[i].x), bme.bonusLevel[i], null, null, null);
    }
    void ActiveW(int i)
    {
        GlobalWeapons.I.GetItem(bme.launchActif[i]).OnBulletExplode(bme.b.bullets[i].center, bme.b.bullets[i].angular);
    }
    void LaunchExplosion(int i)
    {
        // In preview mode the explosion keeps damage 1 and bonus 0.
        float damage=1;
        int bonus = 0;
        if(!preview){
        switch (bme.kind[i])
        {
            case BulletWeaponScriptable.Kind.Active:
                // Active-item damage scales with the level of the currently equipped global
                // weapon.
                damage = ConfigIngame.GetScaleDamage(GlobalWeapons.I.current.level);
                bonus = 0;
                break;
            case BulletWeaponScriptable.Kind.Ennemy:
                damage = 1;
                bonus = 0;
                break;
            case BulletWeaponScriptable.Kind.Player:
                damage = ConfigIngame.I.currentWeaponDamage;
                bonus = bme.bonusLevel[i];
                break;

        }
        }
        ExplosionManager.instance.Explode(particule, preview, isStatic, bme.launchExplosion[i], bme.b.bullets[i].center, damage, bonus);
    }
    public void OnTick(float lastTickTime)
    {
        // Counting down visits each starting index once, even while `remove` shrinks the count.
        for (int i = bm.bullets.count - 1; i >= 0; i--)
        {
            bme.eventTime[i]--;
            // At 24 ticks before the event, the bullet's sprite alpha setting is changed.
            if (bme.eventTime[i] == 24) bme.b.bullets[i].deco_alphaSpritePeriode_a = 4;
            if (bme.eventTime[i] == 0)
            {
                if (bme.eventWeapon[i] != null)
                {
                    // Reloads the timer, so the event repeats. For example, a `deltaTime` of 30
                    // fires every 30 ticks. Without an event weapon the counter goes below zero,
                    // so the event fires only once.
                    bme.eventTime[i] += (int)bme.eventWeapon[i].deltaTime;
                    Player.BulletShotData0<BulletWeaponMultiSeq>.CircleShoot(bme.eventWeapon[i], (player ? ConfigIngame.I.playersBulletSpawnConfig : ConfigIngame.I.ennemyBulletSpawnConfig)[bme.eventWeapon[i].bulletsIndex], bme.cntEvent[i]++, bme.b.bullets[i].center, Mathf.Atan2(bm.directions[i].y,bm.directions[i].x), bme.bonusLevel[i], null, null, null);
                }
                if (bme.launchActif[i] != -1) ActiveW(i);
                if (bme.launchExplosion[i] != -1) LaunchExplosion(i);
                if (bme.eventDestroy[i])
                    bm.bullets.remove(i);
            }
        }
    }
}
