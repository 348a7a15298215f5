/*
 * Each frame, places this object on a circle of radius PositionRayon around the current player,
 * with its angle driven by the chosen mode's music clock.
 */
using UnityEngine;

public class MovePassivCircle : MonoBehaviour
{
	public float PositionRayon;
	public float AngularSpeed = 1f;

	[FloatAngular(0, 8)]
	public float AngularDecal;

	public PapierAMusique.Mode mode = PapierAMusique.Mode.Normal;

	float angular
	{
		get
		{
			// Angle in radians: AngularSpeed full turns per unit of clock time, offset by
			// AngularDecal; for example, time 0.25 at speed 1 gives π/2.
			return PapierAMusique.I(mode).time * AngularSpeed * Mathf.PI * 2 + AngularDecal;
		}
	}

	void Update ()
	{
		Player player = Player.Current;
		if (player == null || player.garage)
		{
			return;
		}
		transform.position = player.transform.TransformPoint(new Vector3(Mathf.Cos(angular), Mathf.Sin(angular),0)*PositionRayon);
	}
}
