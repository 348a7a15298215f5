/*
 * Sets this RectTransform's height to the sum of the heights of its active children, except the
 * last child. It does this once, after every listed layout element reports it has been resized,
 * and then fires callBack. Resize can be called again later, but only after Init has assigned
 * rect.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResizeContent_ScrollBar : MonoBehaviour {

    private bool isInit;
    public Button.ButtonClickedEvent callBack;
    public UpdateLayoutElement_WithAspectRatioFitter[] autoLayoutElems;
    private RectTransform rect;

    /// <summary>
    /// An empty list counts as ready at once.
    /// </summary>
    private bool ReadyToResize()
    {
        if (autoLayoutElems.Length > 0)
        {           
            for (int i = 0; i < autoLayoutElems.Length; i++)
            {
                if (autoLayoutElems[i].isResized == false) return false;
            }
        }
        return true;
    }

    private void LateUpdate()
    {
        if (!isInit && ReadyToResize())Init();
    }

    public void Resize(bool callBacks = false){
        float height = 0;
        // The loop stops at childCount-1, so the last child never adds to the height.
        for (int i = 0; i < rect.childCount-1; i++)
        {
            GameObject child = rect.GetChild(i).gameObject;
            if(child.activeSelf)height += child.GetComponent<RectTransform>().rect.size.y;
        }
        rect.sizeDelta = new Vector2(rect.sizeDelta.x, height);
        if(callBacks)callBack.Invoke();
    }

    private void Init(){
        rect = GetComponent<RectTransform>();
        Resize(true);
        isInit = true;
    }
}
