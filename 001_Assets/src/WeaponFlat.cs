/*
 * Weapon read from a stream as sequences of indices, then resolved against the full weapon list in
 * Complete.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class WeaponFlat : MultiSeqFlat<IBulletWeaponScriptableROOT>, IWeapon
{
  public WeaponFlat(WimpNet.NetStream stream) : base(stream) { }
  
  public void Preload() {
    ForEach(x => x.Preload());
  }

  public void Complete(IList<FlatEnnemyParam> all_ennemis, IList<IBonusItem> all_bonusses, IList<IBulletWeaponScriptableROOT> all_weapons, IEnnemyWaveRoot[] all_waves) {
    // Convert must run first, because sequences stays null until it does. The cast requires every
    // resolved element to be a FlatBulletWeaponScriptableROOT.
    Convert(all_weapons);

    ForEach(x=>((FlatBulletWeaponScriptableROOT)x).Complete(all_ennemis, all_bonusses, all_weapons, all_waves));
  }

  void IWeapon.ForEach(Action<IBulletWeaponScriptableROOT> f) { ForEach(f); }
}
