/*
 * Init receives the popup's card. ActiveObject then shows the button, live only when CanEvolve
 * holds. Evolve spends the cards, raises the tier, counts the quests and starts AnimEvolve. That
 * coroutine swaps the card's look halfway, refreshes the gauges and hands back to
 * popup.OnEvolveEnd. The anim field is the busy flag for all of them, and OnDisable restores the
 * card when the anim is cut short.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// The evolve button of the reward popup: spends the cards required and raises the tier of the shown card, with a small animation.
/// </summary>
public class EvolveCard : MonoBehaviour
{
    public PopupReward popup;
    public AdvancedButton btn_evolve;
    public Image img_flash;
    public RefAudioClip sfx_evolve;
    public float timeAnim = 0.6f;
    public float scaleAnim = 1.2f;
    public AnimationCurve curve = AnimationCurve.EaseInOut(0, 0, 1, 1);

    ShopItem item;
    /// <summary>
    /// The running AnimEvolve; while it is not null, inAnim is true, Evolve refuses and OnDisable
    /// has something to undo.
    /// </summary>
    IEnumerator anim;
    /// <summary>
    /// The card's scale before the anim, put back at its end or when the object is disabled midway.
    /// </summary>
    Vector3 baseScale = Vector3.one;

    public bool inAnim { get { return anim != null; } }

    /// <summary>Links the card shown by the popup.</summary>
    public void Init(ShopItem si)
    {
        item = si;
        // Looked up only when the inspector left it empty.
        if (popup == null)
            popup = GetComponentInParent<PopupReward>();
    }

    /// <summary>Shows the evolve object; infoOnly shows it without the button.</summary>
    public void ActiveObject(bool infoOnly)
    {
        gameObject.SetActive(true);
        if (btn_evolve != null)
        {
            btn_evolve.gameObject.SetActive(!infoOnly);
            // Needs Init first: with no item, CanEvolve is false and the button stays off.
            btn_evolve.interactable = !infoOnly && CanEvolve();
        }
        if (img_flash != null)
            img_flash.gameObject.SetActive(false);
    }

    /// <summary>Called by the popup once the gauge shows the new tier.</summary>
    public void OnEvolveEnd(bool canEvolveAgain)
    {
        if (canEvolveAgain)
            ActiveObject(false);
        else
            gameObject.SetActive(false);
    }

    bool CanEvolve()
    {
        if (item == null)
            return false;
        var cfg = item.itemConfig;
        // Only ships and active or passive weapons have tiers; any other reward type never
        // evolves.
        if (cfg.itemType != RouletteShop.ItemType.Ship && cfg.itemType != RouletteShop.ItemType.ActivWeapon && cfg.itemType != RouletteShop.ItemType.PassivWeapon)
            return false;
        int tiers = Data.GetItemTiers(cfg.dataty, cfg.itemID);
        // A negative tier fails, as does the max tier; with 5 cards owned and 4 required, under
        // the max tier, it passes.
        return tiers >= 0 && tiers < Data.maxTransfoItem && Data.I.pref_nb(cfg.dataty)[cfg.itemID] >= Data.NbCardsRequired(cfg.dataty, cfg.itemID);
    }

    /// <summary>The button: evolves the card if it has the cards required.</summary>
    public void Evolve()
    {
        // The conditions are checked again here, so a click during this anim, during the gauge
        // anim or without the cards does nothing.
        if (anim != null || !CanEvolve() || Data.I.Lib.gaugeAnim.inAnim)
            return;
        var cfg = item.itemConfig;
        var type = cfg.dataty;
        int id = cfg.itemID;
        Data.I.pref_nb(type)[id] -= Data.NbCardsRequired(type, id);
        // The tier is read back from GetItemTiers, so the tracked event below sends the raised
        // tier.
        Data.I.pref_tiers(type)[id] = Data.GetItemTiers(type, id) + 1;
        Data.I.pref_quests_CountLevelUpCard.val++;
        switch (type)
        {
            case Data.WeaponType.Ship:
                Data.I.pref_quests_CountMainWeaponUpgrade.val++;
                break;
            case Data.WeaponType.Actif:
                Data.I.pref_quests_CountActifUpgrade.val++;
                break;
            case Data.WeaponType.Passif:
                Data.I.pref_quests_CountPassifUpgrade.val++;
                break;
        }
        PluginScript.Instance.track("Evolve/" + type + "/" + id + "/" + Data.GetItemTiers(type, id));
        if (btn_evolve != null)
            btn_evolve.interactable = false;
        if (sfx_evolve != null && !string.IsNullOrEmpty(sfx_evolve.username))
            SoundEventManager.I.PlayMulti(sfx_evolve, 0);
        // The field is set in the same call, so inAnim is true from this frame on.
        StartCoroutine(anim = AnimEvolve());
    }

    IEnumerator AnimEvolve()
    {
        Transform t = item.transform;
        baseScale = t.localScale;
        if (img_flash != null)
            img_flash.gameObject.SetActive(true);
        float lerp = 0;
        bool swapped = false;
        while (lerp < 1)
        {
            // Max avoids a division by zero: a timeAnim of 0 ends in one frame; 0.6 at 60 fps
            // takes about 36 frames.
            lerp = Mathf.Min(1, lerp + Time.deltaTime / Mathf.Max(timeAnim, 0.0001f));
            // grows then shrinks back: the new tier shows at the top of the anim
            float k = curve.Evaluate(lerp < 0.5f ? lerp * 2 : (1 - lerp) * 2);
            // With the defaults, k goes 0, 1, 0 over the anim, so the scale goes 1, 1.2, 1 and the
            // flash alpha follows k.
            t.localScale = baseScale * Mathf.Lerp(1, scaleAnim, k);
            if (img_flash != null)
                img_flash.color = new Color(img_flash.color.r, img_flash.color.g, img_flash.color.b, k);
            // Done once, on the first frame at or past the middle, even when a long frame jumps
            // over 0.5.
            if (!swapped && lerp >= 0.5f)
            {
                swapped = true;
                item.UpdateState(item.itemConfig, false);
            }
            yield return null;
        }
        // Set exactly, as a custom curve may not end at 0.
        t.localScale = baseScale;
        if (img_flash != null)
            img_flash.gameObject.SetActive(false);
        // Cleared before the callbacks, so the popup can start another evolve from OnEvolveEnd.
        anim = null;
        if (MainMenu.I != null)
            MainMenu.I.UpdateAllCardsGauges();
        if (popup != null)
            popup.OnEvolveEnd();
    }

    void OnDisable()
    {
        // A coroutine stopped by the disable does not resume: scale and look are restored here,
        // while the data was already changed by Evolve.
        if (anim != null && item != null)
        {
            StopCoroutine(anim);
            anim = null;
            item.transform.localScale = baseScale;
            item.UpdateState(item.itemConfig, false);
        }
    }
}
