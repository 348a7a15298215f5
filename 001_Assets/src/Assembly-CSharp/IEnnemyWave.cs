/*
 * Declares enemy wave contracts in layers. The timed root has wait ticks and a spawn count. Above
 * it sits a wave of one enemy type with pauses, offsets, shot permissions and bonuses.
 * Curve-driven and bullet-shaped variants build on that wave, while IRescueTarget and
 * IMessageLevel build directly on the root.
 */
using UnityEngine;

public interface IEnnemyWaveRoot : TimedObject, IMarkEnnemy {
    int ntickToWait { get; }
    int ntickToWaitAfter { get; }

    void Preload();

    int howManySpawn { get; }
}

public interface IEnnemyWave : IEnnemyWaveRoot {
    IEnnemyParam ennemy { get; }
    
    /// <summary>
    /// Each pause is offered both as a TimeUnit and as an int.
    /// </summary>
    PapierAMusique.TimeUnit pauseAfter { get; }
    int pauseAfterInt { get; }
    PapierAMusique.TimeUnit pauseBetween { get; }
    int pauseBetweenInt { get; }

    Vector2[] dec { get; }

    bool[] shotAllowed { get; }
    int[] shotAllowedMask { get; }

    float[] bonusRand { get; }
    int bonusesLength { get; }
    IBonusItem bonus(int i);
    BonusMode BonusMode { get; }
}

public interface IEnnemyWaveWithCurve : IEnnemyWave {
    float percentSilent { get; }
    EnnemyWaveWithCurve.IPhase GetPhase(int i);

    int nPerCircle { get; }
    int phasesLength { get; }
}

public interface IEnnemyWaveLikeBullet : IEnnemyWave {
    int indice_spawn { get; }

    IBulletWeaponScriptable bulletShape { get; }

    float angular { get; }

    Vector2 origin { get; }

    int munitions { get; }

    BulletEnnemyMover.Direction shotDirectionPlayer { get; }

    float angularShotDec { get; }
}
