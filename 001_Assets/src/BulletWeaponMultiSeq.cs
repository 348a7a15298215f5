/*
 * Estimates a weapon's damage output from its sequences. Each sequence's damage is the sum over
 * its items of Degats times their repetition count, plus explosion damage. Its duration adds up
 * each item's steps, converted to seconds through ticksPerSecond. DPS is damage divided by
 * duration, and the weapon total adds every sequence's DPS.
 */
using UnityEngine;

public class BulletWeaponMultiSeq : 
  MultiSeq<BulletWeaponSeqScriptable, BulletWeaponScriptableROOT, IBulletWeaponScriptableROOT>,
  IWeapon
{
  public void Preload() { ForEach(x => x.Preload()); }

  public float multiSeqDPS(float ticksPerSecond = 200) {
    float sum = 0;
    for (int i = 0; i < Count; i++) sum += seqDPS(i, ticksPerSecond);
    return sum;
  }

  public float seqDPS(int seqID, float ticksPerSecond = 200) {
    // A sequence whose duration is zero makes the division yield infinity.
    return seqDamages(seqID) * (1.0f / seqDuration(seqID, ticksPerSecond));
  }

  public float seqDamages(int seqID) {
    float sum = 0;
    for (int j = 0; j < this[seqID].ItemsLength; j++) {
      // Explosion damage below is added once per item and is not multiplied by Length[j].
      sum += this[seqID].getItem(j).Degats()*this[seqID].Length[j];
      if (this[seqID].getItem(j) is IBulletWeaponScriptable) {
        var s=this[seqID].getItem(j) as IBulletWeaponScriptable;
        if (s.launchExplosion!=-1)
          sum+=ExplosionManager.instance.GetDamage(s.launchExplosion);
      }
    }
    return sum;
  }

  public float seqDuration(int seqID, float ticksPerSecond = 200) {
    float s = 0;
    for (int j = 0; j < this[seqID].ItemsLength; j++) {
      // The deltaTime enum is used as a tick count; at 200 ticks per second, a value of 50 makes
      // each step last 0.25 s.
      float t = this[seqID].getItem(j).duration *
                this[seqID].Length[j] *
                (((int)this[seqID].getItem(j).deltaTime) / ticksPerSecond);

      s += t;
    }
    return s;
  }

  void IWeapon.ForEach(System.Action<IBulletWeaponScriptableROOT> f) { ForEach(f); }

}
