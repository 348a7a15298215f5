/*
 * Copies the RectTransform's sizeDelta into the LayoutElement's min and preferred sizes, as chosen
 * by the flags. With useMaximum set, it first changes the AspectRatioFitter's ratio so that the
 * derived size stays within maxSize. In play mode this runs once per enable, from LateUpdate; in
 * the editor it runs every frame.
 */
using UnityEngine;
using UnityEngine.UI;
 
[ExecuteInEditMode] 
public class UpdateLayoutElement_WithAspectRatioFitter : MonoBehaviour
{
    LayoutElement layout;
    RectTransform rect;
    AspectRatioFitter aspRatFit;

    public bool autoSetMinWidth, autoSetMinHeight, autoSetPreferedWidth, autoSetPreferedHeight;
    public bool useMaximum;
    public float maxSize;

    [HideInInspector]
    public bool isResized;

    private bool NeedToReset = true;

    private void Init()
    {
        layout = GetComponent<LayoutElement>();
        rect = GetComponent<RectTransform>();
        aspRatFit = GetComponent<AspectRatioFitter>();
    }

    void OnEnable ()
    {
        NeedToReset = true;
    }

    private void LateUpdate()
    {
        if (Application.isPlaying && !NeedToReset)
            return;
        AutoSet();
    }

    /// <summary>
    /// When a height flag is set, its result replaces the width-based one. With width flags: a
    /// ratio of 2 and a height of 100 give 200, so a maxSize of 150 sets the ratio to 1.5. With
    /// height flags: a width of 300 and a ratio of 2 give 150, so a maxSize of 100 sets the ratio
    /// to 3.
    /// </summary>
    void UpdateAspectRatioFitter()
    {
        float newWidth = 0;
        if (autoSetMinWidth || autoSetPreferedWidth)
        {
            newWidth = aspRatFit.aspectRatio * rect.rect.size.y;
        }
        if (autoSetMinHeight || autoSetPreferedHeight)
        {
            newWidth = rect.rect.size.x / aspRatFit.aspectRatio;
        }

        if (newWidth > maxSize)
        {
            if (autoSetMinWidth || autoSetPreferedWidth)
            {
                aspRatFit.aspectRatio = maxSize / rect.rect.size.y;
            }
            if (autoSetMinHeight || autoSetPreferedHeight)
            {
                aspRatFit.aspectRatio = rect.rect.size.x / maxSize;
            }
        }

    }

    public void AutoSet()
    {
        if (layout == null)
            Init();
        if (useMaximum)
        {
            UpdateAspectRatioFitter();
        }

        if(autoSetMinWidth)
            layout.minWidth = rect.sizeDelta.x;
        if (autoSetMinHeight)
            layout.minHeight = rect.sizeDelta.y;
        if (autoSetPreferedWidth)
            layout.preferredWidth = rect.sizeDelta.x;
        if (autoSetPreferedHeight)
            layout.preferredHeight = rect.sizeDelta.y;

        // isResized is raised here and never cleared by this component.
        NeedToReset = false;

        isResized = true;
    }
}
