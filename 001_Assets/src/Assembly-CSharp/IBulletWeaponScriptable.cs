/*
 * Declares the data contracts for timed bullet weapons. The root part is shared with lasers and is
 * all that weapon sequences need: timing, preloading, damage and spawn points. The full interface
 * describes a bullet pattern, speed curve, angular stepping, chained events, effects, sound,
 * targeting and offsets. Every member is a getter or a method, so implementations are read-only
 * through these interfaces.
 */
using UnityEngine;

/// <summary>
/// Inherits duration and repeat from TimedObject and the bool-buffer marking pass from IMarkEnnemy,
/// so any weapon step can be timed in a sequence and can mark enemies.
/// </summary>
public interface IBulletWeaponScriptableROOT : TimedObject, IMarkEnnemy {
    void Preload();
	/// <summary>
	/// deltaTime is typed as PapierAMusique.TimeUnit, not as a raw number.
	/// </summary>
	PapierAMusique.TimeUnit deltaTime { get; }

    /// <summary>
    /// Degats returns a float and is a separate member from the int damage property of the derived
    /// interface.
    /// </summary>
    float Degats();

	Vector2[] spawns { get; }
}

/// <summary>
/// Extends the root with everything needed to spawn and steer bullets.
/// </summary>
public interface IBulletWeaponScriptable : IBulletWeaponScriptableROOT {
	BulletWeaponScriptable.Kind kind { get; }

	/// <summary>
	/// WeaponDemo uses bulletsIndex directly as an index into an array sized by
	/// WeaponsData.I.playersBulletSpawnConfig.Length, so it must stay below that length.
	/// </summary>
	int bulletsIndex { get; }
	int spriteindice { get; }

	int n { get; }

	float angular { get; }
	float angularSprite0 { get; }
	float angularSpeed { get; }

	float speedBullet { get; }

	AnimationCurve speedVariation { get; }
	float timeToReachMax { get; }

	float angularDirection0 { get; }
	float angularDirectionangularFactor { get; }
	float angularDirectionangularFactorSpeed { get; }
	float angularDirectionangularFactorSpeedD { get; }

	bool randomshoot { get; }

	float angularDeltaPerTick { get; }
	float angularDeltaPerTickModuled { get; }
	float angularGlobalDec { get; }

	/// <summary>
	/// Tick-modulo group: the modulo and its reverse flag, plus the angle and count used on moduled
	/// ticks.
	/// </summary>
	bool spawnFirstIndexModuled { get; }
	int tickmodulo { get; }
	bool tickModuloReverse { get; }
	float angulartickmoduled { get; }
	float ntickmoduled { get; }

	int damage { get; }

	int eventTime { get; }
	/// <summary>
	/// eventWeapon makes this type recursive, so one weapon step can chain to another through its
	/// event group.
	/// </summary>
	IBulletWeaponScriptable eventWeapon { get; }
	int launchActif { get; }
	int launchExplosion { get; }
	bool eventDestroy { get; }
	bool DoEventOnDestroy { get; }
	IEnnemyWave spawn_ennemy { get; }

	Particule.FxMode fxMode { get; }
	Vector2[] fxPosition { get; }

	float size { get; }
	float speed { get; }
	bool playSoundOnFire { get; }

	/// <summary>
	/// sound is a RefAudioClip, the same reference type that SoundManagerTest resolves through
	/// SoundEventManager.findcfg.
	/// </summary>
	RefAudioClip sound { get; }

	bool invicibleBullet { get; }

	float visionRadius01 { get; }
	float visionAngleInDegree { get; }
	float timeToTarget { get; }
	float angularSpeedTarget { get; }

	bool setSpeedOnTarget { get; }
	float speedOnTarget { get; }
	bool dieWhenLoseTarget { get; }

	float amplitudeOffsetX { get; }
	float frequenceOffsetX { get; }

	float amplitudeOffsetY { get; }
	float frequenceOffsetY { get; }

	/// <summary>
	/// Offsets come in four parallel sets: X and Y amplitude, and X and Y frequency. Each set has
	/// an evaluate flag, a curve and a curve length, so adding a set means adding all three
	/// members.
	/// </summary>
	bool doOffset { get; }
	bool evaluateAmplitudeX { get; }
	AnimationCurve curveAmplitudeX { get; }
	float curveAmplitudeX_Length { get; }

	bool evaluateFrequenceX { get; }
	AnimationCurve curveFrequenceX { get; }
	float curveFrequenceX_Length { get; }

	bool evaluateAmplitudeY { get; }
	AnimationCurve curveAmplitudeY { get; }
	float curveAmplitudeY_Length { get; }

	bool evaluateFrequenceY { get; }
	AnimationCurve curveFrequenceY { get; }
	float curveFrequenceY_Length { get; }
}
