/*
 * Loads a level's wave data, builds one progress tracker per wave sequence, and on each
 * music-sheet tick advances every tracker. Each tracker spawns enemies, bullet patterns, messages
 * and rescue targets into the shared bullet systems. LoadLevel(int, ...) chooses a source by mode.
 * Normal, Sos and Daily decode bytes and then call LoadLevel(ILevel, ...), which marks the enemy
 * types in use, preloads them, initialises the handled bullet systems, ends the loading screen and
 * raises OnLevelLoaded. Infinite mode starts after a delay and builds its trackers from
 * InfiniteParams. OnTick is hooked up in OnEnable and removed in OnDisable, and the trackers keep
 * their wave index and wait counter between ticks so that one wave can be spread over several
 * ticks.
 */
using UnityEngine;
using WimpNet;
using System;
using System.Collections.Generic;

public class EnnemySp : MonoBehaviour
{
    public float delay;

    public BulletEnnemyMover ennemysMover;
    public BulletLife ennemys;
    public BulletKeeper keeper;
    public BonusSpawner BonusesSpawner;

    public BulletMoverParts ennemysMoverPart;
    public BulletLife ennemysPart;
    public BonusSpawner BonusesSpawnerPart;

    public BulletShooter bulletShooterPart;

	public BulletMoverDirection ennemysBullets;
    public BulletMoverRescue bulletRescue;

    bool _endingTimeSet = false;
    float _endingTime = 0;

    /// <summary>
    /// Set by the load paths and cleared in OnDestroy; LoadLevel(int, ...) sets it to null first,
    /// so it stays null until the asynchronous load finishes.
    /// </summary>
    public ILevel Level;

    /// <summary>
    /// Each entry is initialised by both load paths with the active-enemy mask, after ConfigIngame
    /// has preloaded.
    /// </summary>
    [SerializeField]
    [Header("Handled Bullets need to have \"autoInit=False\"")]
    private Bullets[] _handledEnnemies;

	void OnDestroy()
	{
        Level = null;
	}

    /// <summary>
    /// An index past the end logs an error and returns null. A negative index still reaches the
    /// list indexer, and a call made before any load finds levelProgresses still unset.
    /// </summary>
    public ILevelProgress GetLevelSeq(int index)
    {
        if (levelProgresses.Count <= index)
        {
            Debug.LogError("Level Seq of index " + index + " doesn't exist");
            return null;
        }

        return levelProgresses[index];
    }

    /// <summary>
    /// The empty default delegate lets the load paths raise the event when nothing is subscribed.
    /// </summary>
    public event Action OnLevelLoaded = delegate { };

    /// <summary>
    /// Spawning runs off the enemy mover's music-sheet tick rather than Update, and the Cloud
    /// singleton stays disabled for as long as this component is enabled.
    /// </summary>
    void OnEnable()
    {
        ennemysMover.bullets.papierAMusique.tickCallbacks += OnTick;
        Cloud.I.enabled = false;
    }
    /// <summary>
    /// Both checks use Unity's object truthiness, so a Cloud or music sheet that has already been
    /// destroyed during teardown is skipped.
    /// </summary>
    void OnDisable()
    {
        if (Cloud.I) Cloud.I.enabled = true;
        if(ennemysMover.bullets.papierAMusique)
            ennemysMover.bullets.papierAMusique.tickCallbacks -= OnTick;
    }

    /// <summary>
    /// Runs through Invoke by name. It builds an InfiniteLevel and gets its trackers from
    /// InfiniteParams.MakeProgress with 3. Unlike LoadLevel(ILevel, ...), it does not preload
    /// bulletRescue or the global weapon and does not set sosMaxScore. Loaded runs 0.01 s later,
    /// while OnLevelLoaded fires at once.
    /// </summary>
    public void LoadInfinite()
    {
        ResLoader.I.WithRes<TextAsset>("infinite", delegate (TextAsset ip_stream)
        {
            NetStream inp = new NetStream(ip_stream.bytes, 0, ip_stream.bytes.Length);
            InfiniteParams.GenParam param = InfiniteParams.unser(inp);

            int level = 0;

            Level = new InfiniteLevel();
            levelProgresses = InfiniteParams.MakeProgress(param, 3);

            isSos = false;

            ConfigIngame.I.OnLevelLoaded(level, Data.I.pref_lastDifficulty.val);
            ConfigIngame.I.preload();

            SoundLibrary.instance.Preload();
            foreach (var be in ConfigIngame.I.all_ennemys_config)
                be.bl.Preload();

            for (int i = 0; i < _handledEnnemies.Length; i++)
            {
                _handledEnnemies[i].InitBullets(param._activeEnnemies);
            }

            this.Invoke("Loaded", 0.01f);

            OnLevelLoaded();
        });
    }

