using System;
using UnityEngine;

/// <summary>
/// Bonuses dropped by enemies: each one pops out along its dec (screen per second, fading away), falls with its Gravity,
/// and, when it is a magnet bonus (aimant), is pulled to the ship.
/// </summary>
public class BonusMover : BulletMover
{
	[NonSerialized]
	public Vector2[] dec;
	[NonSerialized]
	public float[] Gravity;
	[NonSerialized]
	public bool[] aimant;

	/// <summary>
	/// Fall speed (screen per second) at Gravity 1.
	/// </summary>
	public float fallSpeed = 0.15f;
	/// <summary>
	/// How fast the pop-out speed fades (per second).
	/// </summary>
	public float drag = 2f;
	/// <summary>
	/// Speed (screen heights per second) at which the ship pulls magnet bonuses.
	/// </summary>
	public float magnetSpeed = 1.2f;

	public override void Awake()
	{
		base.Awake();
		if (dec == null) {
			dec = new Vector2[Bullets.SIZE];
			Gravity = new float[Bullets.SIZE];
			aimant = new bool[Bullets.SIZE];
		}
	}

	public override Vector2 Simulate(float dt, Bullets.BulletData b, int i)
	{
		Vector2 p = b.center;
		Player player = Player.Current;
		if (aimant[i] && player && !player.dead) {
			Vector2 to = bullets.to01Position(player.transform.localPosition) - p;
			float dist = new Vector2(to.x / rewidth, to.y).magnitude;
			float step = magnetSpeed * dt;
			return step >= dist ? p + to : p + to * (step / dist);
		}
		p += dec[i] * dt;
		dec[i] *= Mathf.Exp(-drag * dt);
		p.y -= Gravity[i] * fallSpeed * dt;
		return p;
	}

	/// <summary>
	/// A bonus popped above the screen falls back: only the ones below it, or off its sides and not pulled back, are lost.
	/// </summary>
	public override void Check_OutOfScreen(Bullets.BulletData b, int i, float margin)
	{
		float sx = b.size * rewidth + margin;
		float sy = b.size + margin;
		if (b.center.y < -sy || (!aimant[i] && (b.center.x < -sx || b.center.x > 1 + sx))) {
			OutOfScreen(i);
		}
	}

	protected override void OnErase(int i, int j)
	{
		dec[i] = dec[j];
		Gravity[i] = Gravity[j];
		aimant[i] = aimant[j];
		base.OnErase(i, j);
	}
}
