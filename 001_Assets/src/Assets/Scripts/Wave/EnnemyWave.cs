/*
 * Defines base classes for enemy waves stored as Unity assets. EnnemyWaveRoot declares timing,
 * spawn count, serialisation, collection, preload and marking members that each wave must supply.
 * EnnemyWave adds the fields for waves of one enemy type and derives timing from musical time
 * units. It marks and preloads through its enemy and offers WriteCommon and CollectCommon for
 * subclasses to call from their own Write and Collect. Its static Mark and Preload walk the main
 * and per-difficulty weapons of any armed object, and EnnemyParam.StaticMarkActiveEnnemies uses
 * Mark.
 */
using UnityEngine;
using System.Collections.Generic;


public abstract class EnnemyWaveRoot : ScriptableObject, IEnnemyWaveRoot, TimedObject, IMarkEnnemy
{

	public abstract int duration { get; }
	public abstract int ntickToWait { get; }
	public abstract int ntickToWaitAfter { get; }
	public abstract void Write(WimpNet.NetStream stream, List<BulletWeaponMultiSeq> allweaponsMSeq, List<DirectionCurve> all_dcurves, List<WaveCurve> all_curves, List<AnimationCurve> all_Animationcurves, List<EnnemyParam> all_ennemis, List<BonusItem> all_scriptables, List<BulletWeaponScriptableROOT> all_weapons);
	public abstract void MarkActiveEnnemies(bool[] buffer);
	public abstract void Preload();
	/// <summary>
	/// Root-level waves report no repetition.
	/// </summary>
	public bool repeat { get { return false; } }
	public abstract int howManySpawn { get; }
	public abstract void Collect(List<BulletWeaponMultiSeq> allweaponsMSeq, List<DirectionCurve> all_dcurves, List<WaveCurve> all_curves, List<AnimationCurve> all_Animationcurves, List<BonusItem> allScriptables, List<BulletWeaponScriptableROOT> allWeapons, List<EnnemyParam> allEnnemis, List<EnnemyWaveRoot> allWaves);
}

public abstract class EnnemyWave : EnnemyWaveRoot, IEnnemyWave
{
	public Color editorColor;
	
	public EnnemyParam ennemy;
	public PapierAMusique.TimeUnit pauseAfter = PapierAMusique.TimeUnit.Croche;
	public int pauseAfterInt = 1;
	public int pauseBetweenInt = 0;
	public PapierAMusique.TimeUnit pauseBetween = PapierAMusique.TimeUnit.Croche;
	/// <summary>
	/// duration adds one between-pause per entry, so its length sets how many steps the wave spans.
	/// </summary>
	[HideInInspector]
	public Vector2[] dec;
	[HideInInspector]
	public bool[] shotAllowed;
	/// <summary>
	/// Per-entry bitmask of difficulties; ShotAllowed tests bit number ConfigIngame.I.difficulty.
	/// </summary>
	[HideInInspector]
	public int[] shotAllowedMask;

	[Header("Bonus que chaque ennemy peut laisser et le pourcentage de chance")]
	public float[] bonusRand;
	public BonusItem[] bonuses;

	public BonusMode BonusMode;
	
	#region IEnnemyWave implementation
	IEnnemyParam IEnnemyWave.ennemy
	{
		get
		{
			return ennemy;
		}
	}
	PapierAMusique.TimeUnit IEnnemyWave.pauseAfter
	{
		get
		{
			return pauseAfter;
		}
	}
	int IEnnemyWave.pauseAfterInt
	{
		get
		{
			return pauseAfterInt;
		}
	}
	PapierAMusique.TimeUnit IEnnemyWave.pauseBetween
	{
		get
		{
			return pauseBetween;
		}
	}
	int IEnnemyWave.pauseBetweenInt
	{
		get
		{
			return pauseBetweenInt;
		}
	}
	Vector2[] IEnnemyWave.dec
	{
		get
		{
			return dec;
		}
	}
	bool[] IEnnemyWave.shotAllowed
	{
		get
		{
			return shotAllowed;
		}
	}
	int[] IEnnemyWave.shotAllowedMask
	{
		get
		{
			return shotAllowedMask;
		}
	}
	float[] IEnnemyWave.bonusRand
	{
		get
		{
			return bonusRand;
		}
	}
	int IEnnemyWave.bonusesLength
	{
		get
		{
			// Throws if bonuses is null, so the array must exist even when empty.
			return bonuses.Length;
		}
	}
	IBonusItem IEnnemyWave.bonus(int i)
	{
		return bonuses[i];
	}
	BonusMode IEnnemyWave.BonusMode
	{
		get
		{
			return BonusMode;
		}
	}
	#endregion

