/*
 * Sword weapon whose rectangular collider damages every enemy bullet it overlaps each frame. Init
 * sizes the sword rect from a board height and stores the collider size as a fraction of that
 * height. Start runs Init with a 640x1024 board unless FixRatio has already initialised it in demo
 * mode. Each frame Update uses the freezable delta time, and HandleCollider moves the collider
 * into the normalized space of the first player bullet mover, tests each enemy bullet with an
 * ellipse-versus-rect check and reports damage that grows with dt.
 */
using System.Collections.Generic;
using UnityEngine;

public class RigidSword : MonoBehaviour, ICustomWeapon
{
    [Header("Color")]
    [SerializeField]
    private Color _color;
    [Header("Damage")]
    [SerializeField]
    private float _baseDamage;
    [Header("Size")]
    [SerializeField]
    private float _ratioSizeY;
    [SerializeField]
    private float _ratioImage_x_on_y;//Texture x size == 512, x size = 32

    [Header("Position")]
    [SerializeField]
    private float _offsetRatio;

    [Header("Collider")]
    [SerializeField]
    private float _ratioX;
    [SerializeField]
    private float _ratioY;

    [Header("Infos")]
    [SerializeField]
    private float _maxDt;

    [Header("Linking")]
    [SerializeField]
    private RectTransform _swordRect;
    [SerializeField]
    private Transform _pivot;
    
    private Transform _carrier;
    private float _heightBoard;
    private Vector2 _colliderSize;
    /// <summary>
    /// Guards Update and stops Start from overriding an Init already done by FixRatio.
    /// </summary>
    private bool _isInit;

    public int level
    {
        get { return Player.Current.powerUpLevel; }
    }

    public void DestroyThis()
    {
        // Destroys the whole object at once instead of at the end of the frame.
        DestroyImmediate(this.gameObject);
    }

    public Color GetColor(int bonusLevel)
    {
        // bonusLevel is ignored; every level gets the same colour.
        return _color;
    }

    public void InitInGamePosition(Transform parent)
    {
        RectTransform rect = GetComponent<RectTransform>();
        // worldPositionStays false keeps the local layout, and a zero anchoredPosition puts the
        // sword on its anchors.
        rect.SetParent(parent, false);
        rect.anchoredPosition = Vector3.zero;
    }

    private void Start()
    {
        if(_isInit)
        {
            return;
        }

        Init(new Vector2(640, 1024), false);
    }

    private void Init(Vector2 displaySize , bool isDemo = false)
    {
        _carrier = _pivot.parent;

        // Example: _ratioSizeY 0.5 on a 1024 board gives a height of 512, and the width is 512 *
        // _ratioImage_x_on_y. Demo mode puts the sword below the pivot at twice the offset.
        Vector2 s = displaySize;
        _heightBoard = s.y;
        float y = _ratioSizeY * _heightBoard;
        float x = y * _ratioImage_x_on_y;
        _swordRect.sizeDelta = new Vector2(x, y);
        if(isDemo)
        {
            _swordRect.anchoredPosition = new Vector2(0, -_offsetRatio * _heightBoard*2);
        }
        else
        {
            _swordRect.anchoredPosition = new Vector2(0, _offsetRatio * _heightBoard);
        }
        
        // Collider size as a fraction of board height, e.g. (32, 512) on 1024 with ratios (1, 0.9)
        // gives (0.03125, 0.45).
        _colliderSize = _swordRect.sizeDelta;
        _colliderSize.x /= _heightBoard;
        _colliderSize.x *= _ratioX;

        _colliderSize.y /= _heightBoard;
        _colliderSize.y *= _ratioY;

        _isInit = true;
    }

    private void Update()
    {
        if(!_isInit)
        {
            return;
        }

        float dt = PapierAMusique.I(PapierAMusique.Mode.Freezable).deltaTime;
        HandleCollider(dt);
    }

    private void HandleCollider(float dt)
    {
        if(ConfigIngame.I == null)
        {
            return;
        }

        List<ConfigIngame.BulletSEnnemyConfig> bms = ConfigIngame.I.all_ennemys_config;

        Rect collider = GetCurrentCollider();
        // Scaled by dt, so a bullet that stays in contact takes _baseDamage per second.
        float damage = _baseDamage * dt;
        for (int j = 0; j < bms.Count; j++)
        {
            BulletMover bm = bms[j].bm;
            for (int i = bm.bullets.count - 1; i >= 0; i--)
            {
                Bullets.BulletData b = bm.bullets.bullets[i];
                Vector2 bulletCenter = b.center;
                // Radius in the same normalized units as center: sprite content size times bullet
                // scale.
                float radius = bm.bullets.s[b.sprite].contentSize * b.size;
                
                if (Collide(collider, bulletCenter, radius))
                {
                    
                    bm.HasBeenHit(i, damage, BulletMoverInfo.HitStatus.Hit);
                }
            }
        }
    }

