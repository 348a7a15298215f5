using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

/// <summary>Bonuses and active, passive and rage weapons in the InGame scene (example/Start's builder) on the shipped
/// level 0, its waves stopped once the game runs: the tests place the enemies and their bullets.</summary>
public class WeaponTests : GameSceneTest
{
    Menu menu;
    BulletMover ennemies => menu.ennemySP.ennemysMover;
    BulletLife life => menu.ennemySP.ennemys;
    BulletMoverDirection ennemyShots => menu.ennemySP.ennemysBullets;

    // The prefs set before the scene is built (the persistent managers first), then "hold to play" held until the game runs.
    void Play(Action<Data> equip)
    {
        Scenes.Managers();
        equip(Data.I);
        Hold(menu = Open());
        menu.ennemySP.enabled = false;
        Center();
        ennemies.bullets.CleanBullets();
        ennemyShots.bullets.CleanBullets();
    }

    // An enemy standing at a place (a wave with no phase), as EnnemySp spawns one.
    int Enemy(Vector2 at, int hp = 1000000)
    {
        var e = ScriptableObject.CreateInstance<EnnemyParam>();
        e.life = hp;
        var wave = ScriptableObject.CreateInstance<EnnemyWaveWithCurve>();
        wave.ennemy = e;
        wave.phases = new EnnemyWaveWithCurve.Phase[0];
        wave.bonuses = new BonusItem[0];
        wave.BonusMode = BonusMode.All;
        var esp = menu.ennemySP;
        int id = esp.ennemysMover.AddBullet(0, at, 0, wave, false, at, 0, 0, 0, 0, 0);
        esp.ennemys.AddBullet(id, e); esp.keeper.AddBullet(id, e); esp.BonusesSpawner.AddBullet(id, wave);
        esp.ennemysMover.bs.silent[id] = true; // no phase, no weapon: it does not shoot
        return id;
    }

    int EnemyShot(Vector2 at, Vector2 dir)
    {
        var w = ScriptableObject.CreateInstance<BulletWeaponScriptable>();
        w.kind = BulletWeaponScriptable.Kind.Ennemy; w.damage = 1;
        return ennemyShots.AddBullet(0, dir, at, 0, 0, 0, 0, w, 0);
    }

    // the ship in play brought on the screen (it comes from under it)
    static void Center() { Player.Current.transform.localPosition = Player.Current.bullets01.toLocalPosition(new Vector2(0.5f, 0.3f)); }

    Vector2 Ship { get { return Player.Current.center01; } }

    float Hp(Vector2 at)
    {
        for (int i = 0; i < ennemies.bullets.count; i++)
            if (ennemies.bullets.bullets[i].center == at) return life.life[i];
        return float.NaN;
    }

