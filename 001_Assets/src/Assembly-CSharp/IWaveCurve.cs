/*
 * Indexable curve of points with a bezier flag, a limit, its parts and a debug flag.
 */
using UnityEngine;

public interface IWaveCurve {
	Vector2 this[int i] { get; }

	bool bezier { get; }

	float limit { get; }

	WaveCurve.WaveCurvePart[] parts { get; }
	bool debug { get; }
}
