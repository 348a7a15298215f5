using System;
using System.Collections.Generic;
using System.Security;
using static PapierAMusique;
using UnityEngine;
using UnityEngine.Serialization;
using WimpNet;


/// <summary>
/// Authoring asset for one bullet weapon. The explicit interface members below expose its fields,
/// so the static helpers here serve both this asset and FlatBulletWeaponScriptable, which is
/// rebuilt from the stream.
/// </summary>
public class BulletWeaponScriptable : BulletWeaponScriptableROOT, IBulletWeaponScriptable {
	
	public enum Kind {
		Ennemy, Player, Active
	}
	
	public override float Degats() {
		return CMPdps(this);
    }

    public override void MarkActiveEnnemies(bool[] buffer) {
        staticMarkActiveEnnemies(this, buffer);
    }

    
    /// <summary>
    /// Shared by the asset and the flat class. The spawned wave and the event weapon are optional,
    /// so each one is visited only when set.
    /// </summary>
    public static void staticMarkActiveEnnemies(IBulletWeaponScriptable s, bool[] buffer) {
        if (s.spawn_ennemy != null) {
            s.spawn_ennemy.MarkActiveEnnemies(buffer);
        }
        
        if (s.eventWeapon != null) {
            s.eventWeapon.MarkActiveEnnemies(buffer);
        }
    }



    public override void Preload() {
        staticPreload(this);
    }
    
    
    /// <summary>
    /// Each preload runs only when its feature is in use. The sound is skipped unless
    /// playSoundOnFire is set, and a launchExplosion of -1 means no explosion.
    /// </summary>
    public static void staticPreload(IBulletWeaponScriptable s) {
        
        if ( s.playSoundOnFire ) {
            SoundEventManager.I.Preload(s.sound);
        }
        
        
        if (s.spawn_ennemy != null) {
            s.spawn_ennemy.Preload();
        }
        
        
        
        if (s.eventWeapon != null) {
            s.eventWeapon.Preload();
        }
        
        
        if (s.launchExplosion != -1) {
            ExplosionManager.instance.PreloadExplosion(s.launchExplosion);
        }
        
        
    }

