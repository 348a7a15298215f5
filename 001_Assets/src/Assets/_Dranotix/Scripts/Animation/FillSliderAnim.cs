/*
 * Grows a RectTransform's right anchor from 0 toward a target at _speed per second, after waiting
 * _delay seconds. On the way it fires each FillerEvent once when its threshold is reached, and it
 * fires _onEnd at the target. Init resets the value, the start time and every FillerEvent, then
 * Update advances the fill.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class FillSliderAnim : MonoBehaviour
{
    [SerializeField][Header("Infos")] float _speed;
    [SerializeField] float _delay;
    [Header("Events")]
    [SerializeField] UnityEvent _onEnd;
    [SerializeField] FillerEvent[] _events;
    [SerializeField][Header("Linking")] RectTransform _filler;

    float _target;
    bool _start;
    float _value;
    float _startTime;

    public void Init(float target)
    {
        _start = true;
        _target = target;
        _value = 0.0f;
        // The delay counts from this call; Update does nothing until Time.time passes _startTime +
        // _delay.
        _startTime = Time.time;
        for (int i = 0; i < _events.Length; i++)
        {
            _events[i].Init();
        }
        RefreshSlider();
    }

    void RefreshSlider()
    {
        // Only anchorMax.x changes, so _value sets the right edge as a fraction of the parent.
        _filler.anchorMax = new Vector2(_value, _filler.anchorMax.y);
    }

    void OnDisable()
    {
        _start = false;
    }

    void Update()
    {
        if (_start && Time.time > _startTime + _delay)
        {
            _value += Time.deltaTime * _speed;
            // An overshoot snaps back to the target. Example: speed 0.5 and target 0.8; a frame
            // that would reach 0.82 sets 0.8, stops and fires _onEnd.
            if (_value > _target)
            {
                _start = false;
                _value = _target;
                _onEnd.Invoke();
            }

            // The events are still updated on the final frame, so a threshold equal to the target
            // fires.
            for (int i = 0; i < _events.Length; i++)
            {
                _events[i].Actualize(_value);
            }

            RefreshSlider();
        }
    }

    /// <summary>
    /// A one-shot threshold: _onInit fires on every Init, and _onReach fires the first time the
    /// fill reaches _value; _done blocks repeats until the next Init.
    /// </summary>
    [System.Serializable]
    class FillerEvent
    {
        [SerializeField] float _value;
        [SerializeField] UnityEvent _onInit;
        [SerializeField] UnityEvent _onReach;
        bool _done;

        public void Init()
        {
            _done = false;
            _onInit.Invoke();
        }

        public void Actualize(float current)
        {
            if (_done)
                return;

            if (_value <= current)
            {
                _done = true;
                _onReach.Invoke();
                return;
            }
        }
    }
}