	/// <summary>
	/// Loops over every difficulty from 0 to Data.nbDifficulties - 1; fewer entries are fine
	/// because WeaponsDifficulty returns null out of range.
	/// </summary>
	public static void Mark<T>(ArmedI<T> a, bool[] buffer) where T : IWeapon
	{
		if (a.Weapons != null)
			a.Weapons.ForEach((IBulletWeaponScriptableROOT w) =>w.MarkActiveEnnemies(buffer));
		for (int i = 0; i < Data.nbDifficulties; i++)
		{
			T weapons = a.WeaponsDifficulty(i);
			if (weapons != null)
				weapons.ForEach((IBulletWeaponScriptableROOT w) =>w.MarkActiveEnnemies(buffer));
		}
	}
	public static void Preload<T>(ArmedI<T> a) where T : IWeapon
	{
		if (a.Weapons != null)
			a.Weapons.Preload();
		for (int i = 0; i < Data.nbDifficulties; i++)
		{
			T weapons = a.WeaponsDifficulty(i);
			if (weapons != null)
				weapons.Preload();
		}
	}

	
	/// <summary>
	/// Enum numeric value times the count; a unit valued 4 with pauseBetweenInt 3 gives 12 ticks.
	/// </summary>
	public override int ntickToWait
	{
		get
		{
			return ((int)pauseBetween * pauseBetweenInt);
		}
	}
	public override int ntickToWaitAfter
	{
		get
		{
			return ((int)pauseAfter * pauseAfterInt);
		}
	}

	public override void MarkActiveEnnemies(bool[] buffer)
	{
		if (ennemy != null)
			ennemy.MarkActiveEnnemies(buffer);
	}

	public override void Preload()
	{
		if (ennemy != null)
			ennemy.Preload();
	}
	

	/// <summary>
	/// Pause-after ticks plus 1, plus (between ticks + 1) for each dec entry. With a unit valued 4
	/// and a count of 1 for the after-pause, a between count of 0 and three entries, the result is
	/// 4 + 1 + 1 × 3 = 8.
	/// </summary>
	public override int duration
	{
		get
		{
			return (int)pauseAfter * pauseAfterInt + 1 +
				((int)pauseBetween * pauseBetweenInt+1) * dec.Length;
		}
	}

	
	/// <summary>
	/// &lt;&lt; binds tighter than &amp;, so this is (1 &lt;&lt; difficulty) &amp; mask[i]. At
	/// difficulty 2 with mask 5 (binary 101) the result is 4, so shooting is allowed; at difficulty
	/// 1 it is 0.
	/// </summary>
	public static bool ShotAllowed(IEnnemyWave ennemyWave, int i)
	{
		return 0 != (1 << ConfigIngame.I.difficulty & ennemyWave.shotAllowedMask[i]);
	}

	
	/// <summary>
	/// Subclasses call this from Write, and the reading side must consume the values in this order;
	/// arrays carry short length prefixes.
	/// </summary>
	public void WriteCommon(WimpNet.NetStream stream, List<DirectionCurve> all_dcurves, List<WaveCurve> all_curves, List<AnimationCurve> all_Animationcurves, List<EnnemyParam> all_ennemis, List<BonusItem> all_bonusses, List<BulletWeaponScriptableROOT> all_weapons)
	{
		SerialisationTools.WriteTab(stream, all_ennemis, ennemy);
		// Written as one byte, so the time unit's numeric value must lie in 0–255; pauseBetween
		// follows the same rule.
		stream.WriteByte((byte)pauseAfter);
		stream.WriteInt(pauseAfterInt);
		stream.WriteByte((byte)pauseBetween);
		stream.WriteInt(pauseBetweenInt);	
		
		stream.WriteTabShortLength<Vector2>(SerialisationTools.WriteVector2, dec);
		stream.WriteBoolsShortLength(shotAllowed);
		stream.WriteIntsShortLength(shotAllowedMask);
		stream.WriteFloatsShortLength(bonusRand);
		
		stream.WriteShort((short)BonusMode);

		
		stream.WriteTabShortLength((str, scriptable) =>
			SerialisationTools.WriteTab(stream, all_bonusses, scriptable)
			, bonuses);
	}
	/// <summary>
	/// Collects the enemy's graph and the bonus items; adding the wave itself to allWaves is left
	/// to callers such as EnnemyParam.Collect.
	/// </summary>
	public void CollectCommon(List<BulletWeaponMultiSeq> allweaponsMSeq, List<DirectionCurve> all_dcurves, List<WaveCurve> all_curves, List<AnimationCurve> all_Animationcurves, List<BonusItem> allBonusses, List<BulletWeaponScriptableROOT> allWeapons, List<EnnemyParam> allEnnemis, List<EnnemyWaveRoot> allWaves)
	{
		if (ennemy)
			ennemy.Collect(allweaponsMSeq, all_dcurves, all_curves, all_Animationcurves, allBonusses, allWeapons, allEnnemis, allWaves);
		SerialisationTools.CollectScriptables(bonuses, allBonusses);
	}
}
