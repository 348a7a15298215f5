/*
 * Defines an enemy wave, edited in the Unity inspector, that moves its enemies along curves
 * through an ordered list of phases. It spawns nPerCircle enemies for each entry of dec. Write
 * serializes the wave as a type byte, the shared wave fields, nPerCircle, percentSilent and then
 * the phases. Collect gathers every asset that each phase refers to into shared lists. Phase0
 * holds the settings of one phase and exposes them through IPhase. Phase is the inspector-edited
 * form, while FlatPhase rebuilds a phase from a NetStream and needs Complete afterwards to finish
 * its weapons.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using WimpNet;

[System.Serializable]
public class EnnemyWaveWithCurve : EnnemyWave, IEnnemyWaveRoot, IEnnemyWaveWithCurve, IMarkEnnemy
{
	//VARIABLES
	[Range(0,1)]
	public float percentSilent=0;

	/// <summary>
	/// Ordered phases of the wave. Write, Collect and the marking and preloading methods each walk
	/// them in array order.
	/// </summary>
	public Phase[] phases;

	public int nPerCircle = 1; 

	//PROPERTIES

	float IEnnemyWaveWithCurve.percentSilent{get{return percentSilent;}}
	IPhase IEnnemyWaveWithCurve.GetPhase(int i){return phases[i];}


	int IEnnemyWaveWithCurve.nPerCircle{get {return nPerCircle;}}
	public int phasesLength {get {return phases.Length;}}

	/// <summary>
	/// Total enemies spawned, for example nPerCircle 3 with four dec entries gives 12.
	/// </summary>
	public override int howManySpawn{ get{ return nPerCircle * dec.Length; } }
    //METHODS

    public override void MarkActiveEnnemies(bool[] buffer)
	{
		// The base wave marks its own enemies first, and then each phase adds the enemies its
		// weapons reference to the same buffer.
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
    public override void Write(NetStream stream, List<BulletWeaponMultiSeq> allweaponsMSeq, List<DirectionCurve> all_dcurves, List<WaveCurve> all_curves, List<AnimationCurve> all_Animationcurves, List<EnnemyParam> all_ennemis, List<BonusItem> all_bonusses, List<BulletWeaponScriptableROOT> all_weapons)
    {
		// The leading byte 2 tags this record as a curve wave, ahead of the common fields.
		stream.WriteByte (2);//type

        WriteCommon(stream, all_dcurves, all_curves, all_Animationcurves, all_ennemis, all_bonusses, all_weapons);

        // The cast keeps only the low 8 bits, so a value above 255 wraps, for example 300 is
        // written as 44.
        stream.WriteByte((byte)nPerCircle);
        stream.WriteFloat(percentSilent);

		// Writes the phase count as a short length prefix, then each phase through
		// SerialisationTools.WritePhase with the same asset lists.
		stream.WriteTabShortLength<Phase>((s,p)=>SerialisationTools.WritePhase(allweaponsMSeq,all_dcurves,all_curves,all_Animationcurves,all_ennemis,all_bonusses,all_weapons,s,p), phases);
    }
    public override void Collect(List<BulletWeaponMultiSeq> allweaponsMSeq, List<DirectionCurve> all_dcurves, List<WaveCurve> all_curves, List<AnimationCurve> all_Animationcurves, List<BonusItem> allBonusses, List<BulletWeaponScriptableROOT> allWeapons, List<EnnemyParam> allEnnemis, List<EnnemyWaveRoot> allWaves)
    {
        CollectCommon(allweaponsMSeq, all_dcurves, all_curves, all_Animationcurves, allBonusses, allWeapons, allEnnemis, allWaves);

        // Unlike MarkActiveEnnemies and Preload, this loop has no null check, so phases must be
        // set before Collect runs.
        for (int i = 0; i < phases.Length; i++)
            phases[i].Collect(allweaponsMSeq, all_dcurves, all_curves, all_Animationcurves, allBonusses, allWeapons, allEnnemis, allWaves);
    }

	public enum RotateType{Loop, FollowTimeline, Fixed }

	[System.Serializable]
	public class Phase : Phase0<WaveCurve, DirectionCurve, BulletWeaponMultiSeq>
	{
        public void Collect(List<BulletWeaponMultiSeq> allweaponsMSeq, List<DirectionCurve> all_dcurves, List<WaveCurve> all_curves, List<AnimationCurve> all_Animationcurves, List<BonusItem> allBonusses, List<BulletWeaponScriptableROOT> allWeapons, List<EnnemyParam> allEnnemis, List<EnnemyWaveRoot> allWaves)
        {
            SerialisationTools.Collect(Weapons, allweaponsMSeq);
            // Both curve and curveCircle go into all_curves, while the direction curve goes into
            // its own list.
            SerialisationTools.Collect(curve, all_curves);
            SerialisationTools.Collect(directionCurve, all_dcurves);
            SerialisationTools.Collect(curveCircle, all_curves);


            // After the references themselves are registered, each weapon is walked with the full
            // set of lists: the main weapon first, then every difficulty variant.
            SerialisationTools.CollectWeapon(Weapons, allweaponsMSeq, all_dcurves, all_curves, all_Animationcurves, allBonusses, allWeapons, allEnnemis, allWaves);
            Array.ForEach(WeaponsDifficulty, (BulletWeaponMultiSeq w) => 
                SerialisationTools.CollectWeapon(w, allweaponsMSeq, all_dcurves, all_curves, all_Animationcurves, allBonusses, allWeapons, allEnnemis, allWaves));
        }
	}
	[System.Serializable]
	public class Phase0<WCImpl,DCImpl,WImpl> : ArmedI<IWeapon>, IPhase where WCImpl:IWaveCurve where DCImpl:IDirectionCurve where WImpl:IWeapon
	{
		public bool immortel;
		public int maxLife;
		public float timeTransition;

		IWeapon ArmedI<IWeapon>.Weapons { get {return  Weapons;}}
		/// <summary>
		/// Returns null instead of throwing when there is no array or the index is out of range,
		/// for example d = 2 with two variants.
		/// </summary>
		IWeapon ArmedI<IWeapon>.WeaponsDifficulty(int d){ return WeaponsDifficulty != null && d >= 0 && d < WeaponsDifficulty.Length ? (IWeapon)WeaponsDifficulty [d] : null; }

		public WImpl Weapons;

		public WImpl[] WeaponsDifficulty;

		/// <summary>
		/// Reads Length directly, so unlike the accessor above it needs a non-null
		/// WeaponsDifficulty.
		/// </summary>
		public int WeaponsDifficultyCount { get { return WeaponsDifficulty.Length; } }

		public WCImpl curve;
		
		public WCImpl curveCircle;
		
		public float rayonCircleCurve;
		public float circle_speed;
		
		public float speed;

		[UnityEngine.Header("Rotation")]
		public RotateType rotationType = RotateType.Fixed;

		public DCImpl directionCurve;

		[FloatAngular(Mathf.PI/2)]
		public float angularDec;

		[UnityEngine.Header("Shot direction")]
		public BulletEnnemyMover.Direction shotDirectionPlayer;

		[FloatAngular(0)]
		public float angularShotDec;


		[UnityEngine.Header("Angular")]
		public BulletEnnemyMover.Direction angularFollow = BulletEnnemyMover.Direction.Relative;

		[UnityEngine.Header("Quand est-ce-qu'on tire ?")]
		public PapierAMusique.TimeUnit dt_shot = PapierAMusique.TimeUnit.Croche;
		public int dt_shot_i = 1;
		
		[UnityEngine.Header("Quand est-ce-qu'on tire ? : decalage du cercle")]
		public int decalmyshot;

		public PapierAMusique.TimeUnit dt_shot_dec = PapierAMusique.TimeUnit.DoubleCroche;
		public int dt_shot_dec_i = -1;

		public PapierAMusique.TimeUnit dt_shot_repeat = PapierAMusique.TimeUnit.DoubleCroche;
		public int dt_shot_repeat_i = -1;

		[UnityEngine.Header("Combien de fois tu tires ?")]
		public int munitions;
		
		IWaveCurve EnnemyWaveWithCurve.IPhase.curve {
			get{ return curve; }
		}
		IWaveCurve EnnemyWaveWithCurve.IPhase.curveCircle {
			get{ return curveCircle; }
		}
		bool EnnemyWaveWithCurve.IPhase.immortel {
			get{ return immortel; }
		}
		int EnnemyWaveWithCurve.IPhase.maxLife {
			get{ return maxLife; }
		}
		float EnnemyWaveWithCurve.IPhase.speed {
			get{ return speed; }
		}
		float EnnemyWaveWithCurve.IPhase.timeTransition {
			get{ return timeTransition; }
		}
		float EnnemyWaveWithCurve.IPhase.rayonCircleCurve {
			get{ return rayonCircleCurve; }
		}
		float EnnemyWaveWithCurve.IPhase.circle_speed {
			get{ return circle_speed; }
		}
		EnnemyWaveWithCurve.RotateType EnnemyWaveWithCurve.IPhase.rotationType {
			get{ return rotationType; }
		}
		IDirectionCurve EnnemyWaveWithCurve.IPhase.directionCurve {
			get{ return directionCurve; }
		}
		BulletEnnemyMover.Direction EnnemyWaveWithCurve.IPhase.angularFollow {
			get{ return angularFollow; }
		}
		float EnnemyWaveWithCurve.IPhase.angularDec {
			get{ return angularDec; }
		}
		BulletEnnemyMover.Direction EnnemyWaveWithCurve.IPhase.shotDirectionPlayer {
			get{ return shotDirectionPlayer; }
		}
		float EnnemyWaveWithCurve.IPhase.angularShotDec {
			get{ return angularShotDec; }
		}
		PapierAMusique.TimeUnit EnnemyWaveWithCurve.IPhase.dt_shot {
			get{ return dt_shot; }
		}
		int EnnemyWaveWithCurve.IPhase.dt_shot_i {
			get{ return dt_shot_i; }
		}
		PapierAMusique.TimeUnit EnnemyWaveWithCurve.IPhase.dt_shot_dec {
			get{ return dt_shot_dec; }
		}
		int EnnemyWaveWithCurve.IPhase.dt_shot_dec_i {
			get{ return dt_shot_dec_i; }
		}
		PapierAMusique.TimeUnit EnnemyWaveWithCurve.IPhase.dt_shot_repeat {
			get{ return dt_shot_repeat; }
		}
		int EnnemyWaveWithCurve.IPhase.dt_shot_repeat_i {
			get{ return dt_shot_repeat_i; }
		}
		int EnnemyWaveWithCurve.IPhase.decalmyshot {
			get{ return decalmyshot; }
		}
		int EnnemyWaveWithCurve.IPhase.munitions {
			get{ return munitions; }
		}
		
		//METHODS
		
		public int trip_duration(Vector2 dec)
		{
			// In play mode the tick comes from the freezable PapierAMusique instance; outside play
			// mode a fixed tick is used so the duration can still be computed.
			float tick = Application.isPlaying?PapierAMusique.I(PapierAMusique.Mode.Freezable).timeTick:0.0390625f;

			// Duration in ticks is the floor of curve length over speed over tick. For example, if
			// WaveCurve.to gives 10, speed is 2 and tick is 0.0390625, then 10 / 2 = 5 and 5 /
			// 0.0390625 = 128. With no curve the result is 1.
			return curve==null?1:Mathf.FloorToInt(WaveCurve.to(curve,dec)/speed/tick);
		}
		public void MarkActiveEnnemies(bool[] buffer)
		{
            Mark(this, buffer);
		}
        public void Preload()
        {
            // The cast makes the call bind to the EnnemyWave.Preload overload that takes an
            // ArmedI<IWeapon>.
            EnnemyWave.Preload((ArmedI<IWeapon>)this);
        }
	}

	public class FlatPhase : Phase0<IWaveCurve, IDirectionCurve, IWeapon>
    {
		/// <summary>
		/// Fields are read in one fixed order, and the stream must hold them in exactly that order
		/// or every later value is misread.
		/// </summary>
		public FlatPhase(NetStream stream, WeaponFlat[] all_weaponsMSeq, IList<IDirectionCurve> all_Dcurves, IList<IWaveCurve> all_curves, IList<AnimationCurve> all_Animationcurves)
        {
            immortel = stream.ReadBool();
            maxLife = stream.ReadInt();
            timeTransition = stream.ReadFloat();

            // The main weapon and the difficulty weapons are looked up in all_weaponsMSeq; the
            // difficulty weapons carry a small length prefix.
            Weapons = SerialisationTools.ReadList(stream, all_weaponsMSeq);
            WeaponsDifficulty = stream.ReadTabSmallLength(s => SerialisationTools.ReadList(stream, all_weaponsMSeq));

            curve = SerialisationTools.ReadList(stream, all_curves);
            curveCircle = SerialisationTools.ReadList(stream, all_curves);
            rayonCircleCurve = stream.ReadFloat();
            circle_speed = stream.ReadFloat();
            speed = stream.ReadFloat();

            // Every enum is stored as a single byte and cast back here.
            rotationType = (EnnemyWaveWithCurve.RotateType)stream.ReadByte();

            directionCurve = SerialisationTools.ReadList(stream, all_Dcurves);

            angularFollow = (BulletEnnemyMover.Direction)stream.ReadByte();
            angularDec = stream.ReadFloat();

            shotDirectionPlayer = (BulletEnnemyMover.Direction)stream.ReadByte();
            angularShotDec = stream.ReadFloat();

            // The three time units come first and their three counts after them, an order
            // different from the field declarations.
            dt_shot = (PapierAMusique.TimeUnit)stream.ReadByte();
            dt_shot_dec = (PapierAMusique.TimeUnit)stream.ReadByte();
            dt_shot_repeat = (PapierAMusique.TimeUnit)stream.ReadByte();
            dt_shot_i = stream.ReadInt();
            dt_shot_dec_i = stream.ReadInt();
            dt_shot_repeat_i = stream.ReadInt();

            decalmyshot = stream.ReadInt();
            munitions = stream.ReadInt();
        }

        public void Complete(IList<FlatEnnemyParam> all_ennemis, IList<IBonusItem> all_bonusses, IList<IBulletWeaponScriptableROOT> all_weapons, IEnnemyWaveRoot[] all_waves)
        {
            // The cast to WeaponFlat relies on the constructor having filled the weapons from a
            // WeaponFlat array. Null entries are skipped, but Array.ForEach needs a non-null
            // WeaponsDifficulty.
            if (Weapons != null)
                ((WeaponFlat)Weapons).Complete(all_ennemis, all_bonusses, all_weapons, all_waves);
            Array.ForEach(WeaponsDifficulty, x => { if (x != null) ((WeaponFlat)x).Complete(all_ennemis, all_bonusses, all_weapons, all_waves); });
        }
    }

	/// <summary>
	/// A read-only view of a phase shared by Phase and FlatPhase, so callers can read either form
	/// through GetPhase.
	/// </summary>
	public interface IPhase : ArmedI<IWeapon>, IMarkEnnemy
	{
	    void Preload();

	    IWaveCurve curve { get; }

	    IWaveCurve curveCircle { get;  }

	    bool immortel { get; }
	    int maxLife { get; }
	    float speed { get; }
	    float timeTransition { get; }

	    float rayonCircleCurve { get;  }
	    float circle_speed { get; }
	    EnnemyWaveWithCurve.RotateType rotationType { get; }

	    IDirectionCurve directionCurve { get; }

	    BulletEnnemyMover.Direction angularFollow { get; }
	    float angularDec { get; }
	    BulletEnnemyMover.Direction shotDirectionPlayer { get; }
	    float angularShotDec { get; }
	    PapierAMusique.TimeUnit dt_shot { get; }
	    int dt_shot_i { get; }
	    PapierAMusique.TimeUnit dt_shot_dec { get; }
	    int dt_shot_dec_i { get; }
	    PapierAMusique.TimeUnit dt_shot_repeat { get; }
	    int dt_shot_repeat_i { get; }
	    int decalmyshot { get; }
	    int munitions { get; }

	    //METHODS
	    
	    int trip_duration(Vector2 dec);
	}
}
