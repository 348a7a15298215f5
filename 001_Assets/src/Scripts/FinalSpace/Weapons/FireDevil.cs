/*
 * Homing projectile that damages enemy bullets and destroys the player-targeted bullets it
 * touches. Init places it just ahead of the player and resets it. Each Update refreshes a
 * viewport-space circle collider, deactivates the devil once it is off screen by more than a
 * margin, applies collisions, steers toward the nearest valid enemy, then moves and turns. Each
 * enemy hit is recorded in _hit, and that count raises damage, speed and size.
 */
using System.Collections.Generic;
using UnityEngine;

public class FireDevil : MonoBehaviour
{
    
    /// <summary>
    /// Set to -1 when no target is held; otherwise it holds the uniqId of the enemy bullet being
    /// chased.
    /// </summary>
    int _targetId;
    Vector2 _direction;
    Rect _collider;
    bool _isActive;

    BulletMoverDirection[] _bullets;

    [SerializeField] float _minDistToTarget = 0.5f;
    [SerializeField] float _startOffset = 0.1f;
    [SerializeField] float _refreshTime;
    [SerializeField] float _speed = 10;
    [SerializeField] float _maxAngle = 100;
    [SerializeField] float _size = 0.025f;
    [SerializeField] float _cullingSize = 0.1f;
    [SerializeField] float _baseDamage = 500;
    [SerializeField] float _scaleDamagePerEnnemy = 0.5f;
    [SerializeField] float _scaleSpeedPerEnnemy = 0.2f;
    [SerializeField] float _rotationScaler = 3;
    [SerializeField] float _scaleSizePerEnnemy = 0.2f;

    /// <summary>
    /// Scratch space that each find call fills with indices; count says how many entries are valid.
    /// </summary>
    int[] _buffer = new int[10000];
    /// <summary>
    /// Used as a set of uniqIds already damaged; only the keys matter.
    /// </summary>
    Dictionary<int, byte> _hit = new Dictionary<int, byte>();


    public int targetId => _targetId;
    /// <summary>
    /// After 4 hits with the defaults, damage is 500 * (1 + 0.5*4) = 1500 and scale is 1 + 0.2*4 =
    /// 1.8.
    /// </summary>
    private float damage => _baseDamage * (1 + _scaleDamagePerEnnemy * _hit.Count);
    private float speed => _speed * (1 + _scaleSpeedPerEnnemy * _hit.Count);
    private float scale => (1 + _scaleSizePerEnnemy * _hit.Count);

    public void Init(Vector2 startDirection, float speed, BulletMoverDirection[] bullets)
    {
        _bullets = bullets;
        _direction = startDirection;
        // The serialized speed is overwritten here, so speed scaling starts from this value.
        _speed = speed;
        _isActive = true;
        _targetId = -1;

        Vector3 pos = Player.Current.transform.position;
        pos += (Vector3)_direction.normalized * _startOffset;
        transform.position = pos;
        transform.rotation = Quaternion.identity;
        transform.localScale = Vector3.one;

        gameObject.SetActive(true);
        // Clearing the hits resets the growth in damage, speed and size for the reused object.
        _hit.Clear();
    }

    public void Stop()
    {
        _isActive = false;
    }

    void Update()
    {
        if (!_isActive)
            return;

        // The collider lives in viewport coordinates, the same space as bullet centers, while
        // movement uses world coordinates.
        _collider.center = Camera.main.WorldToViewportPoint(transform.position);
        // Width and height equal the diameter, so hit tests use half of size.x as the radius.
        _collider.size = _size * Vector3.one * 2 * scale;

        float cullingsize = _cullingSize * scale;
        // The off-screen margin grows with scale: at 0.1 and scale 1, the devil stops once x or y
        // passes -0.1 or 1.1.
        if (
            _collider.center.x < -cullingsize ||
            _collider.center.y < -cullingsize ||
            _collider.center.x > 1 + cullingsize ||
            _collider.center.y > 1 + cullingsize
        )
        {
            _isActive = false;
            gameObject.SetActive(false);
            return;
        }

        CheckCollision();


        Vector2 target;
        if(FindTarget(out target))
        {
            _direction = target - (Vector2)transform.position;
            _direction.Normalize();
        }

        float dt = PapierAMusique.I(PapierAMusique.Mode.Freezable).deltaTime;
        Vector2 move = _direction * speed * dt;
        transform.position += (Vector3)move;

        // The up axis is aimed along the direction, and the turn is smoothed by dt times
        // _rotationScaler.
        Quaternion q = Quaternion.LookRotation(transform.forward, _direction);
        transform.rotation = Quaternion.Lerp(transform.rotation, q, dt * _rotationScaler);
        transform.localScale = new Vector3(scale, scale, 1);
    }

