/*
 * Rebuilds levels from a NetStream. ReadHead reads the shared tables in a fixed order: direction
 * curves, curves, animation curves, bonuses, weapons, weapon roots, enemies and waves. It then
 * runs a Complete pass that turns stored indices into references across those tables. ReadBody
 * reads one level's own fields and looks up its bonuses and wave sequences in the head's tables.
 * unserList reads one head followed by several bodies, while Read reads one head and one body.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using WimpNet;

public class EnnemyWaveMultiSeqFlat : ILevel {

	public int CountEnnemis {
        get; set;
    }

	public int CountLife {
        get; set;
    }

	public int[] Numbers {
        get; set;
    }

	/// <summary>
	/// Holds entries looked up from the head's bonus table by SerialisationTools.ReadList, not
	/// fresh copies.
	/// </summary>
	IBonusItem[] Bonusses;
	public int bonusesLength {
		get { return Bonusses.Length; }
	}

	public IBonusItem bonus(int i) {
		return Bonusses[i];
	}

	public int DepthDifficulty {
        get; set;
    }

	public int[] NextLevels {
        get; set;
    }

	public ISequence<IEnnemyWaveRoot>[] sequences {
        get; set;
    }

    public SOSSequenceType[] Types {
        get; set;
    }

    public EnnemyWaveMultiSeqFlat(NetStream stream) {
		Read(stream);
	}
    public EnnemyWaveMultiSeqFlat() { }
    /// <summary>
    /// Reads the level, then drops every sequence whose type is neither None nor the requested
    /// type. j is the position in the shrinking sequences array and moves forward only when an
    /// entry is kept. Example: Types [None, A, B] with type A: i=0 keeps (j=1), i=1 keeps (j=2),
    /// i=2 removes index 2.
    /// </summary>
    public EnnemyWaveMultiSeqFlat(NetStream stream, SOSSequenceType type) {
        Read(stream);

        int j = 0;
        for (int i = 0; i < Types.Length; i++) {
            if (Types[i] != SOSSequenceType.None && Types[i] != type) {
                sequences = sequences.RemoveAt(j);
            } else
                j++;
        }
    }

	/// <summary>
	/// Applies func to each sequence in stored order and returns the results as a new list.
	/// </summary>
	public List<T> ConvertAll<T>(Converter<ISequence<IEnnemyWaveRoot>, T> func) {
		return new List<ISequence<IEnnemyWaveRoot>>(sequences).ConvertAll(func);
	}


	/// <summary>
	/// Each wave in the sequence is read as an index into allwaves, so sequences share the wave
	/// instances of the head table.
	/// </summary>
	ISequence<IEnnemyWaveRoot> ReadSequences(IEnnemyWaveRoot[] allwaves, NetStream stream) {
		return new SequenceFlat<IEnnemyWaveRoot>(stream, (s)=>allwaves[SerialisationTools.ReadIndice(s)]);
	}

	public static void ReadHead(NetStream stream, out WeaponFlat[] all_weaponsMSeq, out IWaveCurve[] all_curves, out AnimationCurve[] all_Animationcurves,
		out IBonusItem[] bonusses, out IEnnemyWaveRoot[] allwaves, out IBulletWeaponScriptableROOT[] allWeaponsRoots, out FlatEnnemyParam[] allEnnemis) {

	
		// The read order must match the writer exactly. The curve tables come first because the
		// weapon and wave readers below take them as lookup tables.
		var _all_Dcurves = stream.ReadTab(SerialisationTools.ReadDCurve);
		var _all_curves = stream.ReadTab(SerialisationTools.ReadCurve);
		var _all_Animationcurves = stream.ReadTab(SerialisationTools.ReadAnimationCurve);
		all_curves = _all_curves;

		all_Animationcurves = _all_Animationcurves;

		bonusses = stream.ReadTab<IBonusItem>(s => new FlatBonusItem(s));

		var _all_weaponsMSeq = stream.ReadTab(SerialisationTools.ReadWeapon);
		all_weaponsMSeq = _all_weaponsMSeq;
		// Weapon roots are read after weapons and curves, because their reader receives those
		// already-read arrays.
		allWeaponsRoots = stream.ReadTab<IBulletWeaponScriptableROOT>(s => SerialisationTools.ReadWeaponScriptable(s, _all_weaponsMSeq, _all_Dcurves, _all_curves, _all_Animationcurves));
		allEnnemis = stream.ReadTab(s => new FlatEnnemyParam(s, _all_weaponsMSeq));
		allwaves = stream.ReadTab<IEnnemyWaveRoot>(s => SerialisationTools.ReadEnnemyWaveRoot(s, _all_weaponsMSeq, _all_Dcurves, _all_curves, _all_Animationcurves));

		// The Complete pass runs only after every table exists. Enemies, waves and weapon roots
		// refer to each other by index, so an earlier entry can point at a later one.
		foreach (var item in allEnnemis)
			item.Complete(allEnnemis, bonusses, allWeaponsRoots, allwaves);

		// Only EnnemyWaveFlat waves and FlatBulletWeaponScriptableROOT roots are completed here;
		// other implementations are left as read.
		foreach (var item in allwaves)
			if (item is EnnemyWaveFlat)
				((EnnemyWaveFlat)item).Complete(allEnnemis, bonusses, allWeaponsRoots, allwaves);

		foreach (var item in allWeaponsRoots)
			if (item is FlatBulletWeaponScriptableROOT)
				((FlatBulletWeaponScriptableROOT)item).Complete(allEnnemis, bonusses, allWeaponsRoots, allwaves);

	}
	/// <summary>
	/// One shared head is followed by a short count of level bodies, and every level resolves into
	/// the same tables.
	/// </summary>
	public static List<ILevel> unserList(NetStream stream)  {

		WeaponFlat[] all_weaponsMSeq;
		IWaveCurve[] all_curves;
		AnimationCurve[] all_Animationcurves;
		IBonusItem[] bonusses;
		IEnnemyWaveRoot[] allwaves;
		IBulletWeaponScriptableROOT[] allWeaponsRoots;
		FlatEnnemyParam[] allEnnemis;
		ReadHead(stream, out all_weaponsMSeq, out all_curves, out all_Animationcurves, out bonusses, out allwaves, out allWeaponsRoots, out allEnnemis);


		var off = new List<ILevel>();
		var nsave = stream.ReadShort();
		for (int i = 0; i < nsave; i++) {
			var lvl =  new EnnemyWaveMultiSeqFlat();
			lvl.ReadBody(stream, bonusses, allwaves);
			off.Add(lvl);
		}
		return off;
	}

	/// <summary>
	/// Reads one head and one body, as produced for a single level.
	/// </summary>
	void Read(NetStream stream) {
		WeaponFlat[] all_weaponsMSeq;
		IWaveCurve[] all_curves;
		AnimationCurve[] all_Animationcurves;
		IBonusItem[] bonusses;
		IEnnemyWaveRoot[] allwaves;
		IBulletWeaponScriptableROOT[] allWeaponsRoots;
		FlatEnnemyParam[] allEnnemis;
		ReadHead(stream, out all_weaponsMSeq, out all_curves, out all_Animationcurves, out bonusses, out allwaves, out allWeaponsRoots, out allEnnemis);


		ReadBody(stream, bonusses, allwaves);
	}

	/// <summary>
	/// Fields are read in a fixed order. Numbers and NextLevels are short-prefixed arrays of shorts
	/// widened to int. Bonuses and sequences resolve through the head tables passed in.
	/// </summary>
	void ReadBody(NetStream stream, IBonusItem[] bonusses, IEnnemyWaveRoot[] allwaves) {
		CountEnnemis = stream.ReadInt();
		CountLife = stream.ReadInt();

		Numbers = stream.ReadShortsToIntShortLength();

		Bonusses = stream.ReadTabSmallLength((s) => SerialisationTools.ReadList(s, bonusses));

		DepthDifficulty = stream.ReadShort();

		NextLevels = stream.ReadShortsToIntShortLength();



		sequences = stream.ReadTabSmallLength(s => ReadSequences(allwaves, s));

        // Types is read last, one byte per entry.
        Types = stream.ReadTabSmallLength(s => (SOSSequenceType)s.ReadByte());
    }


}
