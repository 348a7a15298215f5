/*
 * Runtime form of the curve wave, rebuilt from a NetStream. The base constructor reads the common
 * wave fields, then nPerCircle, percentSilent and the phases are read as FlatPhase objects.
 * Complete must run after construction: it finishes the base and then each phase's weapons. copy
 * makes a new wave that shares its phases with the original.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using WimpNet;

public class EnnemyWaveWithCurveFlat : EnnemyWaveFlat, IEnnemyWaveRoot, IEnnemyWaveWithCurve
{
	public EnnemyWaveWithCurveFlat(NetStream stream, WeaponFlat[] all_weaponsMSeq, IList<IDirectionCurve> all_Dcurves, IList<IWaveCurve> all_curves, IList<AnimationCurve> all_Animationcurves):base(stream)
    {
        nPerCircle = stream.ReadByte();
        percentSilent = stream.ReadFloat();

        phases = stream.ReadTabSmallLength(s => new EnnemyWaveWithCurve.FlatPhase(s, all_weaponsMSeq, all_Dcurves, all_curves, all_Animationcurves));
    }
	public EnnemyWaveWithCurveFlat(EnnemyWaveWithCurveFlat c):base(c)
	{
		nPerCircle = c.nPerCircle;
		percentSilent = c.percentSilent;
		// The phases array is shared rather than duplicated, so a phase changed through one wave
		// also changes in the copy.
		phases = c.phases;
	}
	public override int howManySpawn{ get{ return nPerCircle * dec.Length; } }

    public override void Complete(IList<FlatEnnemyParam> all_ennemis, IList<IBonusItem> all_bonusses, IList<IBulletWeaponScriptableROOT> all_weapons, IEnnemyWaveRoot[] all_waves)
    {
        base.Complete(all_ennemis, all_bonusses, all_weapons, all_waves);
        foreach (EnnemyWaveWithCurve.FlatPhase p in phases)
	        p.Complete(all_ennemis, all_bonusses, all_weapons, all_waves);
    }

	internal EnnemyWaveWithCurveFlat copy ()
	{
		return new EnnemyWaveWithCurveFlat(this);
	}

    public override int duration
    {
        get
        {
            // The cast binds before the multiplication. For example, pauseAfter 2, pauseAfterInt
            // 1, pauseBetween 1, pauseBetweenInt 3 and four dec entries give 2 + 1 + (3 + 1) * 4 =
            // 19.
            return (int)pauseAfter * pauseAfterInt + 1 + (((int)pauseBetween * pauseBetweenInt +1)*dec.Length);
        }
    }



    public int nPerCircle{get; set;}
    public float percentSilent{get; set;}


    public EnnemyWaveWithCurve.FlatPhase[] phases{get; set;}
    public EnnemyWaveWithCurve.IPhase GetPhase(int i) { return phases[i]; }


    /// <summary>
    /// Throws if phases is null, although MarkActiveEnnemies and Preload below tolerate a null
    /// array.
    /// </summary>
    public int phasesLength {get {return phases.Length;}}

	public override void MarkActiveEnnemies(bool[] buffer)
	{
		base.MarkActiveEnnemies(buffer);
		
		if (phases != null) {
			foreach (var ph in phases) { 
				ph.MarkActiveEnnemies (buffer);
			}
		}
	}
    public override void Preload()
    {
		base.Preload();
		
		if (phases != null)
		{
			foreach (var ph in phases) 
			{
				ph.Preload ();
			}
		}
    }
}
