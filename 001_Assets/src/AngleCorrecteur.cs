/*
 * Steers homing bullets: each bullet in the pool behind `bm` has a `TargetBullet` slot at the same
 * index in `targetBullets`. `Register` subscribes to this pool's erase event and to every enemy
 * pool's erase and delete events. This keeps both the slots and each stored enemy index in step as
 * bullets are compacted or removed. Each frame, `Update` removes bullets whose target is gone when
 * their weapon asks for that. It then lets the remaining on-screen bullets search for a target and
 * turn toward it, through `tourne`.
 */
using UnityEngine;
public class AngleCorrecteur : BulletMoverInfo
{
    public BulletMoverDirection bm;
    public BulletMover targets;

    public explosivesBullet explosive;

	// Use this for initialization
	void Awake () {
        Init();
	}
    [System.NonSerialized]
    public TargetBullet[] targetBullets;
    void Start()
    {
        Register();
    }
    void Register()
    {
        // Subscribed before the `ConfigIngame.I` check, so the slot array follows this pool even
        // when no enemy list exists.
        bm.bullets.OnErase += OnErase;
        if (ConfigIngame.I == null) return;

        var enemies = ConfigIngame.I.all_ennemys_config;
        for (int i = 0; i < enemies.Count; i++)
        {
            // Copies the loop index so each lambda keeps its own pool id instead of sharing the
            // final value of `i`.
            var _i = i;
            enemies[i].bm.bullets.OnErase += (int a, int b) => { ActualizeIdOnErase(a, b, _i); };
            enemies[i].bm.bullets.OnDelete += () => { ActualizeIdOnDelete(_i, enemies[_i].bm.bullets); };

        }
    }
    /// <summary>
    /// Index `i` of enemy pool `bulletsId` was erased and index `j` took its place. Bullets aiming
    /// at `i` are marked lost, and those aiming at `j` now aim at `i`.
    /// </summary>
    void ActualizeIdOnErase(int i, int j, int bulletsId)
    {
        bool needToDie = false;
        for (int a = 0; a < bm.bullets.count; a++)
        {
            targetBullets[a].RefreshTargetIndex(out needToDie, i, j, bulletsId);
            if (needToDie)
            {
                if (explosive) explosive.interception(a);
                bm.bullets.remove(a);
                // The step back re-examines index `a`, which can hold a different bullet after the
                // removal.
                a--;
            }
        }
    }
    void ActualizeIdOnDelete(int bulletsId, Bullets bullets)
    {
        bool needToDie = false;
        for (int a = 0; a < bm.bullets.count; a++)
        {
            // Treats the last index of the pool as the deleted one and passes -1 as the moved
            // index, so only the retarget branch can never match. For example, with a count of 5,
            // bullets aiming at index 4 lose their target.
            targetBullets[a].RefreshTargetIndex(out needToDie, bullets.count - 1, -1, bulletsId);
            if (needToDie)
            {
                if (explosive) explosive.interception(a);
                bm.bullets.remove(a);
                a--;
            }
        }
    }
    void Init()
    {
        // Fixed capacity: `AddBullet` writes straight to `targetBullets[indice]`, so an index of
        // 2048 or more throws.
        targetBullets = new TargetBullet[2048];
    }
    
    public override int AddBullet(int indice, IBulletWeaponScriptable weapon, int bonusLevel)
    {
        targetBullets[indice].Init(weapon);
        return indice;
    }
    void OnErase(int i, int j)
    {
        // Copies slot `j` into slot `i`, so the slot array follows the pool when it moves a bullet
        // from `j` to `i`.
        targetBullets[i] = targetBullets[j];
    }
    void Update()
    {
        // The whole update is skipped while `targets` is unassigned.
        if (targets==null)return;
        
        float dt = bm.bullets.papierAMusique.deltaTime;

        for (int i = 0; i < bm.bullets.count; i++)
        {
            if (targetBullets[i].needToDie)
            {
                if (explosive!=null)explosive.interception(i);
                bm.bullets.remove(i);
                i--;
                continue;
            }
            Vector2 position = bm.bullets.bullets[i].center;
            // Bullets outside the 0..1 square keep their state but neither search nor turn.
            if (position.x < 0 || position.y < 0 || position.x > 1 || position.y > 1)
            {
                continue;
            }

            var all_ennemies = ConfigIngame.I.all_ennemys_config;
            targetBullets[i].RefreshTarget(dt, bm, i, position, all_ennemies);
            targetBullets[i].ActualizeRotation(dt, bm, i, all_ennemies);
        }
    }
    public static void tourne(BulletMoverDirection bm ,int i, float angular, float dt)
        {
            angular *= dt;
            float cos = Mathf.Cos(angular);
            float sin = Mathf.Sin(angular);
            // Standard 2D rotation by `angular*dt` radians. For example, (1,0) rotated by π/2
            // gives (0,1).
            bm.directions [i] = new Vector2 (bm.directions [i].x * cos - bm.directions [i].y * sin,bm.directions [i].y * cos + bm.directions [i].x * sin);
        }
    public static void tourne(BulletMoverDirection bm ,int i, float angular, float dt, float speedModifier)
        {
            angular *= dt;
            float cos = Mathf.Cos(angular);
            float sin = Mathf.Sin(angular);
            // Same rotation, then the vector is scaled by `speedModifier`; 1 keeps its length.
            bm.directions [i] = new Vector2 (bm.directions [i].x * cos - bm.directions [i].y * sin,bm.directions [i].y * cos + bm.directions [i].x * sin)*speedModifier;
        }
}
