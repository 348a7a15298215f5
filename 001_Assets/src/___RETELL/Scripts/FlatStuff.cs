/*
 * Rebuilds a bullet weapon from a NetStream as a plain property bag that implements the same
 * IBulletWeaponScriptable interface as the editor asset, so Degats, Preload and MarkActiveEnnemies
 * reuse the static helpers on BulletWeaponScriptable and give the same results. The base
 * constructor reads deltaTime and spawns first, then the derived constructor reads the remaining
 * fields in the exact order BulletWeaponScriptable.Write emits them after its own base write. The
 * event weapon is stored only as an index during reading, so Complete must be called once every
 * weapon in the list has been constructed.
 */
using System.Collections;
using System.Collections.Generic;
using static PapierAMusique;
using UnityEngine;
using WimpNet;

public abstract class FlatBulletWeaponScriptableROOT :  IBulletWeaponScriptableROOT {

	public abstract float Degats();
	public abstract void Preload();

	/// <summary>
	/// Fixed at one here; it is virtual, so a subclass can change it.
	/// </summary>
	public virtual int duration {
		get {
			return 1;
		}
	}


	
	/// <summary>
	/// Read from a single byte, so only TimeUnit values from 0 to 255 can arrive.
	/// </summary>
	public TimeUnit deltaTime{ get; set; }

	public  bool repeat {
		get {
			return true;
		}
	}

	public Vector2[] spawns { get; set; }


	
	/// <summary>
	/// Runs before the derived constructor, so these two reads always come first in the stream for
	/// every flat weapon.
	/// </summary>
	public FlatBulletWeaponScriptableROOT(NetStream stream){
		deltaTime = (TimeUnit) stream.ReadByte();
		spawns = stream.ReadTab(SerialisationTools.ReadVector2);
	}

	public abstract void MarkActiveEnnemies(bool [] buffer);
	/// <summary>
	/// Second pass after every object is read, used to turn stored indices into references.
	/// </summary>
	public abstract void Complete(IList<FlatEnnemyParam> all_ennemis, IList<IBonusItem> all_bonusses, IList<IBulletWeaponScriptableROOT> all_weapons, IEnnemyWaveRoot[] all_waves);

}




public class FlatBulletWeaponScriptable : FlatBulletWeaponScriptableROOT, IBulletWeaponScriptable {


    /// <summary>
    /// Same formula as the asset: the average of n plus the modulo bonus, times damage, over twice
    /// tickmodulo shots.
    /// </summary>
    public override float Degats()
    {
        return BulletWeaponScriptable.CMPdps(this); 
    }

	public override void MarkActiveEnnemies (bool [] buffer)
	{
		BulletWeaponScriptable.staticMarkActiveEnnemies (this, buffer);
	}

    public override void Preload() {
        BulletWeaponScriptable.staticPreload(this);
    }


