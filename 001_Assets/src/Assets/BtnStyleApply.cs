/*
 * Copies a BtnStyle onto the Selectable on the same object when enabled, in the editor too, and
 * removes itself once applied in play mode.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class BtnStyleApply : MonoBehaviour
{
    public BtnStyle style;
    void OnEnable()
    {
        if (style != null)
            applyStyle();
    }
    public void applyStyle()
    {
        Selectable s = GetComponent<Selectable>();
        // interactable is forced true while the style is copied and restored at the end.
        bool save = s.interactable;
        s.interactable = true;
        s.colors = style.colors;
        s.transition = style.transition;
        s.spriteState = style.spriteState;
        if (s.transition == Selectable.Transition.Animation)
        {
            Animator a = gameObject.GetComponent<Animator>();
            if (a == null)
                a=gameObject.AddComponent<Animator>();
            a.runtimeAnimatorController = style.animationController;
        }
        else
        {
            // Destroy cannot be used outside play mode, hence DestroyImmediate in the editor.
            if (Application.isPlaying)
                Destroy(GetComponent<Animator>());
            else
                DestroyImmediate(GetComponent<Animator>());
        }
        if (style.overrideSound &&  s is AdvancedButton)
        {
            AdvancedButton b = s as AdvancedButton;
            b.clipSound = style.clipSound;
        }
        // Destroy is deferred to the end of the frame, so the restore below still runs.
        if (Application.isPlaying)
            Destroy(this);
        
        s.interactable = save;
    }
}
