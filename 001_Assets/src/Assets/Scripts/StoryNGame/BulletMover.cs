using System;
using UnityEngine;

/// <summary>
/// Moves the bullets of a Bullets pool on its PapierAMusique clock, culls the ones that leave the screen,
/// keeps them indexed in a QuadTree and resolves the hits through its BulletMoverInfo chain.
/// Subclasses say how a bullet moves (Simulate) and when it is out (Check_OutOfScreen).
/// </summary>
public class BulletMover : MonoBehaviour
{
	public Bullets bullets;

	/// <summary>
	/// The hit chain, in the order the infos are called. When it is not given, the infos of this GameObject, in their order.
	/// </summary>
	[SerializeField]
	BulletMoverInfo[] _bulletmoversinfos;
	public BulletMoverInfo[] bulletmoversinfos {
		get {
			if (_bulletmoversinfos == null || _bulletmoversinfos.Length == 0) {
				_bulletmoversinfos = GetComponents<BulletMoverInfo>();
			}
			return _bulletmoversinfos;
		}
		set {
			_bulletmoversinfos = value;
		}
	}

	public bool use_quadtree = true;
	/// <summary>
	/// Menu previews: the bullets move on real time, not on the (paused) game clock.
	/// </summary>
	public bool demo;
	/// <summary>
	/// How far (in screen) past its border a bullet leaving the screen is culled.
	/// </summary>
	public float margin = 0.1f;

	[NonSerialized]
	public Rect globalBoundingBox = new Rect(-10, -10, 0, 0);

	QuadTree q_;
	public QuadTree q {
		get {
			return q_;
		}
		set {
			q_ = value;
			known = 0;
			Register();
		}
	}

	public event Action OnMoved = () => {
	};

	/// <summary>
	/// Last move of each bullet, per second, x in heights (as directions are).
	/// </summary>
	[NonSerialized]
	protected Vector2[] velocity;
	/// <summary>
	/// Where each bullet is filed in the QuadTree.
	/// </summary>
	Vector2[] qpos;
	/// <summary>
	/// Killed bullets kept in the pool (KeepDead): they take no more hits.
	/// </summary>
	bool[] keptDead;
	/// <summary>
	/// The bullets [0, known) are filed (the pool may get bullets from elsewhere).
	/// </summary>
	int known;
	bool erased;
	Bullets listened;

	public virtual void Awake()
	{
		Init();
	}

	void Init()
	{
		if (bullets == null) {
			bullets = GetComponent<Bullets>();
		}
		if (velocity == null) {
			velocity = new Vector2[Bullets.SIZE];
			qpos = new Vector2[Bullets.SIZE];
			keptDead = new bool[Bullets.SIZE];
		}
		if (bullets == null) {
			return;
		}
		if (listened != bullets) {
			if (listened != null) {
				listened.OnErase -= OnErase;
				listened.OnDelete -= OnDeleteBullet;
			}
			bullets.OnErase += OnErase;
			bullets.OnDelete += OnDeleteBullet;
			listened = bullets;
		}
		q = use_quadtree ? new QuadTree(bullets) : null;
	}

	protected virtual void OnDestroy()
	{
		if (listened != null) {
			listened.OnErase -= OnErase;
			listened.OnDelete -= OnDeleteBullet;
			listened = null;
		}
	}

	protected virtual void Update()
	{
		if (bullets == null) {
			return;
		}
		PapierAMusique pam = demo ? null : bullets.papierAMusique;
		Avance(pam ? pam.deltaTime : Time.deltaTime, margin);
	}

	#region bullets

	public int AddBullet(int sprite, Vector2 center01, float angular)
	{
		return NewBullet(sprite, center01, angular, 0);
	}

	protected int NewBullet(int sprite, Vector2 center01, float angular, int level)
	{
		if (velocity == null || listened != bullets) {
			Init();
		}
		Register();
		Color[] colors = bullets.s[sprite].color;
		if (colors != null && colors.Length > 0) {
			level = Mathf.Clamp(level, 0, colors.Length - 1);
		}
		int k = bullets.AddBullet(sprite, center01, angular, level, 0);
		velocity[k] = Vector2.zero;
		keptDead[k] = false;
		Register();

		Rect r = BulletBox(bullets.bullets[k]);
		if (bullets.count > 1) {
			float xmin = Mathf.Min(r.xMin, globalBoundingBox.xMin), ymin = Mathf.Min(r.yMin, globalBoundingBox.yMin);
			r = new Rect(xmin, ymin, Mathf.Max(r.xMax, globalBoundingBox.xMax) - xmin, Mathf.Max(r.yMax, globalBoundingBox.yMax) - ymin);
		}
		globalBoundingBox = r;
		return k;
	}

