/*
 * Declares a level's enemy and life counts, bonuses, difficulty depth, follow-up levels and
 * sequence types, and the rescue-target wave contract.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public interface ILevel {
    int CountEnnemis { get; }
    int CountLife { get; }
    int [] Numbers { get; }
	int bonusesLength { get; }
	IBonusItem bonus(int i);
	int DepthDifficulty { get; }
    int[] NextLevels { get; }
    /// <summary>
    /// The converter takes an ISequence&lt;IEnnemyWaveRoot&gt; and returns T, so callers reach the
    /// level's wave sequences only through the converted list.
    /// </summary>
    List<T> ConvertAll<T>(Converter<ISequence<IEnnemyWaveRoot>, T> func);
    SOSSequenceType[] Types { get; }
}
/// <summary>
/// Rescue targets are timed wave steps with speed curves, path and circle curves, a sprite and a
/// catch duration.
/// </summary>
public interface IRescueTarget : IEnnemyWaveRoot {
    float baseSpeed { get; }
    float targetSpeed { get; }

    AnimationCurve speedCurve { get; }
    float curveDuration { get; }

    Vector2 offset { get; }

    IWaveCurve curve { get; }
    IWaveCurve circleCurve { get; }
    float circleSpeed { get; }
    float circleRadius { get; }
    float circleOffset { get; }
    float speedRotation { get; }
    int spriteIndex { get; }
    float catchDuration { get; }

    float decrementSpeed { get; }
}
