/*
 * Combines an optional bullet sequence with child weapons made from prefabs, and exposes them as
 * one weapon. Setup happens lazily in Init, reached from OnEnable, FixRatio or
 * GetOptionnalBullets. Init builds the shot data, instantiates and parents the children, then
 * pushes the current demo flags to them. When enabled, the sequence is driven by music ticks.
 * Colour, demo, ratio and destruction calls fan out to the children.
 */
using UnityEngine;
using System.Collections.Generic;

public class CompositeWeapon : MonoBehaviour, ICustomWeapon {

    [SerializeField]
    [Header("Infos")]
    BulletWeaponMultiSeq _multiSeq;
    [SerializeField]
    List<GameObject> _customWeaponPrefabs;

    [SerializeField]
    [Header("Preview")]
    int _staticTimePreview;
    [SerializeField]
    int _staticStepPreview;
    [SerializeField]
    float _offsetRatioPreview;

    List<ICustomWeapon> _customWeapons = new List<ICustomWeapon>();
    Player.BulletShotData _bsd;
    WeaponIcon weaponIcon;

    PapierAMusique.Mode MODE = PapierAMusique.Mode.Normal;

    bool _demo;
    bool _staticDemo;
    RectTransform __rectTransform;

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

    bool needInit
    {
        get
        {
            // True only when nothing has been built; a composite with neither a sequence nor
            // prefabs reruns Init every time this is checked.
            return _customWeapons.Count == 0 && _bsd == null;
        }
    }

    void OnEnable()
    {
        if (needInit)
        {
            Init();
        }
        // Shot data is reset on every enable so the sequence restarts in step with the music
        // clock.
        if (_bsd != null)
        {
            _bsd.Reset(PapierAMusique.I(MODE));
        }
        PapierAMusique.I(MODE).tickCallbacks += OnTick;
    }

    void Init()
    {
        StartWeapons();
        RefreshDemoMode();
    }

    void OnDisable()
    {
        if (PapierAMusique.I(MODE))
        {
            PapierAMusique.I(MODE).tickCallbacks -= OnTick;
        }
    }

    void OnTick(float lastTickTime)
    {
        // No shots while paused, after the level ends, or while a global override weapon is
        // active.
        if (PapierAMusique.I(MODE).paused || _bsd == null || ConfigIngame.levelEnded || GlobalWeapons.I.overrideWeapon)
        {
            return;
        }
        _bsd.Tick(transform, ConfigIngame.I.playersBulletSpawnConfig, Player.Current.powerUpLevel, Player.Current);
    }

    public void InitInGamePosition(Transform parent)
    {
        rectTransform.SetParent(parent, false);
        InitRectTransform();
    }

    void StartWeapons()
    {
        // Without a multi-sequence there is no shot data, and GetColor and preview fall back
        // accordingly.
        if (_multiSeq != null)
        {
            _bsd = new Player.BulletShotData();
            _bsd.seqs = _multiSeq;
            _bsd.Reset(PapierAMusique.I(MODE));
        }
        else
        {
            _bsd = null;
        }
        InitRectTransform();
        _customWeapons.Clear();
        // Each prefab must carry an ICustomWeapon; children are parented under this transform and
        // activated after positioning.
        for (int i = 0; i < _customWeaponPrefabs.Count; i++)
        {
            GameObject go = (GameObject)Instantiate(_customWeaponPrefabs[i], Vector3.zero, Quaternion.identity);
            ICustomWeapon cw = go.GetComponent<ICustomWeapon>();
            cw.InitInGamePosition(transform);
            go.SetActive(true);
            _customWeapons.Add(cw);
        }
    }

    public void DestroyThis()
    {
        // Children are destroyed first because they may live outside this object's hierarchy.
        for (int i = 0; i < _customWeapons.Count; i++)
        {
            _customWeapons[i].DestroyThis();
        }
        _customWeapons.Clear();
        DestroyImmediate(gameObject);
    }

    public Color GetColor(int bonusLevel)
    {
        // Colour comes from the shot data first, then from the first child, else white.
        if (_bsd != null)
        {
            return _bsd.FindColor(bonusLevel);
        }
        if (_customWeapons.Count > 0)
        {
            return _customWeapons[0].GetColor(bonusLevel);
        }
        return Color.white;
    }

    public void SetDemoMode(bool demo, bool staticDemo)
    {
        _demo = demo;
        _staticDemo = staticDemo;
        RefreshDemoMode();
    }

    void RefreshDemoMode()
    {
        // Called from Init too, so demo flags set before initialisation reach the children once
        // they exist.
        for (int i = 0; i < _customWeapons.Count; i++)
        {
            _customWeapons[i].SetDemoMode(_demo, _staticDemo);
        }
    }

    public void FixRatio(Vector2 size)
    {
        // Ratio changes can arrive before OnEnable, so initialisation is forced here.
        if (needInit)
        {
            Init();
        }
        InitRectTransform();
        for (int i = 0; i < _customWeapons.Count; i++)
        {
            _customWeapons[i].FixRatio(size);
        }
    }

    void InitRectTransform()
    {
        // Stretches the rect to fill its parent exactly, with no offset.
        rectTransform.anchorMin = Vector2.zero;
        rectTransform.anchorMax = Vector2.one;
        rectTransform.anchoredPosition = Vector2.zero;
        rectTransform.sizeDelta = Vector2.zero;
    }

    public BulletShotPreviewInfo GetOptionnalBullets()
    {
        if (needInit)
        {
            Init();
        }
        // The preview may carry null shot data when no sequence is set.
        return new BulletShotPreviewInfo(_bsd, _staticTimePreview, _staticStepPreview, _offsetRatioPreview);
    }
}
