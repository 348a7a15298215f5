/*
 * Tracks health and death behaviour for each slot of the shared Bullets collection b, using
 * parallel arrays of 2048 entries indexed by the same slot number as b.bullets. AddBullet(int,
 * IEnnemyParam) fills a slot from an enemy definition, and OnErase copies slot j into slot i
 * whenever b raises its OnErase event. HasBeenHit is the damage entry point. Once life reaches
 * zero or below, it records kill statistics, plays an explosion chosen by enemy type, can cut the
 * sprite into debris, and fires the enemy's ShootOnDestroy weapon, which may spawn sub-enemies.
 * TickParticle and Preload handle per-tick particles and up-front particle setup for the same
 * slots.
 */
using UnityEngine;

[DefaultExecutionOrder(-900)]
public class BulletLife : BulletMoverInfo
{
	public Bullets b;
	/// <summary>
	/// A nonzero value is the cut count passed to vaisseauxExplosions.Explosion on death; zero
	/// skips the debris effect.
	/// </summary>
	[System.NonSerialized] public int[] explosionDecoupe;
	[System.NonSerialized]
	public float[] life;
	[System.NonSerialized]
	public float[] startlife;
	[System.NonSerialized]
	public float[] lastHit;
	[System.NonSerialized]
	public float[] lastHitParticle;
	/// <summary>
	/// Any nonzero value makes HasBeenHit cancel the hit with no damage; AddBullet resets it to 0.
	/// </summary>
	[System.NonSerialized]
	public int[] immortel;
	[System.NonSerialized] public RefAudioClip[] explosionAudio;
	/// <summary>
	/// Index into ConfigIngame.I.ennemyBulletSpawnConfig, used only when the death weapon spawns
	/// sub-enemies.
	/// </summary>
	[System.NonSerialized]
	public int[] targetIndex;
	[System.NonSerialized]
	IBulletWeaponScriptable[] weapons;
	[System.NonSerialized]
	IEnnemyParam[] sub_ennemy;
	[System.NonSerialized]
	EnnemyParam.EnnemyType[] ennemiesType;
	[System.NonSerialized] IEnnemyWave[] sub_ennemy_wave;
	/// <summary>
	/// Decides whether a death in this slot also goes through PlayerStats.Kill.
	/// </summary>
	[System.NonSerialized] bool[] count_killed;

	/// <summary>
	/// Gates every PlayerStats update; with false, deaths still explode and fire their weapon but
	/// are never counted.
	/// </summary>
	public bool is_ennemy = true;
	public EmitParticles baseExplosions;
	public EmitParticles insectExplosion;
	public EmitParticles vaisseauxExplosions;
	public EmitParticles desertExplosion;

	/// <summary>
	/// Weapon-fired bullets get no health data here; only the IEnnemyParam overload fills a slot.
	/// </summary>
	public override int AddBullet (int indice, IBulletWeaponScriptable weapon, int bonusLevel)
	{
		return indice;
	}

	public void AddBullet (int indice, IEnnemyParam ennemy)
	{
		// Base life is scaled by the level bonus, e.g. life 100 with level_bonus 1.5 gives 150,
		// stored as both current and starting life.
		float life0 = ennemy.life * ConfigIngame.level_bonus;
		life[indice] = life0;
		startlife[indice] = life0;
		// Both hit timestamps start at -100 instead of zero, so a fresh slot does not read as hit
		// at time zero.
		lastHitParticle[indice] = -100;
		lastHit[indice] = -100;
		explosionDecoupe [indice] = ennemy.explosionDecoupe;
		explosionAudio[indice] = ennemy.explosionAudio;
		weapons[indice] = ennemy.ShootOnDestroy;
		targetIndex[indice] = ennemy.ShootOnDestroy_indexBullet;
		// An enemy without a sub-wave stores null here, which later makes HasBeenHit fire the
		// weapon with its own bulletsIndex.
		sub_ennemy[indice] = ennemy.sub_ennemy != null ? ennemy.sub_ennemy.ennemy : null ;
		ennemiesType[indice] = ennemy.ennemyType;
		immortel [indice] = 0;
		sub_ennemy_wave [indice] = ennemy.sub_ennemy;
		count_killed [indice] = ennemy.count_killed;
	}

	protected void Awake ()
	{
		// Fixed capacity: a slot index of 2048 or more from b would throw
		// IndexOutOfRangeException.
		life = new float[2048];
		startlife = new float[2048];
		lastHitParticle = new float[2048];
		lastHit = new float[2048];
		explosionAudio = new RefAudioClip[2048];
		sub_ennemy = new IEnnemyParam[2048];
		ennemiesType = new EnnemyParam.EnnemyType[2048];
		explosionDecoupe = new int[2048];
		weapons = new IBulletWeaponScriptable[2048];
		targetIndex = new int[2048];
		immortel = new int[2048];
		sub_ennemy_wave = new IEnnemyWave[2048];
		count_killed = new bool[2048];
		// Keeps every array in step with b whenever it reports a slot move.
		b.OnErase += OnErase ;
	}

