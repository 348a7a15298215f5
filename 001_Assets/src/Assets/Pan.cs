/*
 * Plays a list of per-element tweens when the panel is enabled (in) and again when it is disabled
 * (out). OnEnable and OnDisable store a new IEAnim enumerator in exAnim and pass the panel to
 * ui.Play; no coroutine is started here. IEAnim captures each Anim's rest pose once. Each frame it
 * then feeds scaled elapsed time to every entry still running, until all report done, keeping
 * inAnim true meanwhile. In each Anim, actione 1 means the rest pose and 0 the hidden pose, in
 * both directions.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;

[RequireComponent(typeof(BackButton))]
public class Pan : MonoBehaviour
{
    public enum Transition
    {
        MoveToLeft,
        MoveToRight,
        MoveToTop,
        MoveToBottom,
        ScaleToZero,
        FadeOut,
        Disable,
        /// <summary>
        /// Action and PlaySound change nothing over time; they fire on the frame the entry's
        /// progress reaches 1.
        /// </summary>
        Action,
        PlaySound,
        Rotation,
        infiniteScale,
        RectSize,
    }
    /// <summary>
    /// Which direction an entry takes part in; an entry set to In is skipped on disable, and Out on
    /// enable.
    /// </summary>
    public enum Active
    {
        InOut,
        In,
        Out,
    }
    [Serializable]
    public class Anim
    {
        public RectTransform rect;
        public UnityEngine.UI.MaskableGraphic layoutElement;
        public CanvasGroup canvasGroup;
        public GameObject toDisable;
        public Button.ButtonClickedEvent run;
        public Lerp lerpIN, lerpOut;
        public bool customStartPos;
        public bool customStartScale;
        public bool XOnly, YOnly;
        /// <summary>
        /// startPos is an offset in canvas units for the move modes; startScale is a scale factor
        /// for ScaleToZero, a scale cap for infiniteScale and an absolute size for RectSize.
        /// </summary>
        public float startPos, startScale;
        public float delayIn, delayOut;
        public float timeIn, timeOut;
        public Transition mode;
        public float amplRotation;
        public Active active;
        public RefAudioClip sfx;

        /// <summary>
        /// Rest state captured by init; every mode animates relative to these values.
        /// </summary>
        [HideInInspector]
        public Vector3 initialSize, initialScale;
        [HideInInspector]
        public Vector2 exoffsetMin, exoffsetMax;
        [HideInInspector]
        public float exalpha;
        [HideInInspector]
        public Quaternion exRotation;

        /// <summary>
        /// False when RectSize falls back to rect.rect.size, switching to negative sizeDelta
        /// offsets for stretched rects.
        /// </summary>
        bool useSizeDelta = true;
        public void init()
        {
            if (rect != null)
            {
                exoffsetMin = rect.offsetMin;
                exoffsetMax = rect.offsetMax;
                initialScale = rect.localScale;
                if (mode == Transition.RectSize)
                {
                    initialSize = rect.sizeDelta;
                    // A zero sizeDelta on the animated axes means the rect stretches with its
                    // parent, so its real size is read instead; a full-stretch rect of 400x300
                    // gets initialSize (400,300).
                    if (((!XOnly && !YOnly) && initialSize == Vector3.zero) || (XOnly && initialSize.x == 0) || (YOnly && initialSize.y == 0))
                    {
                        initialSize = rect.rect.size;
                        useSizeDelta = false;
                    }
                }
                else
                    initialSize = Vector2.zero;
            }
            else
            {
                initialScale = Vector3.one;
                initialSize = Vector2.zero;
            }
            if (layoutElement != null)
                exalpha = layoutElement.color.a;
            else
                exalpha = 1;

            if (rect != null)
                exRotation = rect.localRotation;
            else
                exRotation = Quaternion.identity;
        }
        private void move(float f, Vector2 v)
        {
            // ReferenceEquals skips a field never assigned, while Unity's overloaded == then also
            // rejects a destroyed object.
            if(!System.Object.ReferenceEquals(rect, null))
            {
                if(rect == null)
                    return;
                // Offsets shift by v*f, so f 1 puts the rect a full v away and f 0 back at rest.
                rect.offsetMin = exoffsetMin + v * f;
                rect.offsetMax = exoffsetMax + v * f;
            }
        }

        public bool playAnim(UI ui, float dt, bool in_)
        {
            // Returns false at once, counting as finished, when this entry does not play in this
            // direction.
            if (in_ && active == Active.Out)
                return false;
            if (!in_ && active == Active.In)
                return false;
            if (in_)
            {
                // Elapsed time becomes progress: with delayIn 0.2 and timeIn 0.5, dt 0.45 gives
                // 0.5; it is negative before the delay and above 1 after the end.
                dt = (dt - delayIn) / timeIn;
            }
            else
            {
                dt = (dt - delayOut) / timeOut;
            }
            float actione = Mathf.Clamp01(dt);
            if (in_)
            {
                if (lerpIN != null)
                    actione = lerpIN.curve.Evaluate(actione);
            }
            else
            {
                // Out runs progress backwards, so actione goes from 1 (rest) to 0; a custom out
                // curve is sampled at 1 - progress.
                if (lerpOut != null)
                    actione = lerpOut.curve.Evaluate(1-actione);
                else
                    actione = 1 - actione;
            }
            switch(mode)
            {
                case Transition.Rotation:
                    rect.localRotation = exRotation * Quaternion.Euler(0, 0, (actione) * amplRotation);
                    break;
                case Transition.Disable:
                    // toDisable stays inactive until the in delay has passed, and turns inactive
                    // once the out time is over.
                    bool predicate = (in_ && dt < 0) || (!in_ && dt > 1);
                    if(toDisable)
                        toDisable.SetActive(!predicate);
                    break;
                case Transition.FadeOut:
                    // Alpha is the captured alpha times actione; a graphic takes priority over
                    // canvasGroup.
                    if(layoutElement != null)
                        layoutElement.color = new Color(layoutElement.color.r,layoutElement.color.g,layoutElement.color.b, exalpha * (actione));
                    else if(canvasGroup != null)
                        canvasGroup.alpha = exalpha * (actione);
                    break;
                case Transition.MoveToBottom:
                    if(customStartPos)
                        move(1-actione, new Vector2(0, startPos));
                    else
                        move(1-actione, new Vector2(0, -ui.height));
                    break;
                case Transition.MoveToLeft:
                    if (customStartPos)
                        move(1 - actione, new Vector2(startPos, 0));
                    else
                        move(1-actione, new Vector2(-ui.width, 0));
                    break;
                case Transition.MoveToRight:
                    if (customStartPos)
                        move(1 - actione, new Vector2(startPos, 0));
                    else
                        move(1-actione, new Vector2(ui.width, 0));
                    break;
                case Transition.MoveToTop:
                    if (customStartPos)
                        move(1 - actione, new Vector2(0, startPos));
                    else
                        move(1-actione, new Vector2(0, ui.height));
                    break;
                case Transition.ScaleToZero:
                    if(!System.Object.ReferenceEquals(rect, null))
                    {
                        if(!XOnly && !YOnly)
                            rect.localScale = initialScale * (customStartScale ? actione * (1 - startScale) + startScale : actione);
                        else if (XOnly && !YOnly)
                            rect.localScale = new Vector3(initialScale.x*(customStartScale ? actione * (1 - startScale) + startScale : actione), rect.localScale.y, 1);
                        else if(!XOnly && YOnly)
                        rect.localScale = new Vector3(rect.localScale.x, initialScale.y*(
                            customStartScale ? actione * (1 - startScale) + startScale : actione), 1);
                    }
                    break;
                case Transition.infiniteScale:
                    if (!System.Object.ReferenceEquals(rect, null))
                    {
                        // Scale is 1/actione, held between 1 and a cap of startScale or 100;
                        // actione 0.25 gives 4 and actione 0 gives the cap.
                        var C = Mathf.Clamp(1f / (actione), 1, customStartScale ? startScale : 100);
                        if (!XOnly && !YOnly)
                            rect.localScale = initialScale * C;
                        else if (XOnly && !YOnly)
                            rect.localScale = new Vector3(initialScale.x * C, rect.localScale.y, 1);
                        else if (!XOnly && YOnly)
                            rect.localScale = new Vector3(rect.localScale.x, initialScale.y * C, 1);
                    }
                    break;
                case Transition.RectSize:
                    if(!System.Object.ReferenceEquals(rect, null))
                    {
                        Vector2 percent = Vector2.zero;
                        if(customStartScale)
                            percent = new Vector2(startScale / initialSize.x, startScale / initialSize.y);
                        if(useSizeDelta)
                        {
                            if (!XOnly && !YOnly)
                                rect.sizeDelta = new Vector2(initialSize.x*(customStartScale ? actione * (1 - percent.x) + percent.x : actione), initialSize.y*(
                                    customStartScale ? actione * (1 - percent.y) + percent.y : actione));
                            else if (XOnly && !YOnly)
                                rect.sizeDelta = new Vector2(initialSize.x*(customStartScale ? actione * (1 - percent.x) + percent.x : actione), rect.sizeDelta.y);
                            else if(!XOnly && YOnly)
                                rect.sizeDelta = new Vector2(rect.sizeDelta.x, initialSize.y*(
                                    customStartScale ? actione * (1 - percent.y) + percent.y : actione));
                     
                        }
                        else
                        {
                            // Stretched rects shrink by negative sizeDelta: width 400 at actione
                            // 0.5 gets -200, so 200 wide; with startScale 50 the fraction is 0.125
                            // and actione 0 gives -350, leaving 50.
                            if (!XOnly && !YOnly)
                                rect.sizeDelta = new Vector2(initialSize.x*(customStartScale ? (1 - actione)* (1 - percent.x) : 1 - actione), initialSize.y*(
                                    customStartScale ? (1 - actione) * (1 - percent.y) : 1 - actione)) * -1;
                            else if (XOnly && !YOnly)
                                rect.sizeDelta = new Vector2(initialSize.x*(customStartScale ? (1 - actione) * (1 - percent.x) : 1 - actione) * -1, rect.sizeDelta.y);
                            else if (!XOnly && YOnly)
                                rect.sizeDelta = new Vector2(rect.sizeDelta.x, initialSize.y*(
                                    customStartScale ? (1 - actione) * (1 - percent.y) : 1 - actione) * -1);
                        }
                    }
                    break;
                case Transition.Action:
                    // Fires on the frame progress reaches 1; that frame returns false and IEAnim
                    // drops the entry, so it fires once per play.
                    if(dt >= 1)
                        run.Invoke();
                    break;
                case Transition.PlaySound:
                    if (dt >= 1)
                        SoundEventManager.I.Play(sfx, 0f);
                    break;
            }
            // True while this entry still needs frames.
            return dt < 1;
        }
    }
    public UI ui;
    public List<Anim> anim;
    public IEnumerator exAnim;
    bool initialized = false;
    public bool DontPlayFirstEnable = false;
    /// <summary>
    /// Counts enables so DontPlayFirstEnable can skip only the first one.
    /// </summary>
    int animCount = 0;
    void OnEnable()
    {
        animCount++;
        if(DontPlayFirstEnable && animCount <= 1)
            return;
        startAnim(true);
    }
    void OnDisable()
    {
        startAnim(false);
    }
    void startAnim(bool a)
    {
        // Only builds the enumerator; the panel is passed to ui.Play, and nothing plays when no UI
        // is assigned or found.
        exAnim = IEAnim(a);
        if (!ui)
            ui = FindObjectOfType<UI>();
        if (ui)
            ui.Play(this);
    }
    void testInit()
    {
        if (!initialized)
            Reinit();
    }
    /// <summary>
    /// Recaptures the current pose of every entry as its rest state; calling it mid-animation
    /// stores an animated pose.
    /// </summary>
    public void Reinit()
    {
        initialized = true;
        foreach (var a in anim)
            a.init();
    }
    public void SetReadyToShow()
    {
        testInit();
        if (!ui)
            ui = FindObjectOfType<UI>();
        // Only for an inactive panel: progress -1 clamps to the start of each in-entry, so the
        // next enable begins from the hidden pose.
        if (!gameObject.activeInHierarchy)
        {
            foreach (var a in anim)
                a.playAnim(ui, -1, true);
        }
    }
    bool inAnim_ = false;
    public bool inAnim
    {
        get { return inAnim_; }
    }
    IEnumerator IEAnim(bool in_)
    {
        float startTime = Time.time;
        inAnim_ = true;
        testInit();
        // startTime is taken before this yield, so the first sample already includes one frame of
        // elapsed time.
        yield return 1;
        var l = new List<Anim>(anim);
        if (l2 == null)
            l2 = new List<Anim>();
        bool tocontinue;
        do
        {
            // Game time since start, scaled by the UI's time scale.
            var dt = (Time.time - startTime) * ui.TimeScale;
            tocontinue = false;
            for (int i = 0, c = l.Count; i < c; i++)
            {
                var a = l[i];
                if (a.playAnim(ui, dt, in_))
                {
                    tocontinue = true;
                    // Entries still running go to l2; swapping the lists keeps only those for the
                    // next frame without reallocating, and the loop ends once no entry is running.
                    l2.Add(a);
                }
            };
            var tmp = l;
            l = l2;
            l2 = tmp;
            l2.Clear();
            yield return 1;
        }
        while (tocontinue);
        inAnim_ = false;
    }
    List<Anim> l2;
}
