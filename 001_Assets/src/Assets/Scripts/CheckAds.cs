/*
 * Shows or hides this screen's banner objects according to adsAllowed. When ads are not allowed,
 * CheckPub also hides every ad the plugin marks as shown. ShowPub shows one ad by index, and only
 * when ads are allowed and the index is in range.
 */
using UnityEngine;

public class CheckAds : MonoBehaviour
{
    [Tooltip("The banner places of this screen: shown only while the player has bought no in-app.")]
    public AdsSprite[] adsSprites = new AdsSprite[0];

    /// <summary>
    /// Banners are shown while ads are on in the plugin and the player has bought nothing.
    /// </summary>
    public bool adsAllowed
    {
        get
        {
            if (PluginScript.Instance == null || !PluginScript.Instance.pub)
                return false;
            // With no Data instance, ads stay allowed; any purchase count above 0 turns them off.
            return !Data.I || Data.I.pref_inAppBuyed.val <= 0;
        }
    }

    public void CheckPub()
    {
        bool allowed = adsAllowed;
        for (int i = 0; i < adsSprites.Length; i++)
        {
            if (adsSprites[i] != null)
                adsSprites[i].gameObject.SetActive(allowed);
        }
        if (!allowed)
            HidePub();
    }

    public void HidePub()
    {
        PluginScript plugin = PluginScript.Instance;
        if (plugin == null)
            return;
        for (int i = 0; i < plugin.listAds.Count; i++)
        {
            if (plugin.listAds[i].shown)
                plugin.hidePub(i);
        }
    }

    public void ShowPub(int id)
    {
        if (!adsAllowed)
            return;
        PluginScript plugin = PluginScript.Instance;
        // adsAllowed is false when the plugin is missing, so plugin is non-null here.
        if (id < 0 || id >= plugin.listAds.Count)
            return;
        plugin.showPub(id);
    }
}
