/*
 * Scrolls a vertical background down a UI canvas and drops decorative images over it, both driven
 * by the PapierAMusique clock for `mode`. Start builds one hidden RawImage child for every BG tile
 * and RandomElems entry, then BgToShow shows a first tile at y 0 and a second one a canvas height
 * above it. Each Update moves every enabled tile and element by deltaTime × scale. When the first
 * tile passes −screenHeight, BgToShow promotes the second tile, hides the old one and picks a new
 * second. Elements are enabled one at a time at random intervals drawn from randomElemsFrequency.
 */
using UnityEngine;
using UnityEngine.UI;

using System;

public class BG_Alternate : MonoBehaviour {
    public PapierAMusique.Mode mode;
    PapierAMusique pamu;

    public RectTransform canvas;
    public BG[] bgs;
    public bool realSize = true;
    public RandomElems[] elems;

    public Vector2 dec;
    public float scale;

    public Vector2 randomElemsFrequency = Vector2.zero;

    /// <summary>
    /// Flip, scale, speed, rotation and horizontal spawn offset ranges for an element; each Vector2
    /// is a (min, max) pair for Random.Range.
    /// </summary>
    [Serializable] public class ElemParams {
        public bool horizontalFlip;
        public bool verticalFlip;

        public Vector2 randomScaleFactor = new Vector2(1, 1);
        public Vector2 randomSpeedFactor = new Vector2(1, 1);

        public Vector2 randomRotation = Vector2.zero;
        public Vector2 randomRotationSpeed = Vector2.zero;

        public Vector2 maxDecalX = new Vector2(-100, 100);
    }   public ElemParams globalElemsParams;

    [Serializable]
    public class RandomElems {
        public string resource_image;
        RawImage img;
        BG_Alternate _bg;

        float _screenHeight;
        float _screenWidth;
        float _randSpeed;
        float _randScale;
        float _randomRotationSpeed;
        Vector2 _appearZoneX;
        Vector2 _appearZoneY;


        public ElemParams elemParams;
        public bool takeGlobalElemsParams = true;

        public void Init(GameObject g, BG_Alternate bg) {
            _bg = bg;

            _screenHeight = _bg.canvas.sizeDelta.y;
            _screenWidth = _bg.canvas.sizeDelta.x;

            var newBG = new GameObject(resource_image, new Type[1] { typeof(RectTransform) });
            newBG.transform.SetParent(g.transform);
            newBG.transform.localScale = Vector3.one;

            var rt = newBG.GetComponent<RectTransform>();
            rt.localPosition = Vector3.zero;
            rt.anchorMin = _bg.realSize ? new Vector2(.5f, .5f) : Vector2.zero;
            rt.anchorMax = _bg.realSize ? new Vector2(.5f, .5f) : Vector2.one;

            newBG.layer = g.layer;

            img = newBG.AddComponent<RawImage>();
            img.raycastTarget = false;
            img.texture = ResLoader.I.Get<Texture>(resource_image);
            if (_bg.realSize) rt.sizeDelta = new Vector2(img.texture.width, img.texture.height);

            // Horizontal spawn range runs from −W/2 − maxDecalX.x to W/2 + maxDecalX.y; with W
            // 1080 and the default (−100, 100) this gives −440 to 640.
            _appearZoneX = new Vector2(- _screenWidth / 2 - (takeGlobalElemsParams ? _bg.globalElemsParams.maxDecalX.x : elemParams.maxDecalX.x), _screenWidth / 2 + (takeGlobalElemsParams ? _bg.globalElemsParams.maxDecalX.y : elemParams.maxDecalX.y));
            // Keeps the centre at least half the texture height inside the canvas vertically.
            _appearZoneY = new Vector2(- _screenHeight / 2 + img.texture.height / 2f, _screenHeight / 2 - img.texture.height / 2f);

            Disable();
        }