	/// <summary>
	/// Files the bullets the pool got without this mover.
	/// </summary>
	void Register()
	{
		if (bullets == null || bullets.bullets == null || velocity == null) {
			return;
		}
		for (; known < bullets.count; known++) {
			qpos[known] = bullets.bullets[known].center;
			if (q_ != null) {
				q_.add(known, qpos[known]);
			}
		}
	}

	/// <summary>
	/// Shifts bullet i by delta (screen 0..1).
	/// </summary>
	public void Move(int i, Vector2 delta)
	{
		SetCenter(i, bullets.bullets[i].center + delta);
	}

	protected void SetCenter(int i, Vector2 p)
	{
		bullets.bullets[i].center = p;
		if (i < known) {
			if (q_ != null) {
				q_.move(i, qpos[i], p);
			}
			qpos[i] = p;
		}
	}

	/// <summary>
	/// The bullet j takes the place of the removed bullet i.
	/// </summary>
	protected virtual void OnErase(int i, int j)
	{
		if (velocity == null) {
			return;
		}
		Vector2 pj = j < known ? qpos[j] : bullets.bullets[j].center;
		if (q_ != null) {
			if (i < known) {
				q_.remove(i, qpos[i]);
			}
			if (j < known) {
				q_.remove(j, qpos[j]);
			}
			if (i < known) {
				q_.add(i, pj);
			}
		}
		qpos[i] = pj;
		velocity[i] = velocity[j];
		keptDead[i] = keptDead[j];
		erased = true;
	}

	/// <summary>
	/// The last slot of the pool is freed (after OnErase when the removed bullet was not the last).
	/// </summary>
	void OnDeleteBullet()
	{
		int last = bullets.count - 1;
		if (last < 0 || velocity == null) {
			return;
		}
		if (!erased && last < known && q_ != null) {
			q_.remove(last, qpos[last]);
		}
		erased = false;
		if (known > last) {
			known = last;
		}
		velocity[last] = Vector2.zero;
		keptDead[last] = false;
	}

	#endregion

	#region movement

	/// <summary>
	/// Moves every bullet by dt (seconds of its clock), culls the ones out of the screen by margin,
	/// then refreshes the bounding box and tells OnMoved.
	/// </summary>
	public void Avance(float dt, float margin)
	{
		if (bullets == null || bullets.bullets == null) {
			return;
		}
		if (velocity == null || listened != bullets) {
			Init();
		}
		Register();
		float w = rewidth;
		for (int i = bullets.count - 1; i >= 0; i--) {
			if (i >= bullets.count) {
				continue;
			}
			Bullets.BulletData b = bullets.bullets[i];
			Vector2 from = b.center;
			Vector2 to = Simulate(dt, b, i);
			if (i >= bullets.count || bullets.bullets[i] != b) {
				continue;
			}
			SetCenter(i, to);
			if (dt > 0) {
				velocity[i] = new Vector2((to.x - from.x) / w, to.y - from.y) / dt;
			}
			Check_OutOfScreen(b, i, margin);
		}
		ComputeBoundingBox();
		if (bullets.count > 0) {
			bullets.SetAllDirty();
		}
		OnMoved();
	}

	/// <summary>
	/// Where bullet i (its data b) is after dt. May also turn it (b.angular).
	/// </summary>
	public virtual Vector2 Simulate(float dt, Bullets.BulletData b, int i)
	{
		return b.center;
	}

	/// <summary>
	/// Culls bullet i when it is out of the screen by margin and still going away
	/// (bullets that come into the screen from outside are kept).
	/// </summary>
	public virtual void Check_OutOfScreen(Bullets.BulletData b, int i, float margin)
	{
		Vector2 d = BulletDirection(i);
		float sx = b.size * rewidth + margin;
		float sy = b.size + margin;
		if ((b.center.x < -sx && d.x <= 0) || (b.center.x > 1 + sx && d.x >= 0) ||
			(b.center.y < -sy && d.y <= 0) || (b.center.y > 1 + sy && d.y >= 0)) {
			OutOfScreen(i);
		}
	}

	public virtual void OutOfScreen(int i)
	{
		bullets.remove(i);
	}