    public void LoadLevel(ILevel level, SOSSequenceType type)
    {
        this.Level = level;

        // The level is converted item by item, so there is one LevelProgress per sequence;
        // levelProgresses holds the same objects typed as the base class.
        List<LevelProgress> levels = level.ConvertAll(x => new LevelProgress(x));
        levelProgresses = levels.ConvertAll<ILevelProgress>(x => x);

        // The mask has one slot per enemy type in GameLib, and each sequence's waves set the slots
        // they use before the handled bullet systems are initialised with it.
        bool[] _activeEnnemies = new bool[GameLib.I.count_ennemys];

        levels.ForEach(x => x.MarkActiveEnnemies(_activeEnnemies));
        levels.ForEach(x => x.Preload());

        if (type == SOSSequenceType.None)
            isSos = false;
        else
        {
            // The SOS maximum is the number of rescue-target waves across all sequences; for
            // example, sequences holding 3 and 2 rescue waves give sosMaxScore = 5.
            isSos = true;
            int max = 0;
            for (int i = 0; i < levels.Count; i++)
            {
                max += levels[i].CountTotalSos();
            }

            Score.I.sosMaxScore = max;
        }

        // ConfigIngame is told about the level before its preload and the enemy-config preloads
        // run, and the rescue bullets are initialised with a null mask.
        ConfigIngame.I.OnLevelLoaded(level, Data.I.pref_lastDifficulty.val);
        bulletRescue.Preload();
        bulletRescue.bullets.InitBullets(null);
        ConfigIngame.I.preload();

        SoundLibrary.instance.Preload();
        foreach (var be in ConfigIngame.I.all_ennemys_config)
            be.bl.Preload();


        for (int i = 0; i < _handledEnnemies.Length; i++)
        {
            _handledEnnemies[i].InitBullets(_activeEnnemies);
        }

        GlobalWeapons.I.current.Preload();

        // In this path the loading screen ends synchronously, before OnLevelLoaded is raised.
        Loaded();

        OnLevelLoaded();
    }
    

    /// <summary>
    /// Infinite mode ignores lvl and starts LoadInfinite by name after 0.3 s. Normal and Sos read
    /// levels_flat_res[lvl]. Daily takes one of the generated levels by pref_lastLevel modulo the
    /// list size; for example, 12 levels and a lastLevel of 27 pick index 3. Any other mode loads
    /// nothing.
    /// </summary>
    public void LoadLevel(int lvl, SOSSequenceType type, IngameMode mode)
    {
        this.Level = null;
        switch (mode)
        {
            case IngameMode.Infinite:
                {
                    this.Invoke("LoadInfinite", 0.3f);
                }
                break;
            case IngameMode.Normal:
            case IngameMode.Sos:
                ResLoader.I.WithRes<TextAsset>(GameLib.I.levels_flat_res[lvl].res, delegate (TextAsset level0)
                {
                    ILevel level = new EnnemyWaveMultiSeqFlat(new NetStream(level0.bytes, 0, level0.bytes.Length), type);

                    LoadLevel(level, type);
                });
                break;
            case IngameMode.Daily:
                ResLoader.I.WithRes<TextAsset>("generated_levels", delegate (TextAsset levels)
                {
                    var serialized = EnnemyWaveMultiSeqFlat.unserList(new NetStream(levels.bytes, 0, levels.bytes.Length));
                    ILevel level = serialized[Data.I.pref_lastLevel.val % serialized.Count];

                    this.LoadLevel(level, type);
                });


                break;
        }
    }

