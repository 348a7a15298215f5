/*
 * Shows a reward popup for one item (ship, active or passive weapon, avatar, crystals, coins,
 * booster, token or experience) and can also grant it. Display stores the item and mode flags in
 * itemConfig and activates the popup panel. UpdateState runs each time this component is enabled
 * and reads that stored config, so Display must be called first. UpdateState sets colours and
 * labels, reuses one ShopItem card preview, animates the card gauge and shows the coin conversion
 * for items already maxed or owned. In grant mode the reward is added 0.75 s later by a coroutine.
 * The two close methods finish or wait for that grant and then credit any converted coins.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopupReward :MonoBehaviour
{
    /// <summary>
    /// The item being shown: written by Display, read by UpdateState, AddReward and the evolve
    /// checks.
    /// </summary>
    [SerializeField] private RouletteShop.ItemConfig itemConfig;
    [SerializeField] private RectTransform giftHolder;
    public Slider gauge;
    [SerializeField] private Image img_halo;
    [SerializeField] private Image[] img_toColor;
    [SerializeField] private Sprite spr_haloRond;
    [SerializeField] private Sprite spr_haloCarre;
    [SerializeField] private bool showBaseItemsRarity;
    [SerializeField] private Image img_bgGauge;
    [SerializeField] private Image img_progressGauge;
    public Text txt_gaugeProgress;
    public GameObject newItem;
    [SerializeField] private GameObject convertHolder;
    [SerializeField] private Text txt_convert;
    public Text txt_giftType;
    public Text txt_giftName;

    /// <summary>
    /// Coins credited when the popup closes, for a reward that was converted because the item was
    /// already maxed or owned.
    /// </summary>
    private int nbCoinsConvert;
    /// <summary>
    /// Display-only mode that still shows the new badge, coin conversion and gauge animation as if
    /// the item had just been granted.
    /// </summary>
    private bool _advanced;
    /// <summary>
    /// Shows the new badge and skips the already-obtained conversion.
    /// </summary>
    private bool _forceNew;

    [SerializeField] private bool giveReward = true;
    [SerializeField] private float delay_animGauge = 1;
    [SerializeField] private GameObject pan_popupGift;

    public EvolveCard evolveCard;
    private ShopItem si;
    public ShopItem prefab_shopItem;
    /// <summary>
    /// Handle to the pending DelayBeforeReward coroutine. A non-null value means the reward has not
    /// been added yet.
    /// </summary>
    private IEnumerator animDelay;

    private void OnEnable()
    {
        UpdateState();
    }

    /// <summary>
    /// Shows the item without granting it or animating the gauge.
    /// </summary>
    public void JustDisplay(RouletteShop.ItemType type, int id, int itemAmount)
    {
        Display(false, false, type, id, itemAmount);
    }

    /// <summary>
    /// Shows the item as if it had just been granted, without granting it. isNew forces the new
    /// badge and bypasses coin conversion.
    /// </summary>
    public void JustDisplayAdvanced(RouletteShop.ItemType type, int id, int itemAmount, bool isNew)
    {
        Display(false, true, type, id, itemAmount, isNew);
    }

    /// <summary>
    /// Shows the item and grants it after the delay started at the end of UpdateState.
    /// </summary>
    public void DisplayAndGive(RouletteShop.ItemType type, int id, int itemAmount)
    {
        Display(true, false, type, id, itemAmount);
    }

    private void Display(bool give, bool advanced, RouletteShop.ItemType type, int id, int itemAmount, bool forceNew = false)
    {
        giveReward = give;
        _advanced = advanced;
        _forceNew = forceNew;
        // A random booster becomes a concrete consumable with id 0, 1 or 2 (the int Range excludes
        // 3). These are the three ids named in UpdateState.
        if (type == RouletteShop.ItemType.RandomConso)
        {
            type = RouletteShop.ItemType.Consommable;
            id = UnityEngine.Random.Range(0, 3);
        }
        itemConfig.itemType = type;
        itemConfig.itemID = id;
        // Rarity is looked up from type, id and amount before the amount is stored.
        itemConfig.itemRarity = Data.getRarity(type, id, itemAmount);
        itemConfig.itemAmount = itemAmount;
        pan_popupGift.gameObject.SetActive(true);
    }

    private void UpdateState()
    {
        // With no item type set, the popup keeps whatever it showed before.
        if (itemConfig.itemType == RouletteShop.ItemType.None)
        {
            Debug.LogError("Reward Type = NONE");
            return;
        }

        img_bgGauge.color = Data.I.Lib.GetRarityColor(itemConfig.itemRarity, SpritesLib.ColorFor.BG);
        img_progressGauge.color = txt_gaugeProgress.color = Data.I.Lib.GetRarityColor(itemConfig.itemRarity, SpritesLib.ColorFor.Text);

        int rarity = itemConfig.itemRarity;
        // Unless showBaseItemsRarity is set, only ships and active weapons keep their rarity tint.
        // All other items, passive weapons included, use the rarity-0 card colour.
        if (!showBaseItemsRarity)
        {
            rarity = itemConfig.itemType == RouletteShop.ItemType.Ship || itemConfig.itemType == RouletteShop.ItemType.ActivWeapon ? itemConfig.itemRarity : 0;
        }
        Color rarityColor = Data.I.Lib.GetRarityColor(rarity, SpritesLib.ColorFor.Card);
        if (img_toColor.Length > 0)
        {
            for (int i = 0; i < img_toColor.Length; i++)
            {
                // Only RGB is replaced, so each image keeps its own alpha.
                img_toColor[i].color = new Color(rarityColor.r, rarityColor.g, rarityColor.b, img_toColor[i].color.a);
            }
        }

        if (itemConfig.itemType == RouletteShop.ItemType.Ship || itemConfig.itemType == RouletteShop.ItemType.ActivWeapon || itemConfig.itemType == RouletteShop.ItemType.PassivWeapon)
        {
            txt_giftName.color = rarityColor;
        } 
        else
        {
            txt_giftName.color = Color.white;
        }

        if (img_halo != null)
        {
            // Avatars and active weapons get the round halo, centred. Other items get the square
            // halo with a slightly offset pivot.
            if (itemConfig.itemType == RouletteShop.ItemType.Avatar || itemConfig.itemType == RouletteShop.ItemType.ActivWeapon)
            {
                img_halo.sprite = spr_haloRond;
                img_halo.rectTransform.pivot = new Vector2(0.5f, 0.5f);
                img_halo.rectTransform.anchoredPosition = Vector2.zero;
            }
            else
            {
                img_halo.sprite = spr_haloCarre;
                img_halo.rectTransform.pivot = new Vector2(0.525f, 0.505f);
                img_halo.rectTransform.anchoredPosition = Vector2.zero;
            }
        }

        // Weapons and boosters write the type line; avatars and currencies write the name line.
        // Weapon and booster names are filled in by the switch below.
        if (itemConfig.itemType == RouletteShop.ItemType.Ship)
        {
            txt_giftType.text = TextManager.translate["res_main_weapon"];
        }
        else if (itemConfig.itemType == RouletteShop.ItemType.ActivWeapon)
        {
            txt_giftType.text = TextManager.translate["res_active_weapon"];
        }
        else if (itemConfig.itemType == RouletteShop.ItemType.PassivWeapon)
        {
            txt_giftType.text = TextManager.translate["res_passive_weapon"];
        }
        else if (itemConfig.itemType == RouletteShop.ItemType.Avatar)
        {
            txt_giftName.text = TextManager.translate["res_avatar"];
        }
        else if (itemConfig.itemType == RouletteShop.ItemType.Crystals)
        {
            txt_giftName.text = TextManager.translate["res_crystals"];
        }
        else if (itemConfig.itemType == RouletteShop.ItemType.Coins)
        {
            txt_giftName.text = TextManager.translate["res_coins"];
        }
        else if (itemConfig.itemType == RouletteShop.ItemType.Consommable)
        {
            txt_giftType.text = TextManager.translate["res_boosters"];
        }
        else if (itemConfig.itemType == RouletteShop.ItemType.Token)
        {
            txt_giftName.text = TextManager.translate["res_token"];
        }
        else if (itemConfig.itemType == RouletteShop.ItemType.Exp)
        {
            txt_giftName.text = TextManager.translate["res_experience"];
        }

        // The card preview is created on the first show only, stretched to fill giftHolder, and
        // reused on later shows.
        if (si == null){
            si = (ShopItem)Instantiate(prefab_shopItem, Vector3.zero, Quaternion.identity);
            si.GetComponent<AspectRatioFitter>().enabled = false;
            si.transform.SetParent(giftHolder);
            si.transform.localScale = Vector3.one;
            si.transform.localPosition = Vector3.zero;
            RectTransform rect = si.GetComponent<RectTransform>();
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.one;
            rect.offsetMin = rect.offsetMax = Vector2.zero;
            si.card_BG.rectTransform.offsetMax = si.card_BG.rectTransform.offsetMin = Vector2.zero;
            si.card_BG.rectTransform.localPosition = Vector3.zero;
        }
        // evolveCard is bound to the card before the card is refreshed with the current config.
        evolveCard.Init(si);
        si.isPrevisu = true;
        si.forceWidth(giftHolder.rect.size.x);
        si.UpdateState(itemConfig, false);
        si.gameObject.SetActive(true);

        switch (itemConfig.itemType)
        {
            case RouletteShop.ItemType.Ship:
            case RouletteShop.ItemType.ActivWeapon:
            case RouletteShop.ItemType.PassivWeapon:
            case RouletteShop.ItemType.Avatar:
                bool isAvatar = itemConfig.itemType == RouletteShop.ItemType.Avatar;
                gauge.gameObject.SetActive(!isAvatar);

#region AddItem
                if (!isAvatar)
                {
                    txt_giftType.enabled = true;
                    txt_giftName.enabled = true;
                    txt_giftName.text = Data.GetCardName(itemConfig.dataty, itemConfig.itemID);
                }
                else
                {
                    txt_giftType.enabled = false;
                    txt_giftName.enabled = true;
                    evolveCard.gameObject.SetActive(false);
                }
#endregion
                // Becomes true when the item is already maxed or owned. The popup then shows the
                // coin conversion instead of the new badge, gauge and evolve button.
                bool alreadyObtainNewItem = false;
                if (giveReward || _advanced)
                {
                    // _forceNew skips the conversion even when the item is already maxed or owned.
                    if (AlreadyObtain(itemConfig.itemType, itemConfig.itemID) && !_forceNew)
                    {
                        newItem.SetActive(false);
                        convertHolder.SetActive(true);
                        ConvertItemToCoins(itemConfig);
                        alreadyObtainNewItem = true;
                        gauge.gameObject.SetActive(false);
                        evolveCard.gameObject.SetActive(false);
                    }
                }
                if (!alreadyObtainNewItem)
                {
                    if (itemConfig.itemType == RouletteShop.ItemType.Avatar)
                    {
                        newItem.SetActive(true);
                    }
                    else if (giveReward || _advanced)
                    {
                        // A negative tier, or forceNew, shows the new badge.
                        if (Data.GetItemTiers(itemConfig.dataty, itemConfig.itemID) < 0 || _forceNew)
                        {
                            newItem.SetActive(true);
                        }
                        else
                        {
                            newItem.SetActive(false);
                        }
                        // When the amount is above zero, RewardsGiven runs after the gauge
                        // animation ends and re-checks evolution against the updated card count.
                        Action endCallback = itemConfig.itemAmount > 0 ? RewardsGiven : (Action)null;

                        Data.I.Lib.gaugeAnim.IncrementGauge(
                            gauge,
                            txt_gaugeProgress,
                            itemConfig.dataty,
                            itemConfig.itemID,
                            Data.I.pref_nb(itemConfig.dataty)[itemConfig.itemID],
                            itemConfig.itemAmount,
                            !_advanced,
                            delay: delay_animGauge,
                            finishCallback: endCallback
                        );
                        // The evolve check uses the count before this reward. In advanced mode the
                        // stored count already includes the amount, so the amount is subtracted:
                        // 12 stored cards with an amount of 3 gives 9. In grant mode the reward is
                        // not added yet, so the stored count is used as is.
                        int finalGauge = Data.I.pref_nb(itemConfig.dataty)[itemConfig.itemID] - (_advanced ? itemConfig.itemAmount : 0);
                        if (CanEvolve(finalGauge))
                        {
                            evolveCard.ActiveObject(false);
                        }
                        else
                        {
                            evolveCard.gameObject.SetActive(false);
                        }
                    }
                    else
                    {
                        // Display-only weapon view: no badge, labels or gauge, only the evolve
                        // card in preview state.
                        newItem.SetActive(false);
                        txt_giftName.enabled = false;
                        txt_giftType.enabled = false;
                        gauge.gameObject.SetActive(false);
                        if (!giveReward && !_advanced)
                        {
                            evolveCard.ActiveObject(true);
                        }
                        else
                        {
                            evolveCard.gameObject.SetActive(false);
                        }
                    }
                    convertHolder.SetActive(false);
                }
                break;
            case RouletteShop.ItemType.Crystals:
            case RouletteShop.ItemType.Coins:
            case RouletteShop.ItemType.Consommable:
            case RouletteShop.ItemType.Exp:
            case RouletteShop.ItemType.Token:
                // Booster names come from the id: 0, 1, and any other id for the third booster.
                if (itemConfig.itemType != RouletteShop.ItemType.Consommable)
                {
                    txt_giftType.enabled = false;
                    txt_giftName.enabled = true;
                }
                else
                {
                    txt_giftType.enabled = true;
                    txt_giftName.enabled = true;
                    txt_giftName.text = itemConfig.itemID == 0 ? TextManager.translate["res_more_active"] : itemConfig.itemID == 1 ? TextManager.translate["res_shield"] : TextManager.translate["res_rotating_shield"];
                }

                convertHolder.SetActive(false);
                newItem.SetActive(false);
                evolveCard.gameObject.SetActive(false);
                gauge.gameObject.SetActive(false);
                break;
            default:
                break;
        }

        // Clears any amount computed above. In grant mode AddRewardWithConfig computes it again
        // when the delayed reward runs, so only granted rewards credit coins on close.
        nbCoinsConvert = 0;
        // The coroutine handle is kept so that the close methods can tell a grant is still
        // pending.
        if (giveReward)
            StartCoroutine(animDelay = DelayBeforeReward());
    }

    /// <summary>
    /// Re-checks evolution with the current stored count, then shows the evolve button or hides the
    /// evolve card. It is called by the gauge animation callback, and directly after a single-card
    /// weapon grant.
    /// </summary>
    public void RewardsGiven()
    {
        if (CanEvolve(Data.I.pref_nb(itemConfig.dataty)[itemConfig.itemID]))
        {
            evolveCard.ActiveObject(false);
        }
        else
        {
            evolveCard.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Evolution needs a tier in [0, maxTransfoItem) and enough cards. Example: tier 1, max 3, 10
    /// required, 12 owned gives true; a negative tier gives false.
    /// </summary>
    private bool CanEvolve(int nbCards)
    {
        return Data.GetItemTiers(itemConfig.dataty, itemConfig.itemID) >= 0 && Data.GetItemTiers(itemConfig.dataty, itemConfig.itemID) < Data.maxTransfoItem && nbCards >= Data.NbCardsRequired(itemConfig.dataty, itemConfig.itemID);
    }

    /// <summary>
    /// Refreshes the gauge after an evolution against the next requirement. For example, 4 of 10
    /// cards shows "4/10" and a value of 0.4. At the top tier, or with enough cards, it shows "MAX"
    /// and 1.
    /// </summary>
    public void OnEvolveEnd(){
        int nbTest = Data.I.pref_nb(itemConfig.dataty)[itemConfig.itemID];
        int level = Data.GetItemTiers(itemConfig.dataty, itemConfig.itemID);
        int nbTot = Data.NbCardsRequired(itemConfig.dataty, itemConfig.itemID, -1);
        txt_gaugeProgress.text = level < Data.maxTransfoItem ? nbTest < nbTot ? nbTest+"/"+nbTot : "MAX" : "MAX";
        gauge.value = level < Data.maxTransfoItem ? nbTest < nbTot ? (float)nbTest / (float)nbTot : 1 : 1;
        evolveCard.OnEvolveEnd(CanEvolve(nbTest));
    }

    private IEnumerator DelayBeforeReward()
    {
        // Scaled time, so the wait stretches if timeScale is lowered.
        yield return new WaitForSeconds(.75f);
        AddReward();
        // Cleared after the grant, so the close methods no longer treat the reward as pending.
        animDelay = null;
    }

    /// <summary>
    /// Weapons count as obtained once their tier reaches maxTransfoItem, avatars once owned at
    /// least once. Every other type returns false.
    /// </summary>
    public bool AlreadyObtain(RouletteShop.ItemType itemType, int itemID)
    {
        Data.WeaponType weapType = itemType == RouletteShop.ItemType.Ship ? Data.WeaponType.Ship : itemType == RouletteShop.ItemType.ActivWeapon ? Data.WeaponType.Actif : Data.WeaponType.Passif;
        switch (itemType)
        {
            case RouletteShop.ItemType.Ship:
            case RouletteShop.ItemType.ActivWeapon:
            case RouletteShop.ItemType.PassivWeapon:
                return Data.GetItemTiers(weapType, itemID) >= Data.maxTransfoItem;
            case RouletteShop.ItemType.Avatar:
                return Data.I.pref_avatars[itemID] >= 1;
            default:
                return false;
        }
    }

    /// <summary>
    /// Coins = 100 × item multiplier × rarity multiplier × amount, rounded. Example: a ship of
    /// rarity 1, amount 1 gives 100 × 50 × 2 × 1 = 10000. An avatar of rarity 0 gives 500. Any
    /// non-weapon, non-avatar type gives 0.
    /// </summary>
    public int GetAmoutToConvert(RouletteShop.ItemConfig config)
    {
        int baseReward = 100;
        float multiplyItem = 0f;
        float multiplyRarity = 0f;
        switch (config.itemType)
        {
            case RouletteShop.ItemType.Ship:
            case RouletteShop.ItemType.ActivWeapon:
            case RouletteShop.ItemType.PassivWeapon:
                multiplyItem = 50f;
                break;
            case RouletteShop.ItemType.Avatar:
                multiplyItem = 5f;
                break;
            default:
                break;
        }

        // A rarity of zero or below is looked up again with an amount of 0.
        if(config.itemRarity <= 0){
            config.itemRarity = Data.getRarity(config.itemType, config.itemID, 0);
        }


        // Rarities outside 0–2 leave the multiplier at 0, so the result is 0 coins.
        switch (config.itemRarity)
        {
            case 2:
                multiplyRarity = 4f;
                break;
            case 1:
                multiplyRarity = 2f;
                break;
            case 0:
                multiplyRarity = 1f;
                break;
            default:
                break;
        }
        return Mathf.RoundToInt((float)baseReward * multiplyItem * multiplyRarity * config.itemAmount);
    }

    private void ConvertItemToCoins(RouletteShop.ItemConfig config)
    {
        nbCoinsConvert = GetAmoutToConvert(config);
        // The localized text carries a "%1s" placeholder that receives the coin amount.
        txt_convert.text = TextManager.translate["res_convert_into"].Replace("%1s", nbCoinsConvert.ToString());
    }

    private void AddReward()
    {
        AddRewardWithConfig(itemConfig);
    }

    public void AddRewardWithConfig(RouletteShop.ItemConfig config)
    {
        // Sends a tracking event with type, id and amount.
        PluginScript.Instance.track("PopupGift/" + config.itemType + "/" + config.itemID + "/" + config.itemAmount);
        // An item already maxed or owned gets its coin value computed. Avatars stop here and are
        // not added again. Weapons still go on to AddWeapon.
        if (AlreadyObtain(config.itemType, config.itemID))
        {
            ConvertItemToCoins(config);
            if (config.itemType != RouletteShop.ItemType.Ship && config.itemType != RouletteShop.ItemType.ActivWeapon && config.itemType != RouletteShop.ItemType.PassivWeapon)
                return;
        }

        switch (config.itemType)
        {
            case RouletteShop.ItemType.Ship:
                Data.AddWeapon(Data.WeaponType.Ship, config.itemID, config.itemAmount, config.itemLevel);
                // Single-card grants re-check evolution at once. Larger amounts rely on the gauge
                // animation callback.
                if(config.itemAmount == 1)RewardsGiven();
                break;
            case RouletteShop.ItemType.ActivWeapon:
                Data.AddWeapon(Data.WeaponType.Actif, config.itemID, config.itemAmount, config.itemLevel);
                if(config.itemAmount == 1)RewardsGiven();
                break;
            case RouletteShop.ItemType.PassivWeapon:
                // Passive weapons pass -1 as level instead of the config's level.
                Data.AddWeapon(Data.WeaponType.Passif, config.itemID, config.itemAmount,-1);
                if(config.itemAmount == 1)RewardsGiven();
                break;
            case RouletteShop.ItemType.Avatar:
                Data.AddAvatar(config.itemID);
                break;
            case RouletteShop.ItemType.Crystals:
                Data.I.pref_crystals.val += config.itemAmount;
                break;
            case RouletteShop.ItemType.Coins:
                Data.I.pref_coins.val += config.itemAmount;
                break;
            case RouletteShop.ItemType.Consommable:
                Data.AddConsommable(config.itemID, config.itemAmount);
                break;
            case RouletteShop.ItemType.Token:
                Data.I.pref_nbFreeShop.val += config.itemAmount;
                break;
            case RouletteShop.ItemType.Exp:
                Data.I.pref_playerExp.val += config.itemAmount;
                break;
            default:
                break;
        }
        // Keeps the card gauges in sync when the buy-cards panel is open behind the popup.
        if (MainMenu.I != null && MainMenu.I.pan_buyCards.activeSelf)
        {
            MainMenu.I.UpdateAllCardsGauges();
        }
    }

    /// <summary>
    /// Closes immediately. A pending grant is added now rather than dropped, the gauge animation is
    /// stopped, and converted coins are credited.
    /// </summary>
    public void ForceClosePopup(){
        if(animDelay != null){
            StopCoroutine(animDelay);
            AddReward();
            animDelay = null;
        }
        if (Data.I.Lib.gaugeAnim.inAnim)
        {
            Data.I.Lib.gaugeAnim.StopAnim();
        }

        if(pan_popupGift)pan_popupGift.SetActive(false);
        if (nbCoinsConvert > 0) Data.I.pref_coins.val += nbCoinsConvert;
    }

    public void ClosePopup()
    {
        // Closing is ignored while the grant is pending or the gauge is still animating.
        if(animDelay != null || Data.I.Lib.gaugeAnim.inAnim)return;
        pan_popupGift.gameObject.SetActive(false);
        if (nbCoinsConvert > 0) Data.I.pref_coins.val += nbCoinsConvert;
    }
}
