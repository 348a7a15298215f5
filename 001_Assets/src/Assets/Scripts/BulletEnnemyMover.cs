using System;
using UnityEngine;

/// <summary>
/// Enemies: each one follows the curves of the phases of its wave (plus its place in the wave and on the wave's circle),
/// turns as the phase says, shoots through the BulletShooter with the phase's weapons,
/// and goes to its next phase when the curve ends, when it has lost the phase's life, or when a part says so.
/// </summary>
public class BulletEnnemyMover : BulletMover
{
	/// <summary>
	/// Where an enemy looks or shoots: towards the Player, along its own angle (Relative), or the absolute angle.
	/// </summary>
	public enum Direction { Player, Relative, Absolute }

	public BulletShooter bs;
	public BulletLife life;

	[NonSerialized]
	public IEnnemyWaveWithCurve[] waves;
	[NonSerialized]
	public int[] phase;
	/// <summary>
	/// Seconds spent in the current phase.
	/// </summary>
	[NonSerialized]
	public float[] phaseTime;
	[NonSerialized]
	public Vector2[] dec;
	[NonSerialized]
	public float[] circleRatio;
	[NonSerialized]
	public bool[] shoot;
	/// <summary>
	/// Living parts that make each enemy immortal (kept by BulletMoverParts).
	/// </summary>
	[NonSerialized]
	public int[] immortalParts;
	float[] phaseLife;
	Vector2[] transitionFrom;
	bool[] curveEnded;
	PapierAMusique clock;

	public override void Awake()
	{
		base.Awake();
		if (waves == null) {
			waves = new IEnnemyWaveWithCurve[Bullets.SIZE];
			phase = new int[Bullets.SIZE];
			phaseTime = new float[Bullets.SIZE];
			dec = new Vector2[Bullets.SIZE];
			circleRatio = new float[Bullets.SIZE];
			shoot = new bool[Bullets.SIZE];
			immortalParts = new int[Bullets.SIZE];
			phaseLife = new float[Bullets.SIZE];
			transitionFrom = new Vector2[Bullets.SIZE];
			curveEnded = new bool[Bullets.SIZE];
		}
	}

	void OnEnable()
	{
		if (bullets != null && bullets.papierAMusique) {
			clock = bullets.papierAMusique;
			clock.tickCallbacks += OnTick;
		}
	}

	void OnDisable()
	{
		if (clock) {
			clock.tickCallbacks -= OnTick;
		}
		clock = null;
	}

	void OnTick(float lastTickTime)
	{
		if (life == null) {
			return;
		}
		for (int i = bullets.count - 1; i >= 0; i--) {
			life.TickParticle(i);
		}
	}

	#region curves

	/// <summary>
	/// The spline through p0..p3 (Catmull-Rom): p1 at t = 0, p2 at t = 1.
	/// </summary>
	public static Vector2 f(Vector2 p0, Vector2 p1, Vector2 p2, Vector2 p3, float t)
	{
		float t2 = t * t;
		float t3 = t2 * t;
		return 0.5f * (2 * p1 + (p2 - p0) * t + (2 * p0 - 5 * p1 + 4 * p2 - p3) * t2 + (3 * p1 - p0 - 3 * p2 + p3) * t3);
	}

	static Vector2 spline(IWaveCurve curve, float c)
	{
		if (c < 0) {
			c = 0;
		}
		int i = (int)c;
		return f(curve[i], curve[i + 1], curve[i + 2], curve[i + 3], c - i);
	}

	/// <summary>
	/// Where a mover is after t seconds on curve at speed (curve points per second), shifted by offset,
	/// plus its place on the circle curve (run at circleSpeed, scaled by circleRadius, started at circleOffset of its loop).
	/// </summary>
	public static Vector2 position(float t, float speed, Vector2 offset, IWaveCurve curve, IWaveCurve circle, float circleSpeed, float circleRadius, float circleOffset)
	{
		Vector2 p = offset;
		if (curve != null && curve.parts != null && curve.parts.Length > 0) {
			p += spline(curve, t * speed);
		}
		if (circle != null && circleRadius != 0 && circle.parts != null && circle.parts.Length > 0) {
			p += spline(circle, circleParam(circle, t * circleSpeed, circleOffset)) * circleRadius;
		}
		return p;
	}