	protected void OnErase (int i, int j)
	{
		life[i] = life [j];
		startlife[i] = startlife [j];
		lastHit[i] = lastHit [j];
		explosionAudio[i] = explosionAudio [j];
		weapons[i] = weapons [j];
		targetIndex[i] = targetIndex[j];
		sub_ennemy[i] = sub_ennemy [j];
		ennemiesType[i] = ennemiesType[j];
		immortel[i] = immortel[j];
		sub_ennemy_wave[i] = sub_ennemy_wave [j];
		lastHitParticle [i] = lastHitParticle [j];
		explosionDecoupe [i] = explosionDecoupe [j];
		count_killed [i] = count_killed [j];
	}

	public void HasBeenHitImpact (int i)
	{
		// Stamps the current music-clock time; this is separate from lastHit, which HasBeenHit
		// sets.
		lastHitParticle[i] = b.papierAMusique.time ;
	}

	public void Preload ()
	{
		// All four emitters are preloaded with the same particle config that ScaledEmit later uses
		// in HasBeenHit.
		baseExplosions.Preload (ConfigIngame.I.particules_ennemiesExplosion);
		insectExplosion.Preload (ConfigIngame.I.particules_ennemiesExplosion);
		vaisseauxExplosions.Preload (ConfigIngame.I.particules_ennemiesExplosion);
		desertExplosion.Preload (ConfigIngame.I.particules_ennemiesExplosion);
	}

	void HandleRage (int index, float damage)
	{
		// Damage is truncated to int. On an overkill, the negative remaining life is added so only
		// the health actually removed counts. Example: life 30 and damage 50 leave life at -20, so
		// dmg = 50 - 20 = 30.
		int dmg = (int)damage;
		if (life[index] < 0) {
			dmg += (int) life [index];
		}
		if (RageMode.instance != null) {
			RageMode.instance.AddDamage (dmg);
		}
	}

	public void TickParticle(int i)
	{
		// Dead slots emit nothing.
		if (life[i] <= 0) {
			return;
		}
		switch(ennemiesType[i]) {
		case EnnemyParam.EnnemyType.BossDesert:
			if (Data.I.pref_lastMode.val != IngameMode.Infinite) { // ! impossible on le désert en infini
				BossParticles.I.OnTick ("WormSmokes", b.bullets [i].center, b.bullets [i].size);
			}
			break;
		}
	}