    private void CheckCollision()
    {
        var enemies = ConfigIngame.I.all_ennemys_config;

        int count;
        for (int j = 0; j < enemies.Count; j++)
        {
            var bm = enemies[j].bm;
            bm.q.find(_collider, _buffer, out count);

            System.Array.Sort(_buffer, 0, count, RecComparer.instance);

            for (int i = 0; i < count; i++)
            {
                var b = bm.bullets.bullets[_buffer[i]];
                float bsize = b.size * bm.bullets.s[b.sprite].contentSize;

                // Each enemy bullet is damaged at most once per launch. The _hit check skips
                // repeats, and the add records the new hit, which raises later damage.
                if (_hit.ContainsKey(b.uniqId) == false && bm.bullets.hit(b.center, bsize, _collider.center, _collider.size.x / 2))
                {
                    bm.HasBeenHit(_buffer[i], damage, BulletMoverInfo.HitStatus.Hit);
                    _hit.Add(b.uniqId, 0);
                }
            }
        }


        // Bullets in _bullets are destroyed outright and not recorded, so they do not make the
        // devil grow.
        for (int j = 0; j < _bullets.Length; j++)
        {
            _bullets[j].q.find(_collider, _buffer, out count);

            System.Array.Sort(_buffer, 0, count, RecComparer.instance);

            for (int i = 0; i < count; i++)
            {
                var b = _bullets[j].bullets.bullets[_buffer[i]];
                float bsize = b.size * _bullets[j].bullets.s[b.sprite].contentSize;

                if (_bullets[j].bullets.hit(b.center, bsize, _collider.center, _collider.size.x / 2))
                {
                    _bullets[j].HasBeenHit(_buffer[i], 100000, BulletMoverInfo.HitStatus.Destroyed);
                }
            }
        }
    }

    private bool FindTarget(out Vector2 target)
    {
        var enemies = ConfigIngame.I.all_ennemys_config;
        Bullets.BulletData target1 = null;


        float minDist = float.MaxValue;
        for (int j = 0; j < enemies.Count; j++)
        {
            Bullets.BulletData[] datas = enemies[j].bm.bullets.bullets;
            if (datas == null)
                continue;

            for (int i = 0; i < enemies[j].bm.bullets.count; i++)
            {
                var bullet = datas[i];
                float dist = Vector2.Distance(bullet.center, _collider.center);

                if (dist < minDist && IsValidTarget(bullet))
                {
                    target1 = bullet;
                    minDist = dist;
                }
            }

        }

        // Distance is in viewport units, so 0.5 is half the screen width.
        if(target1 == null || minDist > _minDistToTarget)
        {
            target = Vector2.zero;
            _targetId = -1;
            return false;
        }
        else
        {
            // The target's center is converted back to world space because the direction is
            // computed from transform.position.
            target = Camera.main.ViewportToWorldPoint(target1.center);
            _targetId = target1.uniqId;
            return true;
        }
    }

    private bool IsValidTarget(Bullets.BulletData b)
    {
        if (_hit.ContainsKey(b.uniqId))
            return false;

        // Only bullets within _maxAngle degrees of the current heading qualify; Vector2.Angle is
        // unsigned, from 0 to 180.
        Vector2 deltaVec = (b.center - _collider.center);
        float angle = Vector2.Angle(_direction, deltaVec);
        bool bb = Mathf.Abs(angle) < _maxAngle;
        return bb;
    }

    private void OnDrawGizmos()
    {
        var center = Camera.main.WorldToViewportPoint(transform.position);

        Gizmos.color = Color.green;
        ConfigIngame.I.all_ennemys_config[0].bm.bullets.DrawGizmosCircle(center, _collider.size.x / 2);
        Gizmos.color = Color.white;
    }
}
