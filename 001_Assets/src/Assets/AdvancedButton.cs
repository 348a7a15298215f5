/*
 * Selectable that tints several extra graphics on each state change and plays a click sound before
 * raising its click event. A click on an interactable, active button first locks the linked UI for
 * the capped sound length and raises OnStartClick. It then either raises OnClick at once or routes
 * it through Handle, which delays it by the sound. A click while not interactable raises
 * OnClickDisabled, with the disabled sound when soundDisabled is set. Clicks are ignored while the
 * linked UI reports inAnim.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class AdvancedButton : Selectable, IEventSystemHandler, IPointerClickHandler
{
    [SerializeField] private Graphic[] _multipleGraphicTargetsForColoration;
    public bool soundDisabled;
    [RefAudioClipPrefer_contains("click")]
    public RefAudioClip clipSound;
    public RefAudioClip clipSoundDisabled;
    public Button.ButtonClickedEvent OnClickDisabled = new Button.ButtonClickedEvent();
    public Button.ButtonClickedEvent OnStartClick = new Button.ButtonClickedEvent();
    public Button.ButtonClickedEvent OnClick = new Button.ButtonClickedEvent();

    public UI ui;
    public Button.ButtonClickedEvent onClick { get { return OnClick; } }
    protected override void DoStateTransition(SelectionState state, bool instant)
    {
        base.DoStateTransition(state, instant);
        // The base class handles targetGraphic; this only adds the extra graphics, so an empty
        // array leaves behaviour unchanged.
        if (_multipleGraphicTargetsForColoration == null || _multipleGraphicTargetsForColoration.Length == 0)
            return;

        Color targetColor;
        switch (state)
        {
            case SelectionState.Normal:
                targetColor = colors.normalColor;
                break;
            case SelectionState.Highlighted:
                targetColor = colors.highlightedColor;
                break;
            case SelectionState.Pressed:
                targetColor = colors.pressedColor;
                break;
            case SelectionState.Disabled:
                targetColor = colors.disabledColor;
                break;
            // Any state not listed maps to black.
            default:
                targetColor = Color.black;
                break;
        }
        for(int i = 0; i < _multipleGraphicTargetsForColoration.Length; i++)
            ColorTween(targetColor, instant, _multipleGraphicTargetsForColoration[i]);
    }
    void ColorTween(Color targetColor, bool instant, Graphic g)
    {
        // Fades over colors.fadeDuration, or at once when instant, ignoring time scale and
        // including alpha.
        g.CrossFadeColor(targetColor, instant ? 0f : colors.fadeDuration, true, true);
    }
    public float SoundLength
    {
        get
        {
            // Returns 0 when no clip is set or SoundEventManager has no config for it.
            if (clipSound == null)
                return 0;
            if (SoundEventManager.I.findcfg(clipSound) == null)
                return 0;
            var cfg = SoundEventManager.I.findcfg(clipSound);
            return cfg == null ? 0 : cfg.length;
        }
    }
    public float maxTime = 0.3f;
    public float SoundDisabledLength
    {
        get
        {
            if (clipSoundDisabled == null)
                return 0;
            if (SoundEventManager.I.findcfg(clipSoundDisabled) == null)
                return 0;
            var cfg = SoundEventManager.I.findcfg(clipSoundDisabled);
            return cfg == null ? 0 : cfg.length;
        }
    }
    /// <summary>
    /// Sound length capped at maxTime; with maxTime 0.3, a 1.2 s sound gives 0.3.
    /// </summary>
    public float length { get { return Mathf.Min(SoundLength, maxTime); } }

    public bool playSound = true;
    public virtual void OnPointerClick(PointerEventData eventData)
    {
        if (IsInteractable())
        {
            // An interactable but inactive button does nothing, not even the disabled path.
            if (IsActive())
                if (ui == null || !ui.inAnim)
                {
                    if (ui)
                        ui.animateFor(length + 0.05f);
                    OnStartClick.Invoke();
                    if (playSound)
                        Handle(SoundLength, clipSound, OnClick);
                    else
                        OnClick.Invoke();
                }
        }
        else if (ui == null || !ui.inAnim)
        {
            if (soundDisabled)
                Handle(SoundDisabledLength, clipSoundDisabled, OnClickDisabled);
            else
                OnClickDisabled.Invoke();
        }
    }
    void Handle(float length, RefAudioClip sound, Button.ButtonClickedEvent click)
    {
        // Sounds longer than maxTime keep playing while the event fires after maxTime; shorter
        // ones hand the invocation to PlayMulti as a callback. The delay coroutine runs on
        // SoundEventManager, so disabling this button does not stop it.
        if (length > maxTime)
        {
            SoundEventManager.I.PlayMulti(sound, 0);
            SoundEventManager.I.StartCoroutine(Wait(click));
        }
        else
            SoundEventManager.I.PlayMulti(sound, () => click.Invoke(), 0); 
    }
    IEnumerator Wait(Button.ButtonClickedEvent click)
    {
        yield return new WaitForSeconds(maxTime);
        click.Invoke();
    }
}
