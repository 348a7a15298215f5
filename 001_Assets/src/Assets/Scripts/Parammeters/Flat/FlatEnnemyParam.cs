/*
 * Rebuilds an enemy definition from a NetStream, reading the same fields in the same order that
 * EnnemyParam.Write emits them. Weapon references are resolved at once from the already-built
 * all_weaponsMSeq array. The sub-wave, on-destroy weapon and part enemies are kept as indices
 * until Complete runs with all enemies, weapons and waves available. Preload and enemy marking
 * reuse EnnemyParam's static helpers.
 */
using UnityEngine;
using WimpNet;
using System.Collections.Generic;

public class FlatEnnemyParam : ArmedI<IWeapon>, IEnnemyParam, IMarkEnnemy
{
	public FlatEnnemyParam(NetStream stream, WeaponFlat[] all_weaponsMSeq)
	{
		count_killed = stream.ReadBool();
		sprite = stream.ReadInt();
		life = stream.ReadInt();
		scoreIncrement = stream.ReadInt();
		keepAlive = stream.ReadInt();
		// ReadByte yields 0–255, matching the byte written by EnnemyParam.Write.
		explosionDecoupe = stream.ReadByte();
		ShootOnDestroy_indexBullet = stream.ReadInt();
		ennemyType = (EnnemyParam.EnnemyType)stream.ReadInt();
		explosionAudio = SerialisationTools.ReadRefAudioClip(stream);
		ShootOnDestroy_index = SerialisationTools.ReadIndice(stream);
		ragIncrement = stream.ReadFloat();
		
		// Resolved immediately because the weapon array is passed in already built.
		Weapon = SerialisationTools.ReadList<WeaponFlat>(stream, all_weaponsMSeq);
		weaponsDifficulty = stream.ReadTab<WeaponFlat>(s => SerialisationTools.ReadList<WeaponFlat>(stream, all_weaponsMSeq));
		
		// Kept as an index; sub_ennemy stays null until Complete assigns it.
		sub_ennemy_i = SerialisationTools.ReadIndice(stream);
		parts = stream.ReadTab<EnnemyParam.FlatPart>(s => new EnnemyParam.FlatPart(s));
	}
	
	#region IEnnemyParam implementation

	public string name {
		get {
			// The stream carries no asset name, so the flat form has none.
			return string.Empty;
		}
	}
	public bool count_killed { get; set; }
	public EnnemyParam.EnnemyType ennemyType { get; set; }
	public int sprite { get; set; }
	public int life { get; set; }
	public int scoreIncrement { get; set; }
	public int keepAlive { get; set; }
	public RefAudioClip explosionAudio { get; set; }
	public int explosionDecoupe { get; set; }
	public int ShootOnDestroy_indexBullet { get; set; }
	public float ragIncrement { get; set; }
	public IBulletWeaponScriptable ShootOnDestroy { get; set; }
	public int partLength {
		get {
			return parts.Length;
		}
	}
	public WeaponFlat Weapon { get; set; }
	IWeapon ArmedI<IWeapon>.Weapons {
		get {
			return Weapon;
		}
	}

	public void MarkActiveEnnemies(bool[] buffer)
	{
		EnnemyParam.StaticMarkActiveEnnemies(this, buffer);	
	}

	public ISubPart part(int i)
	{
		return this.parts[i];
	}
	#endregion

	EnnemyParam.FlatPart[] parts;
	WeaponFlat[] weaponsDifficulty;
	public IEnnemyWave sub_ennemy { get; set; }
	
	int ShootOnDestroy_index;
	int sub_ennemy_i;

	public void Preload()
	{
		EnnemyParam.StaticPreload(this);
	}
	public IWeapon WeaponsDifficulty(int difficulty)
	{
		if (weaponsDifficulty == null || difficulty < 0 || difficulty >= weaponsDifficulty.Length)
			return null;
		else
			return weaponsDifficulty[difficulty];
	}
	public int WeaponsDifficultyCount
	{
		get
		{
			return weaponsDifficulty == null ? 0 : weaponsDifficulty.Length;
		}
	}
	/// <summary>
	/// Resolves the stored indices once all flat objects exist, and forwards Complete to the main
	/// and per-difficulty weapons and to each part.
	/// </summary>
	public void Complete(IList<FlatEnnemyParam> all_ennemis, IList<IBonusItem> all_bonusses, IList<IBulletWeaponScriptableROOT> all_weapons, IEnnemyWaveRoot[] all_waves)
	{
		if (Weapon != null)
			Weapon.Complete(all_ennemis, all_bonusses, all_weapons, all_waves);
		foreach (var w in weaponsDifficulty)
			if (w != null)
				w.Complete(all_ennemis, all_bonusses, all_weapons, all_waves);
		foreach (var p in parts)
			p.Complete(all_ennemis, all_bonusses, all_weapons, all_waves);
		if (sub_ennemy != null)
			(sub_ennemy as EnnemyWaveFlat).Complete(all_ennemis, all_bonusses, all_weapons, all_waves);
		// -1 means no sub-wave; otherwise, e.g. index 2 selects all_waves[2] cast to IEnnemyWave.
		sub_ennemy = sub_ennemy_i == -1 ? null : (IEnnemyWave)all_waves[sub_ennemy_i];
		// Same rule for the on-destroy weapon: -1 gives null, any other value indexes all_weapons.
		ShootOnDestroy = ShootOnDestroy_index == -1 ? null : (IBulletWeaponScriptable)all_weapons[ShootOnDestroy_index];
	}
}
