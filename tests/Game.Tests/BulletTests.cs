using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>J11 and J13: the bullet pools, their movers, the QuadTree and the hit chain, built as the InGame scene holds them.</summary>
public class BulletTests : EngineTest
{
    // ---- the pieces of the InGame scene these jobs use (example/Start/InGame.cs builds the whole scene) ----

    GameLib lib;
    ConfigIngame config;
    BulletEnnemyMover ennemies;
    BulletLife life;
    BonusSpawner spawner;
    BulletKeeper keeper;
    BonusMover bonus;
    BonusRegister register;
    BulletMoverDirection shots, ennemyShots;
    Player[] ships;

    static RectTransform Node(string name, Transform parent)
    {
        var rt = (RectTransform)new GameObject(name, typeof(RectTransform)).transform;
        rt.SetParent(parent, false);
        rt.anchorMin = Vector2.zero; rt.anchorMax = Vector2.one; rt.sizeDelta = Vector2.zero;
        return rt;
    }

    static T Add<T>(string name, Transform parent) where T : Component { return Node(name, parent).gameObject.AddComponent<T>(); }

    // A serialized private field, as the scene file sets it.
    static void Set(object o, string field, object value)
    {
        for (var t = o.GetType(); t != null; t = t.BaseType)
        {
            var f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if (f != null) { f.SetValue(o, value); return; }
        }
        throw new MissingFieldException(o.GetType().Name, field);
    }

    /// <summary>A BulletSprite asset (its art is a blank placeholder).</summary>
    static ResRef[] Sprite(string name, float size)
    {
        var s = ScriptableObject.CreateInstance<BulletSprite>();
        s.s = Resources.Load<Sprite>(name);
        s.size = s.contentSize = size; s.cullingSize = 1; s.color = new[] { Color.white };
        EngineLoop.AddResource(name, s);
        return new[] { new ResRef { res = name } };
    }

    /// <summary>A pool: a full-screen node of the game area with Bullets and its mover (positions from the bottom-left corner).</summary>
    static T Pool<T>(string name, Transform parent, GameLib.KindConfig kind, PapierAMusique.Mode mode) where T : BulletMover
    {
        var rt = Node(name, parent);
        rt.pivot = Vector2.zero;
        var b = rt.gameObject.AddComponent<Bullets>();
        b.kind = kind; b.mode = mode; b.shader = Shader.Find("UI/Bullets");
        var m = rt.gameObject.AddComponent<T>();
        m.bullets = b;
        return m;
    }

    /// <summary>The managers, the game area with its pools, and a canvas that is switched on at the end, as a scene loads.</summary>
    RectTransform Managers()
    {
        new GameObject("Data", typeof(Data));
        new GameObject("PapierAMusiqueFactory");
        new GameObject("SoundEventManager", typeof(SoundEventManager), typeof(SoundLibrary));
        lib = new GameObject("GameLib").AddComponent<GameLib>();
        lib.res_sprites_ennemy = Sprite("bullets/ennemy0", 0.05f);
        lib.res_sprites_ennemyBullet = Sprite("bullets/ennemyBullet0", 0.015f);
        lib.res_sprites_playerBullet = Sprite("bullets/playerBullet0", 0.015f);
        lib.res_sprites_bonus = Sprite("bullets/bonus0", 0.03f);
        var canvas = Scenes.Canvas("Canvas");
        canvas.gameObject.SetActive(false);
        return canvas;
    }

