/*
 * Animates one laser end-effect image with an optional pulsing size, an oscillating or continuous
 * rotation, a colour taken from a plasma line, and sprite-frame cycling. Everything runs on the
 * normal-mode music-sheet clock, which staticDemo freezes at zero. plasmaSize sets scale and calls
 * FixRatio, and OnEnable applies the resulting size and restarts the frame animation.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;


public class toplazer : MonoBehaviour
{
    public bool staticDemo = false;

    [SerializeField]
    private Image img_;
    /// <summary>
    /// Falls back to the Image on this object when none is assigned, and caches it.
    /// </summary>
    public Image img
    {
        get
        {
            if (!img_)
                img_ = GetComponent<Image>();

            return img_;
        }
    }

    private RectTransform me_;
    public RectTransform me
    {
        get
        {
            if (!me_)
                me_ = GetComponent<RectTransform>();

            return me_;
        }
    }



    [SerializeField]
    private float _size = 150f;

    public plasmaLine pl;

    [Header("True Rotation")]
    [SerializeField]
    private bool _doTrueRotation = false;
    [SerializeField]
    private float _speedTrueRotation = 0f;

    [SerializeField]
    private float _speedRotation = 5f;
    [SerializeField]
    private float _rotationRange = 30f;
    [Header("Rotation")]
    [SerializeField]
    private bool _rotate = false;

    [Header("Scale")]
    public bool _scale = false;
    [SerializeField]
    private bool _scaleX = true;
    [SerializeField]
    private bool _scaleY = true;
    [SerializeField]
    private float _speedScale = 15f;
    [SerializeField]
    private float _scaleRange = 32f;

    [Header("SpriteAnim")]
    [SerializeField]
    private float _timePerSprite = 0.1f;
    [SerializeField]
    private List<Sprite> _sprites = new List<Sprite>();
    private float _dtSprite = 0f;
    private int _iSprite = 0;

    public List<Image> _toChangeColor = new List<Image>();

    /// <summary>
    /// The base size times the scale set by plasmaSize; for example, 150 × 0.5625 = 84.375.
    /// </summary>
    public float size { get { return this._size * this.scale; } }

    private float _scaleValue = 1f;
    public float scale
    {
        get
        {
            return _scaleValue;
        }

        set
        {
            this._scaleValue = value;
        }
    }

    void Awake()
    {
        this.img.raycastTarget = false;
    }

    void OnEnable()
    {
        this.me.sizeDelta = Vector2.one * this.size;
        this._dtSprite = 0f;
        this._iSprite = 0;
    }

    public void Update()
    {
        // With staticDemo both time and delta stay 0, so the pulse, the swing and the sprite
        // frames hold still.
        float time = staticDemo ? 0f : PapierAMusique.I(PapierAMusique.Mode.Normal).time;
        float deltaTime = staticDemo ? 0 : PapierAMusique.I(PapierAMusique.Mode.Normal).deltaTime;
        if (_scale)
        {
            // The size swings by _scaleRange around size at _speedScale cycles per time unit; for
            // example, 150 ± 32 gives 118 to 182 on whichever axes are enabled.
            float prevSin = Mathf.Sin(time * Mathf.PI * 2 * this._speedScale);
            float prevSize = prevSin * this._scaleRange + this.size;

            Vector2 v = this.me.sizeDelta;
            if (this._scaleX)
                v.x = prevSize;
            if (this._scaleY)
                v.y = prevSize;

            me.sizeDelta = v;
        }

        if (this._rotate)
        {
            // Swings around z between −_rotationRange and +_rotationRange degrees.
            float prevSin = Mathf.Sin(time * Mathf.PI * 2 * this._speedRotation);

            me.localRotation = Quaternion.Euler(0f, 0f, prevSin * this._rotationRange);
        }

        if(this._doTrueRotation)
        {
            // Continuous spin of _speedTrueRotation degrees per time unit, added to the current
            // rotation.
            this.transform.Rotate(new Vector3(0, 0f, deltaTime * this._speedTrueRotation));
        }

        if(this.pl != null)
        {
            // The image and every extra image take the plasma line's colour for its current level.
            Color c = this.pl.colorFin(this.pl.level);
            this.img.color = c;
            for (int i = 0; i < this._toChangeColor.Count; i++)
                this._toChangeColor[i].color = c;
        }

        HandleSpriteAnim();
    }

    /// <summary>
    /// Time accumulates, and a large delta advances several frames: 0.25 with 0.1 per frame steps
    /// two frames and keeps 0.05. The index wraps to 0, and an empty list leaves the sprite
    /// unchanged.
    /// </summary>
    void HandleSpriteAnim()
    {
        _dtSprite += staticDemo ? 0 : PapierAMusique.I(PapierAMusique.Mode.Normal).deltaTime;
        while (_dtSprite > _timePerSprite)
        {
            _iSprite += 1;
            if (_iSprite >= _sprites.Count)
                _iSprite = 0;

            this._dtSprite -= this._timePerSprite;
        }

        if (_sprites.Count > 0)
            img.sprite = _sprites[_iSprite];
    }
}