	static float circleParam(IWaveCurve circle, float c, float ratio)
	{
		if (WaveCurve.infinite(circle)) {
			// the last part loops by itself
			WaveCurve.WaveCurvePart last = circle.parts[circle.parts.Length - 1];
			c += ratio * (last.curve.Length - last.cycleTo);
			return c < 0 ? 0 : c;
		}
		float loop = WaveCurve.Length(circle) - 3;
		if (loop <= 0) {
			return 0;
		}
		return Mathf.Repeat(c + ratio * loop, loop);
	}

	static bool curveOver(IWaveCurve curve, float c)
	{
		return curve != null && curve.parts != null && curve.parts.Length > 0 && !WaveCurve.infinite(curve) && c >= WaveCurve.Length(curve) - 3;
	}

	/// <summary>
	/// Angle from center to the current ship, in the isotropic space of b (x in heights).
	/// </summary>
	public static float playerAngularRewidth(Vector2 center, Bullets b)
	{
		Player p = Player.Current;
		if (!p) {
			return -Mathf.PI / 2;
		}
		Vector2 d = b.to01Position(p.transform.localPosition) - center;
		float w = b.rewidth > 0 ? b.rewidth : 1;
		return Mathf.Atan2(d.y, d.x / w);
	}

	#endregion

	#region enemies

	/// <summary>
	/// Adds an enemy of wave t at position, in phase 0: dec is its place in the wave, circleRatio its place on the circle,
	/// shoot whether it shoots, with munitions shots; its first shot waits as the phase says for its repetition
	/// (shotSinceLast), its place in the circle (circleIndex) and in the wave (decIndex).
	/// </summary>
	public int AddBullet(int sprite, Vector2 position, float angular, IEnnemyWaveWithCurve t, bool shoot, Vector2 dec,
		float circleRatio, int shotSinceLast, int munitions, int circleIndex, int decIndex)
	{
		int k = NewBullet(sprite, position, angular, 0);
		waves[k] = t;
		this.dec[k] = dec;
		this.circleRatio[k] = circleRatio;
		this.shoot[k] = shoot;
		immortalParts[k] = 0;

		int wait = 0;
		if (t != null && t.phasesLength > 0) {
			EnnemyWaveWithCurve.IPhase ph = t.GetPhase(0);
			wait = Mathf.Max(0, ph.decalmyshot)
				+ (ph.dt_shot_dec_i >= 0 ? (int)ph.dt_shot_dec * ph.dt_shot_dec_i * decIndex : 0)
				+ (ph.dt_shot_repeat_i >= 0 ? (int)ph.dt_shot_repeat * ph.dt_shot_repeat_i * shotSinceLast : 0)
				+ (ph.dt_shot_i > 0 ? (int)ph.dt_shot * ph.dt_shot_i * circleIndex : 0);
		}
		EnterPhase(k, 0, munitions, wait);
		return k;
	}

	void EnterPhase(int i, int p, int munitions, int wait)
	{
		phase[i] = p;
		phaseTime[i] = 0;
		phaseLife[i] = float.NaN;
		curveEnded[i] = false;
		transitionFrom[i] = bullets.bullets[i].center;

		IEnnemyWaveWithCurve wave = waves[i];
		if (bs == null || wave == null || wave.phasesLength == 0) {
			return;
		}
		EnnemyWaveWithCurve.IPhase ph = wave.GetPhase(p);
		ConfigIngame config = ConfigIngame.I;
		IWeapon weapons = config ? config.PickWeapons<IWeapon>(ph) : ph.Weapons;
		if (weapons == null && wave.ennemy != null) {
			weapons = config ? config.PickWeapons<IWeapon>(wave.ennemy) : wave.ennemy.Weapons;
		}
		bs.Add(i, weapons, munitions, wait, ph.shotDirectionPlayer, ph.angularShotDec, !shoot[i]);
	}

	/// <summary>
	/// Sends enemy i n phases further (not past its last phase).
	/// </summary>
	public void NextPhase(int i, int n = 1)
	{
		if (i < 0 || i >= bullets.count || waves[i] == null) {
			return;
		}
		int p = Mathf.Min(phase[i] + Mathf.Max(1, n), waves[i].phasesLength - 1);
		if (p != phase[i]) {
			EnterPhase(i, p, waves[i].GetPhase(p).munitions, 0);
		}
	}