    /// <summary>The game scene's parts J13 runs through: ConfigIngame and the pools, the enemy spawner, two ships, their lives,
    /// the score, the rage bar, the active weapons' shields and the Menu's "hold to play" (its Start, which loads the level, is off).</summary>
    void Game()
    {
        var canvas = Managers();
        canvas.gameObject.AddComponent<BoardEvent>();
        var sprites = new GameObject("SpritesLib").AddComponent<SpritesLib>();
        sprites.planetsNames = new[] { "Planet" };
        lib.levels_res = new[] { new ResRef { res = "levels/level0" } };
        for (int i = 0; i < 3; i++)
            lib.l_weapons.Add(new GameLib.ShipWeapon { tiers = new List<Player.BulletShotData> { new Player.BulletShotData() } });
        var game = Node("Game", canvas);
        game.pivot = Vector2.zero;
        config = game.gameObject.AddComponent<ConfigIngame>();
        config.please_dont_shot = true; // the ships hold their fire: the tests shoot
        config.particules_ennemiesExplosion = Add<Particule>("EnnemiesExplosion", game);
        config.particules_playerExplosion = Add<Particule>("PlayerExplosion", game);
        config.particules_shoot = Add<Particule>("Shoot", game);
        config.particules_hitbox = Add<Particule>("Hitbox", game);
        config.particules_impactLaser = Add<Particule>("ImpactLaser", game);
        config.player_explosion = ScriptableObject.CreateInstance<EmitParticles>();

        bonus = Pool<BonusMover>("Bonus", game, GameLib.KindConfig.Bonus, PapierAMusique.Mode.Normal);
        register = bonus.gameObject.AddComponent<BonusRegister>();
        register.b = bonus.bullets;
        config.bonusMover = bonus;
        ennemies = Pool<BulletEnnemyMover>("Ennemies", game, GameLib.KindConfig.Ennemy, PapierAMusique.Mode.Freezable);
        life = ennemies.gameObject.AddComponent<BulletLife>();
        life.b = ennemies.bullets;
        life.baseExplosions = life.insectExplosion = life.vaisseauxExplosions = life.desertExplosion = ScriptableObject.CreateInstance<EmitParticles>();
        spawner = ennemies.gameObject.AddComponent<BonusSpawner>();
        spawner.b = ennemies.bullets; spawner.bl = life; spawner.bonusRegister = register; spawner.bonusBullets = bonus;
        keeper = ennemies.gameObject.AddComponent<BulletKeeper>();
        keeper.bm = ennemies; keeper.bl = life;
        var scoreEvent = ennemies.gameObject.AddComponent<ScoreEvent>();
        scoreEvent.bonusSpawner = spawner;
        var rage = ennemies.gameObject.AddComponent<RagBarOnKilled>();
        rage.bl = life; rage.wavesRef = spawner;
        ennemies.life = life;
        ennemies.bulletmoversinfos = new BulletMoverInfo[] { spawner, keeper, life, scoreEvent, rage };
        ennemyShots = Pool<BulletMoverDirection>("EnnemyBullets", game, GameLib.KindConfig.EnnemyBullet, PapierAMusique.Mode.Freezable);
        shots = Pool<BulletMoverDirection>("PlayerBullets", game, GameLib.KindConfig.PlayerBullet, PapierAMusique.Mode.Normal);
        var killer = shots.gameObject.AddComponent<Killer>();
        killer.toKill = shots; killer.toKillDamage = shots.gameObject.AddComponent<BulletDamageMover>(); killer.diekiller = true;
        config.all_ennemys_config = new List<ConfigIngame.BulletSEnnemyConfig> { new ConfigIngame.BulletSEnnemyConfig { bm = ennemies, bl = life, bp = spawner } };
        config.playersBulletSpawnConfig = new[] { new ConfigIngame.BulletSpawnerConfig { bm = shots } };
        config.ennemyBulletSpawnConfig = new[] { new ConfigIngame.BulletSpawnerConfig { bm = ennemyShots } };
        var esp = game.gameObject.AddComponent<EnnemySp>();
        esp.enabled = false;
        esp.ennemysMover = ennemies; esp.ennemys = life; esp.keeper = keeper; esp.BonusesSpawner = spawner;
        spawner.esp = esp;

        var shipsNode = Node("Ships", game);
        shipsNode.pivot = Vector2.zero;
        ships = new Player[2];
        for (int i = 0; i < ships.Length; i++)
        {
            var rt = Node("Player" + i, shipsNode);
            rt.anchorMin = rt.anchorMax = Vector2.zero;
            var p = ships[i] = rt.gameObject.AddComponent<Player>();
            p.indice = i; p.rect = rt; p.garageG = shipsNode.gameObject;
            p.modelSprite = Add<Image>("Model", rt);
            p.extendedWeaponsContainer = Node("ExtendedWeapons", rt).gameObject;
            Add<PlayerHitBox>("HitBox", rt);
            p.hitboxFX = ScriptableObject.CreateInstance<EmitShootFX>();
            p.pmd = rt.gameObject.AddComponent<PlayerMoverDigit>();
            p.pmd.model = p.modelSprite.transform;
            p.pmd.field = new ScriptFieldPlayerPreferenceEnumMoverDigitMode { isSingleton = true, singletonTy = "Data", singletonInstance = "I", singletonField = "pref_movingMode" };
        }

        var hud = Node("pan_game", canvas);
        var score = Add<Score>("Score", hud);
        score.txt_score = Add<TextNumbers>("Score", score.transform);
        score.txt_multiplicator = Add<TextNumbers>("Multiplicator", score.transform);
        score.txt_sos_score = Add<Text>("SosScore", score.transform);
        score.iconeSOS = Add<Image>("SosIcon", score.transform);
        score.go_txtEvent = Node("TextEvent", hud).gameObject;
        score.go_SOS = Node("TextEventSOS", hud).gameObject;
        var lifes = Add<PlayerLifes>("Lifes", hud);
        lifes.lifes = Enumerable.Range(0, 4).Select(i => Add<Image>("Life" + i, lifes.transform)).ToArray();
        lifes.extraLife = lifes.lifes[3].gameObject;
        var rageBar = Add<RagBar>("RagBar", hud);
        rageBar.degrade = Add<Degrade>("Degrade", rageBar.transform);
        rageBar.degrade.pointsMiddle = new Degrade.pointDeg[3];
        rageBar.ui_rageBarBG = Add<Image>("Background", rageBar.transform);
        rageBar.bms = new BulletMover[0];

        // the ship switch and the equipped active weapon each have a button that reloads; the shields start off
        var gw = Add<GlobalWeapons>("GlobalWeapons", canvas);
        Component Reloading(string name)
        {
            var b = Add<InGameButton>(name, gw.transform);
            b.canvas = canvas;
            var r = b.gameObject.AddComponent(typeof(GlobalWeapons).Assembly.GetType("ReloadingButton"));
            Set(r, "_reloadPanel", Add<Image>("Reload", b.transform));
            Set(r, "_canvasGroup", b.gameObject.AddComponent<CanvasGroup>());
            Set(r, "_inGameBtn", b);
            return r;
        }
        lifes.btnSwitch = Reloading("SwitchShip").GetComponent<InGameButton>();
        Set(gw, "_switchPlayer", lifes.btnSwitch.GetComponent(typeof(GlobalWeapons).Assembly.GetType("ReloadingButton")));
        Set(gw.MolotovItem, "_reloading", Reloading("Molotov"));
        gw.current = gw.MolotovItem;
        gw.BonusShield = Node("BonusShield", gw.transform).gameObject.AddComponent<BonusShield>();
        gw.BonusShield.gameObject.SetActive(false);
        Set(gw.BonusShield, "_anims", Add<AnimParts>("Anims", gw.BonusShield.transform));
        gw.BallShield = Node("BallShield", gw.transform).gameObject.AddComponent<CircularBallShield>();
        gw.BallShield.gameObject.SetActive(false);
        var ballAnims = Add<AnimParts>("Anims", gw.BallShield.transform);
        Set(ballAnims, "_idle", new[] { new AnimParts.AnimInfo() });
        Set(gw.BallShield, "_anims", ballAnims);
        gw.ennemis = ennemies;
        gw.ennemis_bullets = new[] { ennemyShots };

        var menu = Add<Menu>("Menu", canvas);
        menu.enabled = false;
        menu.players = ships;
        menu.checkAds = menu.gameObject.AddComponent<CheckAds>();
        menu.passifHandler = Node("Passifs", game).gameObject;
        menu.pan_Pause = Node("pan_Pause", canvas).gameObject;
        menu.pan_startPlaying = Node("pan_startPlaying", canvas).gameObject;
        menu.timerBeforeStart = menu.pan_startPlaying.AddComponent<TimerBeforeStart>();
        menu.pan_startPlaying.SetActive(false);
        canvas.gameObject.SetActive(true);

        // what Menu.Play does for these jobs when a level starts (ResetGame: level, stats, score, lives; the first ship out),
        // then the end of "hold to play": the game runs
        config.OnLevelLoaded(0f);
        esp.Level = ScriptableObject.CreateInstance<EnnemyWaveMultiSeq>();
        PlayerStats.NewGame();
        score.Init(SOSSequenceType.None);
        lifes.ResetLifes();
        Player.invulnerable = false; Player.timeDeath = 0;
        foreach (var p in ships) { p.garage = true; p.dead = false; }
        ships[0].garage = false;
        menu.timerBeforeStart.canPlay = true;
        PapierAMusique.Paused = false;
        EngineLoop.Step();
    }

