/*
 * Plain-property copy of a rescue wave rebuilt from a NetStream, implementing IRescueTarget. The
 * constructor reads values in the exact order RescueTarget.Write emits them after its type byte.
 * Curve references are resolved against the supplied lists.
 */
using System.Collections.Generic;
using UnityEngine;

public class RescueTargetFlat : IRescueTarget
{
	public RescueTargetFlat(
		WimpNet.NetStream stream,
		IList<IDirectionCurve> all_Dcurves,
		IList<IWaveCurve> all_curves,
		IList<AnimationCurve> all_Animationcurves
		)
	{
		baseSpeed = stream.ReadFloat();
		targetSpeed = stream.ReadFloat();
		// Curves are resolved through SerialisationTools.ReadList against the lists passed in.
		// all_Dcurves is not used by this constructor.
		speedCurve = SerialisationTools.ReadList(stream, all_Animationcurves);
		curveDuration = stream.ReadFloat();
		float x = stream.ReadFloat();
		float y = stream.ReadFloat();
		offset = new Vector2(x, y);
		curve = SerialisationTools.ReadList(stream, all_curves);
		circleCurve = SerialisationTools.ReadList(stream, all_curves);
		circleSpeed = stream.ReadFloat();
		circleRadius = stream.ReadFloat();
		circleOffset = stream.ReadFloat();
		speedRotation = stream.ReadFloat();
		spriteIndex = stream.ReadInt();

		duration = stream.ReadInt();
		ntickToWaitAfter = stream.ReadInt();

		catchDuration = stream.ReadFloat();
		decrementSpeed = stream.ReadFloat();
	}

	public int howManySpawn { get { return 0; } }
	public int duration { get; set; }
	/// <summary>
	/// Mirrors RescueTarget: there are no spawns, the wait equals the duration, and the wave never
	/// repeats.
	/// </summary>
	public int ntickToWait { get { return duration; } }
	public int ntickToWaitAfter { get; set; }


	public bool repeat { get { return false; } }

	public float baseSpeed { get; set; }
	public float targetSpeed { get; set; }
	public AnimationCurve speedCurve { get; set; }
	public float curveDuration { get; set; }

	public Vector2 offset { get; set; }

	public IWaveCurve curve { get; set; }
	public IWaveCurve circleCurve { get; set; }

	public float circleSpeed { get; set; }
	public float circleRadius { get; set; }
	public float circleOffset { get; set; }

	public float speedRotation { get; set; }

	public int spriteIndex { get; set; }
	public float catchDuration { get; set; }
	public float decrementSpeed { get; set; }


	public void MarkActiveEnnemies(bool[] buffer)
	{
	}

	public void Preload()
	{

	}
}