	public override Vector2 Simulate(float dt, Bullets.BulletData b, int i)
	{
		IEnnemyWaveWithCurve wave = waves[i];
		if (wave == null || wave.phasesLength == 0) {
			return b.center;
		}
		EnnemyWaveWithCurve.IPhase ph = wave.GetPhase(phase[i]);
		bool last = phase[i] + 1 >= wave.phasesLength;

		if (life != null && life.life[i] > 0) {
			if (float.IsNaN(phaseLife[i])) {
				phaseLife[i] = life.life[i];
			}
			float scale = ConfigIngame.level_bonus > 0 ? ConfigIngame.level_bonus : 1;
			if (!last && ph.maxLife > 0 && phaseLife[i] - life.life[i] >= ph.maxLife * scale) {
				NextPhase(i);
				ph = wave.GetPhase(phase[i]);
				last = phase[i] + 1 >= wave.phasesLength;
			}
			life.immortel[i] = ph.immortel || immortalParts[i] > 0 ? 1 : 0;
		}

		phaseTime[i] += dt;
		if (curveOver(ph.curve, phaseTime[i] * ph.speed)) {
			if (!last) {
				NextPhase(i);
				ph = wave.GetPhase(phase[i]);
				phaseTime[i] = dt;
			} else {
				curveEnded[i] = true;
			}
		}

		float t = phaseTime[i];
		Vector2 p = position(t, ph.speed, dec[i], ph.curve, ph.curveCircle, ph.circle_speed, ph.rayonCircleCurve, circleRatio[i]);
		if (phase[i] > 0 && t < ph.timeTransition) {
			p = Vector2.Lerp(transitionFrom[i], p, t / ph.timeTransition);
		}

		b.angular = Angular(i, b, ph, p, dt);
		return p;
	}

	float Angular(int i, Bullets.BulletData b, EnnemyWaveWithCurve.IPhase ph, Vector2 to, float dt)
	{
		switch (ph.rotationType) {
		case EnnemyWaveWithCurve.RotateType.FollowTimeline:
			if (ph.directionCurve != null && ph.directionCurve.directions != null && ph.directionCurve.directions.Length > 0) {
				return DirectionCurve.getAngular(ph.directionCurve, b.angular, phaseTime[i], dt, ph.speed, phase[i] == 0);
			}
			break;
		case EnnemyWaveWithCurve.RotateType.Loop:
			return b.angular + (ph.directionCurve != null ? ph.directionCurve.rotationSpeed : ph.angularDec) * dt;
		}

		switch (ph.angularFollow) {
		case Direction.Player:
			return playerAngularRewidth(to, bullets) + ph.angularDec;
		case Direction.Relative:
			Vector2 d = to - b.center;
			if (d == Vector2.zero) {
				return b.angular;
			}
			return Mathf.Atan2(d.y, d.x / rewidth) + ph.angularDec;
		default:
			return ph.angularDec;
		}
	}

	/// <summary>
	/// Enemies come from outside the screen: one is culled only once its last curve is over and it goes away.
	/// </summary>
	public override void Check_OutOfScreen(Bullets.BulletData b, int i, float margin)
	{
		if (curveEnded[i]) {
			base.Check_OutOfScreen(b, i, margin);
		}
	}

	/// <summary>
	/// A killed enemy kept on screen stops shooting.
	/// </summary>
	protected override void OnHitDestroyed(int i)
	{
		if (bs != null && bs.silent != null) {
			bs.silent[i] = true;
		}
	}

	protected override void OnErase(int i, int j)
	{
		waves[i] = waves[j];
		phase[i] = phase[j];
		phaseTime[i] = phaseTime[j];
		dec[i] = dec[j];
		circleRatio[i] = circleRatio[j];
		shoot[i] = shoot[j];
		immortalParts[i] = immortalParts[j];
		phaseLife[i] = phaseLife[j];
		transitionFrom[i] = transitionFrom[j];
		curveEnded[i] = curveEnded[j];
		base.OnErase(i, j);
	}

	#endregion
}
