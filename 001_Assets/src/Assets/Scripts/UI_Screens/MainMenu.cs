/*
 * Drives the main menu: it opens its screens with a tracking event and shows the five cards of the
 * current config, whose ids live in per-config saved arrays read and written through GetSlot and
 * SetSlot. Opening the selector moves a slot's card holder under targetCardPos and fills a grid
 * with one card per item of that slot's kind. Clicking an owned grid card writes its id into the
 * slot, and closing returns the holder to its recorded parent and position. Configs are locked by
 * player level, and Start checks that lock before refreshing every card.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The main menu: its screens (daily gifts, quests, weapon config, card shop, in-app shop),
/// the cards of the current config, the selector that equips a card in a slot, and the configs unlocked by the player level.
/// </summary>
public class MainMenu : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy only while it still points at this menu.
    /// </summary>
    public static MainMenu I { get; private set; }

    public Canvas canvas;
    public UI ui;
    public HelpButton helpButton;
    public CheckAds checkAds;
    public PopupReward giftsParam;

    [Header("Screens")]
    public GameObject pan_dailyGifts;
    public GameObject pan_quests;
    public GameObject pan_config;
    public GameObject pan_buyCards;
    public GameObject pan_trueShop;
    public GameObject pan_mainUI;
    public GameObject pan_shipSelector;

    [Header("Config")]
    [Tooltip("The holders of the cards of the config: 3 main weapons, the active weapon, the passive weapon.")]
    public List<Transform> weapons = new List<Transform>();
    /// <summary>
    /// Parents the cards return to when the selector closes; Awake rebuilds it from the cards'
    /// current parents when it is missing or its length differs from weapons.
    /// </summary>
    public Transform[] weaponsOrigins;
    [HideInInspector]
    public Vector3[] originCardLocalPos;
    public Transform dragParent;
    [HideInInspector]
    public SelectCard currentCardDrag;

    [Header("Ship selector")]
    public Transform targetCardPos;
    [HideInInspector]
    public Transform currentCardSelected;
    [HideInInspector]
    public Transform originCardPos;
    public SwitchShip switchShip;
    public Transform gridSelector;
    public SelectCard prefab_gridCard;

    [Header("Configs")]
    public AdvancedButton[] btn_configs;
    public GameObject[] configsLocker;
    public GameObject[] configsSelected;
    /// <summary>
    /// Indexed by config; a config past the end of this array is never locked.
    /// </summary>
    [Tooltip("Player level from which each config can be chosen.")]
    public int[] configsLevelRequired = { 1, 5, 10 };

    /// <summary>
    /// Selector cards are reused between openings; gridType is the kind they were built for.
    /// </summary>
    readonly List<SelectCard> gridCards = new List<SelectCard>();
    Data.WeaponType gridType;

    void Awake()
    {
        I = this;
        // Positions are captured here, before any card is moved, so PutBackSelectedCard can
        // restore them by slot index.
        originCardLocalPos = new Vector3[weapons.Count];
        for (int i = 0; i < weapons.Count; i++)
            originCardLocalPos[i] = weapons[i].localPosition;
        if (weaponsOrigins == null || weaponsOrigins.Length != weapons.Count)
        {
            weaponsOrigins = new Transform[weapons.Count];
            for (int i = 0; i < weapons.Count; i++)
                weaponsOrigins[i] = weapons[i].parent;
        }
    }

    void OnDestroy()
    {
        if (I == this)
            I = null;
    }

    void Start()
    {
        if (checkAds != null)
            checkAds.CheckPub();
        if (pan_shipSelector != null)
            pan_shipSelector.SetActive(false);
        // Check_ConfigLocked may switch to config 0 first, so the refresh below reads the config
        // actually in use.
        Check_ConfigLocked();
        UpdateAllCardsGauges();
    }

    #region Screens
    void Open(GameObject pan, string track)
    {
        // Only activates the screen; other screens are left as they are.
        if (pan != null && !pan.activeSelf)
            pan.SetActive(true);
        if (PluginScript.Instance)
            PluginScript.Instance.track("MainMenu/" + track);
    }

    public void Go_DailyGift()
    {
        Open(pan_dailyGifts, "DailyGifts");
    }

    public void Go_Quests()
    {
        Open(pan_quests, "Quests");
    }

    public void Go_Config()
    {
        Open(pan_config, "Config");
        UpdateAllCardsGauges();
    }

    public void Go_Shop()
    {
        Open(pan_buyCards, "Shop");
    }

    public void Go_TrueShop()
    {
        Open(pan_trueShop, "TrueShop");
    }
    #endregion

    #region Cards of the config
    static Data.WeaponType SlotType(int slot)
    {
        // Slots 0 to 2 are main weapons, 3 is the active one and every higher slot is passive, so
        // slot 4 gives Passif.
        return slot < 3 ? Data.WeaponType.Ship : slot == 3 ? Data.WeaponType.Actif : Data.WeaponType.Passif;
    }

    static int GetSlot(int slot)
    {
        // Each slot has its own saved array indexed by the current config; any slot above 3 reads
        // the passive array, matching SlotType.
        int cfg = Data.I.pref_currentConfig.val;
        switch (slot)
        {
            case 0: return Data.I.pref_configMain1[cfg];
            case 1: return Data.I.pref_configMain2[cfg];
            case 2: return Data.I.pref_configMain3[cfg];
            case 3: return Data.I.pref_configActif[cfg];
            default: return Data.I.pref_configPassif[cfg];
        }
    }

    static void SetSlot(int slot, int id)
    {
        int cfg = Data.I.pref_currentConfig.val;
        switch (slot)
        {
            case 0: Data.I.pref_configMain1[cfg] = id; break;
            case 1: Data.I.pref_configMain2[cfg] = id; break;
            case 2: Data.I.pref_configMain3[cfg] = id; break;
            case 3: Data.I.pref_configActif[cfg] = id; break;
            default: Data.I.pref_configPassif[cfg] = id; break;
        }
    }

    /// <summary>Refreshes the cards of the config and of the selector (levels, gauges, used marks).</summary>
    public void UpdateAllCardsGauges()
    {
        for (int slot = 0; slot < weapons.Count; slot++)
        {
            var card = weapons[slot].GetComponentInChildren<SelectCard>(true);
            if (card == null)
                continue;
            // A negative id means an empty slot, whose card is hidden and not updated.
            int id = GetSlot(slot);
            card.isPrevisu = true;
            card.gameObject.SetActive(id >= 0);
            if (id >= 0)
                card.UpdateState(SlotType(slot), id);
        }
        // Grid cards keep their own kind and id, so they refresh with the stored values without a
        // rebuild.
        for (int i = 0; i < gridCards.Count; i++)
            gridCards[i].UpdateState(gridCards[i].weaponType, gridCards[i].itemID);
        UpdateGridButtons();
    }
    #endregion

    #region Ship selector
    /// <summary>Opens the selector on the slot that holds this card holder.</summary>
    public void Go_ShipSelector(Transform holder)
    {
        int slot = weapons.IndexOf(holder);
        if (slot < 0)
            return;
        // Returning any card already out keeps a single holder under targetCardPos at a time.
        PutBackSelectedCard();
        if (pan_shipSelector != null)
            pan_shipSelector.SetActive(true);
        if (switchShip != null && switchShip.swm != null)
            switchShip.swm.SetPositionID(slot);

        currentCardSelected = holder;
        originCardPos = weaponsOrigins[slot];
        // The holder itself is moved under targetCardPos, centred and at unit scale;
        // weaponsOrigins keeps where it must go back.
        holder.SetParent(targetCardPos);
        holder.localPosition = Vector3.zero;
        holder.localScale = Vector3.one;
        FitHeight(holder);
        // Rebuilding on each opening recreates the grid for this slot's kind.
        Update_GridSelectorGrid(true);
        if (PluginScript.Instance)
            PluginScript.Instance.track("MainMenu/ShipSelector/" + SlotType(slot));
    }

    /// <summary>Puts the selected card back in the config and closes the selector.</summary>
    public void Close_ShipSelector()
    {
        PutBackSelectedCard();
        if (pan_shipSelector != null)
            pan_shipSelector.SetActive(false);
        UpdateAllCardsGauges();
    }

    void PutBackSelectedCard()
    {
        if (currentCardSelected == null)
            return;
        // The slot is looked up before the reference is cleared, to index the position saved in
        // Awake.
        int slot = weapons.IndexOf(currentCardSelected);
        currentCardSelected.SetParent(originCardPos);
        currentCardSelected.localPosition = originCardLocalPos[slot];
        currentCardSelected.localScale = Vector3.one;
        FitHeight(currentCardSelected);
        currentCardSelected = null;
    }

    /// <summary>
    /// Sets the bottom and top offsets to zero so the rect's edges sit on its anchors, leaving left
    /// and right untouched; objects without a RectTransform are skipped.
    /// </summary>
    static void FitHeight(Transform t)
    {
        var rt = t.GetComponent<RectTransform>();
        if (rt == null)
            return;
        rt.offsetMin = new Vector2(rt.offsetMin.x, 0);
        rt.offsetMax = new Vector2(rt.offsetMax.x, 0);
    }

    /// <summary>Shows in the selector the cards of the kind of the selected slot; rebuild recreates them.</summary>
    public void Update_GridSelectorGrid(bool rebuild)
    {
        int slot = weapons.IndexOf(currentCardSelected);
        if (slot < 0 || gridSelector == null || prefab_gridCard == null)
            return;
        var type = SlotType(slot);
        int count = type == Data.WeaponType.Ship ? Data.nbShips : type == Data.WeaponType.Actif ? Data.nbActifs : Data.nbPassifs;
        // Cards are recreated when asked, when the kind changed, or when their count no longer
        // matches the item count.
        if (rebuild || type != gridType || gridCards.Count != count)
        {
            foreach (var c in gridCards)
                if (c)
                    Destroy(c.gameObject);
            gridCards.Clear();
            for (int i = 0; i < count; i++)
            {
                var card = Instantiate(prefab_gridCard, gridSelector);
                card.transform.localScale = Vector3.one;
                card.transform.localPosition = Vector3.zero;
                card.gameObject.SetActive(true);
                card.isPrevisu = false;
                card.isStaticPrevisu = true;
                card.isSimpleCard = false;
                card.forceMyWidth = true;
                if (card.advBtn != null)
                {
                    var clicked = card;
                    card.advBtn.ui = ui;
                    // Clicks go to Click_GridCard, and disabled-click events go to
                    // Click_LockedCard, each with this card.
                    card.advBtn.OnClick.AddListener(() => Click_GridCard(clicked));
                    card.advBtn.OnClickDisabled.AddListener(() => Click_LockedCard(clicked));
                }
                gridCards.Add(card);
            }
            gridType = type;
        }
        // A grid card's position is its item id: card i shows item i of the kind.
        for (int i = 0; i < gridCards.Count; i++)
            gridCards[i].UpdateState(type, i);
        UpdateGridButtons();
    }

    void UpdateGridButtons()
    {
        // Owned cards are interactable; the rest are not.
        for (int i = 0; i < gridCards.Count; i++)
            if (gridCards[i].advBtn != null)
                gridCards[i].advBtn.interactable = gridCards[i].owned;
    }

    /// <summary>Equips the card in the selected slot; a main weapon already in another slot swaps with it.</summary>
    public void Click_GridCard(SelectCard card)
    {
        int slot = weapons.IndexOf(currentCardSelected);
        if (slot < 0 || !card.owned)
            return;
        int old = GetSlot(slot);
        if (old == card.itemID)
            return;
        // Main weapons stay unique within a config: with slots {2,5,7}, choosing 5 for slot 0
        // moves 2 into slot 1, giving {5,2,7}. Active and passive slots are simply overwritten.
        if (slot < 3)
        {
            for (int other = 0; other < 3; other++)
                if (other != slot && GetSlot(other) == card.itemID)
                    SetSlot(other, old);
        }
        SetSlot(slot, card.itemID);
        if (PluginScript.Instance)
            PluginScript.Instance.track("MainMenu/Equip/" + card.weaponType + "/" + card.itemID);
        // Refreshing after the write makes the config cards and the grid show the new equipment.
        UpdateAllCardsGauges();
    }

    void Click_LockedCard(SelectCard card)
    {
        // The locked text gets the card's name in place of its %1s marker.
        helpButton.ClickHelp(TextManager.translate["res_locked"].Replace("%1s", Data.GetCardName(card.weaponType, card.itemID)));
    }
    #endregion

    #region Configs
    bool ConfigLocked(int config)
    {
        // With the default levels, a player at level 7 has config 1 (needs 5) open and config 2
        // (needs 10) locked.
        int level = Data.GetPlayerLevel(Data.I.pref_playerExp.val);
        return config < configsLevelRequired.Length && level < configsLevelRequired[config];
    }

    /// <summary>Locks the configs the player level does not reach yet; leaves a locked current config for the first one.</summary>
    public void Check_ConfigLocked()
    {
        for (int i = 0; i < configsLevelRequired.Length; i++)
        {
            bool locked = ConfigLocked(i);
            if (configsLocker != null && i < configsLocker.Length && configsLocker[i] != null)
                configsLocker[i].SetActive(locked);
            if (btn_configs != null && i < btn_configs.Length && btn_configs[i] != null)
                btn_configs[i].interactable = !locked;
        }
        // Select_Config also redraws the selected marks, so both branches end with them up to
        // date.
        if (ConfigLocked(Data.I.pref_currentConfig.val))
            Select_Config(0);
        else
            ShowSelectedConfig();
    }

    /// <summary>Makes config the current one, if the player level unlocked it.</summary>
    public void Select_Config(int config)
    {
        if (ConfigLocked(config))
        {
            // The level text, with the required level in its %1s, is itself inserted into the
            // locked text; configs past configsLevelRequired never reach this line.
            helpButton.ClickHelp(TextManager.translate["res_locked"].Replace("%1s", TextManager.translate["res_level"].Replace("%1s", configsLevelRequired[config].ToString())));
            return;
        }
        // Cards are refreshed only when the config changes; the selected marks are always redrawn.
        if (Data.I.pref_currentConfig.val != config)
        {
            Data.I.pref_currentConfig.val = config;
            UpdateAllCardsGauges();
        }
        ShowSelectedConfig();
    }

    void ShowSelectedConfig()
    {
        if (configsSelected == null)
            return;
        // Only the mark whose index equals the current config is shown.
        for (int i = 0; i < configsSelected.Length; i++)
            if (configsSelected[i] != null)
                configsSelected[i].SetActive(i == Data.I.pref_currentConfig.val);
    }
    #endregion
}
