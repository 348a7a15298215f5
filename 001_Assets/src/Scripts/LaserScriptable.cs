/*
 * Describes a laser weapon twice: as an editor asset with public fields, and as a flat object
 * rebuilt from a NetStream. The asset's Write emits the base weapon data and then angulars,
 * laserSize, nHit, periode and tempsCharge. The flat constructor reads them back in that same
 * order. Both types expose the values through ILaserScriptable and report a fixed damage of 1000.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using WimpNet;

public class LaserScriptable : BulletWeaponScriptableROOT, ILaserScriptable
{

    [Header("nombre de répétitions")]
    public int nHit;
    /// <summary>
    /// Only bounds the inspector slider; values read from a stream are not clamped.
    /// </summary>
    [Range(0, 5f)]
    public float laserSize = 1f;
    [Header("temps total")]
    public float periode = 5f;
    [Header("temps de chargement")]
    public float tempsCharge;

    [FloatAngular(0f, 12)]
    public float[] angulars;


    /// <summary>
    /// The explicit members return the fields themselves, so angulars hands out the same array, not
    /// a copy.
    /// </summary>
    int ILaserScriptable.nHit
    {
        get
        {
            return nHit;
        }
    }
    float ILaserScriptable.periode
    {
        get
        {
            return periode;
        }
    }
    float ILaserScriptable.tempsCharge
    {
        get
        {
            return tempsCharge;
        }
    }
    float ILaserScriptable.laserSize
    {
        get
        {
            return laserSize;
        }
    }

    float[] ILaserScriptable.angulars
    {
        get
        {
            return angulars;
        }
    }
    /// <summary>
    /// Fixed at 1000 whatever the laser settings are; FlatLaserScriptable.Degats repeats the value,
    /// so change both together.
    /// </summary>
    public override float Degats()
    {
        return 1000;
    }
    public override void MarkActiveEnnemies(bool[] buffer)
    {
    }
    public override void Preload()
    {
    }

    public override byte kind_serialisation
    {
        get
        {
            return 2;
        }
    }
    public override void Write(NetStream stream, List<BulletWeaponMultiSeq> allweaponsMSeq, List<DirectionCurve> all_dcurves, List<WaveCurve> all_curves, List<AnimationCurve> all_Animationcurves, List<EnnemyParam> all_ennemis, List<BonusItem> all_bonusses, List<BulletWeaponScriptableROOT> all_weapons)
    {
        // Base data must come before the laser fields because the flat constructor hands the
        // stream to its base constructor first; any reordering here shifts every later read.
        Write(stream);
        stream.WriteFloats(angulars);
        stream.WriteFloat(laserSize);
        stream.WriteInt(nHit);
        stream.WriteFloat(periode);
        stream.WriteFloat(tempsCharge);
    }

    public override void Collect(List<BulletWeaponMultiSeq> allweaponsMSeq, List<DirectionCurve> all_dcurves, List<WaveCurve> all_curves, List<AnimationCurve> all_Animationcurves, List<BonusItem> allBonusses, List<BulletWeaponScriptableROOT> allWeapons, List<EnnemyParam> allEnnemis, List<EnnemyWaveRoot> allWaves)
    {
    }
}


public class FlatLaserScriptable : FlatBulletWeaponScriptableROOT, ILaserScriptable
{
    /// <summary>
    /// The base constructor consumes the base weapon data before the five laser fields are read.
    /// </summary>
    public FlatLaserScriptable(NetStream stream)
    : base(stream)
    {
        angulars = stream.ReadFloats();
        laserSize = stream.ReadFloat();
        nHit = stream.ReadInt();
        periode = stream.ReadFloat();
        tempsCharge = stream.ReadFloat();
    }
    public float[] angulars { get; set; }
    public float laserSize { get; set; }
    public int nHit { get; set; }
    public float periode { get; set; }
    public float tempsCharge { get; set; }
    public override float Degats()
    {
        return 1000;
    }
    public override void MarkActiveEnnemies(bool[] buffer)
    {
    }
    public override void Preload()
    {
    }

    /// <summary>
    /// There is nothing to resolve against the given lists, so the object stays as it was read.
    /// </summary>
    public override void Complete(IList<FlatEnnemyParam> all_ennemis, IList<IBonusItem> all_bonusses, IList<IBulletWeaponScriptableROOT> all_weapons, IEnnemyWaveRoot[] all_waves)
    {
    }
}
