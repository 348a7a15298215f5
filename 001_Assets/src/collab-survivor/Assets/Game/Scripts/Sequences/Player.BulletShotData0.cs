/*
 * Fires a weapon's bullet patterns on a tick clock. BulletShotData0 wraps one IWeapon and lazily
 * builds one PisteData track per sequence the weapon holds. Each Tick on the outer object ticks
 * every track and reports whether any of them fired. A track counts ticks down; when its counter
 * reaches zero it fires the current item of its sequence, reloads the counter from that item's
 * deltaTime and steps to the next item. Bullet items end in the static CircleShoot, which works
 * out the bullet count, angles, start points and particles, then registers each bullet with the
 * spawner config's managers.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public partial class Player
{

    /// <summary>
    /// WImpl fixes the weapon type held in seqs; the BulletShotData subclass binds it to
    /// BulletWeaponMultiSeq.
    /// </summary>
    public class BulletShotData0<WImpl> where WImpl : IWeapon
    {
        /// <summary>
        /// The weapon whose sequences drive the tracks; checkPistes builds one PisteData per entry
        /// the first time tracks are needed.
        /// </summary>
        public WImpl seqs;
        /// <summary>
        /// Stored by Reset and handed to each track when the tracks are built.
        /// </summary>
        PapierAMusique papierAMusique;

        public BulletShotData0()
        {
        }



        /// <summary>
        /// One track: plays a single sequence of weapon items in order, firing one item each time
        /// its tick countdown reaches zero.
        /// </summary>
        public class PisteData
        {
            PapierAMusique papierAMusique;
            ISequence<IBulletWeaponScriptableROOT> seq;


            /// <summary>
            /// Ticks left before the next shot; Reset sets it to 1, so a fresh track fires on its
            /// first Tick.
            /// </summary>
            int ntick;
            /// <summary>
            /// Shot counter within the current combo. AfterShoot restarts it at 0, and CircleShoot
            /// uses it for the phase, per-tick angle drift and spawn choice.
            /// </summary>
            int index_shoot_repeatition;
            /// <summary>
            /// Counts every shot this track has made and selects the item through w; only Reset
            /// sets it back to 0.
            /// </summary>
            int global_index_shoot_repeatition; // index de la balle courante
            int currentWeapon; // arme actuelle (du combo)

            public PisteData(ISequence<IBulletWeaponScriptableROOT> seq, PapierAMusique p)
            {
                this.seq = seq;
                this.papierAMusique = p;
                Reset();
            }

            /// <summary>
            /// Item to fire now, read from the sequence at the global shot index; what comes back
            /// past the end depends on the ISequence indexer.
            /// </summary>
            public IBulletWeaponScriptableROOT w
            {
                get { return seq[global_index_shoot_repeatition]; }
            }

            public void Reset()
            {
                ntick = 1;
                index_shoot_repeatition = 0; // premier tir du premier combo
                global_index_shoot_repeatition = 0;
                currentWeapon = 0;

            }

            /// <summary>
            /// Tick used by the player ship. Only IBulletWeaponScriptable items emit bullets; any
            /// other item still uses up its tick, advances the track and returns true.
            /// </summary>
            public bool Tick(Transform transform, ConfigIngame.BulletSpawnerConfig[] b, int bonusLevel, FXShooter shooter)
            {
                ntick--;

                if (ntick == 0)
                {
                    // The wait comes from the item about to fire, because AfterShoot moves on only
                    // afterwards. With deltaTime 3 the track fires on calls 1, 4, 7 and so on; the
                    // cast drops any fraction.
                    ntick = (int)w.deltaTime; // tick suivant.

                    if (w is IBulletWeaponScriptable)
                    {
                        CircleShoot((w as IBulletWeaponScriptable), transform, b, bonusLevel, shooter);
                    }
                    AfterShoot();
                    return true;

                }
                return false;
            }




            /// <summary>
            /// Tick used for bullets that carry weapons. It dispatches on the item's interface, and
            /// the first matching branch wins, so an item implementing several interfaces takes the
            /// earliest one.
            /// </summary>
            public bool Tick(Vector2 center, float angular, ConfigIngame.BulletSpawnerConfig[] b, int bonusLevel, LaserBullet lb, int bulletIndice,
                Bullets.BulletData origin = null,
                FXShooter shooter = null
                )
            {
                ntick--;

                if (ntick == 0)
                {
                    ntick = (int)w.deltaTime; // tick suivant.

                    if (w is IBulletWeaponScriptable)
                    {
                        var bws = (w as IBulletWeaponScriptable);
                        // bulletsIndex picks the spawner config out of the array, as the Transform
                        // overload does.
                        CircleShoot(bws, center, angular, b[bws.bulletsIndex],
                            bonusLevel, shooter
                            );
                    }
                    else if (w is ILaserScriptable)
                    {
                        ILaserScriptable ls = w as ILaserScriptable;
                        lb.StartLazer(bulletIndice, ls.nHit, ls.spawns, ls.angulars, ls.periode, ls.tempsCharge, ls.laserSize);
                    }

                    else if (w is IBulletWeaponAnimScriptable)
                    {
                        var i = w as IBulletWeaponAnimScriptable;
                        i.Anim(origin, papierAMusique);
                    }
                    else if (w is IBulletWeaponExplosionScriptable && GlobalWeapons.I != null)
                    {
                        // Reached only when GlobalWeapons.I exists. Without it, an explosion item
                        // falls through to the later checks and, unless it also spawns enemies, to
                        // the error log.
                        var i = w as IBulletWeaponExplosionScriptable;
                        i.Explosion(origin, GlobalWeapons.I);
                    }

                    else if (w is IBulletWeaponSpawnEnnemyScriptable)
                    {
                        var i = w as IBulletWeaponSpawnEnnemyScriptable;
                        i.SpawnEnnemyWave(Menu.I.ennemySP);
                    }
                    else
                    {
                        // Unknown item types are only logged; AfterShoot still runs and the call
                        // reports a shot.
                        Debug.LogError("Mais quel est ce type d'arme ??? " + w);
                    }

                    AfterShoot();
                    return true;

                }
                return false;
            }



            public void CircleShoot(IBulletWeaponScriptable w, Transform transform, ConfigIngame.BulletSpawnerConfig[] b,
                int bonusLevel, FXShooter shooter
                )
            {


                CircleShoot(w, transform, b[w.bulletsIndex], bonusLevel, shooter);
            }

            /// <summary>
            /// Converts the shooter's world position into a fraction of the ConfigIngame rect and
            /// fires straight up, at PI/2.
            /// </summary>
            public void CircleShoot(IBulletWeaponScriptable w, Transform transform, ConfigIngame.BulletSpawnerConfig b,
                int bonusLevel, FXShooter shooter
                )
            {
                Vector2 p = ((ConfigIngame.I.transform as RectTransform).rect).size;

                Vector3 lpos = ConfigIngame.I.transform.InverseTransformPoint(transform.position);

                // The local point is divided by the rect size: in a 1080 by 1920 rect, local point
                // 540, 960 becomes 0.5, 0.5.
                Vector2 center = new Vector2(lpos.x / p.x, lpos.y / p.y);
                CircleShoot(w, center, Mathf.PI / 2, b, bonusLevel, shooter);

            }

            /// <summary>
            /// Forwards this track's combo counter. An item with spawn_ennemy passes that enemy, so
            /// its bullets take the enemy's sprite; no wave is given.
            /// </summary>
            void CircleShoot(IBulletWeaponScriptable w, Vector2 center, float angular,
                ConfigIngame.BulletSpawnerConfig b, int bonusLevel,
                FXShooter shooter = null)
            {
                BulletShotData.CircleShoot(
                    w, b, index_shoot_repeatition, center, angular, bonusLevel, w.spawn_ennemy != null ? w.spawn_ennemy.ennemy : null, null, shooter
                    );

            }
            /// <summary>
            /// Advances to the next item. When Sequences.Step returns the new index unchanged, the
            /// combo counter restarts at 0; otherwise it grows by one.
            /// </summary>
            void AfterShoot()
            {
                global_index_shoot_repeatition++;

                if (Sequences.Step(seq, global_index_shoot_repeatition) == global_index_shoot_repeatition)
                {
                    index_shoot_repeatition = 0;
                }
                else index_shoot_repeatition++;
            }


        }


        /// <summary>
        /// Track i. It is valid only after a Tick has built the tracks, since pistes is null before
        /// that and after Reset.
        /// </summary>
        public PisteData this[int i]
        {
            get
            {
                return pistes[i];
            }
        }


        PisteData[] pistes;

        /// <summary>
        /// Drops the tracks so that the next Tick rebuilds them from seqs with this clock,
        /// restarting every countdown.
        /// </summary>
        public void Reset(PapierAMusique p)
        {
            pistes = null;
            papierAMusique = p;
        }

        /// <summary>
        /// Builds the tracks once, sized by seqs.Count; later changes to seqs are not seen until
        /// Reset clears pistes.
        /// </summary>
        void checkPistes()
        {
            IWeapon weapon = seqs;
            if (pistes == null)
            {
                pistes = new PisteData[seqs.Count];
                for (int i = 0; i < pistes.Length; i++)
                {
                    pistes[i] = new PisteData(weapon[i], papierAMusique);
                }
            }
        }

        /// <summary>
        /// Ticks every track, even after one has fired, so all sequences keep their own timing;
        /// returns true if any track fired. This overload does not check seqs for null.
        /// </summary>
        public bool Tick(Transform transform, ConfigIngame.BulletSpawnerConfig[] b, int bonusLevel = 0, FXShooter shooter = null)
        {
            checkPistes();
            bool shot = false;
            for (int i = 0; i < pistes.Length; i++)
            {
                if (pistes[i].Tick(transform, b, bonusLevel, shooter))
                {
                    shot = true;
                }
            }
            return shot;
        }

        public bool Tick(Vector2 center, float angular, ConfigIngame.BulletSpawnerConfig[] b, int bonusLevel, LaserBullet lb, int bulletIndice,
            Bullets.BulletData bullet = null,
            FXShooter shooter = null
            )
        {
            // A bullet without a weapon never fires, and no tracks are built for it.
            if (seqs == null)
            {
                return false;
            }
            checkPistes();
            bool shot = false;
            for (int i = 0; i < pistes.Length; i++)
            {
                if (pistes[i].Tick(center, angular, b, bonusLevel, lb, bulletIndice, bullet, shooter))
                {
                    shot = true;
                }
            }
            return shot;
        }

        /// <summary>
        /// Shoots from a moving bullet's own center and passes that bullet on as the origin for
        /// animation and explosion items.
        /// </summary>
        public bool Tick(Bullets.BulletData bullet, float angular, ConfigIngame.BulletSpawnerConfig[] bsc, int bonusLevel, LaserBullet lb, int bulletIndice)
        {
            return Tick(bullet.center, angular, bsc, bonusLevel, lb, bulletIndice, bullet, null);
        }

        /// <summary>
        /// Turns the combo counter into a phase. Plain mode wraps: with tickmodulo 3, counters 0 to
        /// 6 give 0,1,2,0,1,2,0. Reverse mode goes up and back: 0,1,2,3,2,1,0, reaching tickmodulo
        /// itself. tickmodulo must be non-zero, since integer % by zero throws.
        /// </summary>
        public static int BWSmodule(IBulletWeaponScriptable bullet, int tick)
        {
            if (!bullet.tickModuloReverse)
            {
                return tick % bullet.tickmodulo;
            }
            int a = tick % (2 * bullet.tickmodulo);
            if (a >= bullet.tickmodulo)
            {
                return bullet.tickmodulo * 2 - a;
            }
            return a;

        }


        /// <summary>
        /// During rage mode with recolouring, in the game scene only, the rage colour wins.
        /// Otherwise the colour is taken from the sprite table at this bonus level, which must
        /// index the colour array.
        /// </summary>
        static Color GetBulletColor(ConfigIngame.BulletSpawnerConfig b, int spriteIndex, int bonusLevel)
        {
            if (LoadingScreen.currentScene == LoadingScreen.LoadingTo.InGame && RageMode.instance != null && RageMode.instance.rageOn && RageMode.instance.recolorBullets)
            {
                return RageMode.instance.bulletColor;
            }
            return b.bm.bullets.s[spriteIndex].color[bonusLevel];
        }

        

        /// <summary>
        /// Fires one volley for item w and returns the number of bullets, ns.
        /// </summary>
        public static int CircleShoot(IBulletWeaponScriptable w, ConfigIngame.BulletSpawnerConfig b, int index_shoot_repeatition,
           Vector2 center, float addonAngular, int bonusLevel, IEnnemyParam ennemy_to_set = null, IEnnemyWave wave = null,
           FXShooter FXShooter = null)
        {

            if(w.playSoundOnFire)
            SoundEventManager.I.PlayLocked(w.sound);

            int a = BWSmodule(w, index_shoot_repeatition);
            // The bullet count grows with the phase: n 3, ntickmoduled 2 and phase 1 give 5
            // bullets. A count of zero or less fires nothing, though the sound and the predefined
            // particles still play.
            int ns = w.n + Mathf.RoundToInt(w.ntickmoduled * a);

             // realSpeed only sets particle speed. Without an explicit speed it comes from the
             // item's tick gap: deltaTime 4 and timeTick 0.05 give 1/(4 × 0.05) = 5.
             float realSpeed = (w.speed > 0) ? w.speed : ((int)w.deltaTime);

             if (w.speed == 0 && realSpeed > 0)
             {
                 realSpeed = 1 / (realSpeed *  PapierAMusique.I(PapierAMusique.Mode.Normal).timeTick);
             }

             const float MaxParticulesSpeed = 9;
             
             // Capped at 9. When realSpeed is 0, no particles are emitted at all.
             if(realSpeed > MaxParticulesSpeed)
             {
                 realSpeed = MaxParticulesSpeed;
             }

            Vector2 fx_position;
            fx_position = new Vector2(0.5f, 0.6f);
            
            // Horizontal scale applied to every x offset of the spawn and fx positions; y offsets
            // are used as they are.
            float W2return = b.bm.bullets.rewidth;
            // FxPreDef emits once per fxPosition entry per volley, whatever the bullet count.
            if (w.fxMode == Particule.FxMode.FxPreDef && FXShooter != null && FXShooter.CanShoot)
            {
                Color particuleColor = GetBulletColor(b, w.spriteindice, bonusLevel);

                for (int i = 0; i < w.fxPosition.Length; i++)
                {
                    if (realSpeed > 0)
                        FXShooter.shootFX.Emit(FXShooter.particule_FX,
                            fx_position
                                + new Vector2(w.fxPosition[i].x * W2return,
                                w.fxPosition[i].y), realSpeed, particuleColor, w.size);
                }
            }

            for (int i = 0; i < ns; i++)
            {

                float angular = w.angular + w.angulartickmoduled * a;
                // Angle in radians: the caller's base angle, a fixed offset, a drift per combo
                // shot, a drift per phase, and the bullet's place in the fan. For ns 3 and angular
                // 0.6 the fan offsets are -0.2, 0 and 0.2, so the outer bullets sit at
                // ±angular·(ns−1)/(2·ns), not ±angular/2. Random mode instead picks uniformly
                // within ±angular/2.
                float ang /*rad*/= addonAngular
                     + w.angularGlobalDec // pa le repeatition!
                     + w.angularDeltaPerTick * index_shoot_repeatition
                     + w.angularDeltaPerTickModuled * a
                     + ((w.randomshoot) ? Random.Range(-angular / 2, angular / 2)
                     : angular * (i - (ns - 1.0f) / 2) / ns);

                Vector2 direction = new Vector2(Mathf.Cos(ang) * w.speedBullet,
                    Mathf.Sin(ang) * w.speedBullet);

                // Spawn offset is none when spawns is empty. Otherwise it cycles per bullet when
                // spawnFirstIndexModuled is set, or per combo shot, so that every bullet of one
                // volley shares a point.
                Vector2 startpos = (w.spawns.Length == 0) ? Vector2.zero :
                    (
                    (w.spawnFirstIndexModuled) ? w.spawns[i % w.spawns.Length] :
                    w.spawns[index_shoot_repeatition % w.spawns.Length]);

                startpos = center +
                    new Vector2(startpos.x * W2return,
                    startpos.y
                    );


                // A FxPerBullet particle starts from the same spawn offset as the bullet, rescaled
                // from the bullet frame into the FX shooter's rect.
                if (FXShooter != null && FXShooter.CanShoot)
                {
                    Color particuleColor = Color.white;

                        particuleColor = GetBulletColor(b, w.spriteindice, bonusLevel);


                    Vector2 RS = FXShooter.rect;

                    Vector2 addon = (w.spawns.Length == 0) ? Vector2.zero :
                    (
                    (w.spawnFirstIndexModuled) ? w.spawns[i % w.spawns.Length] :
                    w.spawns[index_shoot_repeatition % w.spawns.Length]);

                    addon = new Vector2(addon.x * W2return / RS.x,
                    addon.y / RS.y
                    );
                    Vector2 fx_shoot = new Vector2(
                   fx_position.x
                    + addon.x,
                    fx_position.y
                    + addon.y
                    );
                    if (w.fxMode == Particule.FxMode.FxPerBullet)
                    {
                        if (realSpeed > 0)
                            FXShooter.shootFX.Emit(FXShooter.particule_FX,
                            fx_shoot,
                             realSpeed, particuleColor, w.size);
                    }
                }

                // Sprite rotation subtracts PI/2, so a bullet fired straight up gets just
                // angularSprite0. The sprite of ennemy_to_set replaces the item's own. The
                // direction-angle fields are spread across the fan with the same (i−(ns−1)/2)/ns
                // factor.
                int index_b =

                  b.bm.AddBullet(
                    (ennemy_to_set == null) ? w.spriteindice : ennemy_to_set.sprite,
                      direction, startpos, w.angularSprite0 + ang - Mathf.PI / 2, w.angularSpeed, w.angularDirection0 + w.angularDirectionangularFactor * (i - (ns - 1.0f) / 2) / ns, w.angularDirectionangularFactorSpeedD * (i - (ns - 1.0f) / 2) / ns + w.angularDirectionangularFactorSpeed, w, bonusLevel
                    );

                // The optional managers of the spawner config receive the same bullet index, so
                // their data lines up with the bullet.
                if (b.bl != null)
                {
                    b.bl.AddBullet(index_b, ennemy_to_set);
                }

                if (b.bp != null)
                {
                    b.bp.AddBullet(index_b, wave);
                }

                if (b.bs != null)
                {
                    // For bullets that shoot, curve waves take weapon and ammo from their first
                    // phase, falling back to the enemy's weapon. Bullet-like waves take ammo from
                    // the wave. Anything else gets the enemy's weapon with 1000 ammo and relative
                    // direction.
                    if (wave is IEnnemyWaveWithCurve)
                    {
                        var gp = (wave as IEnnemyWaveWithCurve).GetPhase(0);

                        var wp = ConfigIngame.I.PickWeapons<IWeapon>(gp);
                        if (wp == null)
                        {
                            wp = ConfigIngame.I.PickWeapons<IWeapon>(ennemy_to_set);
                        }
                        b.bs.Add(index_b, wp,
                                        gp.munitions, 0, gp.shotDirectionPlayer, gp.angularShotDec);
                    }
                    else if (wave is IEnnemyWaveLikeBullet)
                    {
                        var gp = (wave as IEnnemyWaveLikeBullet);
                        b.bs.Add(index_b,
                                                                                                  ConfigIngame.I.PickWeapons<IWeapon>(ennemy_to_set),
                                        gp.munitions, 0, gp.shotDirectionPlayer, gp.angularShotDec);
                    }
                    else
                    {
                        b.bs.Add(index_b, ConfigIngame.I.PickWeapons<IWeapon>(ennemy_to_set), 1000, 0, BulletEnnemyMover.Direction.Relative, 0);

                    }
                }
            }

            return ns;
        }


    }
}
