/*
 * Copies the rendered rect size of one RectTransform into another's sizeDelta, on the axes chosen
 * by the flags.
 */
using UnityEngine;

public class CopySize : MonoBehaviour
{
    public RectTransform target;
    public RectTransform toResize;
    public bool resizeX;
    public bool resizeY;

    void Start()
    {
        var setter = target.gameObject.AddComponent<SizeOnChange>();
        setter.Init(this);
    }

    public void Resize()
    {
        // An axis whose flag is false keeps its existing sizeDelta value.
        toResize.sizeDelta = new Vector2(resizeX ? target.rect.size.x : toResize.sizeDelta.x, resizeY ? target.rect.size.y : toResize.sizeDelta.y);
    }
}