    // A finger on the ability button, as the UI hands it the click (a button not interactable takes none): true if it fired.
    static bool Tap(WeaponItem item)
    {
        var button = (AdvancedButton)typeof(WeaponItem).GetField("_button", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(item);
        int ammo = item.ammo;
        button.OnPointerClick(new PointerEventData());
        return EngineLoop.RunUntil(() => item.ammo != ammo, 30);
    }

    // What Menu does when a level starts with another active weapon equipped.
    static WeaponItem Equip(int index)
    {
        Data.I.pref_configActif[0] = index;
        Data.I.pref_tiersActif[index] = 0;
        GlobalWeapons.I.Reset();
        GlobalWeapons.I.current.Preload();
        return GlobalWeapons.I.current;
    }

    // The equipped active weapon is the one shown; a tap fires it once and its button reloads before the next one.
    [Fact]
    public void TheAbilityButtonFiresTheEquippedActiveWeaponAndReloads()
    {
        Play(d => { d.pref_configActif[0] = 2; d.pref_tiersActif[2] = 0; });
        var gw = GlobalWeapons.I;
        var bomb = gw.MegaBombItem;
        Assert.Same(bomb, gw.current);
        Assert.True(bomb.active);
        Assert.False(gw.MolotovItem.active);

        // the mega bomb: the enemies in its radius take its damage, the farther ones nothing; the enemy bullets around go
        Vector2 near = Ship + new Vector2(0.12f, 0.05f), far = Ship + new Vector2(0.1f, 0.5f);
        Enemy(near); Enemy(far);
        EnemyShot(Ship + new Vector2(0.1f, 0.1f), Vector2.zero);
        int ammo = bomb.ammo;
        Assert.True(Tap(bomb));
        Assert.Equal(ammo - 1, bomb.ammo);
        var group = gw.transform.Find("Actif2").GetComponent<CanvasGroup>();
        Assert.False(group.interactable);
        Assert.False(Tap(bomb));
        EngineLoop.Run(40);
        float full = 1000000 * ConfigIngame.level_bonus;
        Assert.Equal(full - Mathf.RoundToInt(5000 * ConfigIngame.GetScaleDamage(bomb.level)), Hp(near));
        Assert.Equal(full, Hp(far));
        Assert.Equal(0, ennemyShots.bullets.count);

        Assert.True(EngineLoop.RunUntil(() => group.interactable, 30), "reloaded");
        Assert.True(Tap(bomb));
        Assert.Equal(ammo - 2, bomb.ammo);
    }

    // Each weapon's own effect, equipped in turn as a new level would equip it.
    [Fact]
    public void ActiveWeaponsClearBulletsExplodeOnContactReplaceTheGunForTheirTimeAndBurn()
    {
        Play(d => { });
        var gw = GlobalWeapons.I;
        float full = 1000000 * ConfigIngame.level_bonus;
        float scale = ConfigIngame.GetScaleDamage(1);

        // EMP: the enemy bullets in its range go, the others stay
        Assert.True(Tap(Equip(1)));
        EnemyShot(Ship + new Vector2(0.1f, 0.1f), Vector2.zero);
        EnemyShot(new Vector2(0.95f, 0.95f), Vector2.zero);
        EngineLoop.Run(60);
        Assert.Equal(1, ennemyShots.bullets.count);
        Assert.Equal(new Vector2(0.95f, 0.95f), ennemyShots.bullets.bullets[0].center);

        // missiles: one touching the enemy above the ship explodes on the one beside it too
        var missiles = (BulletMoverDirection)ConfigIngame.I.playersBulletMover[1];
        Vector2 above = Ship + new Vector2(0, 0.3f), beside = Ship + new Vector2(0.1f, 0.3f);
        Enemy(above); Enemy(beside);
        Assert.True(Tap(Equip(6)));
        Assert.True(EngineLoop.RunUntil(() => missiles.bullets.count > 0, 30), "a missile goes");
        Assert.True(EngineLoop.RunUntil(() => Hp(beside) < full, 60), "it explodes");
        Assert.Equal(full - Mathf.RoundToInt(3000 * scale), Hp(beside));
        Assert.Equal(0, missiles.bullets.count);
        ennemies.bullets.CleanBullets();

        // bullet rain and mono laser: the ship's gun stops while they fire, for their time
        var shots = (BulletMoverDirection)ConfigIngame.I.playersBulletMover[0];
        var clock = PapierAMusique.I(gw.BulletRainItem.mode);
        shots.bullets.CleanBullets();
        Assert.True(Tap(Equip(4)));
        float start = clock.time;
        Assert.True(gw.overrideWeapon);
        Assert.False(Player.Current.CanShoot);
        Assert.True(EngineLoop.RunUntil(() => shots.bullets.count >= 5, 60), "the rain falls");
        for (int i = 0; i < shots.bullets.count; i++)
            Assert.Equal(BulletWeaponScriptable.Kind.Active, shots.weapons[i].kind);
        Assert.True(EngineLoop.RunUntil(() => !gw.overrideWeapon, 240), "the rain ends");
        Assert.InRange(clock.time - start, 2f, 2.7f); // its time, and the wings opening and closing
        Assert.True(Player.Current.CanShoot);
        Assert.True(Tap(Equip(5))); // the turtle spike: the same, without the wings
        Assert.True(gw.overrideWeapon);
        Assert.True(EngineLoop.RunUntil(() => !gw.overrideWeapon, 240), "the spikes end");

        Enemy(above);
        var laser = gw.GetComponentInChildren<HandleLaserWeapon>(true);
        Assert.True(Tap(Equip(3)));
        Assert.True(EngineLoop.RunUntil(() => laser.gameObject.activeInHierarchy, 30), "the laser comes");
        Assert.Same(Player.Current.transform, laser.transform.parent);
        float hp = Hp(above);
        EngineLoop.Run(30);
        Assert.True(Hp(above) < hp);
        Assert.True(gw.overrideWeapon);
        Assert.True(EngineLoop.RunUntil(() => !laser.gameObject.activeSelf, 180), "the laser ends");
        Assert.True(EngineLoop.RunUntil(() => !gw.overrideWeapon, 60));
        ennemies.bullets.CleanBullets();

        // molotov: the enemies in its fire burn for its time, then no more
        Vector2 burning = Ship + new Vector2(0.1f, 0.15f);
        Enemy(burning);
        Assert.True(Tap(Equip(0)));
        EngineLoop.Run(30);
        float early = full - Hp(burning);
        EngineLoop.Run(60);
        float later = full - Hp(burning);
        Assert.True(early > 0 && later > 2 * early, early + " then " + later);
        EngineLoop.Run(120);
        float done = full - Hp(burning);
        EngineLoop.Run(60);
        Assert.Equal(done, full - Hp(burning));

        // the bomb, equipped as the others are: it is the weapon shown, and a tap fires it
        Assert.Same(gw.BombItem, Equip(9));
        Assert.True(Tap(gw.BombItem));
    }

    // A bonus falling where the ship is, as BonusSpawner drops one.
    void Drop(BonusItem.BonusType type, int param = 1)
    {
        var item = ScriptableObject.CreateInstance<BonusItem>();
        item.type = type; item.param_i = param;
        var bonus = (BonusMover)ConfigIngame.I.bonusMover;
        int k = bonus.AddBullet(0, Ship, 0);
        bonus.GetComponent<BonusRegister>().AddBullet(k, item);
        bonus.dec[k] = Vector2.zero; bonus.Gravity[k] = 1; bonus.aimant[k] = false;
        Assert.True(EngineLoop.RunUntil(() => bonus.bullets.count == 0, 10), type + " picked up");
    }

    static BonusItem Bonus(BonusItem.BonusType type) { var b = ScriptableObject.CreateInstance<BonusItem>(); b.type = type; return b; }

    // Each kind of bonus the ship touches gives its effect; a wave's random bonuses lose the ones that would be useless.
    [Fact]
    public void PickedUpBonusesGiveTheirEffectAndUselessOnesAreFilteredOut()
    {
        Play(d => { d.pref_configActif[0] = 0; d.pref_tiersActif[0] = 0; });
        var gw = GlobalWeapons.I;
        var ship = Player.Current;
        var wave = (EnnemyWaveFlat)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(EnnemyWaveWithCurveFlat));
        wave.bonuses = new IBonusItem[] { Bonus(BonusItem.BonusType.Life), Bonus(BonusItem.BonusType.shield), Bonus(BonusItem.BonusType.Gold) };
        wave.bonusRand = new[] { 0.3f, 0.3f, 0.3f };
        Player.FilterBonus(wave);
        Assert.Equal(new[] { BonusItem.BonusType.shield, BonusItem.BonusType.Gold }, Array.ConvertAll(wave.bonuses, b => b.type));
        Assert.Equal(new[] { 0.15f, 0.3f }, wave.bonusRand);

        Drop(BonusItem.BonusType.PowerUp);
        Assert.Equal(1, ship.powerUpLevel);
        Assert.Equal(ConfigIngame.I.playersBulletMover[0].bullets.s[0].color[1], ship.hitBox);

        int ammo = gw.MolotovItem.ammo, bombs = gw.MegaBombItem.ammo;
        Drop(BonusItem.BonusType.CurrentActif);
        Drop(BonusItem.BonusType.MegaBomb);
        Assert.Equal(ammo + 1, gw.MolotovItem.ammo);
        Assert.Equal(bombs + 1, gw.MegaBombItem.ammo);
        var notif = GameOverManager.instance._gameOverInfinite.notifReward;
        Assert.True(notif.pan_notif_L.activeSelf || notif.pan_notif_R.activeSelf, "the reward is told");

        int coins = Data.I.pref_coins.val;
        Drop(BonusItem.BonusType.Gold, 25);
        Assert.Equal(coins + 25, Data.I.pref_coins.val);

        // the shield: an enemy bullet on the ship breaks it instead of the ship; a shield bonus is useless while it protects
        Assert.False(gw.BonusShield.protecting);
        Drop(BonusItem.BonusType.shield);
        Assert.True(gw.BonusShield.protecting);
        Assert.Empty(Player.FilterBonus(new IBonusItem[] { Bonus(BonusItem.BonusType.shield) }));
        EngineLoop.Run(120);
        EnemyShot(Ship + new Vector2(0, 0.1f), new Vector2(0, -0.5f));
        Assert.True(EngineLoop.RunUntil(() => !gw.BonusShield.active, 60), "the shield breaks");
        Assert.True(EngineLoop.RunUntil(() => !gw.BonusShield.protecting, 60), "the shield is gone");
        EngineLoop.Run(60);
        Assert.False(ship.dead);  // the bullet that broke it went by

        // a life brings a lost ship back
        int lifes = PlayerLifes.GetLifes();
        Assert.True(EngineLoop.RunUntil(() => !Player.invulnerable && ennemyShots.bullets.count == 0, 200));
        EnemyShot(Ship, Vector2.zero);
        Assert.True(EngineLoop.RunUntil(() => ship.dead, 60));
        Assert.Equal(lifes - 1, PlayerLifes.GetLifes());
        Assert.True(EngineLoop.RunUntil(() => Player.Current != ship && !Player.invulnerable, 300));
        PapierAMusique.Paused = false;
        Center();
        Drop(BonusItem.BonusType.Life);
        Assert.False(ship.dead);
        Assert.Equal(lifes, PlayerLifes.GetLifes());
    }

