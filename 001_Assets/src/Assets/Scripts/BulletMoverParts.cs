using System;
using UnityEngine;

/// <summary>
/// Parts of enemies (boss pieces): each one is fixed on its dad, an enemy of the dad mover, at a distance
/// (rayon, in dad sizes) and an angle that turn with the dad. A part may keep its dad immortal while it lives (immortel 1)
/// or send it to its next phase (or immortel phases further) when it is destroyed. Parts die with their dad.
/// </summary>
[DefaultExecutionOrder(10)]
public class BulletMoverParts : BulletMover
{
	public BulletEnnemyMover dad;

	[NonSerialized]
	public int[] dadId;
	[NonSerialized]
	public float[] rayon;
	[NonSerialized]
	public float[] angularPart;
	[NonSerialized]
	public int[] immortel;
	[NonSerialized]
	public bool[] nextPhase;

	Bullets listenedDad;
	bool dadErased;

	public override void Awake()
	{
		base.Awake();
		if (dadId == null) {
			dadId = new int[Bullets.SIZE];
			rayon = new float[Bullets.SIZE];
			angularPart = new float[Bullets.SIZE];
			immortel = new int[Bullets.SIZE];
			nextPhase = new bool[Bullets.SIZE];
		}
		ListenDad();
	}

	void ListenDad()
	{
		if (dad == null || dad.bullets == null || listenedDad == dad.bullets) {
			return;
		}
		if (listenedDad != null) {
			listenedDad.OnErase -= OnDadErase;
			listenedDad.OnDelete -= OnDadDelete;
		}
		listenedDad = dad.bullets;
		listenedDad.OnErase += OnDadErase;
		listenedDad.OnDelete += OnDadDelete;
	}

	protected override void OnDestroy()
	{
		if (listenedDad != null) {
			listenedDad.OnErase -= OnDadErase;
			listenedDad.OnDelete -= OnDadDelete;
			listenedDad = null;
		}
		base.OnDestroy();
	}

	public int AddBullet(int sprite, int dadId, float rayon, float angular, int immortel, bool nextPhase)
	{
		ListenDad();
		Bullets.BulletData d = dad.bullets.bullets[dadId];
		int k = NewBullet(sprite, Bullets.bangular(d, angular, dad.bullets.rewidth, rayon), d.angular + angular, 0);
		this.dadId[k] = dadId;
		this.rayon[k] = rayon;
		angularPart[k] = angular;
		this.immortel[k] = immortel;
		this.nextPhase[k] = nextPhase;
		RefreshDadImmortality();
		return k;
	}

	/// <summary>
	/// The enemy part i is fixed on (null once it is gone).
	/// </summary>
	public Bullets.BulletData GetPartDad(int i)
	{
		int d = dadId[i];
		return dad != null && d >= 0 && d < dad.bullets.count ? dad.bullets.bullets[d] : null;
	}

	bool DadDead(int i)
	{
		return GetPartDad(i) == null || (dad.life != null && dad.life.life[dadId[i]] <= 0);
	}

	protected override void Update()
	{
		base.Update();
		RefreshDadImmortality();
	}

	public override Vector2 Simulate(float dt, Bullets.BulletData b, int i)
	{
		Bullets.BulletData d = GetPartDad(i);
		if (d == null) {
			return b.center;
		}
		b.angular = d.angular + angularPart[i];
		return Bullets.bangular(d, angularPart[i], dad.bullets.rewidth, rayon[i]);
	}

	/// <summary>
	/// A part follows its dad wherever it is, and goes when its dad dies.
	/// </summary>
	public override void Check_OutOfScreen(Bullets.BulletData b, int i, float margin)
	{
		if (DadDead(i)) {
			OutOfScreen(i);
		}
	}

	protected override void OnHitDestroyed(int i)
	{
		if (nextPhase[i] && GetPartDad(i) != null) {
			dad.NextPhase(dadId[i], immortel[i] > 1 ? immortel[i] : 1);
		}
	}

	protected override void OnErase(int i, int j)
	{
		dadId[i] = dadId[j];
		rayon[i] = rayon[j];
		angularPart[i] = angularPart[j];
		immortel[i] = immortel[j];
		nextPhase[i] = nextPhase[j];
		base.OnErase(i, j);
	}

	void OnDadErase(int i, int j)
	{
		for (int k = bullets.count - 1; k >= 0; k--) {
			if (dadId[k] == i) {
				dadId[k] = -1;
			} else if (dadId[k] == j) {
				dadId[k] = i;
			}
		}
		dadErased = true;
	}

	void OnDadDelete()
	{
		int last = dad.bullets.count - 1;
		for (int k = bullets.count - 1; k >= 0; k--) {
			if (!dadErased && dadId[k] == last) {
				dadId[k] = -1;
			}
		}
		dadErased = false;
		for (int k = bullets.count - 1; k >= 0; k--) {
			if (k < bullets.count && dadId[k] == -1) {
				bullets.remove(k);
			}
		}
		RefreshDadImmortality();
	}

	/// <summary>
	/// Counts for each dad its living parts that keep it immortal.
	/// </summary>
	void RefreshDadImmortality()
	{
		if (dad == null || dad.immortalParts == null || immortel == null) {
			return;
		}
		Array.Clear(dad.immortalParts, 0, dad.immortalParts.Length);
		for (int k = 0; k < bullets.count; k++) {
			if (immortel[k] == 1 && dadId[k] >= 0) {
				dad.immortalParts[dadId[k]]++;
			}
		}
	}
}