    // ---- J11 ----

    [Fact]
    public void BulletsMoveByTheirDirectionsLeaveOffScreenAndTheQuadTreeFindsThem()
    {
        var canvas = Managers();
        var bm = Pool<BulletMoverDirection>("PlayerBullets", Node("Game", canvas), GameLib.KindConfig.PlayerBullet, PapierAMusique.Mode.Normal);
        canvas.gameObject.SetActive(true);
        var pool = bm.bullets;

        var rnd = new System.Random(3);
        var start = new Dictionary<Bullets.BulletData, (Vector2 pos, Vector2 dir)>();
        for (int i = 0; i < 300; i++)
        {
            var pos = new Vector2((float)rnd.NextDouble(), (float)rnd.NextDouble());
            var dir = new Vector2((float)rnd.NextDouble() - 0.5f, (float)rnd.NextDouble() - 0.5f);
            int k = bm.AddBullet(0, dir, pos, 0, 0, 0, 0, null, 0);
            start[pool.bullets[k]] = (pos, dir);
        }
        EngineLoop.Run(30);
        Assert.Empty(EngineLoop.exceptions);

        float w = pool.rewidth, t = PapierAMusique.I(PapierAMusique.Mode.Normal).time;
        Assert.Equal(1920f / 1080f, w, 3);
        Assert.InRange(t, 0.45f, 0.55f);
        Assert.InRange(pool.count, 1, 299);
        for (int i = 0; i < pool.count; i++)
        {
            var (pos, dir) = start[pool.bullets[i]];
            var expected = pos + new Vector2(dir.x * w, dir.y) * t;
            Assert.True((pool.bullets[i].center - expected).magnitude < 0.02f, "bullet " + i + " at " + pool.bullets[i].center + ", expected " + expected);
            Assert.Equal(dir, bm.directions[i]);
        }
        // the ones that left the pool were off the screen by the mover's margin, going away
        foreach (var kv in start.Where(kv => !pool.bullets.Take(pool.count).Contains(kv.Key)))
        {
            var p = kv.Value.pos + new Vector2(kv.Value.dir.x * w, kv.Value.dir.y) * t;
            Assert.True(p.x < -bm.margin || p.x > 1 + bm.margin || p.y < -bm.margin || p.y > 1 + bm.margin, "culled at " + p);
        }

        var r = new Rect(0.2f, 0.3f, 0.4f, 0.35f);
        var found = new int[Bullets.SIZE];
        bm.q.find(r, found, out int n);
        var inside = Enumerable.Range(0, pool.count).Where(i => r.Contains(pool.bullets[i].center)).ToList();
        Assert.NotEmpty(inside);
        Assert.Equal(inside, found.Take(n).OrderBy(i => i));
    }

