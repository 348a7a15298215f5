/*
 * Shows one avatar slot as locked or unlocked from the saved avatar prefs. On click it either
 * shows a locked message or proposes the avatar to TopUI.
 */
using UnityEngine;
using UnityEngine.UI;
using static RouletteShop;

public class SelectAvatar : MonoBehaviour {
    public ItemConfig config;
    Sprite baseBtnImg;
    Color baseColor;
    Material baseMat;
    public Image btnImg;
    public Image img;
    public GameObject icn_lock;
    public GameObject currentActif;
    public AdvancedButton advBtn;
    public void UpdateState() {
        // The first call stores the button's original look so that unlocking can restore it.
        if (baseBtnImg == null) {
            baseBtnImg = btnImg.sprite;
            baseColor = btnImg.color;
            baseMat = btnImg.material;
        }
        if (Data.I.pref_avatars[config.itemID] <= 0) {
            btnImg.sprite = Data.I.Lib.GetLock();
            icn_lock.SetActive(true);
            btnImg.color = Color.white;
            btnImg.material = null;
            img.enabled = false;
            currentActif.SetActive(false);
        }
        else {
            btnImg.sprite = baseBtnImg;
            icn_lock.SetActive(false);
            btnImg.color = baseColor;
            btnImg.material = baseMat;
            img.enabled = true;
            img.sprite = Data.I.Lib.GetAvatar(config.itemID);
            currentActif.SetActive(config.itemID == Data.I.pref_currentAvatar.val);
        }
    }
    public void Go_SelectAvatar() {
        // The locked state is read back from the sprite, so UpdateState must have run for this
        // check to work.
        if (btnImg.sprite == Data.I.Lib.GetLock()) {
            MainMenu.I.helpButton.ClickHelp(TextManager.translate["res_locked"].Replace("%1s", TextManager.translate["res_avatar"]));
            return;
        }
        // D3 pads the id to three digits, e.g. 7 becomes "007".
        PluginScript.Instance.track("SelectAvatar/" + config.itemID.ToString("D3"));
        TopUI.I.currentProposition = config.itemID;
        TopUI.I.ReposCrossSelect(transform);
        TopUI.I.Select();
    }
}
