/*
 * Shows a planet's name label only while the label fits inside a vertical band of the screen. The
 * band is set as fractions of MainMenu.I.ui.height. Init converts it to coordinates, and Start and
 * OnEnable both run Init before CheckPos. CheckPos adds the label's height on the side it faces
 * and compares the result with the band to toggle pan_planetName.
 */
using UnityEngine;

public class PlanetName : MonoBehaviour {
    public RectTransform canvas;
    [Range(0, 1)]
    public float maxPosY, minPosY;
    private float _maxPosY, _minPosY;
    public GameObject pan_planetName;
    public int id;
    public RectTransform content;
    public UnityEngine.UI.Text txt_planetName;
    public bool isLocal = true;

    void Start() {
        Init();
        CheckPos();
    }

    private float SizeY {
        get {
            // Gives the label's extent as content height plus text height, scaled by the canvas y
            // scale when world positions are compared.
            return (content.rect.size.y + txt_planetName.rectTransform.rect.size.y) * (isLocal ? 1f : canvas.localScale.y);
        }
    }

    private bool IsUp {
        get {
            // A negative y scale on the text means the label hangs below the anchor.
            return txt_planetName.transform.localScale.y > 0f;
        }
    }

    private void Init() {
        txt_planetName.text = Data.I.Lib.GetPlanetName(id);
        if (isLocal) {
            // Converts each fraction to a coordinate centred on zero. For example, height 1000
            // with minPosY 0.1 gives -400, and maxPosY 0.9 gives 400.
            _minPosY = minPosY * MainMenu.I.ui.height - MainMenu.I.ui.height / 2f;
            _maxPosY = maxPosY * MainMenu.I.ui.height - MainMenu.I.ui.height / 2f;
        } else {
            _minPosY = -(0.5f - minPosY) * MainMenu.I.ui.height * canvas.localScale.y;
            _maxPosY = (maxPosY - 0.5f) * MainMenu.I.ui.height * canvas.localScale.y;
        }
    }
    void OnEnable() {
        Init();
        CheckPos();
    }

    public void CheckPos() {
        // Bounds that are both zero are treated as not yet set, and the label is left unchanged.
        if (_minPosY == 0 && _maxPosY == 0) {
            return;
        }
        if (isLocal) {
            if (pan_planetName.activeSelf) {
                // The label is hidden once its far edge leaves the band, and shown again only when
                // it lies strictly inside. For example, with a max of 400, y at 350, facing up
                // with SizeY 80, the edge reaches 430, so the label is hidden.
                if ((transform.localPosition.y + (IsUp ? SizeY : 0) > _maxPosY || transform.localPosition.y - (!IsUp ? SizeY : 0) < _minPosY)) {
                    pan_planetName.SetActive(false);
                }
            } else {
                if (transform.localPosition.y + (IsUp ? SizeY : 0) < _maxPosY) {
                    if (transform.localPosition.y - (!IsUp ? SizeY : 0) > _minPosY) {
                        pan_planetName.SetActive(true);
                    }
                }
            }
        } else {
            if (pan_planetName.activeSelf) {
                if ((transform.position.y + (IsUp ? SizeY : 0) > _maxPosY || transform.position.y - (!IsUp ? SizeY : 0) < _minPosY)) {
                    pan_planetName.SetActive(false);
                }
            } else {
                if (transform.position.y + (IsUp ? SizeY : 0) < _maxPosY) {
                    if (transform.position.y - (!IsUp ? SizeY : 0) > _minPosY) {
                        pan_planetName.SetActive(true);
                    }
                }
            }

        }
    }
}
