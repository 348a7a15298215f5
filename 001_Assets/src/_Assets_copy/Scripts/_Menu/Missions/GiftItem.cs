/*
 * Shows one card of the daily gift grid: its state, its place in the grid and a preview of the
 * reward. The state is worked out on each read from Data.I.pref_last_pick, Data.I.pref_last_day
 * and dg.Today. While the card is enabled, Update_State refreshes it whenever either pref changes.
 * Only the card in the Current state is clickable and sends the claim to dg; clicks on other cards
 * go to NotNow, which explains when the gift can be taken.
 */
using UnityEngine;
using UnityEngine.UI;

public class GiftItem : MonoBehaviour
{
    public int pickIndice = -1;

    public enum GiftType
    {
        Lock = 0,
        Current = 1,
        Done = 2,
        Yesterday = 3
    }

    // pickIndice <-> the day of recorded picking
    public GiftType giftState
    {
        get
        {
            // Cards before the last picked index are past gifts, and the card at that index was
            // picked on the last recorded day. A later card is Current only when it directly
            // follows the last pick and today is the day after that pick. With last pick 3 on day
            // 10, card 4 is Current on day 11. On day 10 or day 12 it stays Lock, as does card 5.
            if (Data.I.pref_last_pick.val > pickIndice) // give earlier day?
            {
                return GiftType.Yesterday;
            }
            else if (Data.I.pref_last_pick.val == pickIndice)  // today?
            {
                return GiftType.Done;
            }
            else // pick next day
            {
                if ((Data.I.pref_last_day.val + 1 == dg.Today) && (Data.I.pref_last_pick.val + 1 == pickIndice))
                {
                    return GiftType.Current;
                }
                else
                {
                    return GiftType.Lock;
                }
            }
        }
    }
    public bool picked = false;
    public int pref_indice = 0;
    public DailyGifts dg;
    public RouletteShop.ItemConfig itemConfig;
    public string debug = "";

    public GameObject locked;
    public GameObject current;
    public GameObject validate;
    public GameObject validateIcn;
    public GameObject cardBG;
    public Image giftIcn;
    public Text txt_xp;
    public Text txt_amount;
    public GameObject prefab_shopItem;
    public Transform weaponParent;

    public AdvancedButton btn;

    /// <summary>
    /// Copy of giftState taken in init; it is not updated afterwards.
    /// </summary>
    public GiftType giftState__;
    [default_translation_key("res_daily_aleradypicked")]
    public TranslatedString alerady_picked;
    [default_translation_key("res_daily_comebacktomorrow")]
    public TranslatedString come_back_tomorrow;
    [default_translation_key("res_daily_comebackinndays")]
    public TranslatedString come_back_in_n_days;

    public void init()
    {
        giftState__ = giftState;

        // The card stays active only when picked is true.
        gameObject.SetActive(picked);

        Update_State();

        // Column and row of the card, counted from the top left.
        float x = pickIndice % dg.nCols;
        float y = pickIndice / dg.nCols;

        RectTransform rt = GetComponent<RectTransform>();
        // Rows are flipped because anchors count from the bottom. Cell (1, 1) of a 4 by 2 grid
        // spans anchors (0.25, 0) to (0.5, 0.5).
        rt.anchorMin = new Vector2(x / dg.nCols, 1 - (y + 1) / dg.nRows);   // left - bottom
        rt.anchorMax = new Vector2((x + 1) / dg.nCols, 1 - y / dg.nRows); // right - top
        rt.anchoredPosition = Vector2.zero;
        // The negative size shrinks the card 10 units inside its cell on each side.
        rt.sizeDelta = new Vector2(-20, -20);

        // onClick is cleared first, so a repeated init leaves a single claim handler.
        btn.onClick.RemoveAllListeners();
        btn.onClick.AddListener(dg.Click_ClaimGift);
        btn.OnClickDisabled.AddListener(NotNow);
        btn.ui = MainMenu.I.ui;
    }

    void NotNow()
    {
        switch (giftState)
        {
            case GiftItem.GiftType.Lock:
                // Days until this card opens. With last pick 3 on day 10 and today being day 10,
                // card 4 gives 1 (tomorrow) and card 6 gives 3.
                int nDays = pickIndice - Data.I.pref_last_pick.val + Data.I.pref_last_day.val - dg.Today;
                if (nDays == 1)
                {
                    MainMenu.I.helpButton.ClickHelp(come_back_tomorrow.str, null);
                }
                else
                {
                    // The %1$d in the translated text is replaced by the day count.
                    MainMenu.I.helpButton.ClickHelp(come_back_in_n_days.str.Replace("%1$d", nDays.ToString()));
                }
                break;

            case GiftItem.GiftType.Done:
            case GiftItem.GiftType.Yesterday:
                MainMenu.I.helpButton.ClickHelp(alerady_picked.str);
                break;
        }
    }

    void OnEnable()
    {
        // Subscribed while enabled so a new pick or day refreshes the card; OnDisable removes both
        // handlers.
        Data.I.pref_last_pick.onchange += changed;
        Data.I.pref_last_day.onchange += changed;

        Update_State();
    }

    void OnDisable()
    {
        // Data.I is checked because it may already be gone when this card is disabled.
        if (Data.I != null)
        {
            Data.I.pref_last_pick.onchange -= changed;
            Data.I.pref_last_day.onchange -= changed;
        }
    }

