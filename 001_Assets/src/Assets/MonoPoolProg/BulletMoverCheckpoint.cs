using System;
using UnityEngine;

/// <summary>
/// The checkpoint line of the infinite mode: Spawn sends it down from the top of the screen;
/// it is crossed once it has passed the ship (or left the screen).
/// </summary>
public class BulletMoverCheckpoint : BulletMover
{
	public static BulletMoverCheckpoint instance;

	public int sprite;
	/// <summary>
	/// Screen heights per second.
	/// </summary>
	public float speed = 0.2f;
	public float startY = 1.1f;

	[NonSerialized]
	public bool crossed;

	public override void Awake()
	{
		base.Awake();
		instance = this;
	}

	protected override void OnDestroy()
	{
		if (instance == this) {
			instance = null;
		}
		base.OnDestroy();
	}

	public void Spawn()
	{
		crossed = false;
		AddBullet(sprite, new Vector2(0.5f, startY), 0);
	}

	public override Vector2 Simulate(float dt, Bullets.BulletData b, int i)
	{
		Vector2 p = b.center + new Vector2(0, -speed * dt);
		Player player = Player.Current;
		if (!crossed && player && p.y < bullets.to01Position(player.transform.localPosition).y) {
			crossed = true;
		}
		return p;
	}

	public override void OutOfScreen(int i)
	{
		crossed = true;
		base.OutOfScreen(i);
	}
}