	public Kind kind;
	public string bulletScriptName;
	public int bulletsIndex;
	public int spriteindice;
	public BulletSprite bulletSprite = null;
	/// <summary>
	/// Written to the stream as a single byte, so it must stay within 0 to 255.
	/// </summary>
	public int n = 1; //nombre de solutions généré pour chaque point de vision croisé
	[Tooltip("amplitude du tir")]
	public float angular = ((float)Math.PI) * 2/3; //amplitude du tir
	[Tooltip("angle de départ de la sprite")]
	public float angularSprite0 = (float)Math.PI; //angle de départ de la sprite
	[Tooltip("vitesse de rotation sur elle même de la sprite")]
	public float angularSpeed = 0; //vitesse de rotation sur elle même de la sprite
	[Tooltip("vitesse du bullet (écran par seconde)")]
	public float speedBullet = 0.35f; //vitesse du bullet (écran par seconde)
	public AnimationCurve speedVariation = AnimationCurve.Linear(0, 1, 1, 1);
	public float timeToReachMax = 0; //temps pour atteindre le plein dégât
	[Tooltip("angle de rotation de la trajectoire du bullet (rd par seconde)")]
	public float angularDirection0; //angle de rotation de la trajectoire du bullet (rd par seconde)
	[Tooltip("angle de rotation de la trajectoire du bullet (rd par seconde) qui sera multiplié par l'indice du tir (gauche ou droite)")]
	public float angularDirectionangularFactor; //angle de rotation de la trajectoire du bullet (rd par seconde) qui sera multiplié par l'indice du tir (gauche ou droite)
	[Tooltip("l'accélération de l'angle de rotation de la trajectoire du bullet")]
	public float angularDirectionangularFactorSpeed; //l'accélération de l'angle de rotation de la trajectoire du bullet
	[Tooltip("l'accélération de l'angle de rotation de la trajectoire du bullet qui sera multiplié par l'indice du tir (gauche ou droite)")]
	public float angularDirectionangularFactorSpeedD; //l'accélération de l'angle de rotation de la trajectoire du bullet qui sera multiplié par l'indice du tir (gauche ou droite)
	public bool randomshoot; //modifier à la générarion un tir aléatoire
	public float angularDeltaPerTick; //angle de rotation au fur et à mesure des tirs. l'angle n'est pas obligatoirement correct
	public float angularDeltaPerTickModuled; //angle de rotation au fur et à mesure du modulo des tirs. l'angle n'est pas obligatoirement correct
	public float angularGlobalDec; //angle de rotation globale après un tir. l'angle n'est pas obligatoirement correct
	public bool spawnFirstIndexModuled = true; //réinitialiser le modulo au tir
	public int tickmodulo = 1; //nombre de tir avant la réinitialisation
	public bool tickModuloReverse;
	public float angulartickmoduled; //angle de rotation de la trajectoire du bullet (rd par seconde) modulé
	public float ntickmoduled; //combien sont ajouté suivant la valeur du modulo
	public int damage; //dégats de chaque tir
	/// <summary>
	/// Written to the stream as a single byte, so it must stay within 0 to 255.
	/// </summary>
	public int eventTime = 60;
	public BulletWeaponScriptable eventWeapon; //tir qui est déclenché simulatanément à la fin d'un tir
	public bool eventDestroy; //tir est détruit ensuite
	public bool DoEventOnDestroy; //arme de fin
	/// <summary>
	/// -1 means no extra active; any other value is passed through unchanged.
	/// </summary>
	public int launchActif = -1; //-1 -> rien, x -> actif n en plus
	/// <summary>
	/// -1 means no explosion; preload and serialisation keep that sentinel.
	/// </summary>
	public int launchExplosion = -1; //explosion qui apparait sur la position du tir
	public EnnemyWave spawn_ennemy;
	public Particule.FxMode fxMode = Particule.FxMode.FxPerBullet; //comment le fx sont placé
	public Vector2[] fxPosition; //position par rapport au vaisseau
	public float size = 1; //echelle du tir
	/// <summary>
	/// The range only limits the inspector slider; values set from code are not clamped.
	/// </summary>
	[Range(0, 9)]
	public float speed; //vitesse de déplacement du vaissau
	[Header("Logic")]
	public bool invicibleBullet = false;
	[Header("Sounds")]
	public bool playSoundOnFire = false;
	public RefAudioClip sound; //auido trigger
	[Header("Offset Sin")]
	public bool doOffset = false;
    /// <summary>
    /// Assets saved under the field name amplitudeOffset still load into this field.
    /// </summary>
    [FormerlySerializedAs("amplitudeOffset")]
    public float amplitudeOffsetX = 0;
    [SerializeField]
    SinInfos amplitudeX;
    /// <summary>
    /// Curve and length are only serialised when evaluate is true. Otherwise the flat side leaves
    /// them at their defaults.
    /// </summary>
    [Serializable]
    class SinInfos {
        public bool evaluate;
        public AnimationCurve curve;
        public float length;
    }
    

    /// <summary>
    /// Assets saved under the field name frequenceOffset still load into this field.
    /// </summary>
    [FormerlySerializedAs("frequenceOffset")]
    public float frequenceOffsetX = 0;

    [SerializeField]
    SinInfos frequenceX;

	public float amplitudeOffsetY = 0;

    [SerializeField]
	SinInfos amplitudeY;
	public float frequenceOffsetY = 0;

