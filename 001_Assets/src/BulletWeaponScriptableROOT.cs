/*
 * Abstract base for weapon step assets: it holds the step timing (deltaTime), spawn points and a
 * kind tag. Subclasses supply damage, preloading, enemy marking, collection and full
 * serialisation. The shared Write emits the common header of tag, timing and spawns, and each
 * subclass calls it before appending its own fields.
 */
using System.Collections.Generic;
using UnityEngine;

using static PapierAMusique;
using static ExternTools;

public abstract class BulletWeaponScriptableROOT : 
  ScriptableObject, IBulletWeaponScriptableROOT, TimedObject, IMarkEnnemy
{
  public TimeUnit deltaTime=TimeUnit.Noire;

  public virtual int duration { get { return 1; } }
  public bool repeat { get { return true; } }
  public Vector2[] spawns;
  /// <summary>
  /// The first byte written, which identifies the concrete subclass in the stream.
  /// </summary>
  public abstract byte kind_serialisation { get; }

  TimeUnit IBulletWeaponScriptableROOT.deltaTime { get { return deltaTime; }}
  Vector2[] IBulletWeaponScriptableROOT.spawns { get { return spawns; }}

  public abstract float Degats();
  public abstract void Preload();
  public abstract void MarkActiveEnnemies(bool[] buffer);

  /// <summary>
  /// Header order: kind tag, deltaTime as one byte, then the spawns array.
  /// </summary>
  public void Write(WimpNet.NetStream stream) {
    stream.WriteByte(kind_serialisation);
    stream.WriteByte((byte)deltaTime);
    // Large arrays are only logged and still written.
    if (spawns.Length>1000)
      Debug.LogError("Serialisation d'un gros tableau");
    stream.WriteTab(SerialisationTools.WriteVector2, spawns);
  }
  public abstract void Write(WimpNet.NetStream stream, List<BulletWeaponMultiSeq> allweaponsMSeq,List<DirectionCurve> all_dcurves, List<WaveCurve> all_curves, List<AnimationCurve> all_Animationcurves, List<EnnemyParam> all_ennemis, List<BonusItem> all_bonusses, List<BulletWeaponScriptableROOT> all_weapons);

  public abstract void Collect(List<BulletWeaponMultiSeq> allweaponsMSeq, List<DirectionCurve> all_dcurves, List<WaveCurve> all_curves, List<AnimationCurve> all_Animationcurves, List<BonusItem> allBonusses, List<BulletWeaponScriptableROOT> allWeapons, List<EnnemyParam> allEnnemis, List<EnnemyWaveRoot> allWaves);
}
