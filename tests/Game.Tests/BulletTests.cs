using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Bullets and hits in the InGame scene (example/Start's builder) on the shipped level 0: the bullet pools, their
/// movers, the QuadTree and the hit chain. Once the game runs its waves are stopped and the ships hold their fire: the
/// tests place the enemies and shoot.</summary>
public class BulletTests : GameSceneTest
{
    Menu menu;
    BulletEnnemyMover ennemies => (BulletEnnemyMover)menu.ennemySP.ennemysMover;
    BulletLife life => menu.ennemySP.ennemys;
    BonusMover bonus => (BonusMover)ConfigIngame.I.bonusMover;
    BulletMoverDirection shots => (BulletMoverDirection)ConfigIngame.I.playersBulletMover[0];
    BulletMoverDirection ennemyShots => menu.ennemySP.ennemysBullets;

    // the game running, the level's waves stopped, its pools emptied and the ships' fire held
    void Play()
    {
        // Hold keeps a finger down so the clocks run; the waves, the ships' fire and the pools are
        // cleared only after that, so nothing the level spawned on its own is left for the tests.
        Hold(menu = Open());
        menu.ennemySP.enabled = false;
        ConfigIngame.I.please_dont_shot = true;
        foreach (var pool in menu.ingameBullets) pool.CleanBullets();
    }

    // ---- Bullets ----

    [Fact]
    public void BulletsMoveByTheirDirectionsLeaveOffScreenAndTheQuadTreeFindsThem()
    {
        Play();
        var bm = shots;
        var pool = bm.bullets;
        var clock = PapierAMusique.I(PapierAMusique.Mode.Normal);

        // A fixed seed gives the same 300 bullets on every run, so the culled count and the rect
        // query stay reproducible.
        var rnd = new System.Random(3);
        var start = new Dictionary<Bullets.BulletData, (Vector2 pos, Vector2 dir)>();
        for (int i = 0; i < 300; i++)
        {
            var pos = new Vector2((float)rnd.NextDouble(), (float)rnd.NextDouble());
            var dir = new Vector2((float)rnd.NextDouble() - 0.5f, (float)rnd.NextDouble() - 0.5f);
            // Starts are keyed by the BulletData object, not by index, because culling compacts
            // the pool and shifts the indexes.
            int k = bm.AddBullet(0, dir, pos, 0, 0, 0, 0, null, 0);
            start[pool.bullets[k]] = (pos, dir);
        }
        float t0 = clock.time;
        EngineLoop.Run(30);

        // rewidth is the screen's aspect ratio, so x moves by dir.x * 1920/1080. For example,
        // dir.x = 0.3 over 0.5 s moves 0.3 * 1.778 * 0.5 ≈ 0.27.
        float w = pool.rewidth, t = clock.time - t0;
        Assert.Equal(1920f / 1080f, w, 3);
        // 30 frames is about half a second of the normal clock.
        Assert.InRange(t, 0.45f, 0.55f);
        // Some bullets must have left and some stayed; otherwise neither the culling check nor the
        // position check below has anything to test.
        Assert.InRange(pool.count, 1, 299);
        for (int i = 0; i < pool.count; i++)
        {
            var (pos, dir) = start[pool.bullets[i]];
            var expected = pos + new Vector2(dir.x * w, dir.y) * t;
            Assert.True((pool.bullets[i].center - expected).magnitude < 0.02f, "bullet " + i + " at " + pool.bullets[i].center + ", expected " + expected);
            // A direction stays paired with its bullet when the pool compacts.
            Assert.Equal(dir, bm.directions[i]);
        }
        // the ones that left the pool were off the screen by the mover's margin, going away
        foreach (var kv in start.Where(kv => !pool.bullets.Take(pool.count).Contains(kv.Key)))
        {
            var p = kv.Value.pos + new Vector2(kv.Value.dir.x * w, kv.Value.dir.y) * t;
            Assert.True(p.x < -bm.margin || p.x > 1 + bm.margin || p.y < -bm.margin || p.y > 1 + bm.margin, "culled at " + p);
        }

        // The rect spans x 0.2 to 0.6 and y 0.3 to 0.65. The buffer holds Bullets.SIZE ids so any
        // count fits. The QuadTree's order is free, so only the sorted ids are compared.
        var r = new Rect(0.2f, 0.3f, 0.4f, 0.35f);
        var found = new int[Bullets.SIZE];
        bm.q.find(r, found, out int n);
        var inside = Enumerable.Range(0, pool.count).Where(i => r.Contains(pool.bullets[i].center)).ToList();
        // Without this, an empty query would match an empty answer.
        Assert.NotEmpty(inside);
        Assert.Equal(inside, found.Take(n).OrderBy(i => i));
    }

    // ---- Hits ----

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
        var esp = menu.ennemySP;
        // The id the mover gives is reused by the life, keeper and bonus pools, so the four stay
        // aligned by index.
        int id = ennemies.AddBullet(0, at, 0, wave, false, at, 0, 0, 0, 0, 0);
        life.AddBullet(id, ennemy); esp.keeper.AddBullet(id, ennemy); esp.BonusesSpawner.AddBullet(id, wave);
        ennemies.bs.silent[id] = true; // it does not shoot
        return item;
    }

    void Shoot(int n)
    {
        // The shots start at y 0.5, 0.4 and 0.3 under the enemy at 0.7, so they hit one at a time.
        for (int i = 0; i < n; i++) shots.AddBullet(0, Vector2.up, new Vector2(0.5f, 0.5f - 0.1f * i), Mathf.PI / 2, 0, 0, 0, Weapon(BulletWeaponScriptable.Kind.Player), 0);
    }

    [Fact]
    public void PlayerShotsKillAnEnemyThatScoresAndDropsItsBonus()
    {
        Play();
        var item = Spawn(new Vector2(0.5f, 0.7f));
        float full = life.life[0];
        // The enemy's life of 3 is scaled by level_bonus.
        Assert.Equal(3 * ConfigIngame.level_bonus, full);

        // three shots of the ship's weapon going up under it, one after the other
        Shoot(3);
        float damage = shots.GetComponent<BulletDamageMover>().damage[0];
        // The pool's damage is the ship's current weapon damage, not the weapon's own damage of 1.
        Assert.Equal(ConfigIngame.I.currentWeaponDamage, damage, 4);

        // The first hit costs life, but no score or bonus comes until the enemy dies.
        Assert.True(EngineLoop.RunUntil(() => shots.bullets.count == 2, 60));
        Assert.Equal(full - damage, life.life[0], 4);
        Assert.Equal(0, Score.score);
        Assert.Equal(0, bonus.bullets.count);

        Assert.True(EngineLoop.RunUntil(() => shots.bullets.count == 0, 60));
        Assert.True(life.life[0] <= 0);
        Assert.Equal(25, Score.score);
        Assert.Equal(1, PlayerStats.stats.killed);
        Assert.Equal(1, bonus.bullets.count);
        Assert.Same(item, bonus.GetComponent<BonusRegister>().Bonuses[0]);
        Assert.Equal(new Vector2(0.5f, 0.7f), bonus.bullets.bullets[0].center);
        // the dead enemy is kept until its keeper's next tick, and takes no more hits
        Assert.Equal(1, ennemies.bullets.count);
        // Hits on a dead enemy are Canceled and score nothing.
        Assert.Equal(BulletMoverInfo.HitStatus.Canceled, ennemies.HasBeenHit(0, 10));
        Assert.Equal(25, Score.score);
        EngineLoop.Run(10);
        Assert.Equal(0, ennemies.bullets.count);
        // The dropped bonus falls from the place where the enemy died.
        Assert.True(bonus.bullets.bullets[0].center.y < 0.7f);
    }

    [Fact]
    public void AnImmortalEnemyTakesNoDamageAndLetsTheShotsThrough()
    {
        Play();
        Spawn(new Vector2(0.5f, 0.7f), new EnnemyWaveWithCurve.Phase { immortel = true });
        float full = life.life[0];
        Shoot(1);
        // The shot either vanished on the enemy at 0.7 or passed above 0.8. Only passing through
        // leaves it in the pool.
        Assert.True(EngineLoop.RunUntil(() => shots.bullets.count == 0 || shots.bullets.bullets[0].center.y > 0.8f, 60));
        Assert.Equal(1, shots.bullets.count);
        Assert.Equal(full, life.life[0]);
        Assert.Equal(new Vector2(0.5f, 0.7f), ennemies.bullets.bullets[0].center);
    }

    [Fact]
    public void AnEnemyBulletKillsTheShipAndTheNextShipIsSparedForItsInvulnerableTime()
    {
        Play();
        var ships = menu.players;
        var clock = Player.Current.papierAMusique;
        var weapon = Weapon(BulletWeaponScriptable.Kind.Ennemy);
        Vector2 at = new Vector2(0.5f, 0.2f);
        Assert.Same(ships[0], Player.Current);
        // The ship and enemy bullets share the pool's coordinates, so the ship stands exactly at
        // `at`.
        ships[0].transform.localPosition = ennemyShots.bullets.toLocalPosition(at);
        Assert.True(EngineLoop.RunUntil(() => !ships[0].pHitbox.invulnerable, 200)); // the start's invulnerable time
        Assert.Equal(3, PlayerLifes.GetLifes());

        // The bullet starts 0.05 above the ship and moves down at 0.2 a second, so it reaches the
        // ship in about a quarter second.
        ennemyShots.AddBullet(0, new Vector2(0, -0.2f), at + new Vector2(0, 0.05f), 0, 0, 0, 0, weapon, 0);
        Assert.True(EngineLoop.RunUntil(() => ships[0].dead, 60));
        Assert.Equal(2, PlayerLifes.GetLifes());
        Assert.Equal(1, PlayerStats.stats.death);
        Assert.Equal(0, ennemyShots.bullets.count);

        // after the explosion the next ship comes and the game waits for the finger, which resumes the clocks;
        // once the death's clearing of the enemy bullets is over, one stands on the new ship
        Assert.True(EngineLoop.RunUntil(() => Player.Current == ships[1] && !Player.invulnerable, 300));
        Assert.True(clock.paused);
        // The finger goes down for one step and then stays still; a lifted finger would pause
        // again.
        Touch(TouchPhase.Began);
        EngineLoop.Step();
        Touch(TouchPhase.Stationary);
        Assert.False(clock.paused);
        float revived = Player.timeDeath;
        ships[1].transform.localPosition = ennemyShots.bullets.toLocalPosition(at);
        // A still bullet put on the new ship 1.2 s after timeDeath still hurts nothing at 1.9 s,
        // but kills once 2 s have passed. The invulnerable time is counted from timeDeath.
        Assert.True(EngineLoop.RunUntil(() => clock.time > revived + 1.2f, 300));
        ennemyShots.AddBullet(0, Vector2.zero, at, 0, 0, 0, 0, weapon, 0);
        Assert.True(EngineLoop.RunUntil(() => clock.time > revived + 1.9f, 300));
        Assert.False(ships[1].dead);
        Assert.Equal(2, PlayerLifes.GetLifes());
        Assert.Equal(1, ennemyShots.bullets.count);
        Assert.True(EngineLoop.RunUntil(() => ships[1].dead, 20));
        Assert.True(clock.time >= revived + 2);
        Assert.Equal(1, PlayerLifes.GetLifes());
    }
}
