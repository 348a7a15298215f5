/*
 * Checks that level data written from editor ScriptableObjects to a NetStream reads back into the
 * flat runtime types, and that the shipped level resources read into the expected waves. Write
 * first collects every scriptable the level reaches into per-type lists, then writes those lists
 * as tables in a fixed order, then the level's own fields. Objects in later tables and in the
 * level refer to earlier entries by their index in those lists. The round-trip test reads one byte
 * array twice with two sequence types, while the shipped-files test loads resources through
 * ResLoader and compares a one-line summary of each level.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using WimpNet;
using Xunit;

public class LevelDataTests : EngineTest
{
    /// <summary>
    /// xUnit creates a new instance of the class for each test, so this clip list is in the scene
    /// before every test runs.
    /// </summary>
    public LevelDataTests()
    {
        // sound references are written as indices into the scene's SoundEventManager clips (index 0 in the shipped files)
        new GameObject("Sounds").AddComponent<SoundEventManager>().clips = new List<AudioClipConfig> { new AudioClipConfig { username = "sfx/ingame/explosion" } };
    }

    /// <summary>
    /// Creates an instance, lets the lambda set its fields and returns it, so nested assets can be
    /// built inside one expression.
    /// </summary>
    static T SO<T>(Action<T> set) where T : ScriptableObject { var o = ScriptableObject.CreateInstance<T>(); set(o); return o; }

    // The level head as InfiniteParams.GenParam.ToStream writes it, then the level body as EnnemyWaveMultiSeqFlat reads it.
    static NetStream Write(EnnemyWaveMultiSeq l, List<EnnemyWaveRoot> waves)
    {
        // Collect fills these lists, and an object's position in its list is the index the stream
        // uses to refer to it.
        var dc = new List<DirectionCurve>(); var wc = new List<WaveCurve>(); var ac = new List<AnimationCurve>(); var bonus = new List<BonusItem>();
        var shots = new List<BulletWeaponScriptableROOT>(); var mseq = new List<BulletWeaponMultiSeq>(); var ennemis = new List<EnnemyParam>();
        // The level's own bonuses go into the bonus list before any wave adds to it.
        SerialisationTools.CollectScriptables(l.bonusses, bonus);
        // The whole waves list is passed along with each wave's Collect call.
        for (int i = 0; i < waves.Count; i++) waves[i].Collect(mseq, dc, wc, ac, bonus, shots, ennemis, waves);
        var st = new NetStream();
        // The reader expects the tables in this order, so it must not change. The later writers
        // receive the earlier lists to turn references into indices.
        st.WriteTab<DirectionCurve>((s, b) => b.Write(s), dc);
        st.WriteTab<WaveCurve>((s, b) => b.Write(s), wc);
        st.WriteTab<AnimationCurve>(SerialisationTools.WriteAnimationCurve, ac);
        st.WriteTab<BonusItem>((s, b) => b.Write(s), bonus);
        st.WriteTab<BulletWeaponMultiSeq>((s, w) => SerialisationTools.WriteWeapon(shots, s, w), mseq);
        st.WriteTab<BulletWeaponScriptableROOT>((s, w) => w.Write(s, mseq, dc, wc, ac, ennemis, bonus, shots), shots);
        st.WriteTab<EnnemyParam>((s, e) => e.Write(s, mseq, ennemis, bonus, shots, waves), ennemis);
        st.WriteTab<EnnemyWaveRoot>((s, w) => w.Write(s, mseq, dc, wc, ac, ennemis, bonus, shots), waves);
        // After the tables comes the level head, which the flat reader checks at CountEnnemis,
        // CountLife and Numbers.
        st.WriteInt(l.countEnnemis); st.WriteInt(l.countLife);
        st.WriteShortsShortLength(l.numbers);
        st.WriteTabShortLength<BonusItem>((s, b) => SerialisationTools.WriteTab(s, bonus, b), l.bonusses);
        st.WriteShort((short)l.depth_difficulty);
        st.WriteShortsShortLength(l.nextLevels);
        // Each sequence item is written as its index in waves. The cast holds because every item
        // the test puts in a sequence is an EnnemyWaveRoot.
        SerialisationTools.WriteMSeq<ISequence<IEnnemyWaveRoot>, IEnnemyWaveRoot>(l, st, (s, w) => SerialisationTools.WriteTab(s, waves, (EnnemyWaveRoot)w));
        // One byte per sequence. As the asserts below show, the reader uses these bytes to choose
        // which sequences to keep.
        st.WriteTabShortLength<SOSSequenceType>((s, t) => s.WriteByte((byte)t), l.Types);
        return st;
    }

    [Fact]
    public void EditorLevelWrittenToANetStreamReadsBackAsItsFlatTwinsWithTheSameValues()
    {
        var shot = SO<BulletWeaponScriptable>(s => { s.n = 3; s.damage = 2; s.angular = 1.5f; s.speedBullet = 0.5f; s.deltaTime = PapierAMusique.TimeUnit.Croche; });
        var laser = SO<LaserScriptable>(s => { s.nHit = 4; s.angulars = new[] { 0.5f, 1f }; });
        // One weapon sequence holds the shot and then the laser, with lengths 2 and 1, as checked
        // through weapon[0].
        var gun = SO<BulletWeaponMultiSeq>(w => w.sequences = new[] { SO<BulletWeaponSeqScriptable>(q => { q.items = new BulletWeaponScriptableROOT[] { shot, laser }; q.Length = new[] { 2, 1 }; }) });
        var curve = SO<WaveCurve>(c => c.parts = new[] { new WaveCurve.WaveCurvePart { curve = new[] { new Vector2(0, 1.2f), new Vector2(0.1f, 0.6f), new Vector2(0, 0) }, cycleTo = -1 } });
        var ennemy = SO<EnnemyParam>(e => { e.sprite = 1; e.life = 5; e.Weapons = gun; e.explosionAudio.username = "sfx/ingame/explosion"; });
        var bonus = SO<BonusItem>(b => { b.type = BonusItem.BonusType.shield; b.sprite = 2; b.param_i = 3; b.param_f = 0.5f; b.aimant = true; });
        // The two dec offsets give the two spawns that howManySpawn reads back.
        var wave = SO<EnnemyWaveWithCurve>(w => { w.ennemy = ennemy; w.dec = new[] { new Vector2(0.3f, 0), new Vector2(0.7f, 0) }; w.shotAllowedMask = new[] { 7, 7 }; w.bonusRand = new[] { 0.5f }; w.bonuses = new[] { bonus };
            w.phases = new[] { new EnnemyWaveWithCurve.Phase { curve = curve, speed = 1.5f, Weapons = gun, munitions = 2, WeaponsDifficulty = new BulletWeaponMultiSeq[0] },
                               new EnnemyWaveWithCurve.Phase { curve = curve, speed = 0.5f, maxLife = 4, timeTransition = 0.25f, WeaponsDifficulty = new BulletWeaponMultiSeq[0] } }; });
        var message = SO<MessageLevel>(m => m.Message = "Wave 1");
        var rescue = SO<RescueTarget>(r => { });
        var level = SO<EnnemyWaveMultiSeq>(l => { l.countEnnemis = 4; l.countLife = 20; l.numbers = new[] { 1 }; l.bonusses = new[] { bonus }; l.nextLevels = new int[0];
            l.sequences = new[] { SO<EnnemyWaveSeq>(q => { q.items = new EnnemyWaveRoot[] { message, wave }; q.Length = new[] { 1, 2 }; }),
                                  SO<EnnemyWaveSeq>(q => { q.items = new EnnemyWaveRoot[] { rescue }; q.Length = new[] { 1 }; }) };
            // _types is not public, so it is set by reflection. The second sequence is marked
            // Rescue.
            typeof(EnnemyWaveMultiSeq).GetField("_types", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(l, new[] { SOSSequenceType.None, SOSSequenceType.Rescue }); });
        // Passing message, wave and rescue in this order gives them wave indices 0, 1 and 2.
        byte[] bytes = Write(level, new List<EnnemyWaveRoot> { message, wave, rescue }).ToArray();

        var flat = new EnnemyWaveMultiSeqFlat(new NetStream(bytes, 0, bytes.Length), SOSSequenceType.None);
        Assert.Equal((4, 20, 1), (flat.CountEnnemis, flat.CountLife, flat.Numbers[0]));
        Assert.Single(flat.sequences);  // the Rescue sequence is left out of a normal level
        // The same bytes read for Rescue keep both sequences.
        Assert.Equal(2, new EnnemyWaveMultiSeqFlat(new NetStream(bytes, 0, bytes.Length), SOSSequenceType.Rescue).sequences.Length);
        var seq = flat.sequences[0];
        Assert.Equal(new[] { 1, 2 }, seq.Length);
        Assert.Equal("Wave 1", ((MessageLevelFlat)seq.getItem(0)).Message);
        var w0 = (EnnemyWaveWithCurveFlat)seq.getItem(1);
        // The expected duration comes from the editor wave itself, so the flat value must equal
        // whatever that object computes.
        Assert.Equal((2, wave.duration, 2), (w0.howManySpawn, w0.duration, w0.phasesLength));
        Assert.Equal(new[] { (1.5f, 2, 0, 0f), (0.5f, 0, 4, 0.25f) }, Array.ConvertAll(w0.phases, p => (p.speed, p.munitions, p.maxLife, p.timeTransition)));
        Assert.Equal(curve.parts[0].curve, w0.GetPhase(1).curve.parts[0].curve);
        Assert.Equal(new Vector2(0.1f, 0.6f), w0.GetPhase(0).curve[1]);
        Assert.Null(w0.GetPhase(1).Weapons);
        var b = w0.bonuses[0];
        Assert.Equal((BonusItem.BonusType.shield, 2, 3, 0.5f, true), (b.type, b.sprite, b.param_i, b.param_f, b.aimant));
        // The bonus table is read once, and the wave and the level share its entries as the same
        // instance.
        Assert.Same(b, flat.bonus(0));
        Assert.Equal((1, 5, "sfx/ingame/explosion"), (w0.ennemy.sprite, w0.ennemy.life, w0.ennemy.explosionAudio.username));
        var weapon = (WeaponFlat)w0.ennemy.Weapons;
        // The enemy and phase 0 both reference gun, so both resolve to one WeaponFlat.
        Assert.Same(weapon, w0.GetPhase(0).Weapons);
        Assert.Equal(new[] { 2, 1 }, weapon[0].Length);
        var fshot = (FlatBulletWeaponScriptable)weapon[0].getItem(0);
        // The shot never sets speedVariation, so the last value checks how its default reads back
        // at 0.5.
        Assert.Equal((3, 2, 1.5f, 0.5f, PapierAMusique.TimeUnit.Croche, 1f), (fshot.n, fshot.damage, fshot.angular, fshot.speedBullet, fshot.deltaTime, fshot.speedVariation.Evaluate(0.5f)));
        var flaser = (FlatLaserScriptable)weapon[0].getItem(1);
        Assert.Equal(4, flaser.nHit);
        Assert.Equal(new[] { 0.5f, 1f }, flaser.angulars);
    }

    /// <summary>
    /// WithRes hands the asset to a callback, and RunUntil steps the engine up to 10 times until it
    /// arrives. Otherwise the assert fails with the resource name.
    /// </summary>
    static NetStream Load(string res)
    {
        TextAsset asset = null;
        ResLoader.I.WithRes<TextAsset>(res, t => asset = t);  // as EnnemySp loads them
        Assert.True(EngineLoop.RunUntil(() => asset != null, 10), res + " not found");
        return new NetStream(asset.bytes, 0, asset.bytes.Length);
    }

    /// <summary>
    /// Turns each wave into lengthxspawnsesprite pphases, written without spaces. For example,
    /// 2x2e0p1 is length 2, two spawns, sprite 0 and one phase. Any other item is cast to a message
    /// and shown as its text.
    /// </summary>
    static string Waves(ILevel level)
    {
        var l = new List<string>();
        foreach (var s in ((EnnemyWaveMultiSeqFlat)level).sequences)
            for (int i = 0; i < s.ItemsLength; i++)
                l.Add(s.getItem(i) is EnnemyWaveWithCurveFlat w ? s.Length[i] + "x" + w.howManySpawn + "e" + w.ennemy.sprite + "p" + w.phasesLength : ((MessageLevelFlat)s.getItem(i)).Message);
        return string.Join(" ", l);
    }

    [Fact]
    public void ShippedLevelFilesReadIntoTheirLevelsWithTheirWaves()
    {
        // level1 is the only one using sprite 1, which fixes the active flags checked below.
        const string level0 = "Wave 1 2x2e0p1 1x3e0p1", level1 = "Wave 2 1x2e0p1 1x1e1p2 2x3e0p1";
        var l0 = new EnnemyWaveMultiSeqFlat(Load("levels/level_0_0"), SOSSequenceType.None);
        var l1 = new EnnemyWaveMultiSeqFlat(Load("levels/level_0_1"), SOSSequenceType.None);
        Assert.Equal((level0, 7, 21), (Waves(l0), l0.CountEnnemis, l0.CountLife));
        Assert.Equal((level1, 9, 30), (Waves(l1), l1.CountEnnemis, l1.CountLife));
        var active = new bool[4];  // as EnnemySp.LoadLevel marks the enemy sprites to load
        // Each sequence of level 1 becomes a LevelProgress, and each one marks the sprites of its
        // waves. This gives sprites 0 and 1 but not 2 or 3.
        l1.ConvertAll(s => new EnnemySp.LevelProgress(s)).ForEach(p => p.MarkActiveEnnemies(active));
        Assert.Equal(new[] { true, true, false, false }, active);

        // unserList reads a list of levels, and the generated file holds the same two levels in
        // the same order.
        var daily = EnnemyWaveMultiSeqFlat.unserList(Load("generated_levels"));
        Assert.Equal(new[] { level0, level1 }, daily.ConvertAll(Waves));

        var gp = InfiniteParams.unser(Load("infinite"));
        // Each node's sprite, boss flag and spawn count of its first wave, in node order.
        Assert.Equal(new[] { (0, false, 2), (1, false, 1), (2, true, 1), (3, true, 1) }, gp.nodes.ConvertAll(n => (n.ep.sprite, n.IsBoss, n.waves[0].item.howManySpawn)));
        Assert.Equal(2, gp.arrows.Count);
        // Every node's first wave must have a length entry, keyed by the wave object itself.
        Assert.All(gp.nodes, n => Assert.True(gp.wavesLength.ContainsKey(n.waves[0].item)));
        Assert.Equal(new[] { true, true, true, true }, gp._activeEnnemies);
        Assert.Equal((3, 2), (gp.WaveBonus.bonusesLength, gp.WaveBonusPetitPote.bonusesLength));

        // at a stage end the bonus wave drops copies of its bonuses, magnet included
        new GameObject("Data").AddComponent<Data>();
        new GameObject("Lifes").AddComponent<PlayerLifes>().lifes = new UnityEngine.UI.Image[0];
        UnityEngine.Random.seed = 1;  // first draw < 0.33: the lives branch, so GetBonusList needs no GlobalWeapons
        // The proxy of the first sequence of stage 3's progress.
        var proxy = (InfiniteParams.InfiniteProxy)InfiniteParams.MakeProgress(gp, 3)[0];
        var drops = proxy.GetBonusList(1);
        // With seed 1 the bonus wave drops five bonuses, and each one is checked for the magnet
        // flag.
        Assert.Equal(5, drops.Count);
        Assert.All(drops, d => Assert.True(d.aimant));
    }
}