    [SerializeField]
	SinInfos frequenceY;
	[Header("Targets")]
	public float visionRadius01; //distance de visibilité du sinus en écran 01
	public float visionAngleInDegree; //distance de voisibilité du sinus en degree angulaire
	public float timeToTarget; //temps pour arriver à cible
	public float angularSpeedTarget; //vitesse angulaire vers la cible
	public bool setSpeedOnTarget; //vitesse constante vers la cible en fonction de air temps vers la cible
	public float speedOnTarget; //si pas de temps complexe vers la cible conserve ce temps
	public bool dieWhenLoseTarget; //meurt quand la cible n'existe plus
	/// <summary>
	/// These getters return the fields under the same names the flat class uses, so shared code
	/// reads either type the same way.
	/// </summary>
	IBulletWeaponScriptable IBulletWeaponScriptable.eventWeapon => this.eventWeapon;
	Particule.FxMode IBulletWeaponScriptable.fxMode => this.fxMode;
	Vector2[] IBulletWeaponScriptable.fxPosition => this.fxPosition;
	float IBulletWeaponScriptable.size => this.size;
    float IBulletWeaponScriptable.speed => speed;
    bool IBulletWeaponScriptable.playSoundOnFire => playSoundOnFire;
    RefAudioClip IBulletWeaponScriptable.sound => sound;
    bool IBulletWeaponScriptable.invicibleBullet => invicibleBullet;
    float IBulletWeaponScriptable.visionRadius01 => visionRadius01;
    float IBulletWeaponScriptable.visionAngleInDegree => visionAngleInDegree;
    float IBulletWeaponScriptable.timeToTarget => timeToTarget;
    float IBulletWeaponScriptable.angularSpeedTarget => angularSpeedTarget;
    bool IBulletWeaponScriptable.setSpeedOnTarget => setSpeedOnTarget;
    float IBulletWeaponScriptable.speedOnTarget => speedOnTarget;
    bool IBulletWeaponScriptable.dieWhenLoseTarget => dieWhenLoseTarget;
    float IBulletWeaponScriptable.amplitudeOffsetX => amplitudeOffsetX;
    float IBulletWeaponScriptable.frequenceOffsetX => frequenceOffsetX;
    float IBulletWeaponScriptable.amplitudeOffsetY => amplitudeOffsetY;
    float IBulletWeaponScriptable.frequenceOffsetY => frequenceOffsetY;
    bool IBulletWeaponScriptable.doOffset => doOffset;
    bool IBulletWeaponScriptable.evaluateAmplitudeX => amplitudeX.evaluate;
    AnimationCurve IBulletWeaponScriptable.curveAmplitudeX => amplitudeX.curve;
    float IBulletWeaponScriptable.curveAmplitudeX_Length => amplitudeX.length;
    bool IBulletWeaponScriptable.evaluateFrequenceX => frequenceX.evaluate;
    AnimationCurve IBulletWeaponScriptable.curveFrequenceX => frequenceX.curve;
    float IBulletWeaponScriptable.curveFrequenceX_Length => frequenceX.length;
    bool IBulletWeaponScriptable.evaluateAmplitudeY => amplitudeY.evaluate;
    AnimationCurve IBulletWeaponScriptable.curveAmplitudeY => amplitudeY.curve;
    float IBulletWeaponScriptable.curveAmplitudeY_Length => amplitudeY.length;
    bool IBulletWeaponScriptable.evaluateFrequenceY => frequenceY.evaluate;
    AnimationCurve IBulletWeaponScriptable.curveFrequenceY => frequenceY.curve;
    float IBulletWeaponScriptable.curveFrequenceY_Length => frequenceY.length;
    BulletWeaponScriptable.Kind IBulletWeaponScriptable.kind => this.kind;
    int IBulletWeaponScriptable.bulletsIndex => this.bulletsIndex;
    int IBulletWeaponScriptable.spriteindice => this.spriteindice;
    int IBulletWeaponScriptable.n => this.n;
    float IBulletWeaponScriptable.angular => this.angular;
    float IBulletWeaponScriptable.angularSprite0 => this.angularSprite0;
    float IBulletWeaponScriptable.angularSpeed => this.angularSpeed;
    float IBulletWeaponScriptable.speedBullet => this.speedBullet;
    AnimationCurve IBulletWeaponScriptable.speedVariation => this.speedVariation;
    float IBulletWeaponScriptable.timeToReachMax => timeToReachMax;
    float IBulletWeaponScriptable.angularDirection0 => angularDirection0;
    float IBulletWeaponScriptable.angularDirectionangularFactor => angularDirectionangularFactor;
    float IBulletWeaponScriptable.angularDirectionangularFactorSpeed => angularDirectionangularFactorSpeed;
    float IBulletWeaponScriptable.angularDirectionangularFactorSpeedD => angularDirectionangularFactorSpeedD;
    bool IBulletWeaponScriptable.randomshoot => randomshoot;
    float IBulletWeaponScriptable.angularDeltaPerTick => angularDeltaPerTick;
    float IBulletWeaponScriptable.angularDeltaPerTickModuled => angularDeltaPerTickModuled;
    float IBulletWeaponScriptable.angularGlobalDec => angularGlobalDec;
    bool IBulletWeaponScriptable.spawnFirstIndexModuled => spawnFirstIndexModuled;
    int IBulletWeaponScriptable.tickmodulo => tickmodulo;
    bool IBulletWeaponScriptable.tickModuloReverse => tickModuloReverse;
    float IBulletWeaponScriptable.angulartickmoduled => angulartickmoduled;
    float IBulletWeaponScriptable.ntickmoduled => ntickmoduled;
    int IBulletWeaponScriptable.damage => damage;
    int IBulletWeaponScriptable.eventTime => eventTime;
    bool IBulletWeaponScriptable.eventDestroy => eventDestroy;
    bool IBulletWeaponScriptable.DoEventOnDestroy => DoEventOnDestroy;
    int IBulletWeaponScriptable.launchActif => launchActif;
    int IBulletWeaponScriptable.launchExplosion => launchExplosion;
    IEnnemyWave IBulletWeaponScriptable.spawn_ennemy => spawn_ennemy;

