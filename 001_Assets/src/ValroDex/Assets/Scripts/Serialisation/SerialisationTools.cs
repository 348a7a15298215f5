/*
 * Binary read and write helpers for level and weapon data on a NetStream. On the write side, the
 * Collect methods first gather distinct shared objects (weapons, curves, bonuses) into lists in
 * first-seen order. References are then written as short indices into those lists, with −1 for
 * absent. On the read side, a leading type byte chooses which flat object to build, and `ReadList`
 * turns indices back into references. Readers must consume fields in exactly the order the writers
 * emit them, and against lists in the same order.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using WimpNet;
using System;
using System.Linq;

public class SerialisationTools {
	private static T ReadScriptableObject<T> (NetStream stream) where T : UnityEngine.Object {
		// An empty path stands for no object and returns null. Otherwise the object is fetched by
		// path.
		string path = stream.ReadLString ();
		if (path == string.Empty)
			return null;
		return ResLoader.I.Get<T>(path);
	}

	public static void WriteRefAudio (NetStream stream, RefAudioClip audio) {
		// Writes the clip's index in the sound manager's list, matched by username. `FindIndex`
		// yields −1 when no clip matches.
		stream.WriteShort ((short)SoundEventManager.I.clips.FindIndex(x => x.username == audio.username));

	}

	public static RefAudioClip ReadRefAudioClip (NetStream stream) {
		RefAudioClip a = new RefAudioClip (); 
		int index = stream.ReadShort ();
		// −1 maps back to an empty username. Any other value is used as an index into the same
		// clip list, which must therefore have the same order as at write time.
		if (index != -1) {
			a.username = SoundEventManager.I.clips[index].username;	
		} else {
			a.username = string.Empty;
		}
		return a;
	}

	/// <summary>
	/// Null is ignored, and an item already present by `Contains` equality is not added twice.
	/// First-seen order fixes the index that `WriteTab` later writes.
	/// </summary>
	public static void Collect <T> (T l, List<T> all) {
		if (l == null)
			return;
		if (!all.Contains(l))
			all.Add (l);
	}


	[System.Serializable]
	public class HackAnimationCurve {
		public AnimationCurve curve;
		public HackAnimationCurve (AnimationCurve curve) {
			this.curve = curve ;
		}
	}

	/// <summary>
	/// Compares curves by value: same key count, then exact equality of every key's tangents,
	/// tangent mode, time and value.
	/// </summary>
	private static bool same (AnimationCurve l1, AnimationCurve l2) {
		if (l1.keys.Length != l2.keys.Length)
			return false;
		for (int i = 0; i < l1.keys.Length; i++) {
			if (l1.keys[i].inTangent != l2.keys[i].inTangent ||
			    l1.keys[i].outTangent != l2.keys[i].outTangent ||
			    l1.keys[i].tangentMode != l2.keys[i].tangentMode ||
			    l1.keys[i].time != l2.keys[i].time ||
			    l1.keys[i].value != l2.keys[i].value)
				return false;
		}
		return true;
	}

	/// <summary>
	/// `IndexOf` gives −1 for an item that was not collected, and `ReadList` turns that back into
	/// null.
	/// </summary>
	public static void WriteTab <T> (NetStream stream, List<T> li, T a) {				
		stream.WriteShort (
			(short)li.IndexOf (a)
		);
	}

	/// <summary>
	/// Curves are matched by content rather than by reference, so two equal curves share one index.
	/// </summary>
	public static void WriteTab(NetStream stream, List<AnimationCurve> li, AnimationCurve a) {
		stream.WriteShort (
						(short)li.FindIndex (x => same (x, a))
						);	
	}

	/// <summary>
	/// Deduplicates by content, which keeps the curve list consistent with the curve overload of
	/// `WriteTab`.
	/// </summary>
	public static void Collect(AnimationCurve l, List<AnimationCurve> all) {
		if (l == null)
			return;
		if (!all.Exists (x => same (x, l)))
			all.Add (l);
	}


	public static void CollectScriptables(IList<BonusItem> l, List<BonusItem> allScriptables) {
		for (int i = 0; i < l.Count; i++) {
			Collect (
						l[i],
						allScriptables
				);
		}
	}

	public static void CollectWeaponsRoot (BulletWeaponScriptableROOT l, List<BulletWeaponScriptableROOT> all) {
		if (l == null)
			return;
		if (!all.Contains(l))
			all.Add (l);
	}

	/// <summary>
	/// Registers the multi-sequence itself, then every item of every sequence. Each item's own
	/// `Collect` is called so that the weapons, curves, enemies and waves nested inside it are
	/// gathered into the same lists.
	/// </summary>
	public static void CollectWeapon(BulletWeaponMultiSeq w, List<BulletWeaponMultiSeq> allweaponsMSeq, List<DirectionCurve> all_dcurves, List<WaveCurve> all_curves, List<AnimationCurve> all_Animationcurves, List<BonusItem> allBonusses, List<BulletWeaponScriptableROOT> allWeapons, List<EnnemyParam> allEnnemis, List<EnnemyWaveRoot> allWaves) {
		if (w == null)
			return;
		Collect(w, allweaponsMSeq);
		if (w.Error) {
			
		}
		for (int j = 0; j < w.Count; j++) {
			BulletWeaponSeqScriptable seq = w.sequences[j];
			for (int k = 0; k < seq.ItemsLength; k++) {
				BulletWeaponScriptableROOT b = seq.items[k];
				CollectWeaponsRoot(b, allWeapons);
				b.Collect(allweaponsMSeq, all_dcurves, all_curves, all_Animationcurves, allBonusses, allWeapons, allEnnemis, allWaves);
			}
		}
	}

	/// <summary>
	/// Collects the base weapon and then each per-difficulty variant.
	/// </summary>
	public static void CollectArmed (ArmedI<BulletWeaponMultiSeq> p, List<BulletWeaponMultiSeq> allweaponsMSeq, List<DirectionCurve> all_dcurves, List<WaveCurve> all_curves, List<AnimationCurve> all_Animationcurves, List<BonusItem> allBonusses, List<BulletWeaponScriptableROOT> allWeapons, List<EnnemyParam> allEnnemis, List<EnnemyWaveRoot> allWaves ) {
		CollectWeapon (p.Weapons, allweaponsMSeq, all_dcurves, all_curves, all_Animationcurves, allBonusses, allWeapons, allEnnemis, allWaves);
		for (int i = 0; i < p.WeaponsDifficultyCount; i++) {
			CollectWeapon (p.WeaponsDifficulty (i), allweaponsMSeq, all_dcurves, all_curves, all_Animationcurves, allBonusses, allWeapons, allEnnemis, allWaves);
		}
	}

	public static void WriteVector2 (NetStream stream, Vector2 v) {
		stream.WriteFloat (v.x);
		stream.WriteFloat (v.y);
	}

	public static Vector2 ReadVector2 (NetStream stream) {
		// C# evaluates these left to right, so x is read before y, matching `WriteVector2`.
		float x = stream.ReadFloat (), y = stream.ReadFloat ();
		return new Vector2 (x, y);
	}

	public static void WriteMSeq<T1,T2> (IMultiSeq<T1> mseq, NetStream stream, Action<NetStream,T2> WriteT) where T1 : ISequence<T2> {
		// Layout: the sequence count as a short, then each sequence in turn.
		stream.WriteShort ((short)mseq.Count);
		for (int i = 0; i < mseq.Count; i++) {
			WriteSequence<T2>(stream, mseq[i], WriteT);
		}

	}

	public static void WriteSequence<T> (NetStream stream, ISequence<T> obj, Action<NetStream,T> WriteT) {
		// Layout: `Length` through `WriteShortsShortLength`, then the item count as a short, then
		// each item through `WriteT`.
		stream.WriteShortsShortLength (obj.Length);
		stream.WriteShort ((short)obj.ItemsLength);
		for (int i = 0; i < obj.ItemsLength; i++) {
			WriteT.Invoke(stream, obj.getItem(i));
		}
	}


	public static void WriteWeapon (List<BulletWeaponScriptableROOT> allweapons, NetStream stream, BulletWeaponMultiSeq weapon) {
		WriteMSeq<ISequence<IBulletWeaponScriptableROOT>,IBulletWeaponScriptableROOT> (
				weapon,
				stream,
			(NetStream s, IBulletWeaponScriptableROOT i) => {
				// Each item is stored as its index in `allweapons`, so the weapon list must be
				// collected before writing.
				WriteTab (s, allweapons, (BulletWeaponScriptableROOT)i);	
			} 
		);
	}

	/// <summary>
	/// Writes the phase's fields in a fixed order that the matching reader must follow. Weapon and
	/// curve references are list indices, and enums and `dt_shot` values are truncated to one byte
	/// each.
	/// </summary>
	public static void WritePhase (List<BulletWeaponMultiSeq> allweaponsMSeq, List<DirectionCurve> all_dcurves, List<WaveCurve> all_curves, List<AnimationCurve> all_Animationcurves, List<EnnemyParam> all_ennemis, List<BonusItem> all_bonusses, List<BulletWeaponScriptableROOT> all_weapons, NetStream stream, EnnemyWaveWithCurve.Phase p) {
		stream.WriteBool (p.immortel);
		stream.WriteInt (p.maxLife);
		stream.WriteFloat (p.timeTransition);
		WriteTab (stream, allweaponsMSeq, p.Weapons);
		// The per-difficulty weapons are written as a short-prefixed list of indices.
		stream.WriteTabShortLength (
			(s, w) => {
				WriteTab (s, allweaponsMSeq, w);
			},
			p.WeaponsDifficulty
		);
		WriteTab (stream, all_curves, p.curve);
		WriteTab (stream, all_curves, p.curveCircle);
		stream.WriteFloat (p.rayonCircleCurve);
		stream.WriteFloat (p.circle_speed);
		stream.WriteFloat (p.speed);
		stream.WriteByte ((byte)p.rotationType);
		WriteTab (stream, all_dcurves, p.directionCurve);
		stream.WriteByte ((byte)p.angularFollow);
		stream.WriteFloat (p.angularDec);
		stream.WriteByte ((byte)p.shotDirectionPlayer);
		stream.WriteFloat (p.angularShotDec);
		stream.WriteByte ((byte)p.dt_shot);
		stream.WriteByte ((byte)p.dt_shot_dec);
		stream.WriteByte ((byte)p.dt_shot_repeat);
		stream.WriteInt (p.dt_shot_i);
		stream.WriteInt (p.dt_shot_dec_i);
		stream.WriteInt (p.dt_shot_repeat_i);
		stream.WriteInt (p.decalmyshot);
		stream.WriteInt (p.munitions);
	}

	public static ISequence<T> ReadSequences<T> (NetStream stream, Func<NetStream,T> Read)  where T : class {
		return new SequenceFlat<T>(
			stream,
			Read
		);
	}

	public static IWaveCurve ReadCurve(NetStream stream) {
		return new WaveCurveFlat(stream);
	}
		
	public static IDirectionCurve ReadDCurve(NetStream stream) {
		return new FlatDirectionCurve(stream);
	}


		
	public static IEnnemyWaveRoot ReadEnnemyWaveRoot(NetStream stream, WeaponFlat[] all_weaponsMSeq, IList<IDirectionCurve> all_Dcurves, IList<IWaveCurve> all_curves, IList<AnimationCurve> all_Animationcurves) {
		// Type byte 0 builds a level message, 1 a bullet-like wave, 2 a wave with curve, and 3 a
		// rescue target. Any other value logs an error and returns null.
		int type = stream.ReadByte ();
		switch (type) {
		case 0:
			return new MessageLevelFlat(stream);
		case 1:
			return new EnnemyWaveLikeBulletFlat(stream);
		case 2:
			return new EnnemyWaveWithCurveFlat(stream, all_weaponsMSeq, all_Dcurves, all_curves, all_Animationcurves);
		case 3:
			return new RescueTargetFlat(stream, all_Dcurves, all_curves, all_Animationcurves);
		}
		Debug.LogError ("Mauvais type de données !");
		return null;
	}

	public static IBulletWeaponScriptableROOT ReadWeaponScriptable(NetStream stream, WeaponFlat[] all_weaponsMSeq, IList<IDirectionCurve> all_dcurves, IList<IWaveCurve> all_curves, IList<AnimationCurve> all_Animationcurves) {
		// Type bytes 0 to 4 select the flat weapon class to build. Any other value logs an error
		// and returns null.
		int type = stream.ReadByte ();
		switch (type) {
		case 0:
			return new FlatBulletWeaponScriptable(stream, all_weaponsMSeq, all_dcurves, all_curves, all_Animationcurves);
		case 1:
			return new FlatBulletWeaponAnimScriptable(stream);
		case 2:
			return new FlatLaserScriptable(stream);
		case 3:
			return new FlatBulletWeaponExplosionScriptable(stream);
		case 4:
			return new FlatBulletWeaponSpawnEnnemyScriptable(stream, all_weaponsMSeq, all_dcurves, all_curves, all_Animationcurves);
		}
		Debug.LogError("MAUVAIS FORMAT");
		return null;
	}

	public static WeaponFlat ReadWeapon(NetStream stream) {
		return new WeaponFlat(stream);
	}

	public static AnimationCurve ReadAnimationCurve(NetStream stream) {
		// The keyframes are read as a table using `ReadKeyFrame`, the counterpart of
		// `WriteAnimationCurve`.
		return new AnimationCurve(stream.ReadTab<Keyframe>(ReadKeyFrame));
	}

	public static int ReadIndice (NetStream stream) {
		// Reading a short into an int keeps −1 as −1 for `ReadList`.
		return stream.ReadShort();
	}

	public static T ReadList<T> (NetStream stream, IList<T> curves) where T : class {
		int indice = ReadIndice(stream);
		// −1 means absent. An index past the end of the list throws.
		if (indice == -1)
			return null;
		return curves[indice];
	}

	public static void WriteKeyFrame (NetStream stream, Keyframe a) {
		// The field order must match `ReadKeyFrame`, whose object initializer reads in the same
		// textual order.
		stream.WriteFloat(a.inTangent);
		stream.WriteFloat(a.outTangent);
		stream.WriteFloat(a.value);
		stream.WriteFloat(a.time);
		stream.WriteInt(a.tangentMode);
	}
	public static Keyframe ReadKeyFrame (NetStream stream) {
		return new Keyframe() {
			inTangent = stream.ReadFloat(),
			outTangent = stream.ReadFloat(),
			value = stream.ReadFloat(),
			time = stream.ReadFloat(),
			tangentMode = stream.ReadInt()
		};
	}

	public static void WriteAnimationCurve(NetStream stream, AnimationCurve a) {
		// Writes the curve's keyframes as a table, each one through `WriteKeyFrame`.
		stream.WriteTab<Keyframe>(WriteKeyFrame, a.keys);
	}

}