        public bool Enabled() {
            return img.gameObject.activeSelf;
        }
        public void Enable(int id) {
            if (Enabled()) return;

            // When a flip flag is set, that axis gets −1 or 1 with equal chance; otherwise it
            // stays 1.
            var flip = new Vector2((takeGlobalElemsParams ? _bg.globalElemsParams.horizontalFlip : elemParams.horizontalFlip) ? (UnityEngine.Random.Range(0, 100) >= 50 ? -1 : 1) : 1, (takeGlobalElemsParams ? _bg.globalElemsParams.verticalFlip : elemParams.verticalFlip) ? (UnityEngine.Random.Range(0, 100) >= 50 ? -1 : 1) : 1);

            // id 0 spawns on the visible screen and any other id spawns one screen higher. The y
            // value is then multiplied by the scale left from the previous Enable when it is 1 or
            // more.
            img.transform.localPosition = new Vector2(UnityEngine.Random.Range(_appearZoneX.x, _appearZoneX.y), ((id == 0 ? 0f : _screenHeight) + UnityEngine.Random.Range(_appearZoneY.x, _appearZoneY.y)) * (Mathf.Abs(img.transform.localScale.y) < 1 ? 1 : Mathf.Abs(img.transform.localScale.y)));
            _randScale = UnityEngine.Random.Range(takeGlobalElemsParams ? _bg.globalElemsParams.randomScaleFactor.x : elemParams.randomScaleFactor.x, takeGlobalElemsParams ? _bg.globalElemsParams.randomScaleFactor.y : elemParams.randomScaleFactor.y);

            img.transform.localScale = new Vector2(flip.x * _randScale, flip.y * _randScale);
            _randSpeed = UnityEngine.Random.Range(takeGlobalElemsParams ? _bg.globalElemsParams.randomSpeedFactor.x : elemParams.randomSpeedFactor.x, takeGlobalElemsParams ? _bg.globalElemsParams.randomSpeedFactor.y : elemParams.randomSpeedFactor.y);
            // The rotation is multiplied by flip.x, so a mirrored image gets a mirrored tilt.
            img.transform.localEulerAngles = new Vector3(0, 0, UnityEngine.Random.Range(takeGlobalElemsParams ? _bg.globalElemsParams.randomRotation.x : elemParams.randomRotation.x, takeGlobalElemsParams ? _bg.globalElemsParams.randomRotation.y : elemParams.randomRotation.y) * flip.x);
            _randomRotationSpeed = UnityEngine.Random.Range(takeGlobalElemsParams ? _bg.globalElemsParams.randomRotationSpeed.x : elemParams.randomRotationSpeed.x, takeGlobalElemsParams ? _bg.globalElemsParams.randomRotationSpeed.y : elemParams.randomRotationSpeed.y);

            // Uses up one spawn without showing it. The element stays disabled and clears the
            // shared flag, so only one spawn is skipped.
            if (_bg.dontShowFirstTime) {
                img.gameObject.SetActive(false);
                _bg.dontShowFirstTime = false;
            } else img.gameObject.SetActive(true);
        }
        public void Disable() {
            if (!Enabled()) return;

            img.gameObject.SetActive(false);
        }
        public void Move(float scale) {
            if (!Enabled()) return;

            // Elements fall four times faster than the tiles, times their own random speed factor.
            var _y = img.transform.localPosition.y - _bg.dec.y * 4 * _screenHeight * scale * _randSpeed;

            img.transform.localPosition = new Vector2(img.transform.localPosition.x, _y);

            img.transform.Rotate(Vector3.forward * _randomRotationSpeed);

            // The exit threshold grows with scales above 1, so larger images fully leave the
            // screen before being recycled.
            if (img.transform.localPosition.y <= -_screenHeight * (Mathf.Abs(img.transform.localScale.y) < 1 ? 1 : Mathf.Abs(img.transform.localScale.y)))
                Disable();
        }
    }
    [Serializable]
    public class BG {
        public string resource_image;
        RawImage img;

        BG_Alternate _bg;

        float _screenHeight;
        public int[] matchWith;

        /// <summary>
        /// With realSize the tile is centred horizontally and stretched to full height. Its width
        /// is screenHeight × the texture aspect, so 1920 × 1024/2048 gives 960.
        /// </summary>
        public void Init(GameObject g, BG_Alternate bg) {
            _bg = bg;

            _screenHeight = _bg.canvas.sizeDelta.y;

            var newBG = new GameObject(resource_image, new Type[1] { typeof(RectTransform) });
            newBG.transform.SetParent(g.transform);
            newBG.transform.localScale = Vector3.one;

            var rt = newBG.GetComponent<RectTransform>();
            rt.localPosition = Vector3.zero;
            rt.anchorMin = _bg.realSize ? new Vector2(.5f, 0f) : Vector2.zero;
            rt.anchorMax = _bg.realSize ? new Vector2(.5f, 1f) : Vector2.one;
            rt.offsetMin = Vector2.zero;
            rt.offsetMax = Vector2.zero;

            newBG.layer = g.layer;

            img = newBG.AddComponent<RawImage>();

            img.texture = Resources.Load<Texture>(resource_image);
            if (_bg.realSize) rt.sizeDelta = new Vector2(_screenHeight * ((float)img.texture.width / (float)img.texture.height), rt.sizeDelta.y);

            Disable();
        }