	public override HitStatus HasBeenHit (int i, float damage, HitStatus status)
	{
		// Immortal slots reject the hit before any state changes, so life, rage and lastHit stay
		// untouched.
		if (immortel[i] != 0) {
			return HitStatus.Canceled ;
		}

		life[i] -= damage;
		// Must follow the subtraction, because HandleRage reads the already reduced life to trim
		// overkill.
		HandleRage (i, damage);
		lastHit[i] = b.papierAMusique.time ;
		if (life[i] <= 0) {
			// A slot whose BulletData is already null counts as a second destruction; it logs and
			// cancels instead of running the death effects again.
			if (b.bullets[i] == null) {
				Debug.LogError ("[" + name + "] essaye de détruire 2 fois la même bullet ?");
				return HitStatus.Canceled ;
			}
			if (is_ennemy) {
				PlayerStats stats = PlayerStats.stats;
				if (stats != null) {
					stats.Count (this, i);
					// Count runs on every enemy death, but Kill runs only for slots flagged
					// count_killed.
					if (count_killed [i]) {
						stats.Kill (b.bullets [i]);
					}
				}
			}

			Vector2 center = b.bullets[i].center ;
			Particule particules_ennemiesExplosion = ConfigIngame.I.particules_ennemiesExplosion ;
			float spriteSize = b.bullets[i].size ;

			// God and Base share one effect, Desert reuses the insectoid sound, boss types go
			// through OnBossExplosion with a particle name and a sound name, None plays nothing,
			// and any other type plays its own explosionAudio.
			switch(ennemiesType[i])
			{
			case EnnemyParam.EnnemyType.God:
			case EnnemyParam.EnnemyType.Base:
				baseExplosions.ScaledEmit (particules_ennemiesExplosion, center, 1f ,spriteSize*10, null, 0);
				SoundLibrary.instance.PlayLocked(ESoundName.DefaultExplosion);
				break;
			case EnnemyParam.EnnemyType.Insectoid:
				insectExplosion.ScaledEmit (particules_ennemiesExplosion, center, 1f ,spriteSize*13, null, 0);
				SoundLibrary.instance.PlayLocked(ESoundName.InsectoidExplosion);
				break;
			case EnnemyParam.EnnemyType.Desert:
				desertExplosion.ScaledEmit (particules_ennemiesExplosion, center, 1f ,spriteSize*13, null, 0);
				SoundLibrary.instance.PlayLocked(ESoundName.InsectoidExplosion);
				break;
			case EnnemyParam.EnnemyType.BossInsectoid:
				OnBossExplosion (center, spriteSize, "BossInsectoid", "BossExplosionInsect") ;
				break;
			case EnnemyParam.EnnemyType.BossAsteroid:
				OnBossExplosion (center, spriteSize, "BossAsteroid", "BossExplosionNormal") ;
				break;
			case EnnemyParam.EnnemyType.BossLaser:
				OnBossExplosion (center, spriteSize, "BossLaser", "BossExplosionNormal") ;
				break;
			case EnnemyParam.EnnemyType.BossNebulleuse:
				OnBossExplosion (center, spriteSize, "BossLaser", "BossExplosionNormal") ;
				break;
			case EnnemyParam.EnnemyType.BossGod:
				OnBossExplosion (center, spriteSize, "BossLaser", "BossExplosionNormal") ;
				break;
			case EnnemyParam.EnnemyType.BossJungle1:
				// Jungle boss 1 passes false so the in-game music keeps playing.
				OnBossExplosion (center, spriteSize, "BossZozio", "BossExplosionInsect", false) ;
				break;
			case EnnemyParam.EnnemyType.BossJungle2:
				OnBossExplosion (center, spriteSize, "BossInsectoid", "BossExplosionInsect") ;
				break;
			case EnnemyParam.EnnemyType.BossDesert:
				OnBossExplosion (center, spriteSize, "BossInsectoid", "BossExplosionInsect") ;
				if (Data.I.pref_lastMode.val != IngameMode.Infinite) {
					ConfigIngame.I.InvertBgSpeed () ; // ! impossible on le désert en infini
				}
				break;
			case EnnemyParam.EnnemyType.BossFire:
				OnBossExplosion (center, spriteSize, "BossLaser", "BossExplosionNormal") ;
				break;
			case EnnemyParam.EnnemyType.None:
				break;
			default:
				SoundEventManager.I.Play(explosionAudio[i], 0f);
				break;
			}

			// Runs for every destroyed type, including None.
			SoundLibrary.instance.PlayScream(ennemiesType[i]);

			BulletSprite bsprite = b.s [b.bullets [i].sprite] ;
			// For debris, each decoration sprite is cut first and the main sprite last, all with
			// the slot's cut count.
			if (explosionDecoupe[i] != 0) {
				for (int j = 0; j < bsprite.decorations.Count; j++) {
					if (bsprite.decorations [j].decoSprite != null) {
						vaisseauxExplosions.Explosion (ConfigIngame.I.particules, 
							bsprite.decorations [j].decoSprite, 
							b.apt0[b.bullets[i].sprite],
							b.bullets [i].center,
							b.bullets [i].size,
							explosionDecoupe [i]);
					}
				}
				vaisseauxExplosions.Explosion (ConfigIngame.I.particules, 
					bsprite.s, 
					b.apt0[b.bullets[i].sprite],
					b.bullets [i].center,
					b.bullets [i].size,
					explosionDecoupe[i]);
			}

			if (weapons[i] != null) {
				// With a sub-enemy, the spawn config comes from targetIndex, and the spawned count
				// is added to countEnnemySpawned only if that sub-enemy is itself counted as a
				// kill.
				if(sub_ennemy [i] != null) { 
					int countShooted = Player.BulletShotData0<BulletWeaponMultiSeq>.CircleShoot(weapons[i], ConfigIngame.I.ennemyBulletSpawnConfig[targetIndex [i]], 
						0, b.bullets[i].center, b.bullets[i].angular, 0, sub_ennemy[i], sub_ennemy_wave [i], null);
					if (is_ennemy && sub_ennemy [i].count_killed && PlayerStats.stats != null) {
						PlayerStats.stats.countEnnemySpawned += countShooted;
					}
				}
				else {
					// Without a sub-enemy, the weapon fires plain bullets using its own
					// bulletsIndex.
					Player.BulletShotData0<BulletWeaponMultiSeq>.CircleShoot(weapons[i], ConfigIngame.I.ennemyBulletSpawnConfig[weapons[i].bulletsIndex], 
						0, b.bullets[i].center, b.bullets[i].angular, 0, null, null, null);
				}
			}

			// Destroyed replaces the incoming status; ScoreEvent awards score only on this value.
			return HitStatus.Destroyed ;
		}
		// A hit the target survives returns the incoming status unchanged.
		return status ;
	}

	void OnBossExplosion (Vector2 center, float spriteSize, string particuleName, string soundName, bool stopMusic = true)
	{
		// Particle scale is half the sprite size, unlike the x10 and x13 multipliers used for
		// regular enemies.
		RandomParticle.instance.Play (particuleName, ConfigIngame.I.particules_ennemiesExplosion, center, spriteSize/2);
		SoundLibrary.instance.PlayInGameSound(soundName, 0, false);
		if (stopMusic) {
			SoundLibrary.instance.PauseInGameMusic ();
		}
		GlobalWeapons.I.ClearEverythings (0.5f);
	}
}
