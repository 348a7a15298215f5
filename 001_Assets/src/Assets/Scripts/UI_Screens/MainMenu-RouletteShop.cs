/*
 * Runs a roulette shop on the main menu: it builds a pool of candidate rewards, picks eight of
 * them for a preview grid and a scrolling card strip, and lets the player spin with a free pull,
 * crystals or a rewarded video. A spin request goes from a PayWith method through Go_Roule to
 * setTarget, which prepares the strip, draws a weighted-random target card and starts AnimOpen;
 * AnimOpen chains into Anim, which ends in AddReward. The eight chosen items are saved in the
 * pref_items arrays, so the same set comes back on re-enable until the shop timer or a paid reset
 * calls ResetAll. While inAnim or either coroutine field is set, ShopInAnim blocks new purchases
 * and help pop-ups.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class RouletteShop : MonoBehaviour
{
	/// <summary>
	/// The integer values are saved through pref_itemsType, so renumbering would change what saved
	/// slots mean. Init treats a stored 0 (None) in slot 0 as having no saved selection.
	/// </summary>
	public enum ItemType
	{

		None=0,
		Ship=1,
		ActivWeapon=2,
		PassivWeapon=3,
		Avatar =4,
		Crystals=5,
		Coins=6,
		Consommable=7,
        Exp=8,
        Token=9,
        RandomConso=10
	}
	
	[System.Serializable]
	public class ItemConfig
	{
		public ItemType itemType ;
		public int itemID ;
		public int itemRarity ;
		public int itemAmount;
		public int itemLevel =-1;
		
		/// <summary>
		/// Asks Data for the item's tier in the weapon category given by dataty, and clamps
		/// negative results to 0 so sprite lookups always get a valid tier.
		/// </summary>
		public int tier
		{
			get{
				int tier=Data.GetItemTiers(dataty,itemID);
                if (tier < 0)
                    tier = 0;
                return tier;
			}
		}

		/// <summary>
		/// Chooses the sprite getter by item type. Only active weapons pass the tier, and a type
		/// with no branch, such as None, yields null.
		/// </summary>
		public Sprite icn
		{
			get{
				if (itemType== ItemType.Ship)
				return Data.I.Lib.GetShip(itemID);
				else if (itemType== ItemType.ActivWeapon)
				return Data.I.Lib.GetActif(itemID,tier);
				else if (itemType== ItemType.PassivWeapon)
				return Data.I.Lib.GetPassif(itemID);
				else if (itemType== ItemType.Avatar)
				return Data.I.Lib.GetAvatar(itemID);
                else if (itemType == ItemType.Crystals)
                    return Data.I.Lib.GetCrystal(itemID, false);
                else if (itemType == ItemType.Coins)
                    return Data.I.Lib.GetCoin(itemID);
                else if (itemType == ItemType.Consommable)
                    return Data.I.Lib.GetConsommable(itemID);
                else if (itemType == ItemType.Token)
                    return Data.I.Lib.GetToken();
                else if (itemType == ItemType.Exp)
                    return Data.I.Lib.GetExp();
                else if (itemType == ItemType.RandomConso)
                    return Data.I.Lib.GetRandomConso();

                else
                    return null;
        }
		}
		
		/// <summary>
		/// Maps ship, active and passive items to their weapon category. Every other item type
		/// falls back to Ship, so tier always has a category to query.
		/// </summary>
		public Data.WeaponType dataty
		{
			get{

				if (itemType== ItemType.Ship)return Data.WeaponType.Ship;
				else if (itemType== ItemType.ActivWeapon) return Data.WeaponType.Actif;
				else if (itemType== ItemType.PassivWeapon) return Data.WeaponType.Passif;
                else return Data.WeaponType.Ship;
            }
		}
		
	}


	/// <summary>
	/// Reverse of dataty for the three weapon categories. Any other weapon type becomes None.
	/// </summary>
	public static ItemType Convert(Data.WeaponType weaponItem)
	{
		switch(weaponItem)
		{
		case Data.WeaponType.Actif :return ItemType.ActivWeapon;
		case Data.WeaponType.Passif :return ItemType.PassivWeapon;
		case Data.WeaponType.Ship :return ItemType.Ship;
		default:return ItemType.None;
		}
	}
	
	
	/// <summary>
	/// Crystals charged per spin. Also used to enable the crystal button in CrystalValueChanged and
	/// shown as its price in UpdateBtns.
	/// </summary>
	int rouletteCrystalPrice=5; 

    /// <summary>
    /// Crystals charged by Go_Reset. Start writes it into txt_resetPrice.
    /// </summary>
    int resetCrystalPrice=10;
	
	/// <summary>
	/// inAnim covers the span from Go_Roule until AddReward, including the moment before either
	/// coroutine has started. The coroutine fields cover the door and strip animations.
	/// </summary>
	public bool ShopInAnim(){return animOpen!=null || animRoulette!=null || inAnim; }
	
	
		[Header("Roulette Configs")]

    public Text txt_shopReset_timer;
    public Text txt_shopVideo_timer;

    public GameObject btnPayFree;
    public Text txt_nbFree;
    public AdvancedButton btnPayVideo;
    public GameObject icn_BtnVideo;
    public AdvancedButton btnPayCrystals; 
    public AdvancedButton btn_reset;
    public GameObject go_btnFree;
    public GameObject go_btnCrystals;
    public GameObject go_BtnFreeCrystals;

    public Text txt_crystalsPrice;
    public Text txt_resetPrice;
	public Transform lotsParent;
	public Transform rouletteParent;

	public GameObject prefab_item;

	public Transform[] spacingsRoulette;

	/// <summary>
	/// One weight per card, at the same index as cardsShop. AddItem appends to it, and the weights
	/// are expanded into cardsDropRate.
	/// </summary>
	public List<int> cardsDropPercent;
	public Transform cardHodler;
    public Canvas maskCanvas;
    /// <summary>
    /// Init narrows these to the canvas width when the first one is wider than the canvas.
    /// </summary>
    public RectTransform[] elemsToResize;

    public RefAudioClip sfx_openDoors;
    public RefAudioClip sfx_animRoulette;

    [Header("Open Anim")]
		public RectTransform locker2;
    	/// <summary>
    	/// The from values are read from the scene by ResetAnimOpen(true) and written back by
    	/// ResetAnimOpen(false), so each spin opens from the same closed pose.
    	/// </summary>
    	Vector3 fromPosLock2;
		public Vector3 toPosLock2;
		Vector3 fromRotLock2;
		public Vector3 toRotLock2;
		public AnimationCurve openCurve = AnimationCurve.Linear(0,0,1,1);
		public CanvasGroup cg_locker;
		float fromAlphaLocker,fromScaleLocker;
		public float toAlphaLocker,toScaleLocker;
		public RectTransform doorLeft;
		Vector3 fromPosDoorL;
		public Vector3 toPosDoorL;
		public RectTransform doorRight;
		Vector3 fromPosDoorR;
		public Vector3 toPosDoorR;
		/// <summary>
		/// Durations, in seconds, of the four phases that AnimOpen plays one after another.
		/// </summary>
		public float timePosLock2,timeRotLock2,timeScaleLock,timeOpenDoors;
		IEnumerator animOpen;
        public GameObject lockAll;

		/// <summary>
		/// Gives each shop button the menu UI, follows crystal changes to keep the buttons'
		/// interactable state current, and routes clicks on disabled buttons to the
		/// not-enough-crystals message. The subscription is undone in OnDestroy.
		/// </summary>
		void Start () 
		{
            for (int i = 0; i < shopBtns.Length; i++)
            {
                shopBtns[i].ui = MainMenu.I.ui;
            }

			Data.I.pref_crystals.onchange+=CrystalValueChanged;

            btn_reset.OnClickDisabled.AddListener(NotEnoughCrystals);
            btnPayCrystals.OnClickDisabled.AddListener(NotEnoughCrystals);

            txt_resetPrice.text = resetCrystalPrice.ToString();
		}
		
		void OnDestroy()
		{
			// Data.I may already be destroyed during teardown, so the Unity object check guards
			// the unsubscribe.
			if(Data.I)
			Data.I.pref_crystals.onchange-=CrystalValueChanged;
		}
		
		void CrystalValueChanged(int value)
    	{
			// With 7 crystals, for example, the reset button (10) is disabled and the spin button
			// (5) is enabled.
			btn_reset.interactable= value >= resetCrystalPrice;
			btnPayCrystals.interactable= value >= rouletteCrystalPrice;
		}
    	public void NotEnoughCrystals()
    	{
			// Suppressed during a spin so that clicks on disabled buttons do not open help
			// mid-animation.
			if(!ShopInAnim())
			MainMenu.I.helpButton.ClickHelp(TextManager.translate["res_not_enough"].Replace("%1s",TextManager.translate["res_crystals"].ToLower()));
		}
       
       public void VideoNotAvailable()
       {
            if (!ShopInAnim())
                MainMenu.I.helpButton.ClickHelp(TextManager.translate["res_UnityAds_novideoavaible"]);
        }

    	/// <summary>
    	/// Single entry point for the combined button: free pulls are used before crystals.
    	/// </summary>
    	public void PayWithFreeOrCrystals()
    	{
    		if(ShopInAnim() )return;
    		
    		if(Data.I.pref_nbFreeShop.val>0)PayWithFree();
    		else PayWithCrystals();
    	}
		
		public void PayWithCrystals()
	   	{
	   		if(ShopInAnim() )return;
	   		// Charges before spinning. The crystal onchange event then refreshes both buttons
	   		// through CrystalValueChanged.
	   		if (Data.I.pref_crystals.val >= rouletteCrystalPrice)
				Data.I.pref_crystals.val -= rouletteCrystalPrice;
	        else {
				MainMenu.I.helpButton.ClickHelp(TextManager.translate["res_not_enough"].Replace("%1s",TextManager.translate["res_crystals"].ToLower()));
	            return;
	        }
		    PluginScript.Instance.track("Shop/Roulette/Crystals");
	        Go_Roule();
            // Switches the buttons, for example showing the crystal button once the last free pull
            // has been used.
            UpdateBtns();
    	}
    	
    	public void PayWithFree()
	   	{
	   		if(ShopInAnim() )return;
	   		// With no free pulls left it returns without spinning.
	   		if(Data.I.pref_nbFreeShop.val>0)Data.I.pref_nbFreeShop.val--;
	   		else return;
	   		PluginScript.Instance.track("Shop/Roulette/Free");
            Go_Roule();
			UpdateBtns();
    	}

        public void PayWithVideo()
        {
            if (ShopInAnim())
                return;

            // The spin happens only in ShopVideo_Callback, and only when the ad reports Finished.
            if (VideoReward.Instance.IsReady())
            {
                PluginScript.Instance.track("Shop/Roulette/Video");
                VideoReward.Instance.Show(ShopVideo_Callback);             
            }
            else
            {
                MainMenu.I.helpButton.ClickHelp(TextManager.translate["res_UnityAds_novideoavaible"]);

                // Stays disabled until UpdateBtns finds an ad ready and the video flag set.
                btnPayVideo.interactable = false;
            }
        }

   		/// <summary>
   		/// Only a Finished ad grants a spin. Failed and Skipped show the no-video help and are only
   		/// tracked.
   		/// </summary>
   		void ShopVideo_Callback(UnityEngine.Advertisements.ShowResult result) 
		{
            switch (result)
			{
				case UnityEngine.Advertisements.ShowResult.Failed:  //error
                    MainMenu.I.helpButton.ClickHelp(TextManager.translate["res_UnityAds_novideoavaible"]);
                    CommonAnalytics.TrackUnityAdsFailed("Roulette");
                break;
				case UnityEngine.Advertisements.ShowResult.Skipped: //pas de recompense
                    MainMenu.I.helpButton.ClickHelp(TextManager.translate["res_UnityAds_novideoavaible"]);
                    CommonAnalytics.TrackUnityAdsSkipped("Roulette");
                    break;
				case UnityEngine.Advertisements.ShowResult.Finished://ok recompense
					// Clearing the flag and stamping the time starts the cooldown that
					// Update_VideoTimer measures against minutesBetweenVideoResets.
					Data.I.pref_videoShopAvailable.val = false;
	            	Data.I.pref_lastVideoUsed.val=System.DateTime.Now;
                    CommonAnalytics.TrackUnityAdsReward("Roulette");
                    Go_Roule();
                    UpdateBtns();
                break;
			}
		}
		/// <summary>
		/// Sets inAnim before setTarget so ShopInAnim already reports busy while the strip is
		/// prepared and before AnimOpen is running.
		/// </summary>
		void Go_Roule()
	   	{
            inAnim = true;
			setTarget();		
    	}
    	
    	/// <summary>
    	/// Charges resetCrystalPrice, counts the quest, and forces Update_ShopTimer to restart the
    	/// timer from now and reroll the items through ResetAll.
    	/// </summary>
    	public void Go_Reset()
    	{
    		if(ShopInAnim() )return;
	   		if(Data.I.pref_crystals.val<resetCrystalPrice)
	            {
	                Debug.LogError("NO ENOUGH CRYSTALS TO RESET");
	                return;
	            }
	        PluginScript.Instance.track("Shop/Reset");
	        Data.I.pref_crystals.val-=resetCrystalPrice;
	        Data.I.pref_quests_CountResetShop.val++;
			Update_ShopTimer(true);
    	}
    	/// <summary>
    	/// Rerolls the shop. The candidate pools are rebuilt, and existing cards are refilled in
    	/// place, or created by Init, before the drop table is rebuilt from the new weights.
    	/// </summary>
    	void ResetAll()
	   	{
	   		allPossibleItems.Clear();
            allAvatars.Clear();
            // Cleared because AddItem appends a new weight for each card it fills.
            cardsDropPercent.Clear();
            maskCanvas.overrideSorting = false;
            // When cards already exist, InitLists and SelectItems refill them in place, since
            // AddItem reuses cards by index. Otherwise Init(true, true) creates them, and its
            // fromReset argument makes it select fresh items.
            if (!needToInit())
            {
                InitLists();
                SelectItems();
            }
			// needToInit is checked again after the refill above, so existing cards take the
			// Init(false) path, which resets their positions.
			Init(needToInit(),true);
            // firstCardPosition is set only once Init(false) has captured the strip layout. Before
            // that, Init builds cardsDropRate itself.
            if (firstCardPosition != Vector3.zero)
            {
                cardsDropRate.Clear();
                // Each card is repeated as many times as its weight. With weights [8, 4], the list
                // has 12 entries and the first card wins 8 times in 12.
                for (int i = 0; i < cardsShop.Count && i < cardsDropPercent.Count; i++)
                    for (int j = 0; j < cardsDropPercent[i]; j++)
                        cardsDropRate.Add(cardsShop[i]);
            }
    	}
    void OnEnable()
    {
        ToDo_OnEnable();

    }
    /// <summary>
    /// If at least one full reset interval has passed since the last reset, the items are rerolled.
    /// Otherwise the strip is built from saved prefs when nothing exists yet. The crystal buttons
    /// are refreshed either way.
    /// </summary>
    public void ToDo_OnEnable(bool resetValues = false)
    {

        if (Reset_Passed(Data.I.pref_lastShopReset.val, Data.minutesBetweenShopResets)>= 1)
            ResetTimerShop();
        else if (needToInit())
            Init(true, false);

        CrystalValueChanged(Data.I.pref_crystals.val);
    }
    public void IncrementTimerShopReset()
    {
    }
    /// <summary>
    /// True until the roulette rect and both card lists have been created.
    /// </summary>
    bool needToInit()
    {        
        return roulette == null || cardsPrevisu.Count == 0 || cardsShop.Count == 0;
    }

    /// <summary>
    /// With first set, it lays out the grid, sizes the doors' open positions and fills the cards.
    /// Otherwise it disables the horizontal layout and places cards manually for the spin,
    /// recording their slots and the drop table once.
    /// </summary>
    void Init(bool first, bool fromReset)
	{
		
		cardHodler.localPosition=Vector3.zero;
	   		
		// The free button replaces the crystal button while free pulls remain.
		if(Data.I.pref_nbFreeShop.val>0)
	    {
            
			go_btnFree.SetActive(true);
			go_btnCrystals.SetActive(false);

        }
        else
        {     
            go_btnFree.SetActive(false);
            go_btnCrystals.SetActive(true);
        }
        go_BtnFreeCrystals.SetActive(true);
        if (first)
		{
            // Canvas width is used both to clamp oversized elements and to compute how far the
            // doors slide.
            float deviceWidth = MainMenu.I.canvas.GetComponent<RectTransform>().sizeDelta.x;
            if (elemsToResize[0].sizeDelta.x > deviceWidth)
            {
                for (int i = 0; i < elemsToResize.Length; i++)
                {
                    elemsToResize[i].sizeDelta = new Vector2(deviceWidth, elemsToResize[i].sizeDelta.y);

                }
                go_btnFree.GetComponent<Follow>().ReInit();
                go_btnCrystals.GetComponent<Follow>().ReInit();
                go_BtnFreeCrystals.GetComponent<Follow>().ReInit();
            }
            // Each door's open x is its anchor width fraction minus a fixed offset, times the
            // device width. The left value is negated so the two doors slide apart.
            toPosDoorL = new Vector3(-(doorLeft.anchorMax.x - doorLeft.anchorMin.x - 0.08047827f) * deviceWidth,toPosDoorL.y,toPosDoorL.z);
            toPosDoorR = new Vector3((doorRight.anchorMax.x - doorRight.anchorMin.x-0.06473911f)*deviceWidth, toPosDoorR.y, toPosDoorR.z);

            hrzlLayout.enabled = true;
            maskCanvas.overrideSorting = false;
            GridLayoutGroup grid = lotsParent.GetComponent<GridLayoutGroup>();
            // The preview grid is 4 columns by 2 rows, with 5 horizontal and 3 vertical spacing
            // gaps removed. For a 1000×500 rect and spacing 10, the free area is 950×470, and the
            // square cell is min(237.5, 235) = 235.
            Vector2 availableSize =lotsParent.GetComponent<RectTransform>().rect.size - Vector2.Scale(new Vector2(5, 3), grid.spacing);
            newCellSize = Mathf.Min(availableSize.x / 4, availableSize.y / 2);
            grid.cellSize = Vector2.one * newCellSize;
            // The strip rect is the grandparent of cardHodler.
            roulette = cardHodler.parent.parent.GetComponent<RectTransform>();
            InitLists();
            // A reset, or no saved selection, picks new items. Otherwise the saved eight are
            // rebuilt.
            if (fromReset || pref_itemsType[0] == 0)
                SelectItems();
            else
                GetItemsPref();
            UpdateBtns();
		}
		else
		{
			// The layout is disabled so Anim can move individual cards without the layout snapping
			// them back.
			hrzlLayout.enabled=false;
		    // Runs once. It records each card's slot, expands the weights into cardsDropRate, and
		    // sizes the strip. For example, 8 cards 200 wide with spacing 10 give 1600 + 9×10 =
		    // 1690.
		    if(firstCardPosition==Vector3.zero)
			{
		    	for (int i=0;i<cardsShop.Count ;++i)
		    	{
                    cardsInitPos.Add(cardsShop[i].transform.localPosition);
                    for (int j=0;j<cardsDropPercent[i] ;j++ )
		    		{
		    			cardsDropRate.Add(cardsShop[i]);
		    		}
		    		
		    	}
		    	
				roulette.sizeDelta =new Vector2(cardsShop[0].GetComponent<RectTransform>().sizeDelta.x*cardsShop.Count+hrzlLayout.spacing*(cardsShop.Count+1),roulette.sizeDelta.y);
				// A world-space reference point. During Anim, any card that scrolls left of it is
				// wrapped to the end.
				firstCardPosition = cardsShop[0].transform.position;
			}	
			
				// Puts every card back in its recorded slot, undoing the wrapping done by the
				// previous spin.
				for (int i = 0; i < cardsShop.Count; i++)
                {
					cardsShop[i].transform.localPosition = cardsInitPos[i];
				}

		}		
		// On first init the closed pose is captured. On later calls it is restored.
		ResetAnimOpen(first);

	}
	
	
	
	/// <summary>
	/// Avatars added to the pool. Their count decides how many avatar cards SelectItems can
	/// request.
	/// </summary>
	List<ItemConfig> allAvatars=new List<ItemConfig>();
	List<ItemConfig> allPossibleItems=new List<ItemConfig>();
	
	/// <summary>
	/// Preview cards in the grid. The slot index matches cardsShop and the pref arrays.
	/// </summary>
	public List<ShopItem> cardsPrevisu=new List<ShopItem>();
	public List<ShopItem> cardsShop=new List<ShopItem>();
	/// <summary>
	/// Weighted draw list holding each card once per unit of its weight.
	/// </summary>
	List<ShopItem> cardsDropRate=new List<ShopItem>();
	
    List<Vector3> cardsInitPos = new List<Vector3>();

    /// <summary>
    /// Appends every candidate reward to allPossibleItems, which the caller must clear first, as
    /// ResetAll does. SelectItem later removes entries from this pool as it picks them.
    /// </summary>
    void InitLists()
	{
		//Ship
		 
		for (int i=0;i< Data.nbShips;i++)
		{
			// A ship is kept if it is available for the shop or if its tier pref is 0 or higher.
			// It is skipped only when both tests fail. Active and passive weapons below use the
			// same rule.
			if(!GameLib.I.ItemAvailableForShop(ItemType.Ship,i)&&Data.I.pref_tiersShip[i]<0)continue;
		
			ItemConfig shipConf=new ItemConfig();
			shipConf.itemType=ItemType.Ship;
			shipConf.itemID=i;
			shipConf.itemRarity=Data.GetShipRarity(i);
			shipConf.itemAmount=1;
			allPossibleItems.Add(shipConf);
		}
		
		
		//actif
		for (int i=0;i<Data.nbActifs;i++)
		{
			if(!GameLib.I.ItemAvailableForShop(ItemType.ActivWeapon,i)&&Data.I.pref_tiersActif[i]<0)continue;
			ItemConfig actifConf=new ItemConfig();
			actifConf.itemType=ItemType.ActivWeapon;
			actifConf.itemAmount=1;
			actifConf.itemID=i;
			actifConf.itemRarity=Data.GetActifRarity(i);
			allPossibleItems.Add(actifConf);
		}
		
		//passif
		for (int i=0;i<Data.nbPassifs;i++)
		{
			if(!GameLib.I.ItemAvailableForShop(ItemType.PassivWeapon,i)&&Data.I.pref_tiersPassif[i]<0)continue;
			ItemConfig passifConf=new ItemConfig();
			passifConf.itemType=ItemType.PassivWeapon;
			passifConf.itemAmount=1;
			passifConf.itemID=i;
			passifConf.itemRarity=Data.GetPassifRarity(i);
			allPossibleItems.Add(passifConf);
		}
		
		//avatar

        bool firstAdd = true;
		for (int i=0;i<Data.nbAvatars;i++)
		{
            if (GameLib.I.ItemAvailableForShop(ItemType.Avatar, i))
            {
                if (Data.I.pref_avatars[i] == 0)
                {
                    firstAdd = false;
                    break;
                }
            }
		}		
		for (int i=0;i<Data.nbAvatars;i++)
		{
			if(GameLib.I.ItemAvailableForShop(ItemType.Avatar,i))
			{
                if (firstAdd || (!firstAdd && Data.I.pref_avatars[i] == 0))
                {
                    ItemConfig avatarConf = new ItemConfig();
                    avatarConf.itemType = ItemType.Avatar;
                    avatarConf.itemAmount = 1;
                    avatarConf.itemID = i;
                    avatarConf.itemRarity = Data.GetAvatarRarity(i);
                    allAvatars.Add(avatarConf);
                    allPossibleItems.Add(avatarConf);
                }
			}
		}
		
		//crystals
		for (int i=0;i<2;i++)
		{
			ItemConfig crystalConf=new ItemConfig();
			crystalConf.itemType=ItemType.Crystals;
			crystalConf.itemID = 0;
			crystalConf.itemRarity = 0;
			crystalConf.itemAmount = UnityEngine.Random.Range(Data.minValue_CommonCrystals,Data.maxValue_CommonCrystals+1);
			// If the second draw equals the entry just added, it moves up by one and wraps to the
			// minimum past the maximum. For example, with min 10 and max 12, draws 12 and 12
			// become 12 and 10.
			if(i>0 && crystalConf.itemAmount==allPossibleItems[allPossibleItems.Count-1].itemAmount)	
			{
				crystalConf.itemAmount++;

                if (crystalConf.itemAmount >= Data.maxValue_CommonCrystals+1)
                    crystalConf.itemAmount = Data.minValue_CommonCrystals;
			}
			allPossibleItems.Add(crystalConf);
		}
		for (int i=0;i<2;i++)
		{
			ItemConfig crystalConf=new ItemConfig();
			crystalConf.itemType=ItemType.Crystals;
			crystalConf.itemID = 0;
			crystalConf.itemRarity = 1;
			crystalConf.itemAmount = UnityEngine.Random.Range(Data.minValue_EpicCrystals, Data.maxValue_EpicCrystals+1);
			if(i>0 && crystalConf.itemAmount==allPossibleItems[allPossibleItems.Count-1].itemAmount)	
			{
				crystalConf.itemAmount++;

                if (crystalConf.itemAmount >= Data.maxValue_EpicCrystals+1)
                    crystalConf.itemAmount = Data.minValue_EpicCrystals;
			}
			allPossibleItems.Add(crystalConf);
		}
		for (int i=0;i<2;i++)
		{
			ItemConfig crystalConf=new ItemConfig();
			crystalConf.itemType=ItemType.Crystals;
			crystalConf.itemID = 0;
			crystalConf.itemRarity = 2;
			crystalConf.itemAmount = UnityEngine.Random.Range(Data.minValue_LegendaryCrystals, Data.maxValue_LegendaryCrystals+1);
			if(i>0 && crystalConf.itemAmount==allPossibleItems[allPossibleItems.Count-1].itemAmount)	
			{
				crystalConf.itemAmount++;

                if (crystalConf.itemAmount >= Data.maxValue_LegendaryCrystals+1)
                    crystalConf.itemAmount = Data.minValue_LegendaryCrystals;
			}
			allPossibleItems.Add(crystalConf);
		}
		//coins
        int coinFactor = 100;
		for (int i = 0; i < 2; i++)
		{
			ItemConfig coinConf = new ItemConfig();
			coinConf.itemType = ItemType.Coins;
			coinConf.itemID = 0;
			coinConf.itemRarity = 0;
			coinConf.itemAmount = UnityEngine.Random.Range(Data.minValue_CommonCoins / coinFactor, Data.maxValue_CommonCoins / coinFactor + 1);
			// The previous entry already holds a multiplied amount, so it is divided back into
			// units before comparing. A repeated draw moves up one unit and wraps to the minimum
			// once it reaches maxValue/coinFactor.
			if (i > 0 && coinConf.itemAmount == allPossibleItems[allPossibleItems.Count - 1].itemAmount/ coinFactor)
			{
				coinConf.itemAmount++;

                if (coinConf.itemAmount >= Data.maxValue_CommonCoins/ coinFactor)
                    coinConf.itemAmount = Data.minValue_CommonCoins/ coinFactor;
			}
            coinConf.itemAmount= coinConf.itemAmount * coinFactor;
            allPossibleItems.Add(coinConf);
		}
		for (int i = 0; i < 2; i++)
		{
			ItemConfig coinConf = new ItemConfig();
			coinConf.itemType = ItemType.Coins;
			coinConf.itemID = 0;
			coinConf.itemRarity = 1;
			coinConf.itemAmount = UnityEngine.Random.Range(Data.minValue_EpicCoins / coinFactor, Data.maxValue_EpicCoins / coinFactor + 1);
			if (i > 0 && coinConf.itemAmount == allPossibleItems[allPossibleItems.Count - 1].itemAmount/ coinFactor)
			{
				coinConf.itemAmount++;

                if (coinConf.itemAmount >= Data.maxValue_EpicCoins/ coinFactor)
                    coinConf.itemAmount = Data.minValue_EpicCoins/ coinFactor;
			}
            coinConf.itemAmount = coinConf.itemAmount * coinFactor;
            allPossibleItems.Add(coinConf);
		}
		for (int i = 0; i < 2; i++)
		{
			ItemConfig coinConf = new ItemConfig();
			coinConf.itemType = ItemType.Coins;
			coinConf.itemID = 0;
			coinConf.itemRarity = 2;
			coinConf.itemAmount = UnityEngine.Random.Range(Data.minValue_LegendaryCoins/ coinFactor, Data.maxValue_LegendaryCoins/ coinFactor + 1);
			if (i > 0 && coinConf.itemAmount == allPossibleItems[allPossibleItems.Count - 1].itemAmount/ coinFactor)
			{
				coinConf.itemAmount++;

                if (coinConf.itemAmount >= Data.maxValue_LegendaryCoins/ coinFactor)
                    coinConf.itemAmount = Data.minValue_LegendaryCoins/ coinFactor;
			}
            coinConf.itemAmount = coinConf.itemAmount * coinFactor;
            allPossibleItems.Add(coinConf);
        }

        //random conso
        for (int i = 0; i < 8; i++)
        {
            ItemConfig randomConsoCard = new ItemConfig();
            randomConsoCard.itemType = ItemType.RandomConso;
            randomConsoCard.itemID = 0;
            randomConsoCard.itemRarity = 0;
            randomConsoCard.itemAmount = 1;
            allPossibleItems.Add(randomConsoCard);
        }
    }
	/// <summary>
	/// Picks eight items. It first lays out a category per slot, then marks three slots in
	/// different categories as better rarity, then fills each category's slots in the same order
	/// from the pool. Counts: 1–2 ships, 1 active weapon if there is one ship (else 0–1), no
	/// passives, 1–2 avatars, 1 crystal card, 1 conso card if at least 3 slots remain, and coins
	/// for the rest.
	/// </summary>
	void SelectItems()
	{
		List<ItemConfig> itemsRoulette=new List<ItemConfig>();

        //8 cartes
        int nbCardsTotal = 8;
        int nbCardsToTreat = nbCardsTotal;
        int firstCardIndex = nbCardsTotal - nbCardsToTreat;
        List<int> categories = new List<int>();

        //Ship 1-2
        int nbShipCards = Random.Range(1, 3);
        for (int i = 0; i < nbShipCards; ++i)
            categories.Add(0);
        nbCardsToTreat -= nbShipCards;

        //Weapon actif 0-1
        int nbActifCards = nbShipCards == 1 ? 1 : Random.Range(0, 2);
        for (int i = 0; i < nbActifCards; ++i)
            categories.Add(1);
        nbCardsToTreat -= nbActifCards;

        //Weapon passif 0
        int nbPassifCards = 0;
        for (int i = 0; i < nbPassifCards; ++i)
            categories.Add(2);
        nbCardsToTreat -= nbPassifCards;

        //Skin 1-2
        int nbAvatarCards = allAvatars.Count > 1 ? (nbCardsToTreat == 6 ? 2 : Random.Range(1, 3)) : 1;
        for (int i = 0; i < nbAvatarCards; ++i)
            categories.Add(3);
        nbCardsToTreat -= nbAvatarCards;

        //Crystals 1
        int nbCrystalCards = 1;
        for (int i = 0; i < nbCrystalCards; ++i)
            categories.Add(4);
        nbCardsToTreat -= nbCrystalCards;

        //Random conso 0-1, coins for the rest
        int nbConsoCards = nbCardsToTreat >= 3 ? 1 : 0;
        int nbCoins = nbCardsToTreat - nbConsoCards;
        for (int i = 0; i < nbCoins; ++i)
            categories.Add(5);
        nbCardsToTreat -= nbCoins;

        for (int i = 0; i < nbConsoCards; ++i)
            categories.Add(6);
        nbCardsToTreat -= nbConsoCards;

        //Id en or, argent, bronze
		int emptyToUse = nbCardsTotal - nbConsoCards;
		int firstWithItem = Random.Range(0, emptyToUse);
		int secondWithItem = Random.Range(0, emptyToUse);
		int thirdWithItem = Random.Range(0, emptyToUse);
        int nbTry = 0;
		if (emptyToUse > 0)
		{
			// Steps forward cyclically until it reaches a different slot whose category also
			// differs. It gives up after 50 tries and logs, leaving a possibly shared category.
			while (secondWithItem == firstWithItem || categories[secondWithItem] == categories[firstWithItem])
			{
				if (nbTry > 50)
				{
					Debug.LogError("BOUCLE INFINIE !!!!! nbTry > 50");
					break;
				}
				secondWithItem = (secondWithItem + 1) % emptyToUse;
				++nbTry;
			}

			nbTry = 0;
			while (thirdWithItem == secondWithItem || thirdWithItem == firstWithItem || categories[thirdWithItem] == categories[secondWithItem] || categories[thirdWithItem] == categories[firstWithItem])
			{
				if (nbTry > 50)
				{
					Debug.LogError("BOUCLE INFINIE !!!!! nbTry > 50");
					break;
				}
				thirdWithItem = (thirdWithItem + 1) % emptyToUse;
				++nbTry;
			}
		}

        nbCardsToTreat = nbCardsTotal;
        firstCardIndex = nbCardsTotal - nbCardsToTreat;
        // The categories list was built in this same order, so i names the same slot here as in
        // the rarity picks above.
        for (int i = firstCardIndex; i < firstCardIndex + nbShipCards; ++i)
        {
            if (i == firstWithItem)
                itemsRoulette.Add(SelectItem(ItemType.Ship, 2));
            else if (i == secondWithItem || i == thirdWithItem)
                itemsRoulette.Add(SelectItem(ItemType.Ship, 1));
            else
                itemsRoulette.Add(SelectItem(ItemType.Ship, 0));
        }
        nbCardsToTreat -= nbShipCards;

        firstCardIndex = nbCardsTotal - nbCardsToTreat;
        for (int i = firstCardIndex; i < firstCardIndex + nbActifCards; ++i)
        {
            if (i == firstWithItem)
                itemsRoulette.Add(SelectItem(ItemType.ActivWeapon, 2));
            else if (i == secondWithItem || i == thirdWithItem)
                itemsRoulette.Add(SelectItem(ItemType.ActivWeapon, 1));
            else
                itemsRoulette.Add(SelectItem(ItemType.ActivWeapon, 0));
        }
        nbCardsToTreat -= nbActifCards;

        firstCardIndex = nbCardsTotal - nbCardsToTreat;
        for (int i = firstCardIndex; i < firstCardIndex + nbPassifCards; ++i)
        {
            if (i == firstWithItem)
                itemsRoulette.Add(SelectItem(ItemType.PassivWeapon, 2));
            else if (i == secondWithItem || i == thirdWithItem)
                itemsRoulette.Add(SelectItem(ItemType.PassivWeapon, 1));
            else
                itemsRoulette.Add(SelectItem(ItemType.PassivWeapon, 0));
        }
        nbCardsToTreat -= nbPassifCards;

        firstCardIndex = nbCardsTotal - nbCardsToTreat;
        for (int i = firstCardIndex; i < firstCardIndex + nbAvatarCards; ++i)
        {
            if (i == firstWithItem)
                itemsRoulette.Add(SelectItem(ItemType.Avatar, 2));
            else if (i == secondWithItem || i == thirdWithItem)
                itemsRoulette.Add(SelectItem(ItemType.Avatar, 1));
            else
                itemsRoulette.Add(SelectItem(ItemType.Avatar, 0));
        }
        nbCardsToTreat -= nbAvatarCards;

        //crystals
        firstCardIndex = nbCardsTotal - nbCardsToTreat;
        for (int i = firstCardIndex; i < firstCardIndex + nbCrystalCards; ++i)
        {
            if (i == firstWithItem)
                itemsRoulette.Add(SelectItem(ItemType.Crystals, 2));
            else if (i == secondWithItem || i == thirdWithItem)
                itemsRoulette.Add(SelectItem(ItemType.Crystals, 1));
            else
                itemsRoulette.Add(SelectItem(ItemType.Crystals, 0));
        }
        nbCardsToTreat -= nbCrystalCards;

        firstCardIndex = nbCardsTotal - nbCardsToTreat;
        //coins
        for (int i = firstCardIndex; i < firstCardIndex + nbCoins; ++i)
        {
            if (i == firstWithItem)
                itemsRoulette.Add(SelectItem(ItemType.Coins, 2));
            else if (i == secondWithItem || i == thirdWithItem)
                itemsRoulette.Add(SelectItem(ItemType.Coins, 1));
            else
                itemsRoulette.Add(SelectItem(ItemType.Coins, 0));
        }       
        nbCardsToTreat -= nbCoins;
        firstCardIndex = nbCardsTotal - nbCardsToTreat;

        for (int i = firstCardIndex; i < firstCardIndex + nbConsoCards; ++i)
        {
            // Conso cards are always requested at rarity 0.
            itemsRoulette.Add(SelectItem(ItemType.RandomConso, 0));
        }

        // The shuffle hides the category order. Each item is then saved and built at its shuffled
        // index, so saved and shown slots match.
        Utils.shuffle(itemsRoulette);
        for (int i=0;i<itemsRoulette.Count;i++)
		{
            SetItemsPref(itemsRoulette[i], i);
            AddItem( itemsRoulette[i],i);
        }
		
		// Keeps the spacer transforms as the first and last children of the strip.
		spacingsRoulette[0].SetSiblingIndex(0);
		spacingsRoulette[1].SetSiblingIndex(rouletteParent.childCount-1);	
	}

    /// <summary>
    /// Rebuilds the eight saved slots without drawing from the pool.
    /// </summary>
    void GetItemsPref()
    {
        for (int i = 0; i < 8; i++)
        {
            ItemConfig item = new ItemConfig();
            item.itemType = (ItemType)pref_itemsType[i];
            item.itemID = pref_itemsID[i];
            item.itemRarity = pref_itemsRarity[i];
            item.itemAmount = pref_itemsAmount[i];
            AddItem(item,i);
        }

        spacingsRoulette[0].SetSiblingIndex(0);
        spacingsRoulette[1].SetSiblingIndex(rouletteParent.childCount - 1);
    }
    /// <summary>
    /// Stores one slot in the four parallel pref arrays so GetItemsPref can restore it.
    /// </summary>
    void SetItemsPref(ItemConfig item, int i)
    {
        pref_itemsType[i] = (int)item.itemType;
        pref_itemsID[i] = item.itemID;
        pref_itemsRarity[i] = item.itemRarity;
        pref_itemsAmount[i] = item.itemAmount;
    }

	/// <summary>
	/// Shuffles the pool and takes the first entry of the requested type and rarity, falling back
	/// one rarity at a time down to common. For example, asking for a legendary avatar when none is
	/// left tries epic and then common. The chosen entry is removed so it cannot be picked twice,
	/// and null is returned if no rarity matches.
	/// </summary>
	ItemConfig SelectItem(ItemType type,int rarity)
	{
		ItemConfig itemConf =null;
		Utils.shuffle(allPossibleItems);
		for (;rarity>=0&& itemConf==null;rarity--)
		{
			for (int i=0;i<allPossibleItems.Count && itemConf==null;i++)
			{
				if(allPossibleItems[i].itemType== type && allPossibleItems[i].itemRarity==rarity)
				{
					itemConf=allPossibleItems[i];
					allPossibleItems.RemoveAt(i);			
					break;
				}
			}
		}
		return itemConf;
	}

    /// <summary>
    /// Fills slot index with a preview card in the grid and a card on the strip, reusing existing
    /// cards when that slot already exists and creating them from prefab_item otherwise. It then
    /// appends the slot's draw weight.
    /// </summary>
    void AddItem(ItemConfig i,int index)
    {
        testCurrent = i;

        ShopItem previsuItem=null;
        if (cardsPrevisu.Count>index)
            previsuItem = cardsPrevisu[index];
        else
        {
            var card = (GameObject)Instantiate(prefab_item, Vector3.zero,Quaternion.identity);
            card.transform.SetParent (lotsParent);
			card.transform.localScale=Vector3.one;
			card.transform.localPosition=Vector3.zero;
			previsuItem = card.GetComponent<ShopItem>();
            previsuItem.forceWidth(newCellSize);
            cardsPrevisu.Add(previsuItem);
        }

        previsuItem.isPrevisu=true;
        previsuItem.UpdateState(i,false,-1,-1);

        ShopItem cardShopItem = null;
        if (cardsShop.Count > index)
            cardShopItem = cardsShop[index];
        else
        {
            var card2 = (GameObject)Instantiate(prefab_item, Vector3.zero,Quaternion.identity);
            var maskRect = maskCanvas.GetComponent<RectTransform>().rect;
            // New strip cards are sized from the mask height, with the aspect-ratio components
            // disabled so that size holds.
            float cardHeight = maskRect.size.y-60+14;
            card2.GetComponent<UpdateLayoutElement_WithAspectRatioFitter>().enabled = false;
            card2.GetComponent<AspectRatioFitter>().enabled = false;
            card2.GetComponent<LayoutElement>().preferredWidth = cardHeight;
            card2.transform.SetParent(rouletteParent);
            card2.transform.localScale = Vector3.one;
            card2.transform.localPosition = Vector3.zero;
            var rectTransform = card2.GetComponent<RectTransform>();
            rectTransform.anchorMax = rectTransform.anchorMin = Vector2.zero;
            rectTransform.sizeDelta = Vector2.one*cardHeight;

			cardShopItem = card2.GetComponent<ShopItem>();
            // Splits the strip width, minus padding and the 7 gaps between 8 cards, evenly across
            // eight cards.
            float cardWidth = (roulette.sizeDelta.x - hrzlLayout.padding.left - hrzlLayout.padding.right - 7 * hrzlLayout.spacing) / 8;
            cardShopItem.forceWidth(cardWidth);

            cardsShop.Add(cardShopItem);
        }

        cardShopItem.isPrevisu = false;
        cardShopItem.UpdateState(i, false, -1, -1);
        
        //dropRate
        int dropRate = 
            ((cardShopItem.itemConfig.itemType == ItemType.Ship ? shipRarity : cardShopItem.itemConfig.itemType == ItemType.ActivWeapon ? actifRarity : cardShopItem.itemConfig.itemType == ItemType.PassivWeapon ? passifRarity : cardShopItem.itemConfig.itemType == ItemType.Avatar ? avatarRarity : cardShopItem.itemConfig.itemType == ItemType.Coins ? coinsRarity : cardShopItem.itemConfig.itemType == ItemType.Crystals ? crystalsRarity : cardShopItem.itemConfig.itemType == ItemType.Consommable ? consommableRarity : cardShopItem.itemConfig.itemType == ItemType.RandomConso ? randomConsoRarity : 0) *
                (cardShopItem.itemConfig.itemRarity == 2 ? legendaryCoefRarity : cardShopItem.itemConfig.itemRarity == 1 ? epicCoefRarity : commonCoefRarity));
        cardsDropPercent.Add(dropRate);
    }
    int shipRarity = 2, actifRarity = 1, passifRarity = 2, crystalsRarity = 3, avatarRarity = 3, consommableRarity = 4, coinsRarity = 4, randomConsoRarity=3;
    int legendaryCoefRarity = 1, epicCoefRarity = 2, commonCoefRarity = 4;



    /// <summary>
    /// rouleTime is the spin length in seconds. minTours is how many full strip widths scroll past
    /// before landing.
    /// </summary>
    float rouleTime=10;
    int minTours=10;
    public AnimationCurve rouleCurve = AnimationCurve.Linear(0,0,1,1);
	int targetCard;
	float distance;
	/// <summary>
	/// The landing point stays at least this far inside the target card's edges.
	/// </summary>
	float marging=25;

    /// <summary>
    /// Does nothing while the shop is inactive. Otherwise it rerolls if an interval has passed or a
    /// reset is forced, recomputes the end time from the updated stamp, and shows the remaining
    /// time as HH:MM:SS.
    /// </summary>
    public void Update_ShopTimer(bool forceReset = false)
    {
        if (!this.gameObject.activeSelf)
            return;

        var endTimer = Data.I.pref_lastShopReset.val.AddMinutes(Data.minutesBetweenShopResets);
        double resetPassed = Reset_Passed(Data.I.pref_lastShopReset.val, Data.minutesBetweenShopResets);

        if (resetPassed >= 1 || forceReset)
        {
            ResetTimerShop(forceReset);
            endTimer = Data.I.pref_lastShopReset.val.AddMinutes(Data.minutesBetweenShopResets);
        }

        System.TimeSpan timeBeforeReset = (endTimer - System.DateTime.Now);
        txt_shopReset_timer.text = string.Format("{0:D2}:{1:D2}:{2:D2}", timeBeforeReset.Hours, timeBeforeReset.Minutes, timeBeforeReset.Seconds);
    }
    /// <summary>
    /// Advances the stamp by whole elapsed intervals, so the schedule stays aligned. For example,
    /// with a 240-minute interval and 600 minutes elapsed, 2.5 truncates to 2, so 480 minutes are
    /// added and the next reset is 120 minutes away. A forced reset restarts from now.
    /// </summary>
    void ResetTimerShop(bool forceReset = false)
    {
        double resetPassed = Reset_Passed(Data.I.pref_lastShopReset.val, Data.minutesBetweenShopResets);

        int integerReset = (int)resetPassed;

        Data.I.pref_lastShopReset.val = forceReset?System.DateTime.Now : Data.I.pref_lastShopReset.val.AddMinutes(integerReset * Data.minutesBetweenShopResets);

        ResetAll();
    }
    /// <summary>
    /// Once a full interval has passed since the last video, the flag is turned back on. Until then
    /// the countdown text is updated. The buttons change only when UpdateBtns next runs.
    /// </summary>
    public void Update_VideoTimer()
    {
        var endTimerVideo = Reset_Passed(Data.I.pref_lastVideoUsed.val, Data.minutesBetweenVideoResets);
        
        var endTimer = Data.I.pref_lastVideoUsed.val.AddMinutes(Data.minutesBetweenVideoResets);
        
        if (endTimerVideo >= 1)
        {
            Data.I.pref_videoShopAvailable.val = true;
        }
        else
        {
            System.TimeSpan timeBeforeReset = (endTimer - System.DateTime.Now);
            txt_shopVideo_timer.text = string.Format("{0:D2}:{1:D2}:{2:D2}", timeBeforeReset.Hours, timeBeforeReset.Minutes, timeBeforeReset.Seconds);
        }

    }

    /// <summary>
    /// Returns the elapsed time as a count of intervals, using local time. For example, 90 minutes
    /// elapsed with a 60-minute interval gives 1.5.
    /// </summary>
    double Reset_Passed(System.DateTime pref, int resetCheck)
    {
        var videoInterval = System.DateTime.Now;
        System.TimeSpan interval = System.TimeSpan.FromTicks(videoInterval.Ticks);
        System.TimeSpan resetTS = System.TimeSpan.FromTicks(pref.Ticks);

        return (interval.TotalMinutes - resetTS.TotalMinutes) / resetCheck;
    }

    public AdvancedButton[] shopBtns;

    /// <summary>
    /// Parallel saved arrays, indexed by slot 0–7, that hold the current selection.
    /// </summary>
    public PlayerPreferenceArrayInt pref_itemsType;
    public PlayerPreferenceArrayInt pref_itemsID;
    public PlayerPreferenceArrayInt pref_itemsRarity;
    public PlayerPreferenceArrayInt pref_itemsAmount;

    public ItemConfig testCurrent;

    /// <summary>
    /// Skipped while inactive. The video button is usable only with an ad ready and the cooldown
    /// over, and its timer is shown while the cooldown runs.
    /// </summary>
    public void UpdateBtns()
    {
        if (!this.gameObject.activeSelf)
            return;
           
        if (VideoReward.Instance.IsReady() && Data.I.pref_videoShopAvailable.val )
            btnPayVideo.interactable = true;
        else
            btnPayVideo.interactable = false;
        icn_BtnVideo.SetActive(Data.I.pref_videoShopAvailable.val);
        txt_shopVideo_timer.gameObject.SetActive(!Data.I.pref_videoShopAvailable.val);

        if (Data.I.pref_nbFreeShop.val > 0)
        {
            btnPayFree.SetActive(true);
            txt_nbFree.text = TextManager.translate["res_free2"] + " [" + Data.I.pref_nbFreeShop.val+"]" ;
            btnPayCrystals.gameObject.SetActive(false);
        }
        else
        {
            btnPayFree.SetActive(false);
			btnPayCrystals.gameObject.SetActive(true);
            txt_crystalsPrice.text = rouletteCrystalPrice.ToString();
        }

    }

	/// <summary>
	/// Hides navigation and keeps the door coroutine in animOpen so ShopInAnim reports busy until
	/// AnimOpen clears it.
	/// </summary>
	void OpenRoulette()
	{
        Data.I.pref_quests_CountRouletteShop.val++;
        Show_NavigationUI(false);

        StartCoroutine(animOpen=AnimOpen());		
	}
	void ResetAnimOpen(bool first)
	{
		if(first)
		{
			fromPosLock2=locker2.anchoredPosition3D;
			fromRotLock2=locker2.localEulerAngles;
			fromScaleLocker=cg_locker.transform.localScale.x;
			fromAlphaLocker=cg_locker.alpha;
			
			fromPosDoorL=doorLeft.anchoredPosition3D;
			fromPosDoorR=doorRight.anchoredPosition3D;
		}
		else
		{
			locker2.anchoredPosition3D=fromPosLock2;
			locker2.localEulerAngles=fromRotLock2;
			cg_locker.transform.localScale=Vector3.one*fromScaleLocker;
			cg_locker.alpha=fromAlphaLocker;
			
			doorLeft.anchoredPosition3D=fromPosDoorL;
			doorRight.anchoredPosition3D=fromPosDoorR;
		}
	}

	
	/// <summary>
	/// Plays four phases in sequence: lock slide, lock rotation, lock scale and fade, then the
	/// doors. Each phase advances lerp by deltaTime divided by its duration and eases it through
	/// openCurve. At the end, the mask is raised above other UI and the strip spin starts.
	/// </summary>
	IEnumerator AnimOpen()
	{		
		float lerp=0;

        SoundEventManager.I.PlayLocked(sfx_openDoors);
        while(lerp<1)
		{
			lerp+=1/timePosLock2*Time.deltaTime;
			locker2.anchoredPosition3D=fromPosLock2+(toPosLock2-fromPosLock2)*openCurve.Evaluate(lerp);
			yield return 0;
		}	
		lerp=0;
		while(lerp<1)
		{
			lerp+=1/timeRotLock2*Time.deltaTime;
			locker2.localEulerAngles=fromRotLock2+(toRotLock2-fromRotLock2)*openCurve.Evaluate(lerp);
			yield return 0;
		}	
		lerp=0;
		while(lerp<1)
		{
			lerp+=1/timeScaleLock*Time.deltaTime;
			cg_locker.transform.localScale=Vector3.one*(fromScaleLocker+(toScaleLocker-fromScaleLocker)*openCurve.Evaluate(lerp));
			cg_locker.alpha=fromAlphaLocker+(toAlphaLocker-fromAlphaLocker)*openCurve.Evaluate(lerp);
			yield return 0;
		}	
		lerp=0;
		while(lerp<1)
		{
			lerp+=1/timeOpenDoors*Time.deltaTime;
			doorLeft.anchoredPosition3D=fromPosDoorL+(toPosDoorL-fromPosDoorL)*openCurve.Evaluate(lerp);
			doorRight.anchoredPosition3D=fromPosDoorR+(toPosDoorR-fromPosDoorR)*openCurve.Evaluate(lerp);
			yield return 0;
		}
        animOpen = null;
        maskCanvas.overrideSorting = true;
        StartCoroutine(animRoulette = Anim());
	
	}

	RectTransform roulette;
	
	Vector3 firstCardPosition;
	public HorizontalLayoutGroup hrzlLayout;
	
	IEnumerator animRoulette;
	
	bool inAnim;
	 float newCellSize;
	/// <summary>
	/// Scrolls cardHodler from its current x to -distance over rouleTime, eased by rouleCurve. Each
	/// frame, any card that has passed left of firstCardPosition jumps one strip width forward,
	/// which makes the loop seamless. After a one-second pause it unlocks input, grants the reward
	/// and closes the doors.
	/// </summary>
	IEnumerator Anim()
    {
		Vector3 from=cardHodler.localPosition;
		Vector3 to=new Vector3(-distance,from.y,from.z);
		
        float lerp = 0;
        lockAll.SetActive(true);
        while (lerp<1)
        {
            lerp += 1 / rouleTime * Time.deltaTime;           
            cardHodler.localPosition=from+(to-from)*rouleCurve.Evaluate(lerp);
            for (int i = 0; i < cardsShop.Count; ++i)
            {
				if(cardsShop[i].transform.position.x < firstCardPosition.x)
				{
                    SoundEventManager.I.PlayLocked(sfx_animRoulette);
                    cardsShop[i].transform.localPosition+=new Vector3(roulette.rect.size.x,0,0);
					// childCount-2 places the wrapped card just before the trailing spacer, which
					// stays last.
					cardsShop[i].transform.SetSiblingIndex(cardHodler.childCount-2);
				}
            }
            yield return null;
        }
        yield return new WaitForSeconds(1);
        lockAll.SetActive(false);
        go_BtnFreeCrystals.SetActive(true);
        AddReward();
        ResetAnimOpen(false);
		animRoulette=null;
    }
	/// <summary>
	/// Grants whatever the target card holds, then clears inAnim and restores the navigation UI,
	/// ending the spin.
	/// </summary>
	void AddReward()
	{
		ItemType it=cardsShop[targetCard].itemConfig.itemType;
        int itemID=cardsShop[targetCard].itemConfig.itemID;
		int amount=cardsShop[targetCard].itemConfig.itemAmount;

        MainMenu.I.giftsParam.DisplayAndGive(it, itemID, amount);
		//Recompense
		inAnim=false;
        Show_NavigationUI(true);

        maskCanvas.overrideSorting = false;
	}
	/// <summary>
	/// Init runs first because Init(false) resets card slots and, on first use, builds
	/// cardsDropRate. It then draws a target and sets the scroll distance to minTours strip widths,
	/// plus the card's x, plus a random offset inside its margins. For example, with width 1690, 10
	/// tours, x 400 and a card 200 wide, the distance is 17300 ± 75.
	/// </summary>
	void setTarget()
	{
        
	    if(needToInit())
            Init(true,fromReset:false);
        else Init(false,fromReset: false);

        // IndexOf maps the weighted entry back to its slot in cardsShop.
        targetCard=cardsShop.IndexOf(cardsDropRate[Random.Range(0,cardsDropRate.Count )]);
		
		for (int i=0;i<cardsShop.Count;i++)
		{
			cardsShop[i].forceWidth();
		}
		
		RectTransform tgtCardRect = cardsShop[targetCard].GetComponent<RectTransform>();
        float posCard = tgtCardRect.transform.localPosition.x;
		distance=roulette.sizeDelta.x*minTours+posCard+ Random.Range(-tgtCardRect.sizeDelta.x/2+marging,tgtCardRect.sizeDelta.x/2-marging);
        
		OpenRoulette();
		
	}
    /// <summary>
    /// Hides the main and top panels during a spin and shows them again afterwards.
    /// </summary>
    void Show_NavigationUI(bool show)
    {
        MainMenu.I.pan_mainUI.SetActive(show);
        LevelSelector.I.pan_TopUI.SetActive(show);
    }
}
