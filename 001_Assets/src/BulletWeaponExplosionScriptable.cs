/*
 * Describes a weapon step that triggers an explosion at a bullet's centre through
 * GlobalWeapons.EnnemyExplosion. Its explosionType selects whether enemies, bullets or both are
 * destroyed. Duration and damage are passed through unchanged. When
 * thisEnnemyIsImmunToThisExplosion is set, the triggering bullet is handed over as the source to
 * exclude, and otherwise null is passed. Write appends the four settings after the shared header
 * under kind tag 3.
 */
using System.Collections.Generic;

using UnityEngine;

using static PapierAMusique; 
using static Bullets;

public class BulletWeaponExplosionScriptable : BulletWeaponScriptableROOT, IBulletWeaponExplosionScriptable {
  public GlobalWeapons.ExplosionType explosionType;
  public float explosionDuration;
  public int explosionDammage;
  public bool thisEnnemyIsImmunToThisExplosion;

  GlobalWeapons.ExplosionType IBulletWeaponExplosionScriptable.explosionType { get { return explosionType; } }
  float IBulletWeaponExplosionScriptable.explosionDuration { get { return explosionDuration; } }
  int IBulletWeaponExplosionScriptable.explosionDammage { get { return explosionDammage; } }
  bool IBulletWeaponExplosionScriptable.thisEnnemyIsImmunToThisExplosion { get { return thisEnnemyIsImmunToThisExplosion; } }

  public override float Degats() { return 0; }

  public  void Explosion(BulletData bbd, GlobalWeapons gw) {
    // explosionType is split into two flags: DestroyEnnemiesAndBullets sets both, DestroyEnnemies
    // sets only the first and DestroyBullets only the second.
    gw.EnnemyExplosion(bbd.center, explosionType==GlobalWeapons.ExplosionType.DestroyEnnemies || explosionType==GlobalWeapons.ExplosionType.DestroyEnnemiesAndBullets, explosionType==GlobalWeapons.ExplosionType.DestroyBullets || explosionType==GlobalWeapons.ExplosionType.DestroyEnnemiesAndBullets, explosionDuration, explosionDammage, thisEnnemyIsImmunToThisExplosion?bbd:null);
  }

  public override void MarkActiveEnnemies(bool[] buffer) { }

  public override void Preload() { }

  public override void Write(WimpNet.NetStream stream, List<BulletWeaponMultiSeq> allweaponsMSeq, List<DirectionCurve> all_dcurves, List<WaveCurve> all_curves, List<AnimationCurve> all_Animationcurves, List<EnnemyParam> all_ennemis, List<BonusItem> all_bonusses, List<BulletWeaponScriptableROOT> all_weapons)
  {
    // The field order here (byte, float, int, bool) must match the reads in
    // FlatBulletWeaponExplosionScriptable's constructor.
    Write(stream);
    stream.WriteByte((byte)explosionType);
    stream.WriteFloat(explosionDuration);
    stream.WriteInt(explosionDammage);
    stream.WriteBool(thisEnnemyIsImmunToThisExplosion);
  }
  
  public override void Collect(List<BulletWeaponMultiSeq> allweaponsMSeq, List<DirectionCurve> all_dcurves, List<WaveCurve> all_curves, List<AnimationCurve> all_Animationcurves, List<BonusItem> allBonuses, List<BulletWeaponScriptableROOT> allWeapons, List<EnnemyParam> allEnnemis, List<EnnemyWaveRoot> allWaves) { }

  public override byte kind_serialisation { get { return 3; } }
}