    /// <summary>
    /// Also called through Invoke by its name string in LoadInfinite, so renaming it breaks the
    /// infinite path.
    /// </summary>
    void Loaded()
    {
        if (LoadingScreen.I != null)
            LoadingScreen.I.OnLoadingEnd();
    }

    /// <summary>
    /// The slowest sequence sets the value: trackers at 0.5 and 0.8 give 0.5. With no trackers the
    /// result stays 1.
    /// </summary>
    public float progress
    {
        get
        {
            float prog = 1;
            for (int i = 0; i < levelProgresses.Count; i++)
                prog = Mathf.Min(prog, levelProgresses[i].progress);

            return prog;
        }
    }


    int nt;
    /// <summary>
    /// Once ended is true, each later tick only sets the static levelEnded flag; otherwise every
    /// tracker ticks in list order.
    /// </summary>
    void OnTick(float lastTick)
    {
        nt++;
        if( ended)
        {
            ConfigIngame.levelEnded = true;
            return;
        }

        foreach (var a in levelProgresses)
        {
            a.Tick(this);
        }
    }

    /// <summary>
    /// Any non-zero blockingEnd counter or any unfinished tracker keeps the level running. An empty
    /// tracker list with no blockers counts as ended.
    /// </summary>
    bool ended
    {
        get
        {
            foreach (var b in ConfigIngame.I.blockingEnd)
                if (b.count != 0)
                {
                    _endingTimeSet = false;
                    return false;
                }

            for (int i = 0; i < levelProgresses.Count; i++)
            {
                if (!levelProgresses[i].ended)
                {
                    _endingTimeSet = false;
                    return false;
                }
            }


            return true;
        }
    }

    public bool isSos = false;

    /// <summary>
    /// wave_i is the current wave in the sequence, wave_dec_indice is the next spawn offset within
    /// that wave, ntickToWait is the remaining tick delay, and Shot_since_last counts how many
    /// times the same wave object has repeated in a row.
    /// </summary>
    public abstract class ILevelProgress
    {
        /// <summary>
        /// Prints the tick check only when the tracker is not waiting.
        /// </summary>
        public void debug(int nt)
        {
            if (ntickToWait == 0)
                progressDEBUBG(nt);
        }

        protected int ntickToWait;

        protected int wave_i;
        protected int wave_dec_indice;
        protected int Shot_since_last;

        public abstract float progress { get; }
        public abstract void progressDEBUBG(int nt);

        public abstract bool ended { get; }
        public abstract void Tick(EnnemySp ennemySp);
        public abstract void nextWave(IEnnemyWaveRoot w);