    // The player shots that came since the last call.
    static System.Collections.Generic.List<Bullets.BulletData> NewShots(Bullets pool, System.Collections.Generic.HashSet<int> seen)
    {
        var list = new System.Collections.Generic.List<Bullets.BulletData>();
        for (int i = 0; i < pool.count; i++)
            if (seen.Add(pool.bullets[i].uniqId)) list.Add(pool.bullets[i]);
        return list;
    }

    // The player shots of one beat (the ships' weapon fires once a beat, each on its own count).
    static System.Collections.Generic.List<Bullets.BulletData> Beat(Bullets pool, System.Collections.Generic.HashSet<int> seen)
    {
        var clock = Player.Current.papierAMusique;
        int ticks = 0;
        Action<float> count = t => ticks++;
        clock.tickCallbacks += count;
        NewShots(pool, seen);
        var shots = new System.Collections.Generic.List<Bullets.BulletData>();
        Assert.True(EngineLoop.RunUntil(() => { shots.AddRange(NewShots(pool, seen)); return ticks >= (int)PapierAMusique.TimeUnit.Noire; }, 120));
        clock.tickCallbacks -= count;
        return shots;
    }

    // The equipped passive weapon acts beside the ship; the ships' custom weapons hit the enemies in their shape.
    [Fact]
    public void PassiveWeaponsActBesideTheShipAndCustomWeaponsHitInTheirShape()
    {
        Play(d => { d.pref_configPassif[0] = 0; d.pref_configMain1[0] = 3; d.pref_configMain2[0] = 4; d.pref_configMain3[0] = 5; for (int s = 3; s <= 6; s++) d.pref_tiersShip[s] = 0; });
        var passifs = menu.passifs;
        Assert.Equal(new[] { true, false, false }, Array.ConvertAll(passifs, p => p.activeSelf));

        // the gun beside the ship (which holds a sword) fires its shot on each beat of its sequence
        var pool = ConfigIngame.I.playersBulletMover[0].bullets;
        var seen = new System.Collections.Generic.HashSet<int>();
        NewShots(pool, seen);
        int ticks = 0, shots = 0;
        Player.Current.papierAMusique.tickCallbacks += t => ticks++;
        for (int f = 0; f < 180; f++)
        {
            EngineLoop.Step();
            foreach (var b in NewShots(pool, seen))
            {
                shots++;
                Assert.Equal(Ship.x + 0.05f, b.center.x, 2);
            }
        }
        Assert.InRange(shots, ticks / 12, ticks / 12 + 1);
        Assert.True(shots >= 4);

        // the drones turn around the ship at their distance, follow it, and fire
        menu.currentPassif = 1;
        Assert.Equal(new[] { false, true, false }, Array.ConvertAll(passifs, p => p.activeSelf));
        foreach (var move in new[] { Vector3.zero, new Vector3(100, 50, 0) })
        {
            Player.Current.transform.localPosition += move;
            EngineLoop.Run(3);
            for (int i = 0; i < passifs[1].transform.childCount; i++)
                Assert.Equal(100f, (passifs[1].transform.GetChild(i).position - Player.Current.transform.position).magnitude, 2);
        }
        NewShots(pool, seen);
        Assert.True(EngineLoop.RunUntil(() => NewShots(pool, seen).Exists(b => (b.center - Ship).magnitude > 0.03f), 60), "a drone fires");
        Center();

        // the sword over the ship cuts the enemy above it, not the ones beside or under it
        menu.currentPassif = 2;
        float full = 1000000 * ConfigIngame.level_bonus;
        Assert.IsType<Sword>(Player.Current.currentCustomWeapon);
        Vector2 above = Ship + new Vector2(0, 0.08f), beside = Ship + new Vector2(0.3f, 0.08f), under = Ship - new Vector2(0, 0.1f);
        Enemy(above); Enemy(beside); Enemy(under);
        EngineLoop.Run(60);
        Assert.True(Hp(above) < full);
        Assert.Equal(full, Hp(beside));
        Assert.Equal(full, Hp(under));
        ennemies.bullets.CleanBullets();

        // the plasma laser of the next ship burns the first enemy up its beam, which shields the one behind it
        Player.Current.NextPlayer();
        EngineLoop.Run(5);
        Center();
        Assert.IsType<plasmaSize>(Player.Current.currentCustomWeapon);
        Vector2 first = Ship + new Vector2(0, 0.3f), behind = Ship + new Vector2(0, 0.5f);
        beside = Ship + new Vector2(0.2f, 0.3f);
        Enemy(first); Enemy(behind); Enemy(beside); Enemy(under);
        EngineLoop.Run(60);
        Assert.True(Hp(first) < full);
        Assert.Equal(new[] { full, full, full }, new[] { Hp(behind), Hp(beside), Hp(under) });
        ennemies.bullets.CleanBullets();

        // the same ship equipped with the composite (as a new game does): its gun fires, its plasma laser goes from side to side
        Data.I.pref_configMain2[0] = 6;
        Player.Current.Reset();
        var moving = (RectTransform)Player.Current.GetComponentInChildren<MovingComposite>().transform;
        Assert.NotNull(moving.GetComponentInChildren<plasmaSize>());
        NewShots(pool, seen);
        float x = moving.anchoredPosition.x;
        EngineLoop.Run(30);
        Assert.NotEmpty(NewShots(pool, seen));
        Assert.NotEqual(x, moving.anchoredPosition.x);

        // the lightning of the third ship strikes the enemy above it
        Player.Current.NextPlayer();
        EngineLoop.Run(5);
        Center();
        Enemy(above = Ship + new Vector2(0, 0.3f));
        EngineLoop.Run(30);
        Assert.True(Hp(above) < full);
        Assert.True(Player.Current.GetComponentInChildren<eclairHandler>().eclair.isActiveAndEnabled);

        // the passive shield stops its number of enemy bullets, then the next one reaches the ship
        var shield = passifs[2].GetComponent<PassiveShield>();
        for (int k = 1; k <= 4; k++)
        {
            EnemyShot(Ship + new Vector2(0, 0.2f), new Vector2(0, -0.5f));
            EngineLoop.Run(60);
            Assert.Equal(0, ennemyShots.bullets.count);
            Assert.Equal(k == 4, Player.Current.dead);
            Assert.Equal(Mathf.Max(0, 3 - k), shield.nBreakAllowed);
            Assert.Equal(k < 3, shield.display.enabled);
        }
    }

