/*
 * Describes a weapon step that fires nothing and instead switches a bullet's animation: Anim
 * stores animationIndex on the bullet and stamps its birthdate with the score's current time. It
 * reports zero damage and marks no enemies. Write appends the index as one byte after the shared
 * header, and kind tag 1 identifies this type in the stream.
 */
using System.Collections.Generic;

using UnityEngine;

using static Bullets;
using static PapierAMusique;

public class BulletWeaponAnimScriptable : 
  BulletWeaponScriptableROOT, IBulletWeaponAnimScriptable
{
  public int animationIndex;

  int IBulletWeaponAnimScriptable.animationIndex { get { return animationIndex; } }

  public override float Degats() { return 0; }
  public void Anim(BulletData bbd, PapierAMusique papierAMusique) {
    bbd.animIndex=animationIndex;
    bbd.birthdate=papierAMusique.time;
  }

  public override void MarkActiveEnnemies(bool[] buffer) { }

  public override void Preload() {
  }

  public override void Write(WimpNet.NetStream stream, List<BulletWeaponMultiSeq> allweaponsMSeq, List<DirectionCurve> all_dcurves, List<WaveCurve> all_curves, List<AnimationCurve> all_Animationcurves, List<EnnemyParam> all_ennemis, List<BonusItem> all_bonusses, List<BulletWeaponScriptableROOT> all_weapons)
  {
    Write(stream);
    // Only the low eight bits are written, so indices must stay within 0–255 to read back intact.
    stream.WriteByte((byte)animationIndex);
  }
  
  public override void Collect(List<BulletWeaponMultiSeq> allweaponsMSeq, List<DirectionCurve> all_dcurves, List<WaveCurve> all_curves, List<AnimationCurve> all_Animationcurves, List<BonusItem> allBonuses, List<BulletWeaponScriptableROOT> allWeapons, List<EnnemyParam> allEnnemis, List<EnnemyWaveRoot> allWaves) { }

  /// <summary>
  /// The Flat counterpart reads this byte back after its base constructor has run.
  /// </summary>
  public override byte kind_serialisation { get { return 1; } }
}
