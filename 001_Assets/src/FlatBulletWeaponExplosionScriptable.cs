/*
 * Flat form of the explosion step, rebuilt from a stream in the order
 * BulletWeaponExplosionScriptable.Write uses. Explosion converts the type into the two destroy
 * flags and passes the triggering bullet when it must be spared.
 */
using WimpNet;

using System.Collections.Generic;

using UnityEngine;

using static Bullets;
using static PapierAMusique;

public class FlatBulletWeaponExplosionScriptable : 
  FlatBulletWeaponScriptableROOT, IBulletWeaponExplosionScriptable  
{
  public FlatBulletWeaponExplosionScriptable(NetStream stream) : base(stream) {
    // Read order must stay byte, float, int, bool to match the writer.
    explosionType=(GlobalWeapons.ExplosionType)stream.ReadByte();
    explosionDuration=stream.ReadFloat();
    explosionDammage=stream.ReadInt();
    thisEnnemyIsImmunToThisExplosion=stream.ReadBool();
  }
  public override float Degats() { return 0; }
  public GlobalWeapons.ExplosionType explosionType { get; set; }
  public float explosionDuration { get; set; }
  public int explosionDammage { get; set; }
  public bool thisEnnemyIsImmunToThisExplosion { get; set; }
  
  public  void Explosion(BulletData bbd, GlobalWeapons gw) {
    // DestroyEnnemiesAndBullets sets both flags.
    gw.EnnemyExplosion(bbd.center, 
      explosionType==GlobalWeapons.ExplosionType.DestroyEnnemies || 
      explosionType==GlobalWeapons.ExplosionType.DestroyEnnemiesAndBullets,
      explosionType==GlobalWeapons.ExplosionType.DestroyBullets || 
      explosionType==GlobalWeapons.ExplosionType.DestroyEnnemiesAndBullets,
      explosionDuration, explosionDammage,
      thisEnnemyIsImmunToThisExplosion?bbd:null);
  }

  public override void MarkActiveEnnemies(bool[] buffer) { }
  public override void Preload() { }
  public override void Complete(IList<FlatEnnemyParam> all_ennemis, IList<IBonusItem> all_bonusses, IList<IBulletWeaponScriptableROOT> all_weapons, IEnnemyWaveRoot[] all_waves) { }
}