        /// <summary>
        /// Dispatches on the wave's runtime type. Curve waves and bullet-like waves spawn at their
        /// offsets starting from wave_dec_indice. After each offset the wave's ntickToWait is
        /// loaded, so a non-zero value stops the loop at the next offset, while zero spawns all the
        /// remaining offsets in this call.
        /// </summary>
        public void HandleWave(IEnnemyWaveRoot tw, EnnemySp esp)
        {
            if (tw is IEnnemyWaveWithCurve)
            {
                var t = tw as IEnnemyWaveWithCurve;

                // Waves without an enemy skip the scream and the music. BossDesert also inverts
                // the background speed, except in Infinite mode.
                if (t.ennemy != null)
                {
                    SoundLibrary.instance.PlayScream(t.ennemy.ennemyType);

                    switch (t.ennemy.ennemyType)
                    {
                        case EnnemyParam.EnnemyType.BossInsectoid:
                        case EnnemyParam.EnnemyType.BossAsteroid:
                        case EnnemyParam.EnnemyType.BossLaser:
                        case EnnemyParam.EnnemyType.BossNebulleuse:
                        case EnnemyParam.EnnemyType.BossGod:
                        case EnnemyParam.EnnemyType.BossJungle1:
                        case EnnemyParam.EnnemyType.BossJungle2:
                        case EnnemyParam.EnnemyType.BossFire:
                            SoundLibrary.instance.PlayBossMusic();
                            break;
                        case EnnemyParam.EnnemyType.BossDesert:
                            SoundLibrary.instance.PlayBossMusic();
                            if (Data.I.pref_lastMode.val != IngameMode.Infinite)
                            {
                                ConfigIngame.I.InvertBgSpeed();
                            }
                            break;
                    }
                }

                for (int i = wave_dec_indice; i < t.dec.Length; i++)
                {
                    if (ntickToWait > 0)
                        break;

                    // Each offset spawns nPerCircle copies, and each copy gets its fraction of the
                    // circle; for example, nPerCircle 4 gives 0, 0.25, 0.5 and 0.75.
                    for (int j = 0; j < t.nPerCircle; j++)
                    {
                        if(t.phasesLength == 0)
                        {
                            Debug.LogError("0 phases for " + t.ennemy);
                        }

                        Vector2 startPos = t.GetPhase(0).curve[0] + t.dec[i];

                        // The id returned by the mover is the key that the life, keeper and bonus
                        // systems share for this enemy. Shooting is allowed only when ShotAllowed
                        // passes for this offset and a random roll exceeds percentSilent.
                        int id = esp.ennemysMover.AddBullet(t.ennemy.sprite, startPos, 0f, t, EnnemyWave.ShotAllowed(t, i) && ConfigIngame.I.Random () > t.percentSilent, t.dec[i], (float)j / t.nPerCircle, Shot_since_last, t.GetPhase(0).munitions, j * (i + 1), i);
										esp.ennemys.AddBullet(id, t.ennemy);
                        esp.keeper.AddBullet(id, t.ennemy);

                        if( t.ennemy.count_killed)
                            PlayerStats.stats.countEnnemySpawned++;

                        esp.BonusesSpawner.AddBullet(id, t);

                        // Each enabled sub-part gets its own id attached to the parent id, with
                        // its own life, bonus entry and a shooter armed with a weapon picked for
                        // that part.
                        for (int k = 0; k < t.ennemy.partLength; k++)
                        {
                            ISubPart s = t.ennemy.part(k);

                            if (!s.enabled)
                                continue;

                            if (s.p.count_killed)
                                PlayerStats.stats.countEnnemySpawned++;

                            int id2 = esp.ennemysMoverPart.AddBullet(s.p.sprite, id, s.rayon, s.angular, s.immortel, s.nextPhaseOnDestroy);

                            esp.ennemysPart.AddBullet(id2, s.p);
                            esp.BonusesSpawnerPart.AddBullet(id2, t);


                            esp.bulletShooterPart.Add(id2, ConfigIngame.I.PickWeapons<IWeapon>(s.p), s.munitions, s.waitShot, s.shotDirectionPlayer, s.angularShotDec, s.silent);
                        }
                    }

                    ntickToWait = tw.ntickToWait;
                }
            }
            else if (tw is IEnnemyWaveLikeBullet)
            {
                var w = tw as IEnnemyWaveLikeBullet;

                for (int i = wave_dec_indice; i < w.dec.Length; i++)
                {
                    if (ntickToWait > 0)
                        break;

                    // Spawns a circle of enemy bullets at origin plus this offset, and the
                    // returned bullet count is added to the spawn stats when the enemy type is
                    // counted.
                    int count = Player.BulletShotData0<BulletWeaponMultiSeq>.CircleShoot(w.bulletShape, ConfigIngame.I.ennemyBulletSpawnConfig[w.indice_spawn],
                        0, w.origin + w.dec[i], w.angular, 0, w.ennemy, w, null);

                    ntickToWait = tw.ntickToWait;

                    if( w.ennemy.count_killed)
                        PlayerStats.stats.countEnnemySpawned += count;
                }
            }
            else if(tw is IMessageLevel)
            {
                // Messages and rescue targets leave ntickToWait at 0, so the end-of-wave branch
                // below advances to the next wave in the same call.
                var t = tw as IMessageLevel;
                Score.I.Message(t);

                if( t.playSound )
                {
                    if (t.isWarningBoss)
                        SoundLibrary.instance.PlayWarningBoss(t.sound);
                    else
                        SoundEventManager.I.PlayLocked(t.sound);
                }
            }
            else if( tw is IRescueTarget)
            {
                var t = tw as IRescueTarget;

                esp.bulletRescue.Add(t);

            }
            else
            {
                Debug.Log("tw.type =" + tw.GetType());
            }

            // Zero means the offsets are finished, so the tracker moves to the next wave.
            // Otherwise it resumes at the next offset once the wait ends. Trace with 3 offsets and
            // a wait of 2: offset 0 spawns and the index becomes 1; after 2 ticks offset 1 spawns,
            // and so on. After offset 2 the index becomes 3, and once the last wait is over the
            // loop has nothing left to spawn and the wave advances.
            if (ntickToWait == 0)
            {
                wave_dec_indice = 0;
                wave_i++;

                nextWave(tw);
            }
            else
            {
                wave_dec_indice++;
            }
        }
    
    }