	public BulletWeaponScriptable.Kind kind {get;set;}
	public float angular {get;set;}
	public float angularDeltaPerTick {get;set;}
	public float angularDeltaPerTickModuled {get;set;}
	public float angularDirection0 {get;set;}
	public float angularDirectionangularFactor {get;set;}
	public float angularDirectionangularFactorSpeed {get;set;}
	public float angularDirectionangularFactorSpeedD {get;set;}
	public float angularGlobalDec {get;set;}
	public float angularSpeed {get;set;}
	public float angularSprite0 {get;set;}
	public float angulartickmoduled {get;set;}
	public int bulletsIndex {get;set;}
	public int damage {get;set;}
	public bool eventDestroy {get;set;}
    public bool DoEventOnDestroy {get;set;}
	public int eventTime {get;set;}
	public IBulletWeaponScriptable eventWeapon {get;set;}
	public Particule.FxMode fxMode {get;set;}
	public Vector2 [] fxPosition {get;set;}
	public int launchActif {get;set;}
	public int launchExplosion {get;set;}
	public int n {get;set;}
	public float ntickmoduled {get;set;}
	public bool playSoundOnFire {get;set;}
	public bool randomshoot {get;set;}
	public float size {get;set;}
	public RefAudioClip sound {get;set;}
	public bool spawnFirstIndexModuled {get;set;}
    public IEnnemyWave spawn_ennemy { get; set; }
	public float speed {get;set;}
	public float speedBullet {get;set;}
	public AnimationCurve speedVariation {get;set;}
	public int spriteindice {get;set;}
	public int tickmodulo {get;set;}
	public bool tickModuloReverse {get;set;}
	public float timeToReachMax {get;set;}
	public bool invicibleBullet {get;set;}
	public float visionRadius01 {get;set;}
	public float visionAngleInDegree {get;set;}
	public float timeToTarget {get;set;}
	public float angularSpeedTarget {get;set;}
	public bool setSpeedOnTarget {get;set;}
	public float speedOnTarget {get;set;}
	public bool dieWhenLoseTarget {get;set;}
	public float amplitudeOffsetX {get;set;}
	public float frequenceOffsetX {get;set;}
	public float amplitudeOffsetY {get;set;}
	public float frequenceOffsetY {get;set;}
	public bool doOffset {get;set;}
	public bool evaluateAmplitudeX {get;set;}
	public AnimationCurve curveAmplitudeX {get;set;}
	public float curveAmplitudeX_Length {get;set;}
	public bool evaluateFrequenceX {get;set;}
	public AnimationCurve curveFrequenceX {get;set;}
	public float curveFrequenceX_Length {get;set;}
	public bool evaluateAmplitudeY {get;set;}
	public AnimationCurve curveAmplitudeY {get;set;}
	public float curveAmplitudeY_Length {get;set;}
	public bool evaluateFrequenceY {get;set;}
	public AnimationCurve curveFrequenceY {get;set;}
	public float curveFrequenceY_Length {get;set;}


