/*
 * Sizes and anchors a UI placeholder rect to fit a native ad slot, looked up by index in
 * PluginScript.Instance.listAds, and shows or hides that ad as the component is enabled or
 * disabled. OnEnable deactivates the object when ads are off; otherwise it asks the plugin to show
 * the ad. In both cases it then calls Size whenever an index is set, and OnDisable hides the ad
 * again. Size turns a fixed ad size into screen pixels using the plugin's dpi and adds margins by
 * position. It then converts to canvas units with a ratio taken from the CanvasScaler and pins the
 * rect to the matching edge or corner.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class AdsSprite : MonoBehaviour
{
    public RectTransform rectTr;
    public LayoutElement layoutElement;
    public Canvas canvas;
    public bool useForBG = false;
    /// <summary>
    /// When false, the component still sizes itself but never calls showPub or hidePub.
    /// </summary>
    public bool declancherPub = true;
    public int margin = 10;

    /// <summary>
    /// -1 means no ad slot; position and type index listAds with this value, so they only work once
    /// it is set, and Size is only reached when it is not -1.
    /// </summary>
    public int indexPubPluginScript = -1;

    public PluginProps.AdUserPos position
    { get { return PluginScript.Instance.listAds[indexPubPluginScript].position; } }
    public PluginProps.AdUserType type
    { get { return PluginScript.Instance.listAds[indexPubPluginScript].type; } }

    public void OnDisable()
    {
        // Instance is null-checked here but not in OnEnable, so disabling still works when no
        // plugin instance exists.
        if(indexPubPluginScript != -1 && PluginScript.Instance != null && declancherPub)
            PluginScript.Instance.hidePub(indexPubPluginScript);
    }

    public void OnEnable()
    {
        if(!PluginScript.Instance.pub)
        {
            // Deactivating here runs OnDisable, which hides the slot; execution then continues, so
            // Size still runs when an index is set.
            gameObject.SetActive(false);
        }
        else if (indexPubPluginScript != -1 && declancherPub)
            PluginScript.Instance.showPub(indexPubPluginScript, 0, 0);
        if (indexPubPluginScript != -1)
            Size();
    }

    void Size()
    {
        bool square = type == PluginProps.AdUserType.SQUARE;
        // Width and height are fixed values per ad kind, picked by SQUARE type and otherwise by
        // Utils.isTablet; the header option adds 20 to the square height.
        float pubWidth = square ? 300 : (Utils.isTablet ? 1024 : 320);
        float pubHeight = square?250:(Utils.isTablet ? 90 : 50);
        if (square && AndroidPlugin.Adskit.UseHeader)
            pubHeight += 20;
        // Components are fetched lazily and a LayoutElement is added if missing, but canvas must
        // be assigned because its CanvasScaler is read without a check.
        if (rectTr == null)
            rectTr = GetComponent<RectTransform>();
        if (layoutElement == null)
            layoutElement = GetComponent<LayoutElement>();
        if (layoutElement == null)
            layoutElement = gameObject.AddComponent<LayoutElement>();

        CanvasScaler scaler = canvas.GetComponent<CanvasScaler>();

        // Per-axis scale of the screen against the reference resolution; a 1080x1920 screen with a
        // 720x1280 reference gives 1.5 on both.
        float scaleX = (float)Screen.width / scaler.referenceResolution.x;
        float scaleY = (float)Screen.height / scaler.referenceResolution.y;
        float ratio = 0;
        switch (scaler.screenMatchMode)
        {
            case CanvasScaler.ScreenMatchMode.Expand:
                ratio = Mathf.Min(scaleY, scaleX);
                break;
            case CanvasScaler.ScreenMatchMode.Shrink:
                ratio = Mathf.Max(scaleY, scaleX);
                break;
            case CanvasScaler.ScreenMatchMode.MatchWidthOrHeight:
                // Linear blend of the two scales: match 0 uses scaleX only, 1 uses scaleY only,
                // 0.5 averages them.
                ratio = scaler.matchWidthOrHeight * scaleY + scaleX * (1 - scaler.matchWidthOrHeight);
                break;
        }
        float dpi = PluginScript.Instance.dpi();
        // Converts to pixels so that at dpi 160 the size is unchanged; at dpi 320 a 320x50 banner
        // becomes 640x100.
        float w = pubWidth*dpi/160;
        float h = pubHeight*dpi/160;
        // Height gains one margin for top and bottom positions, corners included, and two for
        // LEFT, RIGHT and CENTER; width gains one for corners and sides and two for TOP, BOTTOM
        // and CENTER.
        switch (position)
        {
            case PluginProps.AdUserPos.TOPLEFT:
            case PluginProps.AdUserPos.TOPRIGHT:
            case PluginProps.AdUserPos.BOTTOMLEFT:
            case PluginProps.AdUserPos.BOTTOMRIGHT:
            case PluginProps.AdUserPos.TOP:
            case PluginProps.AdUserPos.BOTTOM:
                h += margin;
                break;
            case PluginProps.AdUserPos.LEFT:
            case PluginProps.AdUserPos.RIGHT:
            case PluginProps.AdUserPos.CENTER:
                h += margin * 2;
                break;
        }
        switch (position)
        {
            case PluginProps.AdUserPos.TOPLEFT:
            case PluginProps.AdUserPos.TOPRIGHT:
            case PluginProps.AdUserPos.BOTTOMLEFT:
            case PluginProps.AdUserPos.BOTTOMRIGHT:
            case PluginProps.AdUserPos.LEFT:
            case PluginProps.AdUserPos.RIGHT:
                w += margin;
                break;
            case PluginProps.AdUserPos.TOP:
            case PluginProps.AdUserPos.BOTTOM:
            case PluginProps.AdUserPos.CENTER:
                w += margin * 2;
                break;
        }
        // Ratio is 0 when no match mode case applied or a scale is zero; returning here leaves the
        // rect untouched instead of dividing by zero.
        if(ratio == 0)
        {
            return;
        }
        // Pixel sizes divided by ratio give canvas units; a TOP phone banner at dpi 160 with
        // margin 10 is 340x60 px, which becomes about 226.7x40 at ratio 1.5.
        float scaledw = w / ratio;
        if(useForBG)
        {
            // For background use, the width spans the whole screen in canvas units while the
            // height stays the ad height.
            scaledw = Screen.width/ratio;
        }
        // localPosition is reset here and anchoredPosition again after the anchors change, so the
        // final placement depends only on the new anchors.
        rectTr.localPosition = Vector2.zero;
        rectTr.sizeDelta = new Vector2(scaledw, h / ratio);
        // Min and preferred sizes get the same values so a parent layout group reserves exactly
        // this size.
        layoutElement.minHeight = h / ratio;
        layoutElement.minWidth = scaledw;
        layoutElement.preferredHeight = h / ratio;
        layoutElement.preferredWidth = scaledw;


        // Pivot and both anchors are set to the same normalized point, so with a zero
        // anchoredPosition the rect sits flush against the matching corner, edge midpoint or
        // centre of its parent.
        switch (position)
        {
 
            case PluginProps.AdUserPos.TOPLEFT:
                rectTr.pivot = rectTr.anchorMax = rectTr.anchorMin = new Vector2(0, 1);
                break;
 
            case PluginProps.AdUserPos.TOP:
                rectTr.pivot = rectTr.anchorMax = rectTr.anchorMin = new Vector2(0.5f, 1);
                break;
 
            case PluginProps.AdUserPos.TOPRIGHT:
                rectTr.pivot = rectTr.anchorMax = rectTr.anchorMin = new Vector2(1, 1);
                break;
 
            case PluginProps.AdUserPos.LEFT:
                rectTr.pivot = rectTr.anchorMax = rectTr.anchorMin = new Vector2(0, 0.5f);
                break;
            case PluginProps.AdUserPos.CENTER:
                rectTr.pivot = rectTr.anchorMax = rectTr.anchorMin = new Vector2(0.5f, 0.5f);
                break;
            case PluginProps.AdUserPos.RIGHT:
                rectTr.pivot = rectTr.anchorMax = rectTr.anchorMin = new Vector2(1, 0.5f);
                break;
 
            case PluginProps.AdUserPos.BOTTOMLEFT:
                rectTr.pivot = rectTr.anchorMax = rectTr.anchorMin = new Vector2(0, 0);
                break;
            case PluginProps.AdUserPos.BOTTOM:
                rectTr.pivot = rectTr.anchorMax = rectTr.anchorMin = new Vector2(0.5f, 0);
                break;
            case PluginProps.AdUserPos.BOTTOMRIGHT:
                rectTr.pivot = rectTr.anchorMax = rectTr.anchorMin = new Vector2(1, 0);
                break;
        }
        rectTr.anchoredPosition = Vector2.zero;
    }
}
