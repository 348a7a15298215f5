/*
 * Drops bonus pickups when an enemy bullet dies. AddBullet(int, IEnnemyWave) records each slot's
 * wave, and the OnErase hook keeps that record aligned with the bullet list. HasBeenHit rolls the
 * level-wide drop table and then the wave's own bonuses for the killed slot. Each spawn overload
 * puts an item into bonusBullets and registers it with bonusRegister under the new index.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class BonusSpawner : BulletMoverInfo
{
      public BulletLife bl;
      public Bullets b;

      public BonusRegister bonusRegister;

      [NonSerialized, HideInInspector]
      public IEnnemyWave[] waves;

      public EnnemySp esp;

      public BonusMover bonusBullets;

      #region BulletMoverInfo

      public override int AddBullet(int indice, IBulletWeaponScriptable weapon, int bonusLevel) {
            return indice;
      }

      public int AddBullet(int indice, IEnnemyWave wave) {
            waves[indice] = wave;
            return indice;
      }

      protected new void Awake() {
            waves = new IEnnemyWave[2048];
            // Whenever the bullet list copies slot j into slot i, the wave moves with it.
            b.OnErase += OnErase;
      }

      protected void OnErase(int i, int j) {
            waves[i] = waves[j];
      }

      void spawn(int i, IBonusItem bonus, float percent) {
            // Places the item on a ring. Percent 0.25 is a quarter turn, so dec points along +y;
            // the y part is divided by rewidth, the vector is scaled by 1/3, and gravity is
            // lighter than in the other overloads.
            float a = Mathf.PI * 2 * percent;
            Vector2 dec = new Vector2(Mathf.Cos(a), Mathf.Sin(a) / bonusRegister.b.rewidth) / 3f;
            int k = bonusBullets.AddBullet(bonus.sprite, b.bullets[i].center, 0);
            bonusRegister.AddBullet(k, bonus);
            bonusBullets.dec[k] = dec;
            bonusBullets.Gravity[k] = 0.25f;
            bonusBullets.aimant[k] = bonus.aimant;
      }

      void spawn(int i, IBonusItem bonus) {
            // An item of type CurrentActif is replaced by the currently configured active item.
            if(bonus.type == BonusItem.BonusType.CurrentActif) {
                  bonus = ConfigIngame.I.CurrentActif;
            }
            int k = bonusBullets.AddBullet(bonus.sprite, b.bullets[i].center, 0);
            bonusRegister.AddBullet(k, bonus);
            bonusBullets.dec[k] = Vector2.zero;
            bonusBullets.Gravity[k] = 1f;
            bonusBullets.aimant[k] = bonus.aimant;
      }

      void spawn(int i, float circledec, IBonusItem bonus) {
            if(bonus.type == BonusItem.BonusType.CurrentActif) {
                  bonus = ConfigIngame.I.CurrentActif;
            }
            // The position comes from Bullets.bangular around the killed bullet, with 2π times
            // circledec as the angle.
            int k = bonusBullets.AddBullet(bonus.sprite, Bullets.bangular(b.bullets[i], Mathf.PI * 2 * circledec, b.rewidth, 0.5f), 0);
            bonusRegister.AddBullet(k, bonus);
            bonusBullets.dec[k] = Vector2.zero;
            bonusBullets.Gravity[k] = 1f;
            bonusBullets.aimant[k] = bonus.aimant;
      }

      public override HitStatus HasBeenHit(int i, float damage, HitStatus status) {
            // Only a live hit can trigger drops, and every path returns the incoming status
            // unchanged.
            if(status != HitStatus.Alive) { return status; }

            if(bl.life[i] <= 0) {
                  for(int j = 0; j < Mathf.Min(esp.Level.Numbers.Length, esp.Level.bonusesLength); j++) {
                        float rand = Random.Range(0f, 1f);
                        // An entry rarer than one per enemy is a chance per kill: Numbers 10 with
                        // 50 enemies gives 10/50 = 20%.
                        if(esp.Level.Numbers[j] < esp.Level.CountEnnemis) {
                              if(rand < esp.Level.Numbers[j] / (float) esp.Level.CountEnnemis) {
                                    spawn(i, esp.Level.bonus(j));
                              }
                        }else {
                              // Otherwise the count scales with starting life. startlife 20,
                              // Numbers 100 and CountLife 1000 give 2 plus a roll in [0,1], so a
                              // fractional part such as 0.4 becomes a 40% chance of one extra
                              // item. The count is clamped to 0..4.
                              float pos = (bl.startlife[i] * esp.Level.Numbers[j] / esp.Level.CountLife) + rand;
                              for(int k = Mathf.Clamp((int) pos,0,4), l = 0; l < k; l++) {
                                    spawn(i, (float) l / k + Random.Range(0f, 2 * Mathf.PI), esp.Level.bonus(j));
                              }
                        }
                  }
                  if(waves[i] != null) {
                        switch(waves[i].BonusMode) {
                              case BonusMode.Random: {
                                          // Random mode casts the wave to EnnemyWaveFlat and
                                          // passes it to Player.FilterBonus before rolling, but
                                          // only when its bonuses array is non-empty.
                                          var flat = waves[i] as EnnemyWaveFlat;
                                          if(flat.bonuses.Length != 0) {
                                                Player.FilterBonus(flat);
                                          }

                                          // Each entry draws its own roll, and the first success
                                          // ends the loop, so at most one wave bonus drops.
                                          for(int j = 0; j < Mathf.Min(waves[i].bonusRand.Length, waves[i].bonusesLength); j++) {
                                                float rand = Random.Range(0f, 1f);
                                                if(rand < waves[i].bonusRand[j]) {
                                                      spawn(i, waves[i].bonus(j));
                                                      break;
                                                }
                                          }
                                          break;
                                    }
                              case BonusMode.All: {
                                          // All mode drops every bonus, evenly spaced: with 4
                                          // bonuses the percents are 0, 0.25, 0.5 and 0.75.
                                          for(int j = 0; j < waves[i].bonusesLength; j++) {
                                                spawn(i, waves[i].bonus(j), j / (float) waves[i].bonusesLength);
                                          }
                                          break;
                                    }
                        }
                  }
            }
            return status;
      }
      #endregion
}