    /// <summary>
    /// Function based on the fact that Collide_Rect_Circle does not take in account irregular shape for rectangle
    /// </summary>
    private bool Collide(Rect rect, Vector2 center, float radius)
    {
        // A centre inside the rect hits whatever the radius.
        if(rect.Contains(center))
        {
            return true;
        }

        Vector2 closestPoint = ClosestPointToRect(rect, center);

        Vector2 vectorClosestPointFromCenter = closestPoint - center;

        Bullets bullets = ConfigIngame.I.playersBulletMover[0].bullets;
        // Horizontal distance is divided by rewidth, which turns the circle into an ellipse: a hit
        // needs dx²/rewidth² + dy² < r².
        float distraw = 1.0f / (bullets.rewidth * bullets.rewidth);
        bool closestPointInRadius = (vectorClosestPointFromCenter.x * vectorClosestPointFromCenter.x) * distraw + vectorClosestPointFromCenter.y * vectorClosestPointFromCenter.y < radius * radius;

        return closestPointInRadius;
    }

    private Rect GetCurrentCollider()
    {
        Rect selfRect = _swordRect.rect;
        Bullets bm = ConfigIngame.I.playersBulletMover[0].bullets;
        Vector2 toSize = ((bm.transform as RectTransform).rect.size);
        // Sword position in the first player bullet mover's 0..1 space; the collider is shifted
        // left by half its width so it is centred horizontally and extends upward from the sword.
        Vector2 bulletmid = bm.to01Position(bm.transform.InverseTransformPoint(_swordRect.transform.position));
        Vector2 sizeCol = new Vector2(_colliderSize.x, _colliderSize.y);
        bulletmid -= new Vector2(sizeCol.x / 2, 0);
        return new Rect(bulletmid, sizeCol);
    }

    //Return the closest point to an outside point in a rectangle
    public static Vector2 ClosestPointToRect(Rect rect, Vector2 outsidePoint)
    {
        outsidePoint.x = Mathf.Clamp(outsidePoint.x, rect.left, rect.right);
        outsidePoint.y = Mathf.Clamp(outsidePoint.y, rect.top, rect.bottom);

        float toLeft = Mathf.Abs(outsidePoint.x - rect.left);
        float toRight = Mathf.Abs(outsidePoint.x - rect.right);
        float toTop = Mathf.Abs(outsidePoint.y - rect.top);
        float toBottom = Mathf.Abs(outsidePoint.y - rect.bottom);

        float closestDistance = Mathf.Min(toLeft, toRight, toTop, toBottom);

        if (closestDistance == toTop)
        {
            return new Vector2(outsidePoint.x, rect.top);
        }
        else if (closestDistance == toBottom)
        {
            return new Vector2(outsidePoint.x, rect.bottom);
        }
        else if (closestDistance == toLeft)
        {
            return new Vector2(rect.left, outsidePoint.y);
        }

        return new Vector2(rect.right, outsidePoint.y);
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.green;

        if(ConfigIngame.I == null)
        {
            return;
        }

        Bullets bm = ConfigIngame.I.playersBulletMover[0].bullets;

        Rect collider = GetCurrentCollider();
        // Converts the normalized collider back to world space so the box and a marker sphere line
        // up with the scene.
        Vector3 center = bm.transform.TransformPoint(bm.toLocalPosition(collider.center));
        Vector2 min = bm.transform.TransformPoint(bm.toLocalPosition(collider.min));
        Vector2 max = bm.transform.TransformPoint(bm.toLocalPosition(collider.max));
        collider.size = max - min;
        Gizmos.DrawWireCube(center, collider.size);
        Gizmos.DrawWireSphere(center, 0.51f);

        Gizmos.color = Color.white;
    }

    public void SetDemoMode(bool demo, bool staticDemo)
    {
        //Do nothing
    }

    public void FixRatio(Vector2 size)
    {
        // Demo setup uses triple the given size and marks the sword initialised, so Start leaves
        // it alone.
        Init(size * 3, true);
    }

    public BulletShotPreviewInfo GetOptionnalBullets()
    {
        // No preview pattern: isValid is false.
        return BulletShotPreviewInfo.Void;
    }
}
