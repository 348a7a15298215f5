/*
 * Fills and opens a shared help popup, laying out an optional icon with an optional caption beside
 * the text, then centres the popup. An ad id passed to ClickHelp is kept until DisablePopup shows
 * that ad again on whichever menu exists, while EnablePopup hides ads on both menus.
 */
using UnityEngine;
using UnityEngine.UI;

public class HelpButton : MonoBehaviour
{

    public RectTransform canvas;
    public RectTransform pivot_helpPopup;
    public Text txt_helpPopup;
    Text txt_extra;
    public Image icn;
    public GameObject pan_helpPopup;
    /// <summary>
    /// Ad to show again when the popup closes; -1 means none.
    /// </summary>
    int _pubID = -1;

    public void ClickHelp(string customText, Sprite needIcn = null, string extraText = "", int pubID = -1)
    {
        if (txt_extra == null)
        {
            // Found once among the icon's children, inactive ones included, and reused on later
            // calls.
            txt_extra = icn.GetComponentInChildren<Text>(true);
        }

        if (needIcn != null) // icn version
        {
            icn.sprite = needIcn;

            if (string.IsNullOrEmpty(extraText))
            {
                icn.rectTransform.anchorMin = new Vector2(0, 0);
                icn.rectTransform.pivot = new Vector2(0.5f, 0.5f);
                icn.rectTransform.offsetMin = new Vector2(20, 20);
                txt_extra.enabled = false;
            }
            else
            {
                txt_extra.text = extraText;
                txt_extra.enabled = true;
                // With a caption, the icon's rect starts at mid-width, with its pivot on its left
                // edge.
                icn.rectTransform.anchorMin = new Vector2(0.5f, 0);
                icn.rectTransform.pivot = new Vector2(0, 0.5f);
                icn.rectTransform.offsetMin = new Vector2(10, 20);
            }

            icn.enabled = true;
            // The text's bottom anchor moves up to 40% of the height, leaving the lower band for
            // the icon.
            txt_helpPopup.rectTransform.anchorMin = new Vector2(0, 0.4f);
            txt_helpPopup.rectTransform.offsetMin = new Vector2(20, 0);
        }
        else // no icn
        {
            icn.enabled = false;
            txt_extra.enabled = false;
            txt_helpPopup.rectTransform.anchorMin = new Vector2(0, 0f);
            txt_helpPopup.rectTransform.offsetMin = new Vector2(20, 20);
        }

        txt_helpPopup.text = customText;

        pivot_helpPopup.pivot = pivot_helpPopup.anchorMax = pivot_helpPopup.anchorMin = new Vector2(0.5f, 0.5f);
        pivot_helpPopup.localPosition = Vector2.zero;

        // A negative id leaves any stored id in place, so a plain call keeps an earlier pending
        // ad.
        if (pubID >= 0)
            _pubID = pubID;
        pan_helpPopup.SetActive(true);
    }

    public void EnablePopup()
    {
        if (Menu.I)
        {
            Menu.I.checkAds.HidePub();
        }
        if (MainMenu.I)
        {
            MainMenu.I.checkAds.HidePub();
        }
    }

    public void DisablePopup()
    {
        if (_pubID >= 0)
        {
            if (Menu.I)
            {
                Menu.I.checkAds.ShowPub(_pubID);
            }
            if (MainMenu.I)
            {
                MainMenu.I.checkAds.ShowPub(_pubID);
            }
            // Reset so each stored ad is shown once.
            _pubID = -1;
        }
    }
}
