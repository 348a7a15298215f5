/*
 * Tints an Image along a Gradient over _duration seconds, either forward from 0 to 1 or backward
 * from 1 to 0, and fires _onEnd when the end is reached. Init sets the start colour and fires
 * _onInit, a Start method arms the animation, and Update drives it each frame while _start is set.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ColorAnim : MonoBehaviour
{
    [Header("Event")]
    [SerializeField] UnityEvent _onInit;
    [SerializeField] UnityEvent _onEnd;
    [Header("Anim")]
    [SerializeField] Gradient _gradient;
    [SerializeField] float _duration;
    bool _reverse;
    [Header("Linking")]
    [SerializeField] Image _image;

    bool _start;
    float _startTime;

    public void Init()
    {
        _image.color = _gradient.Evaluate(0.0f);
        _onInit.Invoke();
    }

    public void StartAnimReverse()
    {
        // Reverse stores the moment the animation ends, so (_startTime - Time.time) / _duration
        // starts at 1 and falls to 0. Example: duration 2 started at t=10 gives _startTime 12, and
        // at t=11 the value is 0.5.
        _startTime = Time.time + _duration;
        _start = true;
        _reverse = true;
    }

    public void StartAnim()
    {
        _startTime = Time.time;
        _start = true;
        _reverse = false;
    }

    void OnDisable()
    {
        // Disabling stops the animation without firing _onEnd, and enabling again does not resume
        // it.
        _start = false;
    }

    void Update()
    {
        if (_start)
        {
            float value = _reverse ? (_startTime - Time.time) / _duration : (Time.time - _startTime) / _duration;
            if (_reverse)
            {
                // The overshoot is clamped so the last frame shows exactly the end colour of the
                // gradient.
                if (value < 0.0f)
                {
                    value = 0.0f;
                    _start = false;
                    _onEnd.Invoke();
                }
            }
            else
            {
                if (value > 1.0f)
                {
                    value = 1.0f;
                    _start = false;
                    _onEnd.Invoke();
                }
            }
            _image.color = _gradient.Evaluate(value);
        }
    }

}