    /// <summary>
    /// Averages damage over two full modulo cycles (tickmodulo * 2 ticks). The sum and the division
    /// are both integer, so the result is truncated before it becomes a float: a total of 25 over 4
    /// ticks gives 6, not 6.25. tickmodulo must be at least 1, otherwise N stays 0 and the division
    /// throws.
    /// </summary>
    public static float CMPdps(IBulletWeaponScriptable bw) {

		int N = 0;
		int dpsInTime = 0;
		for (int i = 0; i < bw.tickmodulo * 2; i ++) {
			int modi = Player.BulletShotData0<BulletWeaponMultiSeq>.BWSmodule (bw, i);
			N ++;
			// Mathf.RoundToInt sends halves to the even integer, so 0.5 becomes 0 and 1.5 becomes
			// 2. With ntickmoduled at 0 every tick fires n bullets: n = 3 and damage = 5 give 15.
			int nAmmo = bw.n + Mathf.RoundToInt ((float)(modi) * bw.ntickmoduled);
			dpsInTime += nAmmo * bw.damage;
		}
		return dpsInTime / N;
	}
    
    /// <summary>
    /// Must run before Write. Write stores curves and weapons as indices into these lists, so
    /// anything not collected here has no index to write. The event weapon is collected recursively
    /// and then added itself.
    /// </summary>
    public override void Collect(
        List<BulletWeaponMultiSeq> allweaponsMSeq, List<DirectionCurve> all_dcurves, List<WaveCurve> all_curves, List<AnimationCurve> all_Animationcurves, List<BonusItem> allBonusses, List<BulletWeaponScriptableROOT> allWeapons, List<EnnemyParam> allEnnemis, List<EnnemyWaveRoot> allWaves){
        SerialisationTools.CollectWeaponsRoot(this, allWeapons);
        SerialisationTools.Collect(speedVariation, all_Animationcurves);
        SerialisationTools.Collect(amplitudeX.curve, all_Animationcurves);
        SerialisationTools.Collect(frequenceX.curve, all_Animationcurves);
        SerialisationTools.Collect(frequenceY.curve, all_Animationcurves);
        SerialisationTools.Collect(amplitudeY.curve, all_Animationcurves);
        if (spawn_ennemy != null) {
            spawn_ennemy.Collect(allweaponsMSeq, all_dcurves, all_curves, all_Animationcurves, allBonusses, allWeapons, allEnnemis, allWaves);
        }
        if (eventWeapon != null ) {
            eventWeapon.Collect(allweaponsMSeq, all_dcurves, all_curves, all_Animationcurves, allBonusses, allWeapons, allEnnemis, allWaves);
            SerialisationTools.CollectWeaponsRoot(eventWeapon, allWeapons);
        }
    }
    public override byte kind_serialisation => 0;

