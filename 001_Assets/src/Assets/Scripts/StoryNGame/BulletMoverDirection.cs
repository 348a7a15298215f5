using System;
using UnityEngine;

/// <summary>
/// Shots: each bullet goes along its direction (screen heights per second), the direction may turn
/// (angularDirection, with its own acceleration), the sprite faces the direction and may spin,
/// the weapon may vary the speed over time and add a sine offset.
/// </summary>
public class BulletMoverDirection : BulletMover
{
	[NonSerialized]
	public Vector2[] directions;
	/// <summary>
	/// Spin of the sprite on itself (rd/s).
	/// </summary>
	[NonSerialized]
	public float[] angularSpeeds;
	/// <summary>
	/// Turn of the direction (rd/s) and how it changes (rd/s²).
	/// </summary>
	[NonSerialized]
	public float[] angularDirections;
	[NonSerialized]
	public float[] angularDirectionSpeeds;
	/// <summary>
	/// Angle of the sprite from its direction.
	/// </summary>
	[NonSerialized]
	public float[] spriteAngulars;
	[NonSerialized]
	public float[] lifetimes;
	[NonSerialized]
	public IBulletWeaponScriptable[] weapons;
	Vector2[] offsets;

	public override void Awake()
	{
		base.Awake();
		if (directions == null) {
			directions = new Vector2[Bullets.SIZE];
			angularSpeeds = new float[Bullets.SIZE];
			angularDirections = new float[Bullets.SIZE];
			angularDirectionSpeeds = new float[Bullets.SIZE];
			spriteAngulars = new float[Bullets.SIZE];
			lifetimes = new float[Bullets.SIZE];
			weapons = new IBulletWeaponScriptable[Bullets.SIZE];
			offsets = new Vector2[Bullets.SIZE];
		}
	}

	/// <summary>
	/// Adds a shot of weapon w at pos01 going along dir, its sprite turned by angle.
	/// </summary>
	public int AddBullet(int sprite, Vector2 dir, Vector2 pos01, float angle, float angSpeed, float angDir, float angDirSpeed,
		IBulletWeaponScriptable w, int bonusLevel)
	{
		int k = NewBullet(sprite, pos01, angle, bonusLevel);
		Bullets.BulletData b = bullets.bullets[k];
		if (w != null) {
			if (w.size > 0) {
				b.size *= w.size;
			}
			if (w.kind == BulletWeaponScriptable.Kind.Player && RageMode.instance != null && RageMode.instance.rageOn && RageMode.instance.recolorBullets) {
				b.color = RageMode.instance.bulletColor;
			}
		}

		directions[k] = dir;
		angularSpeeds[k] = angSpeed;
		angularDirections[k] = angDir;
		angularDirectionSpeeds[k] = angDirSpeed;
		spriteAngulars[k] = angle - DirectionAngular(dir);
		lifetimes[k] = 0;
		weapons[k] = w;
		offsets[k] = Vector2.zero;

		if (w != null) {
			BulletMoverInfo[] infos = bulletmoversinfos;
			for (int i = 0; i < infos.Length; i++) {
				if (infos[i] != null) {
					infos[i].AddBullet(k, w, bonusLevel);
				}
			}
		}
		return k;
	}

	static float DirectionAngular(Vector2 dir)
	{
		return dir == Vector2.zero ? 0 : Mathf.Atan2(dir.y, dir.x);
	}

	public override Vector2 Simulate(float dt, Bullets.BulletData b, int i)
	{
		lifetimes[i] += dt;

		angularDirections[i] += angularDirectionSpeeds[i] * dt;
		if (angularDirections[i] != 0) {
			AngleCorrecteur.tourne(this, i, angularDirections[i], dt);
		}

		spriteAngulars[i] += angularSpeeds[i] * dt;
		b.angular = DirectionAngular(directions[i]) + spriteAngulars[i];

		Vector2 step = directions[i] * SpeedFactor(i) * dt;
		if (weapons[i] != null && weapons[i].doOffset) {
			Vector2 off = SinOffset(weapons[i], lifetimes[i]);
			step += off - offsets[i];
			offsets[i] = off;
		}
		return b.center + new Vector2(step.x * rewidth, step.y);
	}

	/// <summary>
	/// The weapon's speed variation over the time it takes to reach its full speed.
	/// </summary>
	float SpeedFactor(int i)
	{
		IBulletWeaponScriptable w = weapons[i];
		if (w == null || w.speedVariation == null || w.timeToReachMax <= 0) {
			return 1;
		}
		return w.speedVariation.Evaluate(Mathf.Min(1, lifetimes[i] / w.timeToReachMax));
	}

	static Vector2 SinOffset(IBulletWeaponScriptable w, float t)
	{
		float ax = w.amplitudeOffsetX * Along(w.evaluateAmplitudeX, w.curveAmplitudeX, w.curveAmplitudeX_Length, t);
		float fx = w.frequenceOffsetX * Along(w.evaluateFrequenceX, w.curveFrequenceX, w.curveFrequenceX_Length, t);
		float ay = w.amplitudeOffsetY * Along(w.evaluateAmplitudeY, w.curveAmplitudeY, w.curveAmplitudeY_Length, t);
		float fy = w.frequenceOffsetY * Along(w.evaluateFrequenceY, w.curveFrequenceY, w.curveFrequenceY_Length, t);
		return new Vector2(ax * Mathf.Sin(2 * Mathf.PI * fx * t), ay * Mathf.Sin(2 * Mathf.PI * fy * t));
	}

	static float Along(bool evaluate, AnimationCurve curve, float length, float t)
	{
		if (!evaluate || curve == null) {
			return 1;
		}
		return curve.Evaluate(length > 0 ? t / length : t);
	}

	public override Vector2 BulletDirection(int i)
	{
		return directions[i] == Vector2.zero ? base.BulletDirection(i) : directions[i].normalized;
	}

	protected override void OnErase(int i, int j)
	{
		directions[i] = directions[j];
		angularSpeeds[i] = angularSpeeds[j];
		angularDirections[i] = angularDirections[j];
		angularDirectionSpeeds[i] = angularDirectionSpeeds[j];
		spriteAngulars[i] = spriteAngulars[j];
		lifetimes[i] = lifetimes[j];
		weapons[i] = weapons[j];
		offsets[i] = offsets[j];
		base.OnErase(i, j);
	}
}