        public bool Enabled() {
            return img.gameObject.activeSelf;
        }
        public void Enable(int id) {
            if (Enabled()) return;

            // A second tile is stacked one canvas height above the current first tile.
            img.transform.localPosition = new Vector2(0f, id == 0 ? 0f : _screenHeight + _bg.bgs[_bg.firstBg].img.transform.localPosition.y);
            img.gameObject.SetActive(true);
        }
        public void Disable() {
            if (!Enabled()) return;

            img.gameObject.SetActive(false);
        }
        public void Move(float scale) {
            if (!Enabled()) return;

            var _y = img.transform.localPosition.y - _bg.dec.y * _screenHeight * scale;

            // For the first tile the result is the second tile's y − screenHeight, so it stays
            // butted under it. For the second tile the result is 2·_y − screenHeight − firstY,
            // which equals _y only when the gap is exactly one height.
            var id = _screenHeight - ((_bg.bgs[_bg.firstBg].img == img) ?
                    _bg.bgs[_bg.secondBg].img.transform.localPosition.y - _y :
                    _y - _bg.bgs[_bg.firstBg].img.transform.localPosition.y);

            img.transform.localPosition = new Vector2(0f, _y - id);

            // A tile leaving below the screen triggers the rotation of first and second tiles.
            if (img.transform.localPosition.y <= -_screenHeight) _bg.BgToShow();
        }
    }
    int firstBg = -1;
    int secondBg = -1;

    int lastBg = -1;

    private void Start() {
        pamu = PapierAMusique.I(mode);

        for (int i = 0; i < bgs.Length; i++) bgs[i].Init(gameObject, this);
        for (int i = 0; i < elems.Length; i++) elems[i].Init(gameObject, this);

        BgToShow();
    }

    /// <summary>
    /// Advances the pair of visible tiles: the old second becomes first, the previous first is
    /// hidden, and a new second is chosen.
    /// </summary>
    void BgToShow() {
        if (bgs.Length == 0) return;

        if (firstBg < 0) {
            firstBg = UnityEngine.Random.Range(0, bgs.Length);
            bgs[firstBg].Enable(0);
        }
        else firstBg = secondBg;

        if (lastBg >= 0) bgs[lastBg].Disable();
        lastBg = firstBg;

        // matchWith restricts which tile may follow. With an empty list a random tile is picked
        // and stepped to the next index if it equals first, so with 3 tiles, first 2 and a roll of
        // 2, second becomes 0.
        if (bgs[firstBg].matchWith.Length > 0) secondBg = bgs[firstBg].matchWith[UnityEngine.Random.Range(0, bgs[firstBg].matchWith.Length)];
        else {
            secondBg = UnityEngine.Random.Range(0, bgs.Length);
            if (secondBg == firstBg) secondBg = (secondBg + 1) % bgs.Length;
        }

        bgs[secondBg].Enable(1);
    }

    float lastRandomFrequency = 0f;

    float lastTimeCheck = 0f;

    void OnEnable() {
        Reset();
    }
    public void Reset() {
        lastRandomFrequency = 0f; // make sure you see him first
        lastTimeCheck = 0f;
    }

    public bool dontShowFirstTime;

    /// <summary>
    /// Returns null only when every element is visible. Otherwise it scans forward with wraparound
    /// from a random index, and that scan ends because at least one element is free.
    /// </summary>
    RandomElems ElemToShow() {
        bool allEnabled = true;
        for (int i = 0; i < elems.Length; i++) if (!elems[i].Enabled()) {
            allEnabled = false;
            break;
        }
        if (allEnabled) return null;

        var index = UnityEngine.Random.Range(0, elems.Length);
        while (elems[index].Enabled()) index = (index + 1) % elems.Length;
        return elems[index];
    }

    void Update() {
        for (int i = 0; i < bgs.Length; i++) bgs[i].Move(pamu.deltaTime * scale);
        for (int i = 0; i < elems.Length; i++) elems[i].Move(pamu.deltaTime * scale);

        if (elems.Length > 0 && randomElemsFrequency.x > 0f && randomElemsFrequency.y > 0f && pamu.time > lastTimeCheck + lastRandomFrequency) {
            var availableElem = ElemToShow();
            // The first spawn after Reset (lastTimeCheck 0) appears on screen; later ones start
            // above it.
            if (availableElem != null) availableElem.Enable(lastTimeCheck == 0f ? 0 : 1);

            // The next spawn waits a random interval, measured on the music clock rather than
            // Unity time.
            lastRandomFrequency = UnityEngine.Random.Range(randomElemsFrequency.x, randomElemsFrequency.y);
            lastTimeCheck = pamu.time;
        }
    }
}
