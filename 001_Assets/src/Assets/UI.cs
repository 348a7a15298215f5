/*
 * Drives the Pan transitions of one canvas. Each Pan builds an enumerator in exAnim and hands
 * itself to Play. Update then steps every registered enumerator once per frame until it ends or
 * throws, and clears exAnim when it does. Input counts as locked (inAnim) while a timed lock from
 * animateFor is pending or any transition is still running. Escape is ignored while locked;
 * otherwise it closes the top live entry of the shared BackButton stack and starts a short lock.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Root of a canvas: plays the Pan transitions, locks the input while they play and handles the back button.
/// </summary>
public class UI : MonoBehaviour
{
    public float TimeScale = 1f;
    [Tooltip("Time during which the input stays locked after a back button.")]
    public float backLockTime = 0.3f;
    public RefAudioClip backSound;

    /// <summary>
    /// float.MinValue keeps inAnim false until animateFor is called for the first time.
    /// </summary>
    float lockedUntil = float.MinValue;
    readonly List<Pan> running = new List<Pan>();
    /// <summary>
    /// This is static, so it is shared by every UI instance. With several canvases, one Escape
    /// press closes at most one panel per frame.
    /// </summary>
    static int lastBackFrame = -1;

    RectTransform rt_;
    RectTransform rt
    {
        get
        {
            if (!rt_)
                rt_ = GetComponent<RectTransform>();
            return rt_;
        }
    }

    public float width
    {
        get
        {
            float w = rt ? rt.rect.width : 0;
            // Falls back to the screen size when there is no RectTransform or its rect has not
            // been laid out yet and has width 0.
            return w > 0 ? w : Screen.width;
        }
    }

    public float height
    {
        get
        {
            float h = rt ? rt.rect.height : 0;
            return h > 0 ? h : Screen.height;
        }
    }

    public bool inAnim
    {
        get
        {
            if (Time.time < lockedUntil)
                return true;
            for (int i = 0; i < running.Count; i++)
                if (running[i] && running[i].exAnim != null)
                    return true;
            return false;
        }
    }

    void Awake()
    {
        // Picks up pans whose transition was built before this UI woke up, so they still get
        // stepped.
        foreach (var p in FindObjectsOfType<Pan>())
            if (p.ui == this && p.exAnim != null)
                Play(p);
    }

    /// <summary>Locks the input for t seconds.</summary>
    public void animateFor(float t)
    {
        lockedUntil = Mathf.Max(lockedUntil, Time.time + t);
    }

    /// <summary>Runs the transition the pan has just built (Pan.exAnim) until it ends.</summary>
    public void Play(Pan p)
    {
        if (!running.Contains(p))
            running.Add(p);
    }

    void Update()
    {
        for (int i = 0; i < running.Count; i++)
        {
            var p = running[i];
            bool goOn = false;
            if (p && p.exAnim != null)
            {
                try
                {
                    // A throwing transition is logged and then treated as finished. It is dropped
                    // from the list instead of throwing again on every frame.
                    goOn = p.exAnim.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogError(p.name + " : " + e);
                }
                if (!goOn)
                    p.exAnim = null;
            }
            // The i-- undoes the shift caused by RemoveAt, so the element that moves into slot i
            // is not skipped.
            if (!goOn)
                running.RemoveAt(i--);
        }

        if (Input.GetKeyUp(KeyCode.Escape) && !inAnim)
            OnBackButton();
    }

    /// <summary>Closes the panel on top of the BackButton stack.</summary>
    public void OnBackButton()
    {
        if (lastBackFrame == Time.frameCount)
            return;
        var stack = BackButton.stack;
        // Destroyed BackButtons still sit in the shared stack; Unity's null check detects them so
        // they can be pruned from the top down.
        for (int i = stack.Count - 1; i >= 0; i--)
            if (!stack[i])
                stack.RemoveAt(i);
        if (stack.Count == 0)
            return;
        var top = stack[stack.Count - 1];
        // A lockUI panel swallows the press. lastBackFrame is left unset, so another UI handling
        // the same frame also stops at that panel.
        if (top.lockUI)
            return;
        lastBackFrame = Time.frameCount;

        var sound = top.overrideBackSound ? top.backSound : backSound;
        if (sound != null && !string.IsNullOrEmpty(sound.username) && SoundEventManager.I)
            SoundEventManager.I.PlayMulti(sound, 0);
        // Starts the lock before the panel closes, so repeated presses during the closing
        // transition are ignored.
        animateFor(backLockTime);

        if (top.vnt != null)
            top.vnt.Invoke();
        else
            top.gameObject.SetActive(false);
    }
}
