/*
 * Plays a list of tweens on UI elements, each in its own coroutine. Play applies the start value
 * at once, then Run moves a normalized time t each frame. That time is scaled by globalSpeed and
 * offset by the delay, wraps for looping anims and goes back and forth for pingPong ones, and is
 * mapped through the curve by Apply onto the chosen property. Anims start on enable when
 * playOnEnable is set and stop on disable, keeping their current values.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;

/// <summary>
/// A set of tweens (color, alpha, position, rotation, scale, size) played together, on enable or on demand.
/// </summary>
public class Animations : MonoBehaviour
{
    public enum AnimType
    {
        Color,
        Alpha,
        Position,
        Rotation,
        Scale,
        Size,
    }

    [Serializable]
    public class Anim
    {
        public AnimType type;
        public RectTransform target;
        public Graphic graphic;
        public CanvasGroup canvasGroup;
        public Color colorFrom = Color.white;
        public Color colorTo = Color.white;
        [Tooltip("Position, euler angles, scale or size; Alpha uses x.")]
        public Vector3 from;
        public Vector3 to = Vector3.one;
        public AnimationCurve curve = AnimationCurve.Linear(0, 0, 1, 1);
        public float delay;
        public float duration = 1f;
        public bool loop;
        public bool pingPong;

        /// <summary>The running coroutine, null when the anim does not play.</summary>
        [NonSerialized]
        public IEnumerator c;

        public void Apply(float t)
        {
            // Without a curve the progress is linear.
            float k = curve != null ? curve.Evaluate(t) : t;
            switch (type)
            {
                case AnimType.Color:
                    // Interpolation is unclamped, so a curve that overshoots 0..1 pushes the color
                    // past both ends.
                    if (graphic != null)
                        graphic.color = colorFrom + (colorTo - colorFrom) * k;
                    break;
                case AnimType.Alpha:
                    // Alpha uses only the x components. A CanvasGroup takes priority over the
                    // graphic, and the graphic keeps its RGB.
                    float a = Mathf.LerpUnclamped(from.x, to.x, k);
                    if (canvasGroup != null)
                        canvasGroup.alpha = a;
                    else if (graphic != null)
                        graphic.color = new Color(graphic.color.r, graphic.color.g, graphic.color.b, a);
                    break;
                case AnimType.Position:
                    // from and to are converted to Vector2, so z is ignored.
                    if (target != null)
                        target.anchoredPosition = from + (to - from) * k;
                    break;
                case AnimType.Rotation:
                    // Euler angles are interpolated, not quaternions, so going from 0 to 360 on z
                    // turns a full circle.
                    if (target != null)
                        target.localRotation = Quaternion.Euler(from + (to - from) * k);
                    break;
                case AnimType.Scale:
                    if (target != null)
                        target.localScale = from + (to - from) * k;
                    break;
                case AnimType.Size:
                    if (target != null)
                        target.sizeDelta = from + (to - from) * k;
                    break;
            }
        }
    }

    public Anim[] anims = new Anim[0];
    [Tooltip("Multiplies the speed of every anim.")]
    public float globalSpeed = 1f;
    public bool playOnEnable = true;

    void OnEnable()
    {
        if (playOnEnable)
            PlayAll();
    }

    void OnDisable()
    {
        // Stopped anims keep whatever value they reached.
        StopAll();
    }

    public bool IsPlaying()
    {
        for (int i = 0; i < anims.Length; i++)
            if (anims[i].c != null)
                return true;
        return false;
    }

    public void PlayAll()
    {
        for (int i = 0; i < anims.Length; i++)
            Play(i);
    }

    public void Play(int i)
    {
        // Restarting first stops the running coroutine. On an inactive object the anim is only
        // stopped, since no coroutine can start there.
        Stop(i);
        if (!isActiveAndEnabled)
            return;
        var a = anims[i];
        // The start value shows at once, including during the delay.
        a.Apply(0);
        StartCoroutine(a.c = Run(a));
    }

    public void StopAll()
    {
        for (int i = 0; i < anims.Length; i++)
            Stop(i);
    }

    public void Stop(int i)
    {
        var a = anims[i];
        if (a.c != null)
        {
            StopCoroutine(a.c);
            a.c = null;
        }
    }

    IEnumerator Run(Anim a)
    {
        float start = Time.time;
        while (true)
        {
            // globalSpeed also shortens the delay. Example: delay 0.5, duration 1 and speed 2
            // start the anim after 0.25 s and end it at 0.75 s. The Max guard keeps a zero
            // duration from dividing by zero.
            float t = ((Time.time - start) * globalSpeed - a.delay) / Mathf.Max(a.duration, 0.0001f);
            if (t >= 0)
            {
                // A non-looping anim lands exactly on 1, then leaves the loop so its coroutine
                // reference gets cleared.
                if (!a.loop && t >= 1)
                {
                    a.Apply(1);
                    break;
                }
                if (a.loop)
                {
                    // A plain loop keeps the fractional part. pingPong folds t into a triangle
                    // wave over two durations: t = 0.5 and t = 1.5 both give 0.5, t = 1 gives 1
                    // and t = 2 gives 0. Looping anims never end by themselves; only Stop ends
                    // them.
                    t = a.pingPong ? 1 - Mathf.Abs(t - 2 * Mathf.Floor(t / 2) - 1) : t - Mathf.Floor(t);
                }
                a.Apply(t);
            }
            // Timing relies on Time.time, so the anims slow down or pause with Time.timeScale.
            yield return null;
        }
        // Reached only by non-looping anims, which lets IsPlaying report false once they end.
        a.c = null;
    }
}