    /// <summary>
    /// Last reward preview built by Update_State, kept so it can be destroyed before the next one
    /// is built.
    /// </summary>
    GameObject exShopItem = null;

    public void changed(int i)
    {
        Update_State();
    }

    public void Update_State()
    {
        // Only the Current card accepts clicks; a disabled click goes to NotNow through the
        // OnClickDisabled listener added in init.
        btn.interactable = (giftState == GiftType.Current);

        switch (giftState)
        {
            case GiftType.Lock:
                validate.SetActive(false);
                validateIcn.SetActive(false);
                current.SetActive(false);
                locked.SetActive(true);
                cardBG.SetActive(true);
                break;
            case GiftType.Current:
                validate.SetActive(false);
                validateIcn.SetActive(false);
                current.SetActive(true);
                locked.SetActive(false);
                cardBG.SetActive(false);
                break;
            case GiftType.Done:
            case GiftType.Yesterday:
                validate.SetActive(true);
                validateIcn.SetActive(true);
                current.SetActive(false);
                locked.SetActive(false);
                cardBG.SetActive(false);
                break;
        }

        // Weapons, avatars and ships get a full shop item preview; the other types show an icon or
        // XP label with a +amount text.
        switch (itemConfig.itemType)
        {
            case RouletteShop.ItemType.ActivWeapon:
            case RouletteShop.ItemType.PassivWeapon:
            case RouletteShop.ItemType.Avatar:
            case RouletteShop.ItemType.Ship:
                {
                    weaponParent.gameObject.SetActive(true);
                    giftIcn.gameObject.SetActive(false);
                    txt_xp.gameObject.SetActive(false);
                    txt_amount.gameObject.SetActive(false);

                    // Removes the preview from a previous call so only one stays under
                    // weaponParent.
                    if (exShopItem) Destroy(exShopItem);

                    GameObject g = Instantiate(prefab_shopItem, Vector3.zero, Quaternion.identity) as GameObject;

                    exShopItem = g;

                    g.transform.SetParent(weaponParent);
                    g.transform.localScale = Vector3.one;
                    g.transform.localPosition = Vector3.zero;
                    ShopItem si = g.GetComponent<ShopItem>();
                    si.BG_roulette.enabled = false;
                    // Layout components are removed so the preview keeps the anchors and offsets
                    // set here rather than sizing itself.
                    Destroy(si.GetComponent<AspectRatioFitter>());
                    Destroy(si.GetComponent<LayoutElement>());
                    Destroy(si.GetComponent<UpdateLayoutElement_WithAspectRatioFitter>());
                    si.BG_roulette.rectTransform.anchorMin = new Vector2(0, 0);
                    si.BG_roulette.rectTransform.anchorMax = new Vector2(1, 1);
                    si.BG_roulette.enabled = false;
                    si.BG_roulette.rectTransform.offsetMin = si.BG_roulette.rectTransform.offsetMax = Vector2.zero;
                    si.card_BG.rectTransform.offsetMin = si.card_BG.rectTransform.offsetMax = Vector2.zero;
                    // Fills the preview from the gift's item config.
                    si.UpdateState(itemConfig, false, -1, -1);
                }
                break;
            case RouletteShop.ItemType.Crystals:
                weaponParent.gameObject.SetActive(false);
                giftIcn.gameObject.SetActive(true);
                txt_xp.gameObject.SetActive(false);
                txt_amount.gameObject.SetActive(true);
                giftIcn.sprite = Data.I.Lib.GetCrystal(itemConfig.itemID, false);
                txt_amount.text = ("+" + (itemConfig.itemAmount));
                break;
            case RouletteShop.ItemType.Coins:
                weaponParent.gameObject.SetActive(false);
                giftIcn.gameObject.SetActive(true);
                txt_xp.gameObject.SetActive(false);
                txt_amount.gameObject.SetActive(true);
                giftIcn.sprite = Data.I.Lib.GetCoin(itemConfig.itemID);
                txt_amount.text = ("+" + (itemConfig.itemAmount));
                break;
            case RouletteShop.ItemType.Consommable:
            case RouletteShop.ItemType.RandomConso:
                weaponParent.gameObject.SetActive(false);
                giftIcn.gameObject.SetActive(true);
                txt_xp.gameObject.SetActive(false);
                txt_amount.gameObject.SetActive(true);
                giftIcn.sprite = Data.I.Lib.GetConsommable(itemConfig.itemID);
                txt_amount.text = ("+" + (itemConfig.itemAmount));
                break;
            case RouletteShop.ItemType.Exp:
                weaponParent.gameObject.SetActive(false);
                giftIcn.gameObject.SetActive(false);
                txt_amount.gameObject.SetActive(true);
                txt_xp.gameObject.SetActive(true);
                // Experience has no icon; txt_xp is shown along with the amount instead.
                txt_amount.text = ("+" + (itemConfig.itemAmount));
                break;
			case RouletteShop.ItemType.Token:
				weaponParent.gameObject.SetActive(false);
				giftIcn.gameObject.SetActive(true);
				txt_amount.gameObject.SetActive(true);
				giftIcn.sprite = Data.I.Lib.GetToken();
				txt_xp.gameObject.SetActive(false);
				txt_amount.text = ("+" + (itemConfig.itemAmount));
				break;

        }
    }
}
