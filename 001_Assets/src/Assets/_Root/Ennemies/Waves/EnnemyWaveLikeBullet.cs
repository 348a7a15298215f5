/*
 * Editor-side wave whose spawn count comes from bulletShape.n. Its public fields are exposed
 * through explicit IEnnemyWaveLikeBullet members. Marking, preloading and collecting also go down
 * to bulletShape. Write emits the wave in the layout that EnnemyWaveLikeBulletFlat reads back.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnnemyWaveLikeBullet : EnnemyWave, IEnnemyWaveLikeBullet {
	public int indice_spawn;
	public Vector2 origin;
	[FloatAngular(0,24)]
	public float angular;

	public BulletWeaponScriptable bulletShape;
	public int munitions;
	public BulletEnnemyMover.Direction shotDirectionPlayer;
	[FloatAngular(Mathf.PI, 24)]
	public float angularShotDec;

	int IEnnemyWaveLikeBullet.indice_spawn {
		get  {
			return indice_spawn;
		}
	}
	IBulletWeaponScriptable IEnnemyWaveLikeBullet.bulletShape {
		get  {
			return bulletShape;
		}
	}
	float IEnnemyWaveLikeBullet.angular {
		get  {
			return angular;
		}
	}
	Vector2 IEnnemyWaveLikeBullet.origin {
		get {
			return origin;
		}
	}
	int IEnnemyWaveLikeBullet.munitions {
		get  {
			return munitions;
		}
	}
	BulletEnnemyMover.Direction IEnnemyWaveLikeBullet.shotDirectionPlayer {
		get  {
			return shotDirectionPlayer;
		}
	}
	float IEnnemyWaveLikeBullet.angularShotDec {
		get  {
			return angularShotDec;
		}
	}

	/// <summary>
	/// Depends on bulletShape being assigned, since it reads bulletShape.n.
	/// </summary>
	public override int howManySpawn {
		get  {
			return bulletShape.n;
		}
	}

	public override void MarkActiveEnnemies(bool[] buffer) {
		base.MarkActiveEnnemies(buffer);
		bulletShape.MarkActiveEnnemies(buffer);
	}
	public override void Preload() {
		base.Preload();
		bulletShape.Preload();
	}

	public override void Write(WimpNet.NetStream stream, List<BulletWeaponMultiSeq> allweaponsMSeq, 
		List<DirectionCurve> all_dcurves, List<WaveCurve> all_curves, List<AnimationCurve> all_Animationcurves, List<EnnemyParam> all_ennemis, List<BonusItem> all_bonusses, List<BulletWeaponScriptableROOT> all_weapons)  {
        // A leading byte 1 precedes the common fields. EnnemyWaveFlat's constructor starts after
        // it, so the reader must consume it before building the flat wave.
        stream.WriteByte(1);
		WriteCommon(stream,all_dcurves,  all_curves, all_Animationcurves, all_ennemis, all_bonusses, all_weapons); 
		// The cast keeps only the low 8 bits, so indice_spawn must lie in 0..255 to survive the
		// flat side's ReadByte.
		stream.WriteByte((byte)indice_spawn);
		SerialisationTools.WriteVector2(stream,origin);
		stream.WriteFloat(angular);
		// bulletShape is written as its index in all_weapons; the flat wave reads this index and
		// resolves it in Complete.
		SerialisationTools.WriteTab(stream, all_weapons, bulletShape);

		// These last three fields follow the order of the flat constructor: munitions as an int,
		// the direction as a byte, and angularShotDec as a float.
		stream.WriteInt(munitions);
		stream.WriteByte((byte)shotDirectionPlayer);
		stream.WriteFloat(angularShotDec);
   }

	/// <summary>
	/// The common collection runs first, then bulletShape adds its own references. Write needs
	/// bulletShape and what it uses to be present in the shared lists to find their indices.
	/// </summary>
	public override void Collect(List<BulletWeaponMultiSeq> allweaponsMSeq, List<DirectionCurve> all_dcurves, List<WaveCurve> all_curves, List<AnimationCurve> all_Animationcurves, List<BonusItem> allBonusses, List<BulletWeaponScriptableROOT> allWeapons, List<EnnemyParam> allEnnemis, List<EnnemyWaveRoot> allWaves) {
		CollectCommon(allweaponsMSeq, all_dcurves, all_curves, all_Animationcurves, allBonusses, allWeapons, allEnnemis, allWaves);
		bulletShape.Collect(allweaponsMSeq, all_dcurves, all_curves,  all_Animationcurves, allBonusses, allWeapons, allEnnemis, allWaves);
	}
}
