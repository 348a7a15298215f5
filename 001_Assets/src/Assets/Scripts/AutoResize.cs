/*
 * Sizes a RectTransform once, in edit mode as well, from the first enabled source in this order:
 * screen size, a custom size, or another rect's size. Each source is scaled by ratio. Lock flags
 * keep the current width or height. It can then move the rect to posTarget times its new size. A
 * flag stops every later call, so only the first enable resizes.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AutoResize : MonoBehaviour {

	public RectTransform rect;
	public bool lockX;
    public bool lockY;
    public bool basedOnScreenSize;
    public bool basedOnCustomSize;
    public bool basedOnRectSize;

    public Vector2 customSize = Vector2.zero;
    public float ratio = 1;

    public RectTransform baseRect;
    public RectTransform canvas;

    public Vector2 posTarget = Vector2.zero;
    public bool reposition;

    bool inited;
    
    void OnEnable()
    {
        Resize();
    }

    public void Resize()
    {
        if (rect == null || (basedOnRectSize && baseRect == null)) return;
        // inited is never cleared here, so re-enabling or calling Resize again changes nothing.
        if (inited) return;

        if (basedOnScreenSize)
        {
            rect.sizeDelta = new Vector2(lockX ? rect.sizeDelta.x : Screen.width * ratio, lockY ? rect.sizeDelta.y : Screen.height * ratio);
        }
        else if (basedOnCustomSize)
        {
            rect.sizeDelta = new Vector2(lockX ? rect.sizeDelta.x : customSize.x * ratio, lockY ? rect.sizeDelta.y : customSize.y * ratio);
        }
        else if (basedOnRectSize)
        {
            Vector2 size = baseRect.sizeDelta;
            // A non-positive sizeDelta is taken as an offset from the canvas size, e.g. canvas
            // width 1080 plus sizeDelta -40 gives 1040.
            if((size.x <= 0 || size.y <= 0) && canvas != null)
            {
                size = canvas.sizeDelta + baseRect.sizeDelta;
            }
            rect.sizeDelta = new Vector2(lockX ? rect.sizeDelta.x : size.x * ratio, lockY ? rect.sizeDelta.y : size.y * ratio);
        }
        if (reposition)
        {
            // posTarget is a fraction of the new size: a 200-wide rect with posTarget.x 0.5 gets
            // anchored x 100.
            rect.anchoredPosition = new Vector2(lockX ? rect.anchoredPosition.x : rect.sizeDelta.x * posTarget.x, lockY ? rect.anchoredPosition.y : rect.sizeDelta.y * posTarget.y);
        }
        inited = true;
    }
}
