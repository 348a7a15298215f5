/*
 * Holds one editor-authored enemy definition as a Unity asset and exposes it to gameplay through
 * explicit IEnnemyParam and ArmedI<IWeapon> members, so shared code can also run on the
 * stream-read FlatEnnemyParam. Collect walks the enemy's weapons, sub-parts, sub-wave and
 * on-destroy weapon to fill shared lists. Write then emits the fields, replacing each referenced
 * object with its position in those lists, so Collect must have run over the whole graph first.
 * StaticPreload and StaticMarkActiveEnnemies are static so the flat form can reuse them, and both
 * recurse through parts, sub-wave and on-destroy weapon. SubPart writes a part and FlatPart reads
 * it back in the same order, sharing their fields through SubPart0<T>.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using WimpNet;


public class EnnemyParam : ScriptableObject, ArmedI<IWeapon>, IEnnemyParam, IMarkEnnemy
{
	/// <summary>
	/// Name of a scene GameObject that B searches for on every access; bulletSprite depends on it.
	/// </summary>
	public string bulletScriptName;
	
	public EnnemyType ennemyType;
	/// <summary>
	/// Index into B.s for the visual, and also the slot set in the buffer by
	/// StaticMarkActiveEnnemies, so it must be non-negative and below that buffer's length.
	/// </summary>
	public int sprite;
	public int life = 3;
	public int keepAlive;

	public BulletWeaponMultiSeq Weapons;
	/// <summary>
	/// One weapon per difficulty index; Error reports a conflict when this has entries and Weapons
	/// is also set, so an enemy is meant to use one scheme.
	/// </summary>
	public BulletWeaponMultiSeq[] WeaponsDifficulty;
	
	[UnityEngine.Header("est-ce qu'il compte pour la statistique 90% d'ennemis tués")]
	public bool count_killed = true;

	public RefAudioClip explosionAudio;
	/// <summary>
	/// Serialised as a single byte, so only 0–255 round-trips; 300 would be read back as 44.
	/// </summary>
	public int explosionDecoupe;

	public BulletWeaponScriptable ShootOnDestroy;
	public int ShootOnDestroy_indexBullet;

	public float ragIncrement = 0.04f;
	public int scoreIncrement = 10;

	public EnnemyWave sub_ennemy;
	
	[UnityEngine.Header("morceaux")]
	public SubPart[] parts;
	
	#region IEnnemyParam implementation
	IWeapon ArmedI<IWeapon>.Weapons {
		get {
			return Weapons;
		}
	}
	/// <summary>
	/// Returns null instead of throwing for a null array or an out-of-range index, e.g. d = 3 with
	/// three entries. EnnemyWave.Mark and Preload rely on this when they loop up to
	/// Data.nbDifficulties.
	/// </summary>
	IWeapon ArmedI<IWeapon>.WeaponsDifficulty(int d)
	{
		if (WeaponsDifficulty == null || d < 0 || d >= WeaponsDifficulty.Length)
			return null;
		else
			return WeaponsDifficulty[d];
	}
	bool IEnnemyParam.count_killed
	{
		get
		{
			return count_killed;
		}
	}
	EnnemyType IEnnemyParam.ennemyType
	{
		get
		{
			return ennemyType;
		}
	}
	int IEnnemyParam.sprite
	{
		get
		{
			return sprite;
		}
	}
	int IEnnemyParam.life
	{
		get
		{
			return life;
		}
	}
	float IEnnemyParam.ragIncrement
	{
		get
		{
			return ragIncrement;
		}
	}
	int IEnnemyParam.scoreIncrement
	{
		get
		{
			return scoreIncrement;
		}
	}
	int IEnnemyParam.keepAlive
	{
		get
		{
			return keepAlive;
		}
	}
	RefAudioClip IEnnemyParam.explosionAudio
	{
		get
		{
			return explosionAudio;
		}
	}
	int IEnnemyParam.explosionDecoupe
	{
		get
		{
			return explosionDecoupe;
		}
	}
	IBulletWeaponScriptable IEnnemyParam.ShootOnDestroy
	{
		get
		{
			return ShootOnDestroy;
		}
	}
	int IEnnemyParam.ShootOnDestroy_indexBullet
	{
		get
		{
			return ShootOnDestroy_indexBullet;
		}
	}
	IEnnemyWave IEnnemyParam.sub_ennemy
	{
		get
		{
			return sub_ennemy;
		}
	}
	#endregion
	
	/// <summary>
	/// Adds this enemy and everything it references to the shared lists, with Contains checks
	/// keeping duplicates out; Write later looks up positions in these same lists.
	/// </summary>
	public void Collect(List<BulletWeaponMultiSeq> allweaponsMSeq, List<DirectionCurve> all_dcurves, List<WaveCurve> all_curves, List<AnimationCurve> all_Animationcurves, List<BonusItem> allBonusses, List<BulletWeaponScriptableROOT> allWeapons, List<EnnemyParam> allEnnemis, List<EnnemyWaveRoot> allWaves)
	{
		SerialisationTools.CollectWeapon(Weapons, allweaponsMSeq, all_dcurves, all_curves, all_Animationcurves, allBonusses, allWeapons, allEnnemis, allWaves);
		if (WeaponsDifficulty != null)
			Array.ForEach(WeaponsDifficulty, delegate(BulletWeaponMultiSeq w) {
				SerialisationTools.CollectWeapon(w, allweaponsMSeq, all_dcurves, all_curves, all_Animationcurves, allBonusses, allWeapons, allEnnemis, allWaves);
			});

		// Added before its parts and sub-wave are visited, so a parent enemy not yet listed lands
		// ahead of the part enemies it references.
		if (!allEnnemis.Contains(this))
			allEnnemis.Add(this);

		if (parts == null)
			Debug.LogError(this.name + ".parts = null");
		foreach (SubPart p in parts)
			p.p.Collect(allweaponsMSeq, all_dcurves, all_curves, all_Animationcurves, allBonusses, allWeapons, allEnnemis, allWaves);
		
		if (sub_ennemy)
		{
			sub_ennemy.Collect(allweaponsMSeq, all_dcurves, all_curves, all_Animationcurves, allBonusses, allWeapons, allEnnemis, allWaves);

			// The sub-wave is appended only after its own contents have been collected.
			if (!allWaves.Contains(sub_ennemy))
				allWaves.Add(sub_ennemy);
		}
		if (ShootOnDestroy)
		{
			// Unlike the sub-wave, the on-destroy weapon is listed before its own contents are
			// collected.
			if (!allWeapons.Contains(ShootOnDestroy))
				allWeapons.Add(ShootOnDestroy);
			ShootOnDestroy.Collect(allweaponsMSeq, all_dcurves, all_curves, all_Animationcurves, allBonusses, allWeapons, allEnnemis, allWaves);
		}
	}
	/// <summary>
	/// The write order here must match the read order in the FlatEnnemyParam constructor field for
	/// field; adding or moving a value means changing both.
	/// </summary>
	public void Write(NetStream stream, List<BulletWeaponMultiSeq> allweaponsMSeq, List<EnnemyParam> all_ennemis, List<BonusItem> all_bonusses, List<BulletWeaponScriptableROOT> all_weapons, List<EnnemyWaveRoot> all_waves)
	{
		stream.WriteBool(count_killed);
		stream.WriteInt(sprite);
		stream.WriteInt(life);
		stream.WriteInt(scoreIncrement);
		stream.WriteInt(keepAlive);
		stream.WriteByte((byte)explosionDecoupe);
		stream.WriteInt(ShootOnDestroy_indexBullet);
		stream.WriteInt((int)ennemyType);
		SerialisationTools.WriteRefAudio(stream, explosionAudio);
		// Writes the weapon as its position in all_weapons, which FlatEnnemyParam reads back with
		// ReadIndice and resolves in Complete.
		SerialisationTools.WriteTab(stream, all_weapons, ShootOnDestroy);
		stream.WriteFloat(ragIncrement);
				
		SerialisationTools.WriteTab(stream, allweaponsMSeq, Weapons);

		// Each per-difficulty weapon is written as a position in allweaponsMSeq inside an array,
		// mirrored by ReadTab on the reading side.
		stream.WriteTab(
			(s, w) => SerialisationTools.WriteTab(s, allweaponsMSeq, w),
			 WeaponsDifficulty);
		
		// Only logs a missing sub-wave; the reference is still written afterwards.
		if (sub_ennemy && all_waves.IndexOf(sub_ennemy) == -1)
			Debug.Log("Ennemi non trouvé " + sub_ennemy);
		SerialisationTools.WriteTab(stream, all_waves, sub_ennemy);
		
		// Each part goes through SubPart.Write, whose layout FlatPart's constructor reads back.
		stream.WriteTab((s, x) => x.Write(s, all_ennemis, all_bonusses, all_weapons), parts);
	}

	#region helpers
	/// <summary>
	/// Performs a GameObject.Find on every access and yields null when no object has that name or
	/// it has no Bullets component.
	/// </summary>
	public Bullets B
	{
		get
		{
			GameObject G = GameObject.Find(bulletScriptName);
			return G == null ? null : G.GetComponent<Bullets>();
		}
	}
	public BulletSprite bulletSprite
	{
		get
		{
			// Evaluates B up to three times, so one call may search the scene three times; an
			// out-of-range sprite gives null, e.g. sprite 5 with five entries.
			return B == null ? null : (sprite >= 0 && sprite < B.s.Length ? B.s[sprite] : null);
		}
	}

	public int WeaponsDifficultyCount
	{
		get
		{
			return WeaponsDifficulty == null ? 0 : WeaponsDifficulty.Length;
        }
	}
	/// <summary>
	/// Boss helper: explosion particle pool plus explosion sound.
	/// </summary>
	static void Preload(string particuleName, string soundName)
	{
		RandomParticle.instance.Preload(particuleName, ConfigIngame.I.particules_ennemiesExplosion);
		SoundLibrary.instance.Preload(soundName);
	}
	/// <summary>
	/// Single-argument form preloads through BossParticles with the general particle config
	/// instead.
	/// </summary>
	static void Preload(string particuleName)
	{
		BossParticles.I.Preload(particuleName, ConfigIngame.I.particules);
	}
	public void Preload()
	{
		StaticPreload(this);
	}
	/// <summary>
	/// Takes IEnnemyParam so both the asset and the flat form share it. It preloads the scream and
	/// explosion audio, then boss music and effects for boss types only. Base, Insectoid, God, None
	/// and Desert match no case. Finally it recurses into parts, sub-wave and on-destroy weapon.
	/// </summary>
	public static void StaticPreload(IEnnemyParam iep)
	{
		SoundLibrary.instance.PreloadScream(iep.ennemyType);
		SoundEventManager.I.Preload(iep.explosionAudio);
		
		switch (iep.ennemyType)
		{
		case EnnemyType.BossInsectoid:
			SoundLibrary.instance.PreloadBossMusic();
			Preload("BossInsectoid", "BossExplosionInsect");
			break;
		case EnnemyType.BossAsteroid:
			SoundLibrary.instance.PreloadBossMusic();
			Preload("BossAsteroid", "BossExplosionNormal");
			break;
		case EnnemyType.BossLaser:
			SoundLibrary.instance.PreloadBossMusic();
			Preload("BossLaser", "BossExplosionNormal");
			break;
		case EnnemyType.BossNebulleuse:
			SoundLibrary.instance.PreloadBossMusic();
			Preload("BossLaser", "BossExplosionNormal");
			break;
		case EnnemyType.BossGod:
			SoundLibrary.instance.PreloadBossMusic();
			Preload("BossLaser", "BossExplosionNormal");
			break;
		case EnnemyType.BossJungle1:
			SoundLibrary.instance.PreloadBossMusic();
			Preload("BossInsectoid", "BossExplosionInsect");
			break;
		case EnnemyType.BossJungle2:
			SoundLibrary.instance.PreloadBossMusic();
			Preload("BossInsectoid", "BossExplosionInsect");
			break;
		case EnnemyType.BossDesert:
			SoundLibrary.instance.PreloadBossMusic();
			Preload("BossInsectoid", "BossExplosionInsect");
			// BossDesert also needs the worm smoke particles except in Infinite mode.
			if (Data.I.pref_lastMode.val != IngameMode.Infinite)
				Preload("WormSmokes");
			break;
		case EnnemyType.BossFire:
			SoundLibrary.instance.PreloadBossMusic();
			Preload("BossLaser", "BossExplosionNormal");
			break;
		}
		for(int i = 0 ; i < iep.partLength; i++)
			iep.part(i).p.Preload();
		if (iep.sub_ennemy != null)
			iep.sub_ennemy.Preload();
		if (iep.ShootOnDestroy != null)
			iep.ShootOnDestroy.Preload();
	}

	/// <summary>
	/// Checks run in order and the first failure returns true with its message. A null difficulty
	/// entry counts as an error. Having neither Weapons nor difficulty entries passes. With a valid
	/// Weapons plus three valid difficulty entries, the result is the "2 méthodes" message.
	/// </summary>
	public static bool Error(IEnnemyParam t, out string err)
	{
        for (int i = 0; i < t.WeaponsDifficultyCount; i++)
		{
			if (t.WeaponsDifficulty(i) == null || t.WeaponsDifficulty(i).Error)
            {
				err = "erreur dans l'arme " + i;
				return true;
			}
		}
		if (t.Weapons != null && t.Weapons.Error)
		{
			err = "arme principale en erreur";
			return true;
		}
		if (t.Weapons != null && t.WeaponsDifficultyCount > 0)
		{
			err = "utilisation des 2 méthodes d'armes ?";
			return true;
		}
		err = null;
		return false;
	}

	#endregion
	
	public int partLength
	{
		get
		{
			return parts == null ? 0 : parts.Length;
		}
	}

	public void MarkActiveEnnemies(bool[] buffer)
	{
		StaticMarkActiveEnnemies(this, buffer);
	}
	/// <summary>
	/// Sets the enemy's sprite slot and recurses through parts, sub-wave and on-destroy weapon,
	/// then marks sprites reachable from the enemy's own weapons through EnnemyWave.Mark.
	/// </summary>
	public static void StaticMarkActiveEnnemies(IEnnemyParam iep, bool[] buffer)
	{
		buffer[iep.sprite] = true;
		for(int i = 0 ; i < iep.partLength; i++)
			iep.part(i).p.MarkActiveEnnemies(buffer);
		if (iep.sub_ennemy != null)
			iep.sub_ennemy.MarkActiveEnnemies(buffer);
		if (iep.ShootOnDestroy != null)
			iep.ShootOnDestroy.MarkActiveEnnemies(buffer);
		
		EnnemyWave.Mark(iep, buffer);
	}

	/// <summary>
	/// No bounds or null check; callers loop i from 0 to partLength - 1.
	/// </summary>
	public ISubPart part(int i)
	{
		return parts[i];
	}

	string IEnnemyParam.name
	{
		get
		{
			// The asset's Unity object name.
			return base.name;
		}
	}

	//===
	public enum EnnemyType
	{
		Base = 0,
		Insectoid = 1,
		God = 2,
		None = 3,
		BossInsectoid = 4,
		BossAsteroid = 5,
		BossLaser = 6,
		BossNebulleuse = 7,
		BossGod = 8,
		BossJungle1 = 9,
		BossJungle2 = 10,
		BossDesert = 11,
		Desert = 12,
		BossFire = 13
	}	
	//===
	[System.Serializable]
	public class SubPart : SubPart0<EnnemyParam>
	{
		/// <summary>
		/// Field order must match the FlatPart constructor; the enemy is written as its position in
		/// all_ennemis.
		/// </summary>
		public void Write(NetStream stream, List<EnnemyParam> all_ennemis, List<BonusItem> all_all_bonusses, List<BulletWeaponScriptableROOT> all_weapons)
		{
			stream.WriteBool(enabled);
			SerialisationTools.WriteTab(stream, all_ennemis, p);
			stream.WriteFloat(angular);
			stream.WriteFloat(rayon);
			stream.WriteInt((int)shotDirectionPlayer);
			stream.WriteInt(waitShot);
			stream.WriteInt(munitions);
			stream.WriteFloat(angularShotDec);
			stream.WriteInt(immortel);
			stream.WriteBool(silent);
			stream.WriteBool(nextPhaseOnDestroy);
		}
	}

	/// <summary>
	/// Part rebuilt from a stream; p stays unset until Complete resolves index.
	/// </summary>
	public class FlatPart : SubPart0<IEnnemyParam>
	{
		public FlatPart(NetStream stream)
		{
			enabled = stream.ReadBool();
			index = SerialisationTools.ReadIndice(stream);
			angular = stream.ReadFloat();
			rayon = stream.ReadFloat();
			shotDirectionPlayer = (BulletEnnemyMover.Direction)stream.ReadInt();
			waitShot = stream.ReadInt();
			munitions = stream.ReadInt();
			
			angularShotDec = stream.ReadFloat();
			immortel = stream.ReadInt();
			silent = stream.ReadBool();
			nextPhaseOnDestroy = stream.ReadBool();
		}

		/// <summary>
		/// Position of the part's enemy in the flat enemy list, as written by SubPart.Write.
		/// </summary>
		int index;
		
		/// <summary>
		/// Must run after every FlatEnnemyParam exists, since it indexes all_ennemis; the other
		/// lists are accepted but unused here.
		/// </summary>
		public void Complete(IList<FlatEnnemyParam> all_ennemis, IList<IBonusItem> all_bonusses, IList<IBulletWeaponScriptableROOT> all_weapons, IEnnemyWaveRoot[] all_waves)
		{
			p = all_ennemis[index];
		}
	}
	/// <summary>
	/// Field set shared by both part forms, exposed through explicit ISubPart members so each form
	/// can type p differently.
	/// </summary>
	public class SubPart0<T> : ISubPart where T : IEnnemyParam
	{
		public T p;
		/// <summary>
		/// Inspector range in radians, 0 to 2π.
		/// </summary>
		[Range(0, Mathf.PI*2)]
		public float angular;
		[Range(0, 1)]
		public float rayon;
		public BulletEnnemyMover.Direction shotDirectionPlayer;
		public int waitShot;
		public int munitions;
		
		[FloatAngular(0, 12)]
		public float angularShotDec;
		public bool silent;
		
		[UnityEngine.Header("\"Immortel\" permet aussi de skipper des phases s'il est > 1")]
		[Tooltip("Immortel = 0 : ne fait rien | Immortel = 1 : rend le papa immortel tant que cette partie est en vie | Immortel = X (X > 1) : si \"Next Phase On Destroy\" est coché, à la mort de cette partie, le boss va passer directement à X phases plus loin")]
		public int immortel;
		public bool nextPhaseOnDestroy;

		/// <summary>
		/// Parts start enabled unless switched off in the inspector.
		/// </summary>
		public bool enabled = true;
		
		#region ISubPart implementation
		bool ISubPart.enabled {
			get {
				return enabled;
			}
		}
		IEnnemyParam ISubPart.p
		{
			get
			{
				return p;
			}
		}
		float ISubPart.angular
		{
			get
			{
				return angular;
			}
		}
		float ISubPart.rayon
		{
			get
			{
				return rayon;
			}
		}
		BulletEnnemyMover.Direction ISubPart.shotDirectionPlayer
		{
			get
			{
				return shotDirectionPlayer;
			}
		}
		int ISubPart.waitShot
		{
			get
			{
				return waitShot;
			}
		}
		int ISubPart.munitions
		{
			get
			{
				return munitions;
			}
		}
		float ISubPart.angularShotDec
		{
			get
			{
				return angularShotDec;
			}
		}
		bool ISubPart.silent
		{
			get
			{
				return silent;
			}
		}
		int ISubPart.immortel
		{
			get
			{
				return immortel;
			}
		}
		bool ISubPart.nextPhaseOnDestroy
		{
			get
			{
				return nextPhaseOnDestroy;
			}
		}
	
	#endregion  
	}
}