	/// <summary>
	/// Where bullet i goes (normalized, x in heights), zero when it stands still.
	/// </summary>
	public virtual Vector2 BulletDirection(int i)
	{
		return velocity == null ? Vector2.zero : velocity[i].normalized;
	}

	protected float rewidth {
		get {
			float w = bullets.rewidth;
			return w > 0 ? w : 1;
		}
	}

	Rect BulletBox(Bullets.BulletData b)
	{
		float sx = b.size * rewidth;
		return new Rect(b.center.x - sx, b.center.y - b.size, sx * 2, b.size * 2);
	}

	void ComputeBoundingBox()
	{
		if (bullets.count == 0) {
			globalBoundingBox = new Rect(-10, -10, 0, 0);
			return;
		}
		float w = rewidth;
		float xmin = float.MaxValue, ymin = float.MaxValue, xmax = float.MinValue, ymax = float.MinValue;
		for (int i = 0; i < bullets.count; i++) {
			Bullets.BulletData b = bullets.bullets[i];
			float sx = b.size * w;
			xmin = Mathf.Min(xmin, b.center.x - sx);
			xmax = Mathf.Max(xmax, b.center.x + sx);
			ymin = Mathf.Min(ymin, b.center.y - b.size);
			ymax = Mathf.Max(ymax, b.center.y + b.size);
		}
		globalBoundingBox = new Rect(xmin, ymin, xmax - xmin, ymax - ymin);
	}

	#endregion

	#region hits

	/// <summary>
	/// Bullet i is hit. The status is what the caller wants by default: Hit (damage it) or Destroyed (remove it).
	/// The infos are called in chain order with the running status. When one of them kills the bullet
	/// (turns the status into Destroyed), the infos after it see Destroyed (they count the kill: score, rage...);
	/// then, the dead bullet being still in the pool, the infos before its killer get it as Alive
	/// (they act on its remains: bonuses drop; a keeper may keep it dead: KeepDead).
	/// A Hit on a pool without life destroys the bullet. Destroyed or Alive at the end: the bullet is removed.
	/// Returns Hit (hurt), Destroyed (removed), KeepDead (killed, kept) or Canceled (untouched).
	/// </summary>
	public BulletMoverInfo.HitStatus HasBeenHit(int i, float damage, BulletMoverInfo.HitStatus status = BulletMoverInfo.HitStatus.Hit)
	{
		if (bullets == null || bullets.bullets == null || i < 0 || i >= bullets.count) {
			return BulletMoverInfo.HitStatus.Canceled;
		}
		if (keptDead != null && keptDead[i]) {
			return BulletMoverInfo.HitStatus.Canceled;
		}

		BulletMoverInfo[] infos = bulletmoversinfos;
		BulletMoverInfo.HitStatus s = status;
		int killer = -1;
		bool hasLife = false;
		for (int k = 0; k < infos.Length; k++) {
			if (infos[k] == null) {
				continue;
			}
			if (infos[k] is BulletLife) {
				hasLife = true;
			}
			BulletMoverInfo.HitStatus before = s;
			s = infos[k].HasBeenHit(i, damage, s);
			if (killer < 0 && before != BulletMoverInfo.HitStatus.Destroyed && s == BulletMoverInfo.HitStatus.Destroyed) {
				killer = k;
			}
		}
		if (killer >= 0 && s == BulletMoverInfo.HitStatus.Destroyed) {
			s = BulletMoverInfo.HitStatus.Alive;
			for (int k = 0; k < killer; k++) {
				if (infos[k] != null) {
					s = infos[k].HasBeenHit(i, damage, s);
				}
			}
		}
		if (s == BulletMoverInfo.HitStatus.Hit && !hasLife) {
			s = BulletMoverInfo.HitStatus.Destroyed;
		}

		switch (s) {
		case BulletMoverInfo.HitStatus.Destroyed:
		case BulletMoverInfo.HitStatus.Alive:
			OnHitDestroyed(i);
			if (i < bullets.count) {
				bullets.remove(i);
			}
			return BulletMoverInfo.HitStatus.Destroyed;
		case BulletMoverInfo.HitStatus.KeepDead:
			keptDead[i] = true;
			OnHitDestroyed(i);
			return s;
		}
		return s;
	}

	/// <summary>
	/// Bullet i has just been killed by a hit (it is still in the pool).
	/// </summary>
	protected virtual void OnHitDestroyed(int i)
	{
	}

	#endregion
}