    // The damage given to the enemies, kills included, fills the rage bar; full, it turns every ship's weapon on
    // (the guns in the rage colour, the third ship's plasma laser beside the ship in play) for the rage time.
    [Fact]
    public void DamageFillsTheRageBarThenEveryShipFiresInTheRageColourForTheRageTime()
    {
        Play(d => { d.pref_configMain3[0] = 4; d.pref_tiersShip[4] = 0; });
        var rage = RageMode.instance;
        var slider = rage.bar.GetComponentInChildren<UnityEngine.UI.Slider>(true);
        Assert.True(slider.gameObject.activeSelf);
        Assert.Equal(0f, slider.value);
        int strong = Enemy(Ship + new Vector2(0.3f, 0.3f));
        ennemies.HasBeenHit(strong, 12000);
        Assert.Equal(0.6f, slider.value, 3);
        // a kill counts the life it took, not the overkill
        int weak = Enemy(Ship + new Vector2(-0.3f, 0.3f), 1);
        float weakLife = life.life[weak];
        ennemies.HasBeenHit(weak, 100000);
        Assert.Equal((12000 + (int)weakLife) / 20000f, slider.value, 3);
        Assert.False(rage.inAnimation);

        var pool = ConfigIngame.I.playersBulletMover[0].bullets;
        var seen = new System.Collections.Generic.HashSet<int>();
        ennemies.HasBeenHit(strong, 20000);
        Assert.True(rage.inAnimation);
        Assert.Equal(1f, slider.value);
        Assert.True(EngineLoop.RunUntil(() => rage.rageOn, 60), "the rage starts");
        var clock = PapierAMusique.I(rage.mode);
        float start = clock.time;
        Assert.Equal(rage.bulletColor, Player.Current.hitBox);
        var volley = Beat(pool, seen);
        Assert.Equal(2, volley.Count); // the two ships' guns, from the one in play
        foreach (var b in volley)
            Assert.Equal((Color32)rage.bulletColor, b.color);
        Assert.IsType<plasmaSize>(Assert.Single(Player.Current.customWeaponsOnRage));

        Assert.True(EngineLoop.RunUntil(() => !rage.rageOn, 400), "the rage ends");
        Assert.InRange(clock.time - start, rage.rageTime, rage.rageTime + 0.05f);
        Assert.Equal(0f, slider.value);
        volley = Beat(pool, seen);
        Assert.Single(volley);
        Assert.NotEqual((Color32)rage.bulletColor, volley[0].color);
        Assert.Empty(Player.Current.customWeaponsOnRage);
    }

    // An enemy's explosion weapon that spares its enemy spares that enemy's parts too, and hits the others around.
    [Fact]
    public void AnExplosionSparesTheImmuneEnemyAndItsParts()
    {
        Play(d => { });
        var esp = menu.ennemySP;
        Vector2 at = Ship + new Vector2(0.3f, 0.4f);
        int dad = Enemy(at), other = Enemy(at + new Vector2(0.05f, 0));
        var param = ScriptableObject.CreateInstance<EnnemyParam>();
        param.life = 1000000;
        esp.ennemysPart.AddBullet(esp.ennemysMoverPart.AddBullet(0, dad, 0.02f, 0, 0, false), param);
        EngineLoop.Step();
        float full = 1000000 * ConfigIngame.level_bonus;
        GlobalWeapons.I.EnnemyExplosion(at, true, false, 0.5f, 1000, ennemies.bullets.bullets[dad]);
        EngineLoop.Run(40);
        Assert.Equal(full, life.life[dad]);
        Assert.Equal(full, esp.ennemysPart.life[0]);
        Assert.True(life.life[other] < full);
    }
}
