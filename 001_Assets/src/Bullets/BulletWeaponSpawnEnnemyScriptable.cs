/*
 * Defines a weapon kind that deals no damage and instead hands an enemy wave to the level sequence
 * chosen by waveIndex. The editor-side class writes itself to a NetStream and the flat class
 * rebuilds the same data from that stream, so Write and the flat constructor must keep the same
 * field order: base fields, a presence flag, the wave when present, then waveIndex. After the flat
 * constructor has read the stream, Complete has to run so the wave's references to enemies,
 * bonuses, weapons and waves are resolved.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using WimpNet;


public interface IBulletWeaponSpawnEnnemyScriptable : IBulletWeaponScriptableROOT
{
    void SpawnEnnemyWave(EnnemySp esp);
    IEnnemyWaveWithCurve ennemyWave { get; }
    int waveIndex { get; }
}

public class BulletWeaponSpawnEnnemyScriptable : BulletWeaponScriptableROOT, IBulletWeaponSpawnEnnemyScriptable
{
    public EnnemyWaveWithCurve ennemyWave;
    public int waveIndex;

    IEnnemyWaveWithCurve IBulletWeaponSpawnEnnemyScriptable.ennemyWave
    {
        get { return ennemyWave; }
    }

    int IBulletWeaponSpawnEnnemyScriptable.waveIndex
    {
        get { return waveIndex; }
    }

    public override float Degats()
    {
        return 0;
    }

    public void SpawnEnnemyWave(EnnemySp esp)
    {
        // The wave index selects the level sequence from the spawner, and that sequence receives
        // both the wave and the spawner unchanged.
        esp.GetLevelSeq(waveIndex).HandleWave(ennemyWave, esp);
    }

    public override void MarkActiveEnnemies(bool[] buffer)
    {
        if (ennemyWave != null)
            ennemyWave.MarkActiveEnnemies(buffer);
    }



    public override void Preload()
    {
    }

    public override void Write(NetStream stream,
       List<BulletWeaponMultiSeq> allweaponsMSeq,
       List<DirectionCurve> all_dcurves,
       List<WaveCurve> all_curves,
       List<AnimationCurve> all_Animationcurves,
       List<EnnemyParam> all_ennemis,
       List<BonusItem> all_bonusses,
       List<BulletWeaponScriptableROOT> all_weapons)
    {
        Write(stream);
        // The flag tells the reader whether wave data follows; without it a missing wave could not
        // be told apart from the waveIndex that comes next.
        if (ennemyWave)
        {
            stream.WriteBool(true);
            ennemyWave.Write(stream,allweaponsMSeq, all_dcurves, all_curves,all_Animationcurves,all_ennemis,all_bonusses,all_weapons);
        }
        else
            stream.WriteBool(false);

        stream.WriteInt(waveIndex);
    }

    public override void Collect(
        List<BulletWeaponMultiSeq> allweaponsMSeq,
        List<DirectionCurve> all_dcurves,
        List<WaveCurve> all_curves,
        List<AnimationCurve> all_Animationcurves,
        List<BonusItem> allBonuses,
        List<BulletWeaponScriptableROOT> allWeapons,
        List<EnnemyParam> allEnnemis,
        List<EnnemyWaveRoot> allWaves
    )
    {
        // Forwards the shared lists to the wave so everything it references is registered in them
        // as well.
        if (this.ennemyWave != null)
            this.ennemyWave.Collect(allweaponsMSeq, all_dcurves, all_curves, all_Animationcurves, allBonuses, allWeapons, allEnnemis,allWaves);
    }


    public override byte kind_serialisation
    {
        // Constant kind number reported for this weapon class.
        get { return 4; }
    }
}

public class FlatBulletWeaponSpawnEnnemyScriptable : FlatBulletWeaponScriptableROOT ,IBulletWeaponSpawnEnnemyScriptable
{
    public FlatBulletWeaponSpawnEnnemyScriptable(NetStream stream, WeaponFlat[] all_weaponsMSeq, IList<IDirectionCurve> all_dcurves, IList<IWaveCurve> all_curves, IList<AnimationCurve> all_Animationcurves)
        : base(stream)
    {

        // Mirrors the writer: a false flag leaves the wave null, and a read wave that does not
        // implement IEnnemyWaveWithCurve also ends up null through the as cast.
        if (stream.ReadBool())
            ennemyWave = SerialisationTools.ReadEnnemyWaveRoot(stream, all_weaponsMSeq, all_dcurves, all_curves, all_Animationcurves) as IEnnemyWaveWithCurve;

        waveIndex = stream.ReadInt();
    }

    public override Single Degats()
    {
        return 0;
    }
    public IEnnemyWaveWithCurve ennemyWave {get;set;}
    public Int32 waveIndex { get; set; }
    public void SpawnEnnemyWave(EnnemySp esp)
    {
        esp.GetLevelSeq(waveIndex).HandleWave(ennemyWave, esp);
    }

    public override void MarkActiveEnnemies(bool[] buffer)
    {
        if (ennemyWave != null)
            ennemyWave.MarkActiveEnnemies(buffer);
        
    }

    public override void Preload()
    {
        
    }
    
    public override void Complete(IList<FlatEnnemyParam> all_ennemis, IList<IBonusItem> all_bonusses, IList<IBulletWeaponScriptableROOT> all_weapons,IEnnemyWaveRoot[] all_waves)
    {
        if (ennemyWave != null)
        {
            // Only EnnemyWaveFlat has references to resolve here; MessageLevelFlat is accepted
            // with nothing to do, and any other type is only logged as an error.
            if (ennemyWave is EnnemyWaveFlat)
                (ennemyWave as EnnemyWaveFlat).Complete(all_ennemis, all_bonusses, all_weapons,all_waves);
            else if (!(ennemyWave is MessageLevelFlat))
                Debug.LogError("spawn ennemy is " + ennemyWave.GetType());
        }
    }
}
