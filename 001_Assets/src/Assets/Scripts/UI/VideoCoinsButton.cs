/*
 * Runs the cooldown of a reward-video coins button. OnVideo stores the current time in a
 * preference. Refresh, which runs on enable and every LateUpdate, compares the elapsed time with
 * _resetInSeconds and either enables the button or shows an MM:SS countdown. Once the button is
 * ready, Refresh stops recomputing until OnVideo resets it.
 */
using UnityEngine;
using UnityEngine.UI;

public class VideoCoinsButton : MonoBehaviour {

    [SerializeField] private int _resetInSeconds;

    [SerializeField] private Text _text;

    [SerializeField] private Text _timerText;

    [SerializeField] private Image _coinImage;

    [SerializeField] private Image _videoImage;

    [SerializeField] private AdvancedButton _button;

    public ScriptFieldPlayerPreferenceDateTime timerPref;

    bool _isInit;

    bool _isReady;


    public void SetAsReady( bool isReady ) {
        _text.gameObject.SetActive( isReady );
        _timerText.gameObject.SetActive( !isReady );
        _coinImage.gameObject.SetActive( isReady );
        _videoImage.gameObject.SetActive( isReady );
        _button.interactable = isReady;
        _isInit = true;
        _isReady = isReady;
    }

    public void OnVideo() {
        SetAsReady(false);
        timerPref.f.val = System.DateTime.Now;
        Refresh();
    }

    void OnEnable() {
        Refresh();
    }

    void Refresh() {
        // Stops per-frame checks after readiness has been set once.
        if( _isInit && _isReady ) {
            return;
        }

        var pref = timerPref.f;

        if ( pref == null ) {
            return;
        }
        var val = pref.val;
        var now = System.DateTime.Now;

        // Example: with a 300-second reset and 120 seconds elapsed, diff is 180 and the countdown
        // shows it. Past 300 seconds diff is negative and the button turns ready.
        var diff = _resetInSeconds - ( float ) now.Subtract(val).TotalSeconds;

        if ( diff < 0 ) {
            SetAsReady( true );
        } else {
            SetAsReady( false );
            _timerText.text = Utils.ToTimeMMSS( diff );
        }
    }

    void LateUpdate() {
        Refresh();
    }
}