    // ---- J13 ----

    static BulletWeaponScriptable Weapon(BulletWeaponScriptable.Kind kind)
    {
        var w = ScriptableObject.CreateInstance<BulletWeaponScriptable>();
        w.kind = kind; w.damage = 1;
        return w;
    }

    /// <summary>An enemy of a wave that drops its bonus, spawned as EnnemySp.HandleWave spawns one (its place is its phase's offset).</summary>
    BonusItem Spawn(Vector2 at, params EnnemyWaveWithCurve.Phase[] phases)
    {
        var ennemy = ScriptableObject.CreateInstance<EnnemyParam>();
        ennemy.life = 3; ennemy.scoreIncrement = 25; ennemy.ennemyType = EnnemyParam.EnnemyType.Base;
        var item = ScriptableObject.CreateInstance<BonusItem>();
        item.type = BonusItem.BonusType.PowerUp;
        var wave = ScriptableObject.CreateInstance<EnnemyWaveWithCurve>();
        wave.ennemy = ennemy; wave.BonusMode = BonusMode.All; wave.bonuses = new[] { item }; wave.phases = phases;
        int id = ennemies.AddBullet(0, at, 0, wave, false, at, 0, 0, 0, 0, 0);
        life.AddBullet(id, ennemy); keeper.AddBullet(id, ennemy); spawner.AddBullet(id, wave);
        return item;
    }

    void Shoot(int n)
    {
        for (int i = 0; i < n; i++) shots.AddBullet(0, Vector2.up, new Vector2(0.5f, 0.5f - 0.1f * i), Mathf.PI / 2, 0, 0, 0, Weapon(BulletWeaponScriptable.Kind.Player), 0);
    }