    /// <summary>
    /// The field order here must match the FlatBulletWeaponScriptable constructor exactly. Any
    /// change on one side needs the same change on the other.
    /// </summary>
    public override void Write(NetStream stream,
        List<BulletWeaponMultiSeq> allweaponsMSeq, List<DirectionCurve> all_dcurves, List<WaveCurve> all_curves, List<AnimationCurve> all_Animationcurves, List<EnnemyParam> all_ennemis, List<BonusItem> all_bonusses, List<BulletWeaponScriptableROOT> all_weapons){
        // The base fields come first because the flat base constructor reads them before the
        // subclass reads anything.
        this.Write(stream);
        stream.WriteByte((byte)this.kind);
        stream.WriteFloat(angular);
        stream.WriteFloat(angularDeltaPerTick);
        stream.WriteFloat(angularDeltaPerTickModuled);
        stream.WriteFloat(angularDirection0);
        stream.WriteFloat(angularDirectionangularFactor);
        stream.WriteFloat(angularDirectionangularFactorSpeed);
        stream.WriteFloat(angularDirectionangularFactorSpeedD);
        stream.WriteFloat(angularGlobalDec);
        stream.WriteFloat(angularSpeed);
        stream.WriteFloat(angularSprite0);
        stream.WriteFloat(angulartickmoduled);
        // Narrowed to a byte, so values must stay within 0 to 255.
        stream.WriteByte((byte)bulletsIndex);
        stream.WriteInt(damage);
        stream.WriteBool(eventDestroy);
		stream.WriteBool(DoEventOnDestroy);
        stream.WriteByte((byte)eventTime);
        // Stored as an index into all_weapons. The reader resolves it in Complete and treats -1 as
        // no event weapon.
        SerialisationTools.WriteTab<BulletWeaponScriptableROOT>(stream, all_weapons, this.eventWeapon);
        stream.WriteByte((byte)fxMode);
        stream.WriteTab(SerialisationTools.WriteVector2, fxPosition);
        stream.WriteInt(launchActif);
        stream.WriteInt(launchExplosion);
        // Narrowed to a byte, so values must stay within 0 to 255.
        stream.WriteByte((byte)n);
        stream.WriteFloat(ntickmoduled);
        stream.WriteBool(playSoundOnFire);
        stream.WriteBool(randomshoot);
        stream.WriteFloat(size);
        SerialisationTools.WriteRefAudio(stream, sound);
        stream.WriteBool(spawnFirstIndexModuled);
        // This flag tells the reader whether a wave follows. Without it the reader could not tell
        // wave data from the next field.
        if (spawn_ennemy) {
            stream.WriteBool(true);
            spawn_ennemy.Write(stream, allweaponsMSeq, all_dcurves,all_curves, all_Animationcurves, all_ennemis, all_bonusses, all_weapons);
        }
        else {
            stream.WriteBool(false);
        }
        stream.WriteFloat (speed);
		stream.WriteFloat (speedBullet);
		// Stored as an index into all_Animationcurves, so the curve must have been collected.
		SerialisationTools.WriteTab (stream, all_Animationcurves, speedVariation);
		// Narrowed to a short.
		stream.WriteShort((short)this.spriteindice);
		stream.WriteInt (tickmodulo);
		stream.WriteBool (tickModuloReverse);
		stream.WriteFloat (timeToReachMax);

        stream.WriteBool (invicibleBullet);

		stream.WriteFloat (visionRadius01);
		stream.WriteFloat (visionAngleInDegree);
		stream.WriteFloat (timeToTarget);
		stream.WriteFloat (angularSpeedTarget);
		stream.WriteBool (setSpeedOnTarget);
		stream.WriteFloat (speedOnTarget);
		stream.WriteBool (dieWhenLoseTarget);

		stream.WriteFloat (amplitudeOffsetX);
		stream.WriteFloat (frequenceOffsetX);
		stream.WriteFloat (amplitudeOffsetY);
		stream.WriteFloat (frequenceOffsetY);
		stream.WriteBool (doOffset);
		// Each curve and its length follow only when the flag is true. The reader checks the same
		// flag before reading them.
		stream.WriteBool (amplitudeX.evaluate);
		if (amplitudeX.evaluate) {
			SerialisationTools.WriteTab (stream, all_Animationcurves, amplitudeX.curve);
			stream.WriteFloat (amplitudeX.length);
		}
		stream.WriteBool (frequenceX.evaluate);
		if (frequenceX.evaluate) {
			SerialisationTools.WriteTab (stream, all_Animationcurves, frequenceX.curve);
			stream.WriteFloat (frequenceX.length);
		}
		stream.WriteBool (amplitudeY.evaluate);
		if (amplitudeY.evaluate) {
			SerialisationTools.WriteTab (stream, all_Animationcurves, amplitudeY.curve);
			stream.WriteFloat (amplitudeY.length);
		}
		stream.WriteBool (frequenceY.evaluate);
		if (frequenceY.evaluate) {
			SerialisationTools.WriteTab (stream, all_Animationcurves, frequenceY.curve);
			stream.WriteFloat (frequenceY.length);
		}
	}
}




/// <summary>
/// A sequence of bullet weapons. Its error state comes from the shared sequence check.
/// </summary>
public class BulletWeaponSeqScriptable : SequenceScriptableObject<BulletWeaponScriptableROOT, IBulletWeaponScriptableROOT> {

    public override bool error => Sequences.error<IBulletWeaponScriptableROOT>(this);

}
