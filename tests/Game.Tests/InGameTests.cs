/*
 * Plays a level 0 in the InGame scene whose bytes are built in memory rather than loaded from the
 * shipped data. Small factories make the weapons, laser, curve and waves as ScriptableObject
 * instances. Level0 serialises them through a NetStream in the order the level editor uses, and
 * Open registers those bytes as the first flat level's resource before it opens the scene in
 * normal mode. Each test then drives the engine loop frame by frame with Step, Run or RunUntil,
 * feeds touches and taps, and checks the clocks, the ship, the bullet pools, the score and the
 * menus.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using WimpNet;
using Xunit;

/// <summary>Playing a level in the InGame scene (example/Start's builder) on a level 0 written as the level editor writes it.</summary>
public class InGameTests : GameSceneTest
{
    // the first wave: three enemies going straight down, shooting straight down; the ship stays between them
    static readonly float[] firstWave = { 0.2f, 0.35f, 0.8f };

    /// <summary>
    /// One sequence whose items are the given shots, each paired with its entry in Length;
    /// ShipFires reads the pairs (one, 2), (two, 1) as two shots of one followed by one of two.
    /// </summary>
    static BulletWeaponMultiSeq Weapon(params (BulletWeaponScriptableROOT shot, int times)[] items)
    {
        var seq = ScriptableObject.CreateInstance<BulletWeaponSeqScriptable>();
        seq.items = System.Array.ConvertAll(items, i => i.shot);
        seq.Length = System.Array.ConvertAll(items, i => i.times);
        var w = ScriptableObject.CreateInstance<BulletWeaponMultiSeq>();
        w.sequences = new[] { seq };
        return w;
    }

    static BulletWeaponScriptable Shot(BulletWeaponScriptable.Kind kind, int n, PapierAMusique.TimeUnit every, float speed)
    {
        var s = ScriptableObject.CreateInstance<BulletWeaponScriptable>();
        s.kind = kind; s.n = n; s.deltaTime = every; s.speedBullet = speed; s.angular = 0; s.damage = 1;
        return s;
    }

    static LaserScriptable Laser()
    {
        var l = ScriptableObject.CreateInstance<LaserScriptable>();
        l.spawns = new[] { Vector2.zero }; l.angulars = new[] { 0f }; l.nHit = 1; l.periode = 1; l.tempsCharge = 0.3f; l.laserSize = 1;
        return l;
    }

    static EnnemyWaveWithCurve Wave(EnnemyParam e, WaveCurve curve, params float[] xs)
    {
        var w = ScriptableObject.CreateInstance<EnnemyWaveWithCurve>();
        w.ennemy = e;
        // Each enemy's place in the wave is an offset with y 0, so its x is one of xs; the level
        // test checks each spawned centre x against firstWave.
        w.dec = System.Array.ConvertAll(xs, x => new Vector2(x, 0));
        w.shotAllowed = System.Array.ConvertAll(xs, x => true);
        w.shotAllowedMask = System.Array.ConvertAll(xs, x => 7);
        w.pauseAfter = PapierAMusique.TimeUnit.Noire;
        w.pauseAfterInt = 4;
        w.phases = new[] { new EnnemyWaveWithCurve.Phase { curve = curve, speed = 1, munitions = 3, Weapons = e.Weapons,
            shotDirectionPlayer = BulletEnnemyMover.Direction.Relative, WeaponsDifficulty = new BulletWeaponMultiSeq[0], dt_shot_dec_i = -1, dt_shot_repeat_i = -1 } };
        return w;
    }

    // Level 0 as the level editor writes it: the waves' objects collected, their tables, then the level body. The last
    // enemy fires a laser.
    static byte[] Level0()
    {
        var e = ScriptableObject.CreateInstance<EnnemyParam>();
        e.life = 300;
        e.Weapons = Weapon((Shot(BulletWeaponScriptable.Kind.Ennemy, 1, PapierAMusique.TimeUnit.Noire, 0.6f), 1));
        e.explosionAudio = new RefAudioClip { username = "DefaultExplosion" };
        var down = ScriptableObject.CreateInstance<WaveCurve>();
        // The points run from y 1.4 down to -0.4, so the enemies appear above the screen (the
        // level test asserts y above 1) and leave below it.
        down.parts = new[] { new WaveCurve.WaveCurvePart { cycleTo = -1, curve = new[] { new Vector2(0, 1.4f), new Vector2(0, 1.1f),
            new Vector2(0, 0.7f), new Vector2(0, 0.3f), new Vector2(0, -0.1f), new Vector2(0, -0.4f) } } };
        var message = ScriptableObject.CreateInstance<MessageLevel>();
        message.Message = "WAVE 1";
        var gunner = ScriptableObject.CreateInstance<EnnemyParam>();
        gunner.life = 300;
        gunner.Weapons = Weapon((Laser(), 1));
        gunner.explosionAudio = e.explosionAudio;
        var waves = new List<EnnemyWaveRoot> { message, Wave(e, down, firstWave), Wave(gunner, down, 0.8f) };

        var mseq = new List<BulletWeaponMultiSeq>(); var dcurves = new List<DirectionCurve>(); var curves = new List<WaveCurve>();
        var anims = new List<AnimationCurve>(); var bonuses = new List<BonusItem>(); var weapons = new List<BulletWeaponScriptableROOT>();
        var ennemies = new List<EnnemyParam>(); var all = new List<EnnemyWaveRoot>(waves);
        // Collect fills the shared lists from every wave; `all` starts with the waves themselves,
        // and every list must be complete before the first Write below, because the later tables
        // are written with these lists passed in.
        foreach (var w in waves) w.Collect(mseq, dcurves, curves, anims, bonuses, weapons, ennemies, all);
        var s = new NetStream();
        s.WriteTab((st, d) => d.Write(st), dcurves);
        s.WriteTab((st, c) => c.Write(st), curves);
        s.WriteTab(SerialisationTools.WriteAnimationCurve, anims);
        s.WriteTab((st, b) => b.Write(st), bonuses);
        s.WriteTab((st, w) => SerialisationTools.WriteWeapon(weapons, st, w), mseq);
        s.WriteTab((st, w) => w.Write(st, mseq, dcurves, curves, anims, ennemies, bonuses, weapons), weapons);
        s.WriteTab((st, x) => x.Write(st, mseq, ennemies, bonuses, weapons, all), ennemies);
        s.WriteTab((st, w) => w.Write(st, mseq, dcurves, curves, anims, ennemies, bonuses, weapons), all);
        // Level-body fields written ahead of the wave sequence, all zero or empty for this level.
        s.WriteInt(0); s.WriteInt(0); s.WriteShortsShortLength(new int[0]); s.WriteShort(0); s.WriteShort(0); s.WriteShortsShortLength(new int[0]);
        var seq = ScriptableObject.CreateInstance<EnnemyWaveSeq>();
        seq.items = waves.ToArray();
        // Each of the three items, the message and the two waves, gets a length of 1.
        seq.Length = new[] { 1, 1, 1 };
        s.WriteShort(1);
        SerialisationTools.WriteSequence<IEnnemyWaveRoot>(s, seq, (st, w) => SerialisationTools.WriteTab(st, all, (EnnemyWaveRoot)w));
        s.WriteShort(1); s.WriteByte((byte)SOSSequenceType.None);
        var bytes = new byte[s.WritePosition];
        // The read position of a stream made with NetStream() starts at 0, so this copies the
        // written bytes 0 to WritePosition - 1 one at a time.
        for (int i = 0; i < bytes.Length; i++) bytes[i] = s.ReadByte();
        return bytes;
    }

    // the scene on level 0 above
    static Menu Open()
    {
        Scenes.Managers();
        // The scene reads level 0 from the levels_flat_res[0] resource, so this TextAsset must be
        // registered before the scene opens.
        EngineLoop.AddResource(GameLib.I.levels_flat_res[0].res, new TextAsset(Level0()));
        return Open(IngameMode.Normal);
    }

    static Bullets Pool(BulletMover m) { return m.bullets; }

    [Fact]
    public void NormalClockTicksAtItsBpmAndPauseFreezeSlowDownChangeItsTimeScale()
    {
        var menu = Open();
        var clock = PapierAMusique.I(PapierAMusique.Mode.Normal);
        // At 150 bpm the assertion below expects about 60 ticks in 120 frames; with the 1/60 s
        // frames the bullet test shows (30 frames give about 0.5 s), that is 2.5 beats and 30
        // ticks a second, 12 ticks per Noire.
        clock.bpm = 150;
        int ticks = 0;
        clock.tickCallbacks += t => ticks++;
        EngineLoop.Run(120);
        Assert.InRange(ticks, 59, 61);

        clock.SlowDeath();
        Assert.Equal(PapierAMusique.pausedTimeScale, clock.timeScale, 3);
        ticks = 0;
        EngineLoop.Run(120);
        // At the slowed time scale the same 120 frames give only 2 to 4 ticks instead of about 60.
        Assert.InRange(ticks, 2, 4);
        clock.BackToNormal();
        Assert.Equal(1f, clock.timeScale, 3);

        Hold(menu);
        clock.paused = true;
        Assert.True(menu.pan_Pause.activeSelf);
        EngineLoop.Run(600);
        // While paused the time scale stays between pausedTimeScale and 0.07, even after 600
        // frames.
        Assert.InRange(clock.timeScale, PapierAMusique.pausedTimeScale, 0.07f);

        PapierAMusique.truePause = true;
        float stopped = clock.time;
        EngineLoop.Run(30);
        // truePause stops the clock outright, unlike the slowed pause above.
        Assert.Equal(stopped, clock.time);

        var frozen = PapierAMusique.I(PapierAMusique.Mode.Freezable);
        PapierAMusique.truePause = false;
        PapierAMusique.Paused = false;
        EngineLoop.Run(180);
        Assert.Equal(1f, frozen.timeScale, 2);
        float tick = frozen.timeTick;
        frozen.Freeze();
        Assert.True(frozen.freezed);
        // Freeze divides the tick length by freezeFactor at once; the time scale then dips no
        // lower than freezeFactor, unfreezes within 600 frames and is back to 1 within another
        // 180.
        Assert.Equal(tick / GameLib.I.freezeFactor, frozen.timeTick, 4);
        float slowest = 1;
        Assert.True(EngineLoop.RunUntil(() => { slowest = Mathf.Min(slowest, frozen.timeScale); return !frozen.freezed; }, 600));
        Assert.InRange(slowest, GameLib.I.freezeFactor, 0.35f);
        EngineLoop.Run(180);
        Assert.Equal(1f, frozen.timeScale, 2);
    }

    [Fact]
    public void DragMovesTheShipByTheSameDeltaClampedToTheScreenAndReleasePauses()
    {
        var menu = Open();
        Hold(menu);
        Data.I.pref_movingMode.val = PlayerMoverDigit.Mode.Normal;
        var ship = Player.Current.transform;
        Touch(TouchPhase.Began, new Vector2(500, 600));
        EngineLoop.Step();
        Vector2 from = ship.localPosition;
        Touch(TouchPhase.Moved, new Vector2(600, 650));
        EngineLoop.Step();
        // A finger move of (100, 50) screen pixels moves the ship by the same (100, 50) in
        // localPosition, so in Normal moving mode the ship follows the finger in pixel units.
        Assert.Equal(from + new Vector2(100, 50), (Vector2)ship.localPosition);

        Touch(TouchPhase.Moved, new Vector2(5000, -3000));
        EngineLoop.Step();
        // A move far off the screen clamps the ship to 95% of the width and 4% of the height.
        Assert.Equal(new Vector2(0.95f * Screen.width, 0.04f * Screen.height), (Vector2)ship.localPosition);

        Touch(TouchPhase.Ended, new Vector2(5000, -3000));
        EngineLoop.Step();
        // Lifting the finger pauses both the ship's clock and the Freezable clock and shows the
        // pause panel.
        Assert.True(Player.Current.papierAMusique.paused);
        Assert.True(PapierAMusique.I(PapierAMusique.Mode.Freezable).paused);
        Assert.True(menu.pan_Pause.activeSelf);
    }

    [Fact]
    public void LevelZeroWavesComeInAlongTheirCurvesShootAndTheLevelEndsAfterTheLastWave()
    {
        var menu = Open();
        var esp = menu.ennemySP;
        Assert.IsType<EnnemyWaveMultiSeqFlat>(esp.Level);
        Hold(menu);
        var ennemies = Pool(esp.ennemysMover);
        // All three enemies of the first wave are expected within 60 frames, while the message
        // wave's "WAVE 1" text is still shown.
        Assert.True(EngineLoop.RunUntil(() => ennemies.count == firstWave.Length, 60));
        Assert.True(Score.I.go_txtEvent.activeSelf);
        Assert.Equal("WAVE 1", Score.I.txt_txtEvent.text);
        var ys = new float[ennemies.count];
        for (int i = 0; i < ennemies.count; i++)
        {
            Assert.Contains(ennemies.bullets[i].center.x, firstWave);
            Assert.True(ennemies.bullets[i].center.y > 1f, "from above the screen");
            ys[i] = ennemies.bullets[i].center.y;
        }
        EngineLoop.Run(30);
        for (int i = 0; i < ennemies.count; i++)
        {
            Assert.Contains(ennemies.bullets[i].center.x, firstWave);
            Assert.True(ennemies.bullets[i].center.y < ys[i] - 0.1f, "down the curve");
        }

        var shots = Pool(esp.ennemysBullets);
        Assert.True(EngineLoop.RunUntil(() => shots.count > 0, 120), "the enemies shoot");
        Vector2 shot = shots.bullets[0].center;
        Assert.Contains(shot.x, firstWave);
        EngineLoop.Run(5);
        Assert.True(shots.bullets[0].center.y < shot.y);
        var laser = esp.ennemysMover.bs.lb;
        // GetMesh()?.vertexCount gives null while there is no mesh, and null > 0 is false, so the
        // loop goes on until a mesh with vertices exists.
        Assert.True(EngineLoop.RunUntil(() => laser.canvasRenderer.GetMesh()?.vertexCount > 0, 600), "the last enemy's laser is drawn");

        Assert.True(EngineLoop.RunUntil(() => ConfigIngame.levelEnded, 1200), "the level ends");
        Assert.False(Score.I.go_txtEvent.activeSelf);
        Assert.Equal(1f, esp.progress);
        Assert.Equal(0, ennemies.count);
        EngineLoop.Step();
        // The good-job animation is checked one Step after levelEnded turns true.
        Assert.True(menu.pre_goodJob.alreadyPlayedAnim);
        Assert.True(Player.invulnerable);
    }

    [Fact]
    public void ShipFiresItsWeaponSequenceOnTheTicksIntoThePlayerPool()
    {
        var menu = Open();
        var one = Shot(BulletWeaponScriptable.Kind.Player, 1, PapierAMusique.TimeUnit.Croche, 0.01f);
        var two = Shot(BulletWeaponScriptable.Kind.Player, 2, PapierAMusique.TimeUnit.Noire, 0.01f);
        // Replaces tier 0 of the ship's current weapon with the test sequence; both shots have
        // speed 0.01, so no bullet leaves the pool during the 60 frames and its count only grows.
        GameLib.I.l_weapons[Player.Current.currentWeaponID].tiers[0] = new Player.BulletShotData { seqs = Weapon((one, 2), (two, 1)) };
        var pool = Pool(ConfigIngame.I.playersBulletMover[0]);
        var shots = new List<(int tick, int count)>();
        int ticks = 0, last = 0;
        // On each tick where the pool count changed, records the tick number and how many bullets
        // were added since the last tick.
        Player.Current.papierAMusique.tickCallbacks += t => { ticks++; if (pool.count != last) shots.Add((ticks, pool.count - last)); last = pool.count; };
        Hold(menu);
        EngineLoop.Run(60);

        Assert.True(shots.Count >= 5);
        for (int i = 0; i < 5; i++)
        {
            Assert.Equal(i % 3 == 2 ? 2 : 1, shots[i].count);
            // The gap before a shot is the deltaTime of the shot before it: after each Croche shot
            // of `one` it is 6 ticks, after the Noire shot of `two` 12 ticks, so shots 0 to 4 come
            // as 1, 1, 2, 1, 1 bullets with gaps 6, 6, 12, 6.
            if (i > 0) Assert.Equal(i % 3 == 0 ? 12 : 6, shots[i].tick - shots[i - 1].tick);
        }
        Vector2 ship = Player.Current.center01;
        Assert.Equal(ship.x, pool.bullets[0].center.x, 2);
        Assert.True(ConfigIngame.I.playersBulletMover[0].directions[0].y > 0, "shots go up");
    }

    [Fact]
    public void KillsAddScoreWithTheComboMultiplierWhichDecays()
    {
        var menu = Open();
        Hold(menu);
        var mover = menu.ennemySP.ennemysMover;
        Assert.True(EngineLoop.RunUntil(() => mover.bullets.count == firstWave.Length, 60));
        var multiplicator = Score.I.txt_multiplicator;
        for (int i = 0; i < firstWave.Length; i++)
            Assert.Equal(BulletMoverInfo.HitStatus.KeepDead, mover.HasBeenHit(i, 1e6f));
        // Three kills in a row score 10 + 10 + 20 = 40 with the combo shown at 3; once it decays
        // to 1, the next kill adds only 10.
        Assert.Equal(10 + 10 + 20, Score.score);
        Assert.Equal(3, multiplicator.Number);
        Assert.Equal(40, Score.I.txt_score.Number);

        Assert.True(EngineLoop.RunUntil(() => multiplicator.Number == 1, 300), "the combo decays");
        Assert.True(EngineLoop.RunUntil(() => mover.bullets.count == 1, 300), "the next wave");
        mover.HasBeenHit(0, 1e6f);
        Assert.Equal(40 + 10, Score.score);
    }

    [Fact]
    public void PauseStopsTheClockAndResumeGoesThroughHoldToPlay()
    {
        var menu = Open();
        Hold(menu);
        var clock = PapierAMusique.I(PapierAMusique.Mode.Freezable);
        Tap(menu.UIPause.GetComponent<AdvancedButton>());
        Assert.True(menu.pause.activeSelf);
        Assert.False(menu.pan_game.activeSelf);
        float stopped = clock.time;
        EngineLoop.Run(30);
        Assert.Equal(stopped, clock.time);

        Tap(menu.pauseResumeClassic.GetComponent<AdvancedButton>());
        Assert.False(menu.pause.activeSelf);
        Assert.True(menu.pan_startPlaying.activeSelf);
        // Resume does not start the game; the hold-to-play panel is shown and the clock stays
        // paused and slowed below 0.1 for 120 frames.
        Assert.False(menu.timerBeforeStart.canPlay);
        EngineLoop.Run(120);
        Assert.True(clock.paused);
        Assert.True(clock.timeScale < 0.1f);

        // the finger lifted before the countdown ends: no game
        menu.timerBeforeStart.OnPointerDown(new PointerEventData());
        EngineLoop.Run(10);
        // Ten frames after the pointer goes down the ship's clock already runs, but lifting it
        // before the countdown ends pauses it again and shows the finger animation.
        Assert.False(Player.Current.papierAMusique.paused);
        menu.timerBeforeStart.OnPointerUp(new PointerEventData());
        EngineLoop.Run(60);
        Assert.False(menu.timerBeforeStart.canPlay);
        Assert.True(Player.Current.papierAMusique.paused);
        Assert.True(menu.timerBeforeStart.pan_fingerAnim.activeSelf);
        Hold(menu);
        EngineLoop.Run(120);
        Assert.False(clock.paused);
        Assert.Equal(1f, clock.timeScale, 2);
    }

    [Fact]
    public void RetryRestartsTheLevelAndQuitGoesToTheLevelSelector()
    {
        var menu = Open();
        Hold(menu);
        Assert.True(EngineLoop.RunUntil(() => menu.ennemySP.ennemysMover.bullets.count > 0, 60));
        Tap(menu.UIPause.GetComponent<AdvancedButton>());
        Tap(menu.pauseRetryClassic.GetComponent<AdvancedButton>());
        Assert.Equal(LoadingScreen.LoadingTo.InGame, LoadingScreen.loadingTo);
        // Retry goes through the loading screen toward InGame; the menu of the reloaded scene
        // starts with no enemies, zero progress, zero score and canPlay false.
        menu = Loaded();
        Assert.Equal(0, menu.ennemySP.ennemysMover.bullets.count);
        Assert.Equal(0f, menu.ennemySP.progress);
        Assert.Equal(0, Score.score);
        Assert.False(menu.timerBeforeStart.canPlay);

        Tap(menu.UIPause.GetComponent<AdvancedButton>());
        // The stub's Transform.Find matches only direct children by name, so the button must be a
        // child named Quit directly under the pause object.
        Tap(menu.pause.transform.Find("Quit").GetComponent<AdvancedButton>());
        Assert.Equal("Loading", SceneManager.GetActiveScene().name);
        Assert.Equal(LoadingScreen.LoadingTo.LevelSelector, LoadingScreen.loadingTo);
    }
}
