/*
 * Flat form of the animation step, rebuilt from a stream: after the base constructor's reads it
 * reads the animation index byte. Anim, like the asset version, stores the index and birthdate on
 * the bullet.
 */
using WimpNet;

using System.Collections.Generic;

using UnityEngine;

using static Bullets;
using static PapierAMusique;

public class FlatBulletWeaponAnimScriptable : 
  FlatBulletWeaponScriptableROOT, IBulletWeaponAnimScriptable 
{
  public FlatBulletWeaponAnimScriptable(NetStream stream) : base(stream) {
    // Reads the single byte that BulletWeaponAnimScriptable.Write appends.
    animationIndex=stream.ReadByte();
  }

  public override float Degats() { return 0; }
  public int animationIndex { get; set; }

  public void Anim(BulletData bbd, PapierAMusique papierAMusique) {
    bbd.animIndex=animationIndex;
    bbd.birthdate=papierAMusique.time;
  }

  public override void MarkActiveEnnemies(bool[] buffer) { }

  public override void Preload() { }


  public override void Complete(IList<FlatEnnemyParam> all_ennemis, IList<IBonusItem> all_bonusses, IList<IBulletWeaponScriptableROOT> all_weapons, IEnnemyWaveRoot[] all_waves) { }
}
