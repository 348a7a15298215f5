/*
 * Drives the menu top bar: the avatar picker, the coin and crystal purchase popups, the player
 * level gauge and the in-app price labels. Enabling subscribes to experience and crystal changes
 * and to in-app price callbacks; disabling or destroying removes those subscriptions. Opening a
 * popup raises its canvas above the rest and disables its top button, and EndAnimPopup restores
 * both. The coin popup keeps nbCoinsToBuy and crystalsToPay in step through Update_Values,
 * whichever control changed the amount.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine.Advertisements;

public class TopUI : MonoBehaviour
{

    private static TopUI _i = null;
    /// <summary>
    /// Looks the instance up in the scene on first access and caches it, since nothing here assigns
    /// _i in Awake.
    /// </summary>
    public static TopUI I
    {
        get
        {
            if (_i == null)
                _i = FindObjectOfType<TopUI>();
            return _i;
        }
    }

    /**************************** Avatar selector ****************************/
    [Header("Avatar Selector")]
    public GameObject prefab_avatar;
    public Canvas cv_avatar;

    public AdvancedButton btn_avatar;
    public Image currentAvatar;

    public int currentProposition;
    public List<SelectAvatar> btn_avatars;

    public GameObject popup_avatarSelector;
    public RectTransform rect_avatarSelector;
    public RectTransform rect_maskContentAvatars;

    public Transform gridSelector;
    public Transform crossSelection;

    /// <summary>
    /// Sorting order given to a popup's canvas while it is open, so the popup draws over the other
    /// UI.
    /// </summary>
    public int sortingOrder = 2;

	/// <summary>
	/// Coin purchases move in coinsIncrement steps between minCoinsToBuy and maxCoinsToBuy, which
	/// allows 100 steps at most. videoAddCoins is the fixed reward for a finished video.
	/// </summary>
	int videoAddCoins = 10000;
	int maxCoinsToBuy = 120000;
	int minCoinsToBuy = 1200;
	int coinsIncrement = 1200;

	/// <summary>
	/// Base column count of the avatar grid; the first Init adds columns when the screen has spare
	/// width.
	/// </summary>
	private int _maxAvatarsPerLine = 3;
    
    /**************************** Shop ****************************/
    [Header("Shop")]

    /** Coins **/
    public GameObject popup_buyCoins;
    public Canvas cv_coins;

    public AdvancedButton btn_coins;

    public Text txt_buyCoins, txt_buyCoinsWithVideo;

    /** Crystals **/
    public GameObject popup_buyCrystals;
    public Canvas cv_crystals;

    public AdvancedButton btn_crystals;
    public Text txt_buyCrystals;
    
    public GameObject btn_buyCoinsWithVideo;

    public AdvancedButton btn_buyCoinsWithCrystals;
    public Text[] txt_inApp_nbCrystals, txt_inAppPrices;

    int nbCoinsToBuy;
    int crystalsToPay;

    /// <summary>
    /// Makes one coin step cost one crystal: 1200 × 0.00083334 = 1.000008, which floors to 1.
    /// </summary>
    float coef_cointToCrystals = 0.00083334f; // Crystals proportionnaly equivalent to Coins
    public Text txt_nbCoins, txt_nbCrystals, txt_nbCoinsToBuy;
    
    /**************************** Player XP ****************************/
    [Header("Player XP")]
    public Slider xpGauge;
    public Text txt_playerLevel;

    /**************************** Others ****************************/
    [Header("Others")]

    public UI ui;
    public PopupReward giftsParam;
    public GameObject pan_popupGift;
    public HelpButton helpButton;

    public GameObject pastilleAvatar;

    Transform currentAvatarSelected;

    public bool isPreLevelTopUI;

	void Awake()
	{
        Init( true );
	}

    void CrystalValueChanged( int value ) {
        // The buy button is pressable only while the balance covers crystalsToPay. A press while
        // it is disabled goes to NotEnoughCrystals instead.
        btn_buyCoinsWithCrystals.interactable = (value >= crystalsToPay);
    }

    public void NotEnoughCrystals() {
        helpButton.ClickHelp( TextManager.translate[ "res_not_enough" ].Replace( "%1s", TextManager.translate[ "res_crystals" ].ToLower() ), null );
    }

    void Init_InApp()
    {
        // On Amazon builds the crystal amounts and price labels are left as they are.
        if (AndroidPlugin.Core.IsAmazon())
            return;

        for (int i = 0; i < txt_inApp_nbCrystals.Length; i++)
            txt_inApp_nbCrystals[i].text = InAppManager.crystalsAmount[i].ToString();

        // txt_inAppPrices must be ordered like listInApp, because the fallback label is written at
        // the same index i. A consumable with a known price is formatted through the same path as
        // a live price callback.
        for (int i = 0; i < PluginScript.Instance.listInApp.Count; i++)
        {
            if (PluginScript.Instance.listInApp[i].consumable)
                if (!string.IsNullOrEmpty(PluginScript.Instance.listInApp[i].price))
                    InAppPrice_CallBack( PluginScript.Instance.listInApp[i].identifier, PluginScript.Instance.listInApp[i].price, PluginScript.Instance.listInApp[i].consoleTitle );
                else
                    txt_inAppPrices[i].text = TextManager.translate["res_pay"].Replace("%1s", string.Empty);
        }
    }

    /// <summary>
    /// The gauge is refreshed right away, so it is correct before the next experience change
    /// arrives.
    /// </summary>
    void AddOnChange() {
        Data.I.pref_playerExp.onchange += Update_XpGauge;
        Update_XpGauge( Data.I.pref_playerExp.val );
        Data.I.pref_crystals.onchange += CrystalValueChanged;
        btn_buyCoinsWithCrystals.OnClickDisabled.AddListener( NotEnoughCrystals );
        if ( AndroidPlugin.Core.IsAmazon() ) {
            return;
        }

        PluginScript.Instance.InAppPrice += InAppPrice_CallBack;
    }

    void RemoveOnChange() {
        // Data.I may already be gone during teardown, so that unsubscribe is skipped then.
        if ( Data.I ) {
            Data.I.pref_playerExp.onchange -= Update_XpGauge;
            Data.I.pref_crystals.onchange -= CrystalValueChanged;
        }

        if ( AndroidPlugin.Core.IsAmazon() ) {
            return;
        }
        if ( PluginScript.Instance ) {
            PluginScript.Instance.InAppPrice -= InAppPrice_CallBack;
        }
    }

    void OnEnable() {
        AddOnChange();
        Init_InApp();
    }

    void OnDisable() {
        RemoveOnChange();
    }

	void OnDestroy()
    {
        // Unsubscribing again after OnDisable does nothing, because removing a handler that is not
        // attached is a no-op.
        RemoveOnChange();
	}

    void Update_XpGauge(int value)
    {
        txt_playerLevel.text = TextManager.translate["res_level"].Replace("%1s", Data.GetPlayerLevel(value).ToString());
        // Shows the progress within the current level as a fraction of XpPerPlayerLevel.
        xpGauge.value = (float)Data.GetCurrentXp(value) / (float)Data.XpPerPlayerLevel;
		if (MainMenu.I)
		{
			MainMenu.I.Check_ConfigLocked();
		}
	}

    /// <summary>
    /// With first set, this builds the avatar grid once; later calls only refresh the button
    /// states. Both paths then resize the grid height to fit the avatar count.
    /// </summary>
    void Init(bool first = false)
    {
		if ( first )
		{
			txt_buyCoinsWithVideo.text = "+" + videoAddCoins;
		}

        // The pre-level bar has no avatar selector, so none of the avatar fields are touched.
        if ( isPreLevelTopUI )
        {
            return;
        }

        var layoutGroup = gridSelector.GetComponent< GridLayoutGroup >();

        if (first)
        {
            // Manage the number of avatars displayed in one line
            if (rect_avatarSelector != null && rect_maskContentAvatars != null)
            {
                var rect_root = transform.root.GetComponent<RectTransform>();
                // offsetX is the selector's left edge: anchored x minus pivot times width.
                var offsetX = rect_avatarSelector.anchoredPosition.x - rect_avatarSelector.pivot.x * rect_avatarSelector.sizeDelta.x;

                var freeSlotX = rect_root.rect.size.x - (rect_avatarSelector.rect.size.x + offsetX);
                // Example: root 1080, selector 600, offsetX 100 leaves 380 free; with cell 100 and
                // spacing 20 that adds floor(380/120) = 3 columns and 360 width.
                if (freeSlotX >= (layoutGroup.cellSize.x + layoutGroup.spacing.x))
                {
                    var extendedLevelSlots = Mathf.FloorToInt( freeSlotX / (layoutGroup.cellSize.x + layoutGroup.spacing.x) );
                    _maxAvatarsPerLine += extendedLevelSlots;
                    rect_avatarSelector.sizeDelta += new Vector2 (extendedLevelSlots * (layoutGroup.cellSize.x + layoutGroup.spacing.x), 0);
                    rect_maskContentAvatars.sizeDelta += new Vector2 (extendedLevelSlots * (layoutGroup.cellSize.x + layoutGroup.spacing.x), 0);
                    // Recomputes the anchored x from the new width so the left edge stays at
                    // offsetX.
                    rect_avatarSelector.anchoredPosition = new Vector2 (rect_avatarSelector.pivot.x * rect_avatarSelector.sizeDelta.x + offsetX, rect_avatarSelector.anchoredPosition.y);
                }
            }

            currentAvatar.sprite = Data.I.Lib.GetAvatar(Data.I.pref_currentAvatar.val);

            // Creates one button per avatar in the library, using its index as the item ID, and
            // keeps each button in btn_avatars for later refreshes and sorting.
            for (int i = 0; i < Data.I.Lib.l_avatars.Length; i++)
            {
                GameObject go = Instantiate(prefab_avatar, Vector3.zero, Quaternion.identity) as GameObject;
                SelectAvatar script = go.GetComponent<SelectAvatar>();

                go.transform.SetParent(gridSelector);
                go.transform.localScale = Vector3.one;

                script.config.itemType      = RouletteShop.ItemType.Avatar;
                script.config.itemID        = i;
                script.config.itemRarity    = Data.GetAvatarRarity( i );
                script.config.itemAmount    = 1;

                script.advBtn.ui            = ui;

                script.UpdateState();

                btn_avatars.Add(script);
            }
        }
        else
        {
            for (int i = 0; i < btn_avatars.Count; i++)
                btn_avatars[i].UpdateState();
        }

        var rect_grid = gridSelector.GetComponent<RectTransform>();
        // Example: 14 avatars at 6 per line gives ceil(14/6) = 3 lines, so the height is 3 cells
        // plus 2 spacings plus the top and bottom padding.
        int currentLine = Mathf.CeilToInt((float)Data.nbAvatars / (float)_maxAvatarsPerLine);
        rect_grid.sizeDelta = new Vector2(rect_grid.sizeDelta.x, layoutGroup.cellSize.y * currentLine + layoutGroup.spacing.y * (currentLine - 1) + (layoutGroup.padding.top + layoutGroup.padding.bottom));
    }

    public void Select()
    {
        // Saves currentProposition as the chosen avatar; SelectAvatar buttons are expected to set
        // it first.
        Data.I.pref_currentAvatar.val = currentProposition;

        currentAvatar.sprite = Data.I.Lib.GetAvatar( currentProposition );

        popup_avatarSelector.SetActive(false);
    }

    public void ReposCrossSelect(Transform targetAvatar)
    {
        // The cast to Vector2 sets z to 0.
        crossSelection.localPosition = (Vector2)targetAvatar.localPosition;
    }

    public void ClickAvatar()
    {
        // Refreshes the avatar states before sorting, so avatars the player has just gained are
        // sorted among the owned ones.
        Init();
        SortAvatarList();

        popup_avatarSelector.SetActive(true);
        cv_avatar.overrideSorting = true;
        cv_avatar.sortingOrder = sortingOrder;
        // Stays disabled until EndAnimPopup(0) runs.
        btn_avatar.interactable = false;

        if(currentAvatarSelected != null)
            StartCoroutine(WaitFrame_ReposCross());

		if ( pastilleAvatar != null ) {
			pastilleAvatar.SetActive(false);
		}
    }

    void SortAvatarList()
    {
        // Puts owned avatars (count above zero) first, each group ordered by ID.
        btn_avatars = btn_avatars.OrderByDescending(p => Data.I.pref_avatars[p.config.itemID] > 0)
                                 .ThenBy(p => p.config.itemID).ToList();

        for (int i = btn_avatars.Count - 1; i >= 0; i--)
        {
            // Runs from last to first, placing each button at sibling index i + 1, so the grid's
            // layout order follows the sorted list. It also records which transform shows the
            // current avatar.
            btn_avatars[i].transform.SetSiblingIndex(i + 1);

            if (btn_avatars[i].config.itemID == Data.I.pref_currentAvatar.val)
                currentAvatarSelected = btn_avatars[i].transform;
        }
    }

    IEnumerator WaitFrame_ReposCross()
    {
        // The delay lets the grid layout reposition the re-sorted buttons before the cross reads
        // the target's position.
        yield return new WaitForSeconds(0.1f);
        ReposCrossSelect(currentAvatarSelected);
    }

    public void HidePopup()
    {
        popup_avatarSelector.SetActive( false );
    }

    public Slider coinSlider;

    public void Popup_BuyCoins(bool show)
    {
        if (show)
        {
            txt_buyCoins.text = TextManager.translate["res_buyByKind"].Replace( "%1s", TextManager.translate["res_coins"] );

            // Each opening starts from the minimum of 1200 coins, which costs 1 crystal.
            nbCoinsToBuy = minCoinsToBuy;

            // The video option is shown only if an ad is ready at opening time.
            btn_buyCoinsWithVideo.SetActive(VideoReward.Instance.IsReady() );

            Update_Values();

            coinSlider.value = crystalsToPay;
            // The slider counts 1200-coin steps, each costing 1 crystal, capped by the player's
            // crystals and by 120000 / 1200 = 100.
            coinSlider.maxValue = Mathf.Min( Data.I.pref_crystals.val, maxCoinsToBuy / coinsIncrement );

            cv_coins.overrideSorting = true;
            cv_coins.sortingOrder = sortingOrder;
            btn_coins.interactable = false;
        }

        popup_buyCoins.SetActive(show);
    }

    public void Popup_BuyCrystals(bool show)
    {
        if (show)
        {
            txt_buyCrystals.text = TextManager.translate["res_buyByKind"].Replace( "%1s", TextManager.translate["res_crystals"] );
            cv_crystals.overrideSorting = true;
            cv_crystals.sortingOrder = sortingOrder;
            btn_crystals.interactable = false;
        }

        popup_buyCrystals.SetActive(show);
    }

    /// <summary>
    /// The type selects the popup: 0 avatar, 1 coins, 2 crystals. Each one drops its raised sorting
    /// and re-enables its top button.
    /// </summary>
    public void EndAnimPopup(int type)
    {
        if (type == 0)
        {
            cv_avatar.overrideSorting = false;
            btn_avatar.interactable = true;
        }
        else if (type == 1)
        {
            cv_coins.overrideSorting = false;
            btn_coins.interactable = true;
        }
        else if (type == 2)
        {
            cv_crystals.overrideSorting = false;
            btn_crystals.interactable = true;
        }
    }
    
    public void ChangeCoinsAmount(bool increment)
    {
        if (increment)
        {
            // Example: 119000 plus 1200 would exceed 120000 and is clamped to it; stepping down
            // from 1200 stays at 1200.
            nbCoinsToBuy += coinsIncrement;
            if (nbCoinsToBuy > maxCoinsToBuy)
                nbCoinsToBuy = maxCoinsToBuy;
        }
        else
        {
            nbCoinsToBuy -= coinsIncrement;
            if (nbCoinsToBuy < minCoinsToBuy)
                nbCoinsToBuy = minCoinsToBuy;
        }

        Update_Values();
        // Moves the slider to the new crystal cost, which equals the step count.
        coinSlider.value = crystalsToPay;
    }

    public void CoinSlider() {
        // The slider value is taken as at least one step. A value of 3.7 floors to 3 and gives
        // 3600 coins.
        float rangeZeroToOne = Mathf.Max( 1, coinSlider.value );
        nbCoinsToBuy = Mathf.FloorToInt( rangeZeroToOne ) * coinsIncrement;
        Update_Values();
    }

    void Update_Values()
    {
        // Recomputes the cost, updates the labels, and rechecks the buy button against the current
        // balance.
        crystalsToPay = Convert_CoinsToCrystals(nbCoinsToBuy);
        txt_nbCoins.text = nbCoinsToBuy.ToString();
        txt_nbCrystals.text = crystalsToPay.ToString();
        txt_nbCoinsToBuy.text = TextManager.translate["res_buy"].Replace("%1s", nbCoinsToBuy.ToString());
        CrystalValueChanged( Data.I.pref_crystals.val );
	}

    public void BuyCoinsWithVideo() {
		// If no ad is ready, a message is shown and the button is hidden until the popup opens
		// again.
		if ( VideoReward.Instance.IsReady() )
		{
            PluginScript.Instance.track( "BuyCoins/Video" );
            VideoReward.Instance.Show(CallBack_VideoBuyCoins);
        } else {
            helpButton.ClickHelp( TextManager.translate[ "res_UnityAds_novideoavaible" ], null );
            btn_buyCoinsWithVideo.SetActive( false );
        }

	}

    public void CallBack_VideoBuyCoins(ShowResult Result) {
        switch (Result)
        {
            case ShowResult.Failed:
                helpButton.ClickHelp( TextManager.translate[ "res_UnityAds_novideoavaible" ], null );
                CommonAnalytics.TrackUnityAdsFailed( "BuyCoins" );
                break;
            case ShowResult.Skipped:
                helpButton.ClickHelp( TextManager.translate[ "res_UnityAds_novideoavaible" ], null );
                CommonAnalytics.TrackUnityAdsSkipped( "BuyCoins" );
                break;
            case ShowResult.Finished:
                giftsParam.DisplayAndGive(RouletteShop.ItemType.Coins, 0, videoAddCoins);
                CommonAnalytics.TrackUnityAdsReward( "BuyCoins" );
                break;
        }
	}

    public void BuyCoinsWithCrystals()
    {
        // The balance is checked again here, because the button state can lag a change in
        // crystals.
        if (Data.I.pref_crystals.val >= crystalsToPay)
        {
            Data.I.pref_crystals.val -= crystalsToPay;
            giftsParam.DisplayAndGive(RouletteShop.ItemType.Coins, 0, nbCoinsToBuy);
            // D5 pads to five digits: 2400 becomes 02400, and 120000 keeps all six digits.
            PluginScript.Instance.track("BuyCoins/Crystals/Coins-x" + nbCoinsToBuy.ToString("D5"));
        }
		else
		{
            NotEnoughCrystals();
		}
    }

    int Convert_CoinsToCrystals( int nbCoins ) {
        int nbCrystals = Mathf.FloorToInt( nbCoins * coef_cointToCrystals );
        // Any positive amount costs at least one crystal: 600 coins give floor(0.5) = 0, which is
        // raised to 1. Zero coins cost zero.
        if ( nbCrystals <= 0 && nbCoins > 0 ) {
            nbCrystals = 1;
        }

        return nbCrystals;
    }

    #region InApp CallBack

    void InAppPrice_CallBack(string id, string price, string consoleName)
    {
        if ( AndroidPlugin.Core.IsAmazon() )
            return;

        int index = 0;
        for (int i = 0; i < PluginScript.Instance.listInApp.Count; i++)
        {
            // Matches IDs without regard to case and stores the price on the entry. index follows
            // i, so the label at that position is updated.
            if (PluginScript.Instance.listInApp[i].identifier.ToLower() == id.ToLower())
            {
                PluginScript.Instance.listInApp[i].price = price;
                txt_inAppPrices[index].text = TextManager.translate["res_pay"].Replace("%1s", price);
            }
            index++;
        }
    }

    #endregion
}
