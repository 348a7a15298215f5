/*
 * Wraps one child weapon and slides it horizontally along a curve that loops every _duration
 * seconds of the normal music clock. With _swapDepth set, it moves the object to the front in the
 * second half of each loop and to the back after it wraps. All other weapon calls are forwarded to
 * the lazily created child.
 */
using UnityEngine;

public class MovingComposite : MonoBehaviour, ICustomWeapon
{
    [SerializeField]
    AnimationCurve _moveX;
    [SerializeField]
    float _duration;
    [SerializeField]
    Vector2 _range;
    [SerializeField]
    GameObject _customWeaponModel;
    [SerializeField]
    bool _swapDepth;
    [SerializeField]
    float _previewTime;

    ICustomWeapon __customWeapon;
    RectTransform __rectTransform;
    float _currentTime;
    bool _isStatic;
    /// <summary>
    /// Default display size used to scale the curve until FixRatio supplies the real one.
    /// </summary>
    Vector2 _displaySize = new Vector2(640, 1024);

    /// <summary>
    /// The child is built on first access and parented under this transform, so any forwarding call
    /// creates it.
    /// </summary>
    ICustomWeapon customWeapon
    {
        get
        {
            if (__customWeapon == null)
            {
                GameObject go = (GameObject)Instantiate(_customWeaponModel, Vector3.zero, Quaternion.identity);
                __customWeapon = go.GetComponent<ICustomWeapon>();
                __customWeapon.InitInGamePosition(transform);
                go.SetActive(true);
            }
            return __customWeapon;
        }
    }

    RectTransform rectTransform
    {
        get
        {
            if (__rectTransform == null)
            {
                __rectTransform = GetComponent<RectTransform>();
            }
            return __rectTransform;
        }
    }

    public int level
    {
        get
        {
            return Player.Current.powerUpLevel;
        }
    }

    void OnEnable()
    {
        _currentTime = 0;
        Refresh();
    }

    void Update()
    {
        if (_isStatic)
        {
            // Static previews freeze at _previewTime instead of advancing.
            _currentTime = _previewTime;
        }
        else
        {
            _currentTime += PapierAMusique.I(PapierAMusique.Mode.Normal).deltaTime;
        }
        Refresh();
    }

    void Refresh()
    {
        // Only one duration is subtracted per call.
        if(_currentTime > _duration)
        {
            _currentTime -= _duration;
            if (_swapDepth)
            {
                rectTransform.SetAsFirstSibling();
            }
        }
        else if(_currentTime >= _duration * 0.5f && _swapDepth)
        {
            rectTransform.SetAsLastSibling();
        }
        // Worked case: duration 2, time 2.5 wraps to 0.5, t = 0.25; with range (-0.25, 0.25) and
        // curve value 1, posX is 0.25 × 640 = 160.
        float t = _currentTime / _duration;
        float v = _moveX.Evaluate(t);
        // Unclamped, so curve values outside 0–1 overshoot the range.
        float posX = Mathf.LerpUnclamped(_range.x, _range.y, v);
        posX *= _displaySize.x;
        rectTransform.anchoredPosition = new Vector2(posX, rectTransform.anchoredPosition.y);
    }

    public void InitInGamePosition(Transform parent)
    {
        rectTransform.SetParent(parent, false);
        customWeapon.InitInGamePosition(transform);
    }

    public void DestroyThis()
    {
        customWeapon.DestroyThis();
        DestroyImmediate(gameObject);
    }

    public Color GetColor(int bonusLevel)
    {
        return customWeapon.GetColor(bonusLevel);
    }

    public void SetDemoMode(bool demo, bool staticDemo)
    {
        // Stretches to fill the parent, then forwards the demo flags to the child.
        _isStatic = staticDemo;
        rectTransform.anchorMin = Vector2.zero;
        rectTransform.anchorMax = Vector2.one;
        rectTransform.sizeDelta = Vector2.zero;
        customWeapon.SetDemoMode(demo, staticDemo);
    }

    public void FixRatio(Vector2 size)
    {
        // Refresh reapplies the position right away using the new width.
        _displaySize = size;
        customWeapon.FixRatio(size);
        Refresh();
    }

    public BulletShotPreviewInfo GetOptionnalBullets()
    {
        return customWeapon.GetOptionnalBullets();
    }
}