    public class LevelProgress : ILevelProgress
    {
		private ISequence<IEnnemyWaveRoot> sequence;

		public LevelProgress( ISequence<IEnnemyWaveRoot> sequence)
		{
			this.sequence = sequence;
		}
		
		public void MarkActiveEnnemies(bool[] buffer)
		{
			for(int i = 0; i < sequence.ItemsLength; i++)
			{
				IEnnemyWaveRoot w = sequence.getItem(i);
				w.MarkActiveEnnemies (buffer);
			}
		}

        public int CountTotalSos()
        {
            int n = 0;

            for (int i = 0; i < sequence.ItemsLength; i++)
            {
                IEnnemyWaveRoot w = sequence.getItem(i);
                if (w is IRescueTarget)
                    n++;
            }

            return n;
        }

		public void Preload()
		{
			for(int i = 0; i < sequence.ItemsLength; i++)
			{
                IEnnemyWaveRoot w = sequence.getItem(i);
				w.Preload ();
			}
		}

        /// <summary>
        /// Null once the sequence is finished, and Tick then does nothing.
        /// </summary>
        public IEnnemyWaveRoot wave
        {
            get
            {
                return wave_i < sequence.count ? sequence[wave_i] : null;
            }
        }

        public override bool ended
        {
            get
            {
                return wave_i >= sequence.count;
            }
        }

        /// <summary>
        /// Fraction of waves started; for example, wave_i 3 of 12 gives 0.25.
        /// </summary>
        public override float progress
        {
            get
            {
                return (float)wave_i / sequence.count;
            }
        }

        /// <summary>
        /// Sums the durations of the finished waves to get the expected tick window for the current
        /// wave, and logs an error when nt falls outside it. Indexing the current wave needs wave_i
        /// to be below the count.
        /// </summary>
        public override void progressDEBUBG(int nt)
        {
            int all = 0;
            for (int i = 0; i < wave_i; i++)
                all += sequence[i].duration;

            int all2 = all + sequence[wave_i].duration;
            if (nt > all2 || nt < all)
                Debug.LogError("progress : " + nt + " € [" + all + "; " + all2 + "]");
            else
                Debug.Log("progress : " + nt + " € [" + all + "; " + all2 + "]");
        }

        /// <summary>
        /// Called after wave_i has been incremented, so wave is already the next wave. If that is
        /// the same object as the wave just handled, Shot_since_last increases, otherwise it resets
        /// to 0. The wave just handled then sets the wait that follows it.
        /// </summary>
        public override void nextWave(IEnnemyWaveRoot w)
        {
            if (w != wave)
                this.Shot_since_last = 0;
            else
                this.Shot_since_last++;

            ntickToWait = w != null ? w.ntickToWaitAfter : 0;
        }
        
        
        /// <summary>
        /// Waiting comes first: with ntickToWait 2, two ticks only decrement the counter and the
        /// third tick handles the wave.
        /// </summary>
        public override void Tick(EnnemySp esp)
        {
            if (ntickToWait >= 1)
            {
                ntickToWait--;
                return;
            }

            IEnnemyWaveRoot tw = wave;
            if (tw == null)
                return;

            HandleWave(tw, esp);
        }
    }

    /// <summary>
    /// Filled by the load paths; progress, ended and OnTick iterate it without checking for null.
    /// </summary>
    List<ILevelProgress> levelProgresses;

}
