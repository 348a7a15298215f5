/*
 * Abstract base for waves rebuilt from a NetStream. The constructor reads the fields shared by all
 * wave kinds and keeps the enemy and bonuses only as indices. Complete, run once all tables are
 * read, turns those indices into objects from the shared tables. Subclasses read their own fields
 * after the base constructor, and they supply duration and howManySpawn. The copy constructor
 * yields a wave that shares every array and reference with its source.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using WimpNet;

public abstract class EnnemyWaveFlat : IEnnemyWaveRoot, IEnnemyWave {
    public int pauseBetweenInt {
        get; set;
    }
    public int pauseAfterInt {
        get; set;
    }
    public PapierAMusique.TimeUnit pauseBetween {
        get; set;
    }
    public PapierAMusique.TimeUnit pauseAfter {
        get; set;
    }
    /// <summary>
    /// The underlying value of the time unit times the count; for example, a unit value of 4 with
    /// pauseBetweenInt 3 gives 12.
    /// </summary>
    public int ntickToWait {
        get {
            return (int)pauseBetween * pauseBetweenInt;
        }
    }
    public int ntickToWaitAfter {
        get {
            return (int)pauseAfter * pauseAfterInt;
        }
    }
    public bool repeat {
        get; set;
    }
    public Vector2[] dec {
        get; set;
    }
    public bool[] shotAllowed {
        get; set;
    }
    public int[] shotAllowedMask {
        get; set;
    }
    public BonusMode BonusMode {
        get; set;
    }
    public float[] bonusRand {
        get; set;
    }
    /// <summary>
    /// Filled by Complete; null until then, so bonusesLength and bonus(i) need Complete to have
    /// run.
    /// </summary>
    public IBonusItem[] bonuses;
    int IEnnemyWave.bonusesLength {
        get {
            return bonuses.Length;
        }
    }

    /// <summary>
    /// -1 means no enemy: Complete leaves ennemy null, and MarkActiveEnnemies and Preload then skip
    /// it.
    /// </summary>
    private int indice_ennemy;
    public IEnnemyParam ennemy {
        get; set;
    }
    IBonusItem IEnnemyWave.bonus(int i) {
        return bonuses[i];
    }

    /// <summary>
    /// Indices into the shared bonus table, kept until Complete replaces them with objects.
    /// </summary>
    private int[] bonusses_indice;


    /// <summary>
    /// The read order must match the writer: enemy index, pauseAfter unit byte and count,
    /// pauseBetween unit byte and count, dec, shotAllowed, shotAllowedMask, bonusRand, BonusMode as
    /// a short, then the bonus indices.
    /// </summary>
    public EnnemyWaveFlat(NetStream stream)  {
        indice_ennemy = SerialisationTools.ReadIndice(stream);
        pauseAfter = (PapierAMusique.TimeUnit)stream.ReadByte();
        pauseAfterInt = stream.ReadInt();
        pauseBetween = (PapierAMusique.TimeUnit)stream.ReadByte();
        pauseBetweenInt = stream.ReadInt();
        dec = stream.ReadTabSmallLength<Vector2>(SerialisationTools.ReadVector2);
        shotAllowed = stream.ReadBoolsShortLength();
        shotAllowedMask = stream.ReadIntsShortLength();
        bonusRand = stream.ReadFloatsShortLength();
        BonusMode = (BonusMode)stream.ReadShort();
        bonusses_indice = stream.ReadTabSmallLength(s => SerialisationTools.ReadIndice(s));
    }

    /// <summary>
    /// Arrays are reference types, so the copy and the source share dec, shotAllowed,
    /// shotAllowedMask, bonusRand, bonuses and the index array; a change to one shows in the other.
    /// </summary>
    public EnnemyWaveFlat(EnnemyWaveFlat c) {
        indice_ennemy = c.indice_ennemy;
        pauseAfter = c.pauseAfter;
        pauseAfterInt = c.pauseAfterInt;
        pauseBetween = c.pauseBetween;
        pauseBetweenInt = c.pauseBetweenInt;
        dec = c.dec;
        shotAllowed = c.shotAllowed;
        shotAllowedMask = c.shotAllowedMask;
        bonusRand = c.bonusRand;
        BonusMode = c.BonusMode;
        bonusses_indice = c.bonusses_indice;
        bonuses = c.bonuses;
        ennemy = c.ennemy;
    }


    public abstract int duration {
        get;
    }
    public abstract int howManySpawn {
        get;
    }
    public virtual void MarkActiveEnnemies(bool[] buffer) {
        if (ennemy != null)
            ennemy.MarkActiveEnnemies(buffer);

    }
    public virtual void Preload() {
        if (ennemy != null) {
            ennemy.Preload();
        }
    }
    /// <summary>
    /// Must run after all tables are read. A bonus index outside all_bonusses throws here.
    /// </summary>
    public virtual void Complete(IList<FlatEnnemyParam> all_ennemis, IList<IBonusItem> all_bonusses, IList<IBulletWeaponScriptableROOT> all_weapons, IEnnemyWaveRoot[] all_waves) {
        if (indice_ennemy != -1)
            ennemy = all_ennemis[indice_ennemy];
        bonuses = Array.ConvertAll(bonusses_indice, (int x) => {
            return all_bonusses[x];
        });
    }

}
