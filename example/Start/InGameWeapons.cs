using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

// The InGame scene's weapons, apart from the rest of the scene: what the active weapons hold (their
// explosions, shots, sounds, the mono laser and the wings), the missiles' pool, the ships' bonus hit boxes, the
// in-game reward notification, the passive weapons and the rage mode with its bar.
public static partial class Scenes
{
    static void WeaponsGear(RectTransform canvas, ConfigIngame config, Menu menu, BonusRegister register, BulletMoverDirection ennemyBullets)
    {
        // true finds GlobalWeapons even while its object is inactive.
        var gw = canvas.GetComponentInChildren<GlobalWeapons>(true);
        // the camera sees the canvas (one unit a pixel): the sword, the ball shield and the fire devils place themselves through it
        UnityEngine.Object.FindObjectOfType<Camera>().orthographicSize = Screen.height / 2f;
        // Missiles appends the second player pool first, so the shots built in ActiveWeapons with
        // pool index 1 find it.
        var missiles = Missiles(config, menu);
        ActiveWeapons(gw, ennemyBullets, missiles);
        Set(gw, "_wings", new[] { Wing(gw.transform), Wing(gw.transform), Wing(gw.transform) });
        // the bonus shield's animation plays beside its (inactive) object, as long as the shield protects: once broken,
        // while it disappears (the bullet that broke it goes by)
        var shieldAnims = Wing(gw.transform);
        ((AnimParts.AnimInfo)typeof(AnimParts).GetField("_disapear", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(shieldAnims)).duration = 0.5f;
        var parts = new List<AnimParts.Target>();
        foreach (var side in new[] { "_back", "_front" })
        {
            var rt = (RectTransform)typeof(BonusShield).GetField(side, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(gw.BonusShield);
            // Each side of the bonus shield gets an image, so the animation can draw both the back
            // and the front.
            parts.Add(new AnimParts.Target { Rect = rt, Image = rt.gameObject.AddComponent<Image>() });
        }
        Set(shieldAnims, "_targets", parts.ToArray());
        Set(gw.BonusShield, "_anims", shieldAnims);

        // Each player gets its own bonus hit box, all reporting to the same register.
        foreach (var p in menu.players)
            Add<PlayerHitBoxForBonus>("BonusHitBox", p.transform).bonuses = register;
        var notif = Node("pan_notifReward", canvas).gameObject.AddComponent<InGame_MessageNotif>();
        notif.pan_notif_L = Node("NotifL", notif.transform).gameObject;
        notif.pan_notif_R = Node("NotifR", notif.transform).gameObject;
        // Both notification panels start hidden until a reward is shown.
        notif.pan_notif_L.SetActive(false);
        notif.pan_notif_R.SetActive(false);
        notif.txt_notif_L = Add<Text>("Text", notif.pan_notif_L.transform);
        notif.txt_notif_R = Add<Text>("Text", notif.pan_notif_R.transform);
        notif.icn_notif_L = Add<Image>("Icon", notif.pan_notif_L.transform);
        notif.icn_notif_R = Add<Image>("Icon", notif.pan_notif_R.transform);
        // One sprite slot per RouletteShop.ItemType value, left empty here.
        notif.icns = new Sprite[System.Enum.GetValues(typeof(RouletteShop.ItemType)).Length];
        // true also searches inactive children, as the game-over objects may be switched off at
        // setup.
        canvas.GetComponentInChildren<GameOverManager>(true)._gameOverInfinite.notifReward = notif;

        Passives(menu, ennemyBullets);
        Rage(canvas);
        // Only ships already in GameLib.I.l_weapons get their handlers linked to the lightning, so
        // the catalogue's ships must be added before this runs.
        Lightning(config, menu.ennemySP.ennemysMover);
    }

    // The lightning over the game area, switched on from its ship by the lightning ship's handler (the catalogue's
    // prefab strikes through it): it strikes the enemies above the ship.
    static void Lightning(ConfigIngame config, BulletMover ennemies)
    {
        var eclair = Add<Eclair>("Eclair", config.transform);
        // Saved inactive; the lightning ship's handler switches it on.
        eclair.gameObject.SetActive(false);
        eclair.bdm = ennemies;
        // The lightning strikes from the enemies' own bullets list, not a copy built here.
        eclair.toShotB = ennemies.bullets;
        eclair.toShot = new List<GameObject>();
        eclair.shader = Shader.Find("UI/Default");
        eclair.s = Resources.Load<Sprite>("particles/eclair");
        eclair.damage = 1000;
        foreach (var ship in GameLib.I.l_weapons)
            foreach (var prefab in ship.tiersLaser)
                foreach (var handler in prefab.GetComponentsInChildren<eclairHandler>(true))
                    handler.eclair = eclair;
    }

    // A wing (one per tier of the active weapon) opens around the ship while a weapon replaces its gun, and stays till it is stopped.
    static AnimParts Wing(Transform parent)
    {
        var a = Anims(parent);
        ((AnimParts.AnimInfo)typeof(AnimParts).GetField("_apparition", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(a)).duration = 0.25f;
        Set(a, "_loop", true);
        a.gameObject.SetActive(false);
        return a;
    }

    // A straight shot of the player's pool (index) on each beat.
    static BulletWeaponMultiSeq Shots(BulletWeaponScriptable.Kind kind, int pool, int n, float speed, int launchActif = -1)
    {
        var shot = ScriptableObject.CreateInstance<BulletWeaponScriptable>();
        shot.kind = kind;
        shot.bulletsIndex = pool;
        shot.n = n;
        // A single bullet needs no spread. With more, the bullets share 0.6.
        shot.angular = n > 1 ? 0.6f : 0;
        shot.speedBullet = speed;
        shot.damage = 100;
        shot.launchActif = launchActif;
        shot.eventTime = 0;
        shot.bulletSprite = Resources.Load<BulletSprite>("bullets/playerBullet0");
        var seq = ScriptableObject.CreateInstance<BulletWeaponSeqScriptable>();
        seq.items = new BulletWeaponScriptableROOT[] { shot };
        // One length entry per item in items, here a single shot.
        seq.Length = new[] { 1 };
        var weapon = ScriptableObject.CreateInstance<BulletWeaponMultiSeq>();
        weapon.sequences = new[] { seq };
        return weapon;
    }

    // The missiles' pool (the player's second): a missile that touches an enemy hands its explosion to the active weapon that launched it.
    static BulletMoverDirection Missiles(ConfigIngame config, Menu menu)
    {
        var m = Pool<BulletMoverDirection>("Missiles", config.transform, GameLib.KindConfig.PlayerBullet, PapierAMusique.Mode.Normal, true);
        var damage = m.gameObject.AddComponent<BulletDamageMover>();
        var events = m.gameObject.AddComponent<BulletMoverEvent>();
        events.b = m.bullets;
        // The damage and event movers are the infos this pool runs. The explosive and the killer
        // below read the same two components.
        m.bulletmoversinfos = new BulletMoverInfo[] { damage, events };
        var explosive = m.gameObject.AddComponent<explosivesBullet>();
        explosive.bme = events; explosive.bm = m; explosive.particule = config.particules; explosive.player = true;
        var killer = m.gameObject.AddComponent<Killer>();
        killer.toKill = m; killer.toKillDamage = damage; killer.diekiller = true; killer.explosive = explosive;
        // Each array is rebuilt from its element 0 plus the missiles, so both config arrays need
        // at least one entry. Called again, config would still hold two entries, while the menu
        // arrays would keep growing.
        config.playersBulletSpawnConfig = new[] { config.playersBulletSpawnConfig[0], new ConfigIngame.BulletSpawnerConfig { bm = m } };
        config.playersBulletMover = new[] { config.playersBulletMover[0], m };
        menu.ingameBullets = new List<Bullets>(menu.ingameBullets) { m.bullets }.ToArray();
        menu.ingameBulletsMovers = new List<BulletMover>(menu.ingameBulletsMovers) { m }.ToArray();
        return m;
    }

    // What each active weapon holds: its range, how its explosion grows (seconds -> part of the range), its particles and sounds, its shots.
    static void ActiveWeapons(GlobalWeapons gw, BulletMoverDirection ennemyBullets, BulletMoverDirection missiles)
    {
        // Linear from 0 at 0s to 1 at 0.5s: with the 0.2 range, an explosion covers 0.1 at 0.25s
        // and its full 0.2 at 0.5s.
        var grow = AnimationCurve.Linear(0, 0, 0.5f, 1);
        // Flat at 1 from 0s to 2s, so the Molotov burns at its full range from the start for two
        // seconds.
        var burn = new AnimationCurve(new Keyframe(0, 1), new Keyframe(2, 1));
        WeaponItem[] items = { gw.MolotovItem, gw.EMPItem, gw.MegaBombItem, gw.MonoLaserItem, gw.BulletRainItem, gw.TurtleSpikeItem,
            gw.BombMissileItem, gw.FragmentationItem, gw.TurtleTargetItem, gw.BombItem };
        // Defaults for every active weapon. The settings after the loop override them, so they
        // must stay below it.
        foreach (var item in items)
        {
            Set(item, "_range", 0.2f);
            Set(item, "_progress", grow);
            Set(item, "_particles", Emitter());
        }
        Set(gw.MolotovItem, "_progress", burn);
        Set(gw.MolotovItem, "_hitParticule", Emitter());
        Set(gw.MolotovItem, "_onLandSound", new RefAudioClip { username = "MolotovLand" });
        // One array is shared by the EMP, the mega bomb and the mono laser, so all three act on
        // the same enemy bullet pool.
        var ennemyShots = new[] { ennemyBullets };
        Set(gw.EMPItem, "_targets", ennemyShots);
        Set(gw.EMPItem, "_range", 0.5f);
        var empSound = new SoundGestion();
        Set(empSound, "_start", new RefAudioClip { username = "ShieldActivated" });
        Set(empSound, "_loop", new RefAudioClip { username = "WormSmokes" });
        Set(empSound, "_end", new RefAudioClip { username = "ShieldDestroyed" });
        Set(gw.EMPItem, "_sound", empSound);
        Set(gw.MegaBombItem, "_bulletTargets", ennemyShots);
        Set(gw.MegaBombItem, "_empRange", 0.5f);
        Set(gw.MegaBombItem, "_empProgress", grow);
        Set(gw.MonoLaserItem, "_laser", MonoLaser(gw.transform));
        Set(gw.MonoLaserItem, "_targets", ennemyShots);
        // Three scales, one per tier, as there are three wings.
        Set(gw.MonoLaserItem, "_scaleSizeByTier", new[] { 1f, 1.5f, 2f });
        Set(gw.MonoLaserItem, "_hitboxColor", new Color(0, 1, 1, 1));
        foreach (var item in new WeaponItem[] { gw.BulletRainItem, gw.TurtleSpikeItem })
        {
            // Shots runs once per item, so each weapon gets its own sequence: pool 0, five bullets
            // spread over 0.6, speed 1.5.
            Set(item, "_weaponPerTier", new[] { Shots(BulletWeaponScriptable.Kind.Active, 0, 5, 1.5f) });
            Set(item, "_duration", 2f);
        }
        // Pool 1 is the missiles. launchActif carries the item's index, so a missile's explosion
        // goes back to the weapon that fired it.
        Set(gw.BombMissileItem, "_weaponPerTier", new[] { Shots(BulletWeaponScriptable.Kind.Active, 1, 1, 1f, gw.BombMissileItem.index) });
        Set(gw.FragmentationItem, "_weaponPerTier", new[] { Shots(BulletWeaponScriptable.Kind.Active, 1, 3, 1f, gw.FragmentationItem.index) });
        Set(gw.TurtleTargetItem, "_weaponPerTier", new[] { Shots(BulletWeaponScriptable.Kind.Active, 1, 1, 1f, gw.TurtleTargetItem.index) });
        Set(gw.TurtleTargetItem, "_shot", 2);
        foreach (var item in new WeaponItem[] { gw.BombMissileItem, gw.FragmentationItem, gw.TurtleTargetItem })
            Set(item, "_onExplosionSound", new RefAudioClip { username = "DefaultExplosion" });
    }

    // The plasma laser: its beam (plasmaLine) between its bottom and top effects, switched on while it fires.
    static RectTransform PlasmaLaser(RectTransform rt, bool activeWeapon)
    {
        rt.sizeDelta = new Vector2(250, 0);
        var plasma = rt.gameObject.AddComponent<plasmaSize>();
        plasma.me = rt;
        plasma.pL = Add<plasmaLine>("Line", rt);
        plasma.pL.count = 10;
        plasma.topFX = Add<Image>("Top", rt).gameObject.AddComponent<toplazer>();
        plasma.botFX = Add<Image>("Bottom", rt).gameObject.AddComponent<toplazer>();
        // No other lasers to size against.
        plasma.othersLasers = new plasmaSize[0];
        plasma.damage = 1000;
        Set(plasma, "_activeWeapon", activeWeapon);
        return rt;
    }

    static HandleLaserWeapon MonoLaser(Transform parent)
    {
        var rt = Node("MonoLaser", parent);
        // Kept off until the mono laser fires.
        rt.gameObject.SetActive(false);
        PlasmaLaser(rt, true);
        var laser = rt.gameObject.AddComponent<HandleLaserWeapon>();
        Set(laser, "_loopSound", new RefAudioClip { username = "WormSmokes" });
        return laser;
    }

    // The passive weapon equipped (Data's pref_configPassif) is switched on by Menu: 0 a gun beside the ship, 1 two drones
    // turning around it and firing, 2 a shield on the ship that stops a number of enemy bullets.
    static void Passives(Menu menu, BulletMoverDirection ennemyBullets)
    {
        var passifs = (RectTransform)menu.passifHandler.transform;
        passifs.pivot = Vector2.zero;
        var gun = Node("PassiveGun", passifs);
        var line = gun.gameObject.AddComponent<MovePassivLine>();
        line.fromPlayer = true;
        line.PlayerTranslation = new Vector2(0.05f, 0);
        gun.gameObject.AddComponent<PassiveWeapon>().bms = Shots(BulletWeaponScriptable.Kind.Player, 0, 1, 1.5f);
        var drones = Node("Drones", passifs);
        // AngularDecal is 0 for the first drone and π for the second, so they circle on opposite
        // sides.
        for (int i = 0; i < 2; i++)
        {
            var drone = Node("Drone" + i, drones);
            var circle = drone.gameObject.AddComponent<MovePassivCircle>();
            circle.PositionRayon = 100;
            circle.AngularSpeed = 0.5f;
            circle.AngularDecal = Mathf.PI * i;
            drone.gameObject.AddComponent<PassiveWeapon>().bms = Shots(BulletWeaponScriptable.Kind.Player, 0, 1, 1.5f);
        }
        var shieldNode = Node("PassiveShield", passifs);
        shieldNode.gameObject.AddComponent<MovePassivLine>().fromPlayer = true;
        var shield = shieldNode.gameObject.AddComponent<PassiveShield>();
        shield.bms = new BulletMover[] { ennemyBullets };
        shield.HitboxSize = 0.04f;
        shield.degat = 100000;
        shield.nBreakAllowed = 3;
        shield.DisabledTickTime = 6;
        shield.display = Add<Image>("Display", shieldNode);
        // Every passive, the drones' node included, starts off; Menu switches on only the equipped
        // one.
        for (int i = 0; i < passifs.childCount; i++)
            passifs.GetChild(i).gameObject.SetActive(false);
    }

    // The rage mode and its bar: filled by the damage given to the enemies, then every ship fires in the rage colour.
    static void Rage(RectTransform canvas)
    {
        var hud = Node("RageBar", canvas);
        var bar = hud.gameObject.AddComponent<RageBar>();
        var slider = Add<Slider>("Slider", hud);
        Set(bar, "_slider", slider);
        Set(bar, "_background", Add<Image>("Background", slider.transform));
        Set(bar, "_top", Add<Image>("Top", slider.transform));
        var rage = hud.gameObject.AddComponent<RageMode>();
        rage.bar = bar;
    }

    // The active weapons' cards: their names and the icon of each tier.
    static void WeaponSprites(SpritesLib s)
    {
        string[] names = { "Molotov", "EMP", "Mega bomb", "Mono laser", "Bullet rain", "Turtle spike", "Missiles", "Fragmentation", "Turtle target", "Bomb" };
        s.activWeapons = new SpritesLib.Transfo[names.Length];
        for (int i = 0; i < names.Length; i++)
            s.activWeapons[i] = new SpritesLib.Transfo { name = names[i], rarity = i % 3,
                transfo = new[] { Resources.Load<Sprite>("actifs/" + i + "_0"), Resources.Load<Sprite>("actifs/" + i + "_1"), Resources.Load<Sprite>("actifs/" + i + "_2") } };
    }

    // Ships 3 to 6 of the catalogue fire a custom weapon: a sword swinging above the ship, a plasma laser going up, the
    // lightning, a composite of a gun and the plasma laser moving from side to side. The last two are saved inactive, as
    // the code that places them switches them on. Each is the same at the 3 tiers its card evolves through.
    static void CustomShips(GameLib lib)
    {
        var sword = new GameObject("Sword", typeof(RectTransform)).AsPrefab();
        var pivot = Node("Pivot", sword.transform);
        var blade = Node("Blade", pivot);
        var weight = Node("Weight", blade);
        // The weight sits 100 units along the blade, the point the swing is measured from.
        weight.anchoredPosition = new Vector2(0, 100);
        var s = sword.AddComponent<Sword>();
        Set(s, "_pivot", pivot.transform);
        Set(s, "_swordRect", blade);
        Set(s, "_weightPoint", weight.transform);
        Set(s, "_color", Color.yellow);
        Set(s, "_amplitude", 60f); Set(s, "_accelerationRange", new Vector2(1, 4)); Set(s, "_dampling", 2f); Set(s, "_damplingInertia", 2f);
        Set(s, "_ignoreInertiaAngle", 30f); Set(s, "_epsilon", 1f); Set(s, "_maxDt", 0.1f);
        Set(s, "_baseDamage", 600f); Set(s, "_maxDamage", 3000f); Set(s, "_speedCoefDamage", 1f);
        Set(s, "_ratioSizeY", 0.15f); Set(s, "_ratioImage_x_on_y", 0.2f); Set(s, "_ratioX", 1f); Set(s, "_ratioY", 1f);
        Set(s, "_maxColliderSizeX", 0.1f); Set(s, "_speedTreshold", 1000f); Set(s, "_offsetRatio", 0.15f);
        var laser = new GameObject("PlasmaLaser", typeof(RectTransform)).AsPrefab();
        PlasmaLaser((RectTransform)laser.transform, false);
        var lightning = new GameObject("Lightning", typeof(RectTransform)).AsPrefab();
        lightning.SetActive(false);
        Set(lightning.AddComponent<CompositeWeapon>(), "_customWeaponPrefabs", new List<GameObject>());
        var handler = Add<eclairHandler>("Handler", lightning.transform);
        handler.me = (RectTransform)handler.transform;
        var moving = new GameObject("MovingLaser", typeof(RectTransform)).AsPrefab();
        moving.SetActive(false);
        var m = moving.AddComponent<MovingComposite>();
        // The laser goes from 0 to 1 at half the cycle and back to 0. Over _duration 2s, it peaks
        // at 1s, within the -0.2 to 0.2 range.
        Set(m, "_moveX", new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0)));
        Set(m, "_duration", 2f);
        Set(m, "_range", new Vector2(-0.2f, 0.2f));
        Set(m, "_customWeaponModel", laser);
        var composite = new GameObject("Composite", typeof(RectTransform)).AsPrefab();
        composite.SetActive(false);
        var c = composite.AddComponent<CompositeWeapon>();
        Set(c, "_multiSeq", Shots(BulletWeaponScriptable.Kind.Player, 0, 1, 1.5f));
        Set(c, "_customWeaponPrefabs", new List<GameObject> { moving });
        // Names and prefabs are parallel arrays and must stay in the same order and length.
        var shots = new[] { "sword", "laser", "lightning", "composite" };
        var prefabs = new[] { sword, laser, lightning, composite };
        for (int i = 0; i < prefabs.Length; i++)
            lib.l_weapons.Add(new GameLib.ShipWeapon { name = shots[i], ship = Resources.Load<Sprite>("ships/ship" + (3 + i)),
                sound = new RefAudioClip { username = "ShipShot" }, tiersLaser = new[] { prefabs[i], prefabs[i], prefabs[i] } });
    }
}
