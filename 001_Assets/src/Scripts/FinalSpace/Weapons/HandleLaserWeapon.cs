/*
 * Laser component that runs for a fixed time. Init reparents it under the parent of the player's
 * weapon container, sets its plasma scale and asks GlobalWeapons to start an override that calls
 * StartLaser. Once it is active, the countdown in LateUpdate ends it through Stop, which ends the
 * override, hides the object, stops the loop sound and calls the optional end callback.
 */
using UnityEngine;

[RequireComponent(typeof(plasmaSize))]
[RequireComponent(typeof(RectTransform))]
public class HandleLaserWeapon : MonoBehaviour
{
    [SerializeField] RefAudioClip _loopSound;

    System.Action _onEnd;
    PapierAMusique.Mode _mode;
    
    float _timeLeft;
    RectTransform __rect;
    plasmaSize __plasma;

    public void Preload()
    {
        SoundEventManager.I.Preload(_loopSound);
    }

    /// <summary>
    /// Component lookups are cached after the first call.
    /// </summary>
    RectTransform rect{
        get
        {
            if (__rect == null)
                __rect = GetComponent<RectTransform>();
            return __rect;
        }
    }

    plasmaSize plasma
    {
        get
        {
            if (__plasma == null)
                __plasma = GetComponent<plasmaSize>();
            return __plasma;
        }
    }

    public void Init(float duration, PapierAMusique.Mode mode, System.Action onEnd, Color color, float scale)
    {
        SetParent();

        plasma.SetScale(scale);

        _timeLeft = duration;
        _mode = mode;
        _onEnd = onEnd;

        GlobalWeapons.I.ActiveStartOverrideWeapon(StartLaser, true, color, duration);
    }

    void StartLaser()
    {
        gameObject.SetActive(true);
        SoundEventManager.I.PlayLoop(_loopSound);

        // Counting once here consumes the current frame's delta as soon as the laser starts.
        Actualize();
    }

    void SetParent()
    {
        var parent = Player.Current.extendedWeaponsContainer.transform.parent;

        transform.SetParent(parent, false);
        plasma.ResetPlayerBuffer();
    }

    void LateUpdate()
    {
        Actualize();
    }

    void Actualize()
    {
        // Uses the chosen clock's deltaTime; LateUpdate only runs while the object is active.
        _timeLeft -= PapierAMusique.I(_mode).deltaTime;
        if(_timeLeft <= 0)
        {
            Stop(true);
        }
    }

    public void Stop(bool doWingsAnim)
    {
        GlobalWeapons.I.ActiveStopOverrideWeapon(null, doWingsAnim);

        gameObject.SetActive(false);
        SoundEventManager.I.StopLoop(_loopSound);


        if (_onEnd != null)
            _onEnd();
    }
}