    [Fact]
    public void PlayerShotsKillAnEnemyThatScoresAndDropsItsBonus()
    {
        Game();
        var item = Spawn(new Vector2(0.5f, 0.7f));
        int id = 0;
        float full = life.life[id];
        Assert.Equal(3 * ConfigIngame.level_bonus, full);

        // three shots of the ship's weapon going up under it, one after the other
        Shoot(3);
        float damage = shots.GetComponent<BulletDamageMover>().damage[0];
        Assert.Equal(config.currentWeaponDamage, damage, 4);

        Assert.True(EngineLoop.RunUntil(() => shots.bullets.count == 2, 60));
        Assert.Equal(full - damage, life.life[0], 4);
        Assert.Equal(0, Score.score);
        Assert.Equal(0, bonus.bullets.count);

        Assert.True(EngineLoop.RunUntil(() => shots.bullets.count == 0, 60));
        Assert.True(life.life[0] <= 0);
        Assert.Equal(25, Score.score);
        Assert.Equal(1, PlayerStats.stats.killed);
        Assert.Equal(1, bonus.bullets.count);
        Assert.Same(item, register.Bonuses[0]);
        Assert.Equal(new Vector2(0.5f, 0.7f), bonus.bullets.bullets[0].center);
        // the dead enemy is kept until its keeper's next tick, and takes no more hits
        Assert.Equal(1, ennemies.bullets.count);
        Assert.Equal(BulletMoverInfo.HitStatus.Canceled, ennemies.HasBeenHit(0, 10));
        Assert.Equal(25, Score.score);
        EngineLoop.Run(10);
        Assert.Equal(0, ennemies.bullets.count);
        Assert.True(bonus.bullets.bullets[0].center.y < 0.7f);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void AnImmortalEnemyTakesNoDamageAndLetsTheShotsThrough()
    {
        Game();
        Spawn(new Vector2(0.5f, 0.7f), new EnnemyWaveWithCurve.Phase { immortel = true });
        float full = life.life[0];
        Shoot(1);
        Assert.True(EngineLoop.RunUntil(() => shots.bullets.count == 0 || shots.bullets.bullets[0].center.y > 0.8f, 60));
        Assert.Equal(1, shots.bullets.count);
        Assert.Equal(full, life.life[0]);
        Assert.Equal(new Vector2(0.5f, 0.7f), ennemies.bullets.bullets[0].center);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void AnEnemyBulletKillsTheShipAndTheNextShipIsSparedForItsInvulnerableTime()
    {
        Game();
        var clock = Player.Current.papierAMusique;
        var weapon = Weapon(BulletWeaponScriptable.Kind.Ennemy);
        Vector2 at = new Vector2(0.5f, 0.2f);
        Assert.Same(ships[0], Player.Current);
        ships[0].transform.localPosition = ennemyShots.bullets.toLocalPosition(at);
        Assert.True(EngineLoop.RunUntil(() => clock.time > 2, 200)); // the start's invulnerable time
        Assert.Equal(3, PlayerLifes.GetLifes());

        ennemyShots.AddBullet(0, new Vector2(0, -0.2f), at + new Vector2(0, 0.05f), 0, 0, 0, 0, weapon, 0);
        Assert.True(EngineLoop.RunUntil(() => ships[0].dead, 60));
        Assert.Equal(2, PlayerLifes.GetLifes());
        Assert.Equal(1, PlayerStats.stats.death);
        Assert.Equal(0, ennemyShots.bullets.count);

        // after the explosion the next ship comes and the game waits for the finger, which resumes the clocks;
        // once the death's clearing of the enemy bullets is over, one stands on the new ship
        Assert.True(EngineLoop.RunUntil(() => Player.Current == ships[1] && !Player.invulnerable, 300));
        Assert.True(clock.paused);
        PapierAMusique.Paused = false;
        float revived = Player.timeDeath;
        ships[1].transform.localPosition = ennemyShots.bullets.toLocalPosition(at);
        Assert.True(EngineLoop.RunUntil(() => clock.time > revived + 1.2f, 300));
        ennemyShots.AddBullet(0, Vector2.zero, at, 0, 0, 0, 0, weapon, 0);
        Assert.True(EngineLoop.RunUntil(() => clock.time > revived + 1.9f, 300));
        Assert.False(ships[1].dead);
        Assert.Equal(2, PlayerLifes.GetLifes());
        Assert.Equal(1, ennemyShots.bullets.count);
        Assert.True(EngineLoop.RunUntil(() => ships[1].dead, 20));
        Assert.True(clock.time >= revived + 2);
        Assert.Equal(1, PlayerLifes.GetLifes());
        Assert.Empty(EngineLoop.exceptions);
    }
}