	/// <summary>
	/// Index into the all_weapons list passed to Complete, where -1 means no event weapon; it is
	/// kept until that second pass.
	/// </summary>
	int eventWeaponI;
	/// <summary>
	/// Each read must match the matching write in BulletWeaponScriptable.Write in type and
	/// position. A field added or moved on one side only makes every later value misread.
	/// </summary>
	public FlatBulletWeaponScriptable(NetStream stream, WeaponFlat[] all_weaponsMSeq, IList<IDirectionCurve> all_dcurves, IList<IWaveCurve> all_curves, IList<AnimationCurve> all_Animationcurves) : base(stream){
		kind = (BulletWeaponScriptable.Kind)stream.ReadByte();
		angular = stream.ReadFloat();
		angularDeltaPerTick = stream.ReadFloat();
		angularDeltaPerTickModuled = stream.ReadFloat();
		angularDirection0 = stream.ReadFloat();
		angularDirectionangularFactor = stream.ReadFloat();
		angularDirectionangularFactorSpeed = stream.ReadFloat();
		angularDirectionangularFactorSpeedD = stream.ReadFloat();
		angularGlobalDec = stream.ReadFloat();
		angularSpeed = stream.ReadFloat();
		angularSprite0 = stream.ReadFloat();
		angulartickmoduled = stream.ReadFloat();
		// Written as a byte, so bulletsIndex only survives the round trip in 0 to 255; n and
		// eventTime below follow the same rule.
		bulletsIndex = stream.ReadByte();
		damage = stream.ReadInt();
		eventDestroy = stream.ReadBool();
        DoEventOnDestroy = stream.ReadBool();
		eventTime = stream.ReadByte();
		// Only the index is read here because the target weapon may not be built yet.
		eventWeaponI = SerialisationTools.ReadIndice(stream);
		fxMode = (Particule.FxMode)stream.ReadByte();
		fxPosition = stream.ReadTab(SerialisationTools.ReadVector2);
		launchActif = stream.ReadInt();
		launchExplosion = stream.ReadInt();
		n = stream.ReadByte();
		ntickmoduled = stream.ReadFloat();
		playSoundOnFire = stream.ReadBool();
		randomshoot = stream.ReadBool();
		size = stream.ReadFloat();
		sound = SerialisationTools.ReadRefAudioClip(stream);
		spawnFirstIndexModuled = stream.ReadBool();
		// Presence flag; when false, spawn_ennemy stays null. The as cast also leaves it null if
		// the root read is not an IEnnemyWave.
		if(stream.ReadBool()){
			spawn_ennemy = (SerialisationTools.ReadEnnemyWaveRoot(stream, all_weaponsMSeq, all_dcurves, all_curves, all_Animationcurves)) as IEnnemyWave;
		}
		speed = stream.ReadFloat();
		speedBullet = stream.ReadFloat();
		// The curve is shared, not copied: the stream holds its position in all_Animationcurves.
		speedVariation = SerialisationTools.ReadList (stream, all_Animationcurves);
		// Written as a short, so sprite indices must fit in a 16-bit signed range.
		spriteindice = stream.ReadShort();
		tickmodulo = stream.ReadInt();
		tickModuloReverse = stream.ReadBool();
		timeToReachMax = stream.ReadFloat();

		invicibleBullet = stream.ReadBool();

		visionRadius01 = stream.ReadFloat();
		visionAngleInDegree = stream.ReadFloat();
		timeToTarget = stream.ReadFloat();
		angularSpeedTarget = stream.ReadFloat();
		setSpeedOnTarget = stream.ReadBool();
		speedOnTarget = stream.ReadFloat();
		dieWhenLoseTarget = stream.ReadBool();

		amplitudeOffsetX = stream.ReadFloat();
		frequenceOffsetX = stream.ReadFloat();
		amplitudeOffsetY = stream.ReadFloat();
		frequenceOffsetY = stream.ReadFloat();
		doOffset = stream.ReadBool();
		evaluateAmplitudeX = stream.ReadBool();
		// The curve and its length are in the stream only when the flag is true; otherwise they
		// keep null and 0. The same holds for the three blocks below.
		if(evaluateAmplitudeX){
			curveAmplitudeX = SerialisationTools.ReadList (stream, all_Animationcurves);
			curveAmplitudeX_Length = stream.ReadFloat();
		}
		evaluateFrequenceX = stream.ReadBool();
		if(evaluateFrequenceX){
			curveFrequenceX = SerialisationTools.ReadList (stream, all_Animationcurves);
			curveFrequenceX_Length = stream.ReadFloat();
		}
		evaluateAmplitudeY = stream.ReadBool();
		if(evaluateAmplitudeY){
			curveAmplitudeY = SerialisationTools.ReadList (stream, all_Animationcurves);
			curveAmplitudeY_Length = stream.ReadFloat();
		}
		evaluateFrequenceY = stream.ReadBool();
		if(evaluateFrequenceY){
			curveFrequenceY = SerialisationTools.ReadList (stream, all_Animationcurves);
			curveFrequenceY_Length = stream.ReadFloat();
		}

	}

	/// <summary>
	/// The cast throws if the indexed entry does not implement IBulletWeaponScriptable. Only
	/// EnnemyWaveFlat needs its own Complete, and a MessageLevelFlat has nothing to resolve.
	/// </summary>
	public override void Complete(IList<FlatEnnemyParam> all_ennemis, IList<IBonusItem> all_bonusses, IList<IBulletWeaponScriptableROOT> all_weapons, IEnnemyWaveRoot[] all_waves){
        if (eventWeaponI != -1) {
            this.eventWeapon = (IBulletWeaponScriptable)all_weapons[eventWeaponI];
        }
        if (spawn_ennemy != null) {
            if (spawn_ennemy is EnnemyWaveFlat) {
                ((EnnemyWaveFlat)spawn_ennemy).Complete(all_ennemis, all_bonusses, all_weapons, all_waves);
            }
            else if (spawn_ennemy is MessageLevelFlat) {

            }
            else {
                // Any other wave type is only logged, and loading goes on with that wave
                // unresolved.
                Debug.LogError($"spawn ennemy is {spawn_ennemy.GetType()}");
            }
        }
	}

}
