/*
 * Swings a sword sprite around its carrier and damages the enemy bullets it sweeps through. Start
 * sizes the sword from a fixed board height, caches the view bounds and calls Init. Each frame
 * Update runs HandleMovement and then HandleCollider. HandleMovement turns the weight point's
 * swing around the carrier into angular speed, adds a pull back toward the centre, and sets the
 * pivot rotation. HandleCollider derives a scale, a hitbox and a per-frame damage from the speeds
 * that HandleMovement leaves in _speedMove and _speedInertia, then tests every bullet of every
 * enemy config against the rotated hitbox.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Sword : MonoBehaviour, ICustomWeapon
{
    public int level { get { return Player.Current.powerUpLevel; } }
    /// <summary>
    /// Reports the per-second cap, not the damage of the current frame, which GetCurrentDamage
    /// multiplies by dt.
    /// </summary>
    public float dps { get { return _maxDamage; } }

    public void DestroyThis()
    {
        Destroy(gameObject);
    }
    /// <summary>
    /// Gives the same serialized color for every bonusLevel.
    /// </summary>
    public Color GetColor(int bonusLevel)
    {
        return _color;
    }
    /// <summary>
    /// With worldPositionStays false the RectTransform keeps its local layout under the new parent,
    /// and zeroing anchoredPosition puts it on its anchor.
    /// </summary>
    public void InitInGamePosition(Transform parent)
    {
        RectTransform rt = GetComponent<RectTransform>();
        rt.SetParent(parent, false);
        rt.anchoredPosition = Vector3.zero;
    }

    #region Right / Left
    [SerializeField] private float _moveFromInertia;
    [SerializeField] private float _moveFromAcceleration;

    #endregion
    #region Color
    [Header("Color")]
    [SerializeField] private Color _color;
    #endregion
    #region Logic
    [Header("Logic")]
    [SerializeField] private float _amplitude;
    /// <summary>
    /// x is the angular acceleration at zero orientation and y the one at _amplitude degrees or
    /// more, both in board heights per second squared.
    /// </summary>
    [SerializeField] private Vector2 _accelerationRange;
    [SerializeField] private float _inertia;
    [SerializeField] private float _epsilon;
    [SerializeField] private float _dampling;
    /// <summary>
    /// Rotation in degrees past which the inertia term starts pushing the pivot back toward zero.
    /// </summary>
    [SerializeField] private float _ignoreInertiaAngle;
    [SerializeField] private float _damplingInertia;
    #endregion
    #region Damage
    [Header("Damage")]
    [SerializeField] private float _baseDamage;
    [SerializeField] private float _speedCoefDamage;
    [SerializeField] private float _maxDamage;

    #endregion
    #region Size
    [Header("Size")]
    [SerializeField] private float _ratioSizeY;
    [SerializeField] private float _ratioImage_x_on_y;
    [SerializeField] private float _speedTreshold;
    [SerializeField] private float _maxScale;
    [SerializeField] private float _coefScaleBySpeed;
    #endregion
    #region Position
    [Header("Position")]
    [SerializeField] private float _offsetRatio;
    #endregion
    #region Collider
    [Header("Collider")]
    [SerializeField] private float _ratioX;
    [SerializeField] private float _ratioY;
    [SerializeField] private float _speedCoefCollider;
    [SerializeField] private float _maxColliderSizeX;
    [SerializeField] private float _speedThresholdToOrientate;
    #endregion
    #region Infos
    [Header("Infos")]
    [SerializeField] private float _maxDt;
    #endregion
    #region Linking
    [Header("Linking")]
    [SerializeField] private Transform _weightPoint;
    [SerializeField] private Transform _pivot;
    [SerializeField] private RectTransform _swordRect;
    #endregion
    private Transform _carrier;
    private Vector2 _lastPos;
    private float _speedMove;
    private float _speedInertia;
    private bool _isInit;

    private float _rotation;
    private float _angle;
    private float _height;
    private float _scale;

    // Board sizes
    private Vector2 _minBoard;
    private Vector2 _maxBoard;
    /// <summary>
    /// Holds the reciprocal of the view's world width and height, so GetPos01 and GetSize01
    /// multiply instead of dividing.
    /// </summary>
    private Vector2 _isizeBoard;
    private float _heightBoard;

    private Vector2 _colliderSize;

    void Start()
    {
        _carrier = _pivot.parent;
        // Only the y of this fixed reference size is used: the sword size, its offset and the
        // collider size are all fractions of this height.
        Vector2 sizeBoard = new Vector2(640, 1024);
        _heightBoard = sizeBoard.y;

        float sizeY = _ratioSizeY * _heightBoard;
        float sizeX = sizeY * _ratioImage_x_on_y;
        _swordRect.sizeDelta = new Vector2(sizeX, sizeY);
        _swordRect.anchoredPosition = new Vector2(0, _offsetRatio * _heightBoard);


        // Both axes are divided by the board height, not by width, then scaled by the ratios. For
        // example, a 256-unit-tall rect with _ratioY 0.5 gives 256 / 1024 * 0.5 = 0.125.
        _colliderSize = _swordRect.sizeDelta;
        _colliderSize.x /= _heightBoard;
        _colliderSize.x *= _ratioX;
        _colliderSize.y /= _heightBoard;
        _colliderSize.y *= _ratioY;

        // The world positions of the viewport's bottom-left and top-right corners bound the board
        // used by GetPos01.
        _minBoard = Camera.main.ViewportToWorldPoint(Vector3.zero);
        _maxBoard = Camera.main.ViewportToWorldPoint(Vector3.one);

        _isizeBoard = _maxBoard - _minBoard;
        _isizeBoard.x = 1f / _isizeBoard.x;
        _isizeBoard.y = 1f / _isizeBoard.y;
        _scale = 1f;

        // Init reads _swordRect.sizeDelta, so it has to run after the size is set above.
        Init();
    }

    /// <summary>
    /// Maps a world position to 0..1 coordinates across the view. A point at the view's centre
    /// gives (0.5, 0.5).
    /// </summary>
    private Vector2 GetPos01(Vector2 wpos)
    {
        Vector2 vp = (wpos - _minBoard); // 0 to size
        vp.x *= _isizeBoard.x;
        vp.y *= _isizeBoard.y;
        return vp;
    }

    private Vector2 GetSize01(Vector2 wsize)
    {
        Vector2 vp = wsize;
        vp.x *= _isizeBoard.x;
        vp.y *= _isizeBoard.y;
        return vp;
    }

    private Vector2 carrierUp
    {
        get
        {
            // _height is the rect's sizeDelta.y, so the upward offset is in rect units and is
            // added straight to a world position.
            return (Vector2)_carrier.position + Vector2.up * _height;
        }
    }
    /// <summary>
    /// Resets the swing to rest and sets _isInit, without which Update does nothing.
    /// </summary>
    public void Init()
    {
        _isInit = true;
        _height = _swordRect.sizeDelta.y;
        _lastPos = carrierUp;
        _speedMove = 0;
        _rotation = 0;
        SetRotation();
    }

    void Update()
    {
        if (_isInit == false)
            return;
        // The time comes from the freezable clock, so a frozen clock also freezes the swing and
        // the damage.
        float dt = PapierAMusique.I(PapierAMusique.Mode.Freezable).deltaTime;
        if (dt > _maxDt)
            dt = _maxDt;

        HandleMovement(dt);
        HandleCollider(dt);
    }

    private float GetAcceleration(float orientation)
    {
        // Mathf.Lerp clamps its t, so orientations at or beyond _amplitude get the full range.y.
        // Example: range (1, 3), amplitude 45, orientation 22.5 gives 2 * 1024 = 2048.
        float ret = Mathf.Lerp(_accelerationRange.x, _accelerationRange.y, orientation / _amplitude);
        return ret * _heightBoard;
    }

    private float GetInertiaBoost(float rotation)
    {
        // This boost is added once per frame and is not multiplied by dt, so its effect depends on
        // the frame rate.
        return Mathf.Lerp(0f, _inertia, rotation / _amplitude) * _heightBoard;
    }

    void HandleMovement(float dt)
    {

        // Signed angle at the carrier between last frame's weight-point position and the current
        // one, so it measures how far the weight point swung since the previous frame.
        float orientation = Angle(_carrier.position, _lastPos, _weightPoint.position);

        _angle = orientation;
        // A positive swing lowers _speedMove and a negative one raises it. Swings within ±_epsilon
        // add nothing.
        if (orientation > _epsilon)
        {
            float accelaration = GetAcceleration(orientation);
            _speedMove -= accelaration * dt;
        }
        else if (orientation < -_epsilon)
        {
            float accelaration = GetAcceleration(-orientation);
            _speedMove += accelaration * dt;
        }
        else
        {//nothing
        }

        // Decays the speed toward zero by the fraction dt * _dampling each frame. With dt 0.02 and
        // _dampling 5, 10% is lost. When dt * _dampling reaches 1 the speed becomes zero.
        _speedMove = Mathf.Lerp(_speedMove, 0, dt * _dampling);

        // inertia

        if (_rotation < -_ignoreInertiaAngle)
        {
            _speedInertia += GetInertiaBoost(-_rotation);
        }
        else if (_rotation > _ignoreInertiaAngle)
        {
            _speedInertia -= GetInertiaBoost(_rotation);
        }
        _speedInertia = Mathf.Lerp(_speedInertia, 0, dt * _damplingInertia);


        // Both speeds are in degrees per second. SetRotation then clamps the result, but the
        // speeds themselves are left unchanged.
        _rotation = _rotation + (_speedMove + _speedInertia) * dt;
        SetRotation();

        // Stored for the next frame's orientation. Init seeds it with carrierUp instead.
        _lastPos = _weightPoint.position;

    }

    /// <summary>
    /// Keeps _rotation within ±_amplitude degrees and applies it as a z rotation of the pivot.
    /// </summary>
    void SetRotation(){
        if (_rotation > _amplitude)
        {
            _rotation = _amplitude;
        }

        if (_rotation < -_amplitude)
        {
            _rotation = -_amplitude;
        }
        _pivot.rotation = Quaternion.Euler(0, 0, _rotation);
    }

    public static float Angle(Vector2 from, Vector2 to)
    {
        // Signed angle in degrees from one direction to the other, in -180..180 and positive
        // counterclockwise. From (1, 0) to (0, 1) gives 90.
        return Mathf.DeltaAngle(Mathf.Atan2(from.y, from.x) * Mathf.Rad2Deg, Mathf.Atan2(to.y, to.x) * Mathf.Rad2Deg);
    }

    /// <summary>
    /// The same signed angle, measured between from and to as seen from origin.
    /// </summary>
    public static float Angle(Vector2 origin, Vector2 from, Vector2 to)
    {
        Vector2 fromorigin = from - origin;
        Vector2 toorigin = to - origin;
        return Angle(fromorigin, toorigin);
    }



    void HandleCollider(float dt)
    {
        // Without an in-game config there are no bullets to test, and scale, collider and damage
        // are not updated either.
        if (ConfigIngame.I == null)
            return;

        List<ConfigIngame.BulletSEnnemyConfig> all = ConfigIngame.I.all_ennemys_config;

        // The scale is updated first because GetCurrentCollider multiplies by _scale.
        _scale = 1f + GetCurrentBonusScale();
        _swordRect.localScale = Vector3.one * _scale;

        Vector4 col = GetCurrentCollider();
        Vector2 size = new Vector2(col.z, col.w);
        // Centre of the hitbox in 0..1 board coordinates: the sword's own position shifted by the
        // collider offset, lowered by half the hitbox height.
        Vector2 center = GetPos01(_swordRect.position) + new Vector2(col.x, col.y - size.y/2f);

        float rot = _rotation * Mathf.Deg2Rad;

        float dmg = GetCurrentDamage(dt);

        for (int i = 0; i < all.Count; i++)
        {
            BulletMover bm = all[i].bm;
            // Walking from the last index down means that, if a hit removes bullet j, the bullets
            // still to visit keep their indices.
            for (int j = bm.bullets.count - 1; j >= 0; j--)
            {
                Bullets.BulletData bdata = bm.bullets.bullets[j];
                Vector2 pos = bdata.center;

                float radius = bm.bullets.s[bdata.sprite].contentSize * bdata.size;

                if (CollideRectWithCircle(center, size, rot, pos, radius))
                    bm.HasBeenHit(j, dmg, BulletMoverInfo.HitStatus.Hit);
            }
        }

    }

    float GetCurrentDamage(float dt)
    {

        // The damage grows with the sum of both speed magnitudes and is clamped to [0, _maxDamage]
        // per second before the dt scaling. Example: base 10, coefficient 0.01, speed 500 gives
        // 15, capped at 12, and at dt 0.02 that is 0.24.
        float speed = Mathf.Abs(_speedMove) + Mathf.Abs(_speedInertia);
        float bonusDamage = speed * _speedCoefDamage;

        float dmg = _baseDamage + bonusDamage;

        dmg = Mathf.Clamp(dmg, 0, _maxDamage);
        dmg *= dt;

        return dmg;
    }

    /// <summary>
    /// Returns x offset, y offset, width and height of the hitbox as fractions of board height.
    /// </summary>
    Vector4 GetCurrentCollider()
    {
        float speed = _speedMove + _speedInertia;

        // Below the threshold the sign is 0, so the hitbox stays centred. Above it, the sign of
        // the net speed picks the side it widens toward.
        float sign = (Mathf.Abs(speed )> _speedThresholdToOrientate ? Mathf.Sign(speed) : 0f);

        float globalSpeed = Mathf.Abs(_speedMove) + Mathf.Abs(_speedInertia);
        float bonusSizeX = globalSpeed * _speedCoefCollider;

        float xsize = bonusSizeX + _colliderSize.x;
        xsize = Mathf.Clamp(xsize, 0, _maxColliderSizeX)*_scale;

        // Shifts the widened box by half its extra width in the swing direction, so the edge
        // opposite the swing stays where the unwidened box had it.
        float xoffset = ((xsize/2f) - (_colliderSize.x *_scale)/2f) * sign;

        // The height never drops below the base collider height and never exceeds a full board.
        // Example: base 0.2 at scale 1 gives max(0.16, 0.2) = 0.2, while scale 1.5 gives 0.24.
        float height = Mathf.Clamp(_colliderSize.y * _scale * 0.8f, _colliderSize.y, 1f);

        return new Vector4(xoffset, (_colliderSize.y * _scale )/ 2f, xsize, height);
    }

    float GetCurrentBonusScale()
    {
        float speed = Mathf.Abs(_speedMove) + Mathf.Abs(_speedInertia);


        // No growth below the speed threshold. Above it the growth is linear and capped. Example:
        // threshold 100, coefficient 0.002, speed 300 gives 0.4.
        if (speed < _speedTreshold)
            return 0f;

        float bonus = _coefScaleBySpeed * (speed - _speedTreshold);

        return Mathf.Clamp(bonus, 0, _maxScale);
    }

    public static bool CollideRectWithCircle(Vector2 rectCenter, Vector2 rectSize, float rectAngleInRadiant, Vector2 circlePos, float circleRadius)
    {
        float testAngle = Mathf.Cos(rectAngleInRadiant);
        float testAngle2 = Mathf.Sin(rectAngleInRadiant);
        // Rotates the circle centre by minus the angle about the rect centre, so the rect can then
        // be treated as axis-aligned.
        Vector2 test = circlePos - rectCenter;
        float testX = testAngle * test.x + testAngle2 * test.y + rectCenter.x;
        float testY = -testAngle2 * test.x + testAngle * test.y + rectCenter.y;

        float final_calc_X;
        // Clamping the rotated centre to the rect's extents gives the rect point nearest to the
        // circle.
        if (testX < rectCenter.x - (rectSize.x / 2f))
        {
            final_calc_X = rectCenter.x - (rectSize.x / 2f);
        }
        else if (testX > rectCenter.x + (rectSize.x / 2f))
        {
            final_calc_X = rectCenter.x + (rectSize.x / 2f);
        }
        else
        {
            final_calc_X = testX;
        }

        float final_calc_Y;
        if (testY < rectCenter.y - (rectSize.y / 2f))
        {
            final_calc_Y = rectCenter.y - (rectSize.y / 2f);
        }
        else if (testY > rectCenter.y + (rectSize.y / 2f))
        {
            final_calc_Y = rectCenter.y + (rectSize.y / 2f);
        }
        else
        {
            final_calc_Y = testY;
        }
        Vector2 circle = new Vector2(testX, testY);
        Vector2 rectPosFinal = new Vector2(final_calc_X, final_calc_Y);
        double distance = findDistance(circle.x, circle.y, rectPosFinal.x, rectPosFinal.y);

        // The test is strict, so a circle that only touches the edge does not count as a hit.
        if (distance < circleRadius)
        {
            return true; // Collided
        }
        else
        {
            return false;
        }
    }

    public static float findDistance(float fromX, float fromY, float toX, float toY)
    {
        float a = Mathf.Abs(fromX - toX);
        float b = Mathf.Abs(fromY - toY);

        return Mathf.Sqrt((a * a) + (b * b));
    }

    public void SetDemoMode(bool demo, bool staticDemo)
    {
    }

    public void FixRatio(Vector2 size)
    {
    }

    public BulletShotPreviewInfo GetOptionnalBullets()
    {
        return BulletShotPreviewInfo.Void;
    }










    #region DEBUG
    /// <summary>
    /// Draws the current hitbox in world space. The corners are built in 0..1 coordinates,
    /// converted to world and rotated by _rotation degrees about the box centre.
    /// </summary>
    void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
        Vector4 col = GetCurrentCollider();

        Vector2 center = GetPos01(_swordRect.position) + new Vector2(col.x, col.y);
        Vector2 centerWorld = Camera.main.ViewportToWorldPoint(center);

        Vector2 size = new Vector2(col.z, col.w);


        Vector2 topLeft = center;
        topLeft.x -= size.x / 2f;
        topLeft.y -= size.y / 2f;
        topLeft = Camera.main.ViewportToWorldPoint(topLeft);
        topLeft = RotateVector(topLeft - centerWorld, _rotation);
        topLeft = topLeft + centerWorld;

        Vector2 topRight = center;
        topRight.x -= size.x / 2f;
        topRight.y += size.y / 2f;
        topRight = Camera.main.ViewportToWorldPoint(topRight);
        topRight = RotateVector(topRight - centerWorld, _rotation);
        topRight = topRight + centerWorld;

        Vector2 bottomRight = center;
        bottomRight.x += size.x / 2f;
        bottomRight.y += size.y / 2f;
        bottomRight = Camera.main.ViewportToWorldPoint(bottomRight);
        bottomRight = RotateVector(bottomRight - centerWorld, _rotation);
        bottomRight = bottomRight + centerWorld;

        Vector2 bottomLeft = center;
        bottomLeft.x += size.x / 2f;
        bottomLeft.y -= size.y / 2f;
        bottomLeft = Camera.main.ViewportToWorldPoint(bottomLeft);
        bottomLeft = RotateVector(bottomLeft - centerWorld, _rotation);
        bottomLeft = bottomLeft + centerWorld;

        Gizmos.DrawLine(topLeft, topRight);
        Gizmos.DrawLine(topRight, bottomRight);
        Gizmos.DrawLine(bottomRight, bottomLeft);
        Gizmos.DrawLine(bottomLeft, topLeft);

        Gizmos.color = Color.white;
    }

    /// <summary>
    /// Counterclockwise rotation by degrees. Rotating (1, 0) by 90 gives (0, 1).
    /// </summary>
    public static Vector2 RotateVector(Vector2 v, float degrees)
    {
        // Convert the angle to radians for the calculations.
        float angle = degrees * Mathf.Deg2Rad;

        // Perform the rotation using some simple geometry.
        float sin = Mathf.Sin(angle);
        float cos = Mathf.Cos(angle);

        // Declare some temporary holders to prevent us from losing the value we need when we're doing the second calculation.
        float tx = v.x;
        float ty = v.y;

        // And return the new vector.
        return new Vector2((cos * tx) - (sin * ty), (sin * tx) + (cos * ty));
    }

    #endregion
}
