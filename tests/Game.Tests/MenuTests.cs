using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Drives the LevelSelector scene's menus on a fresh profile and ends each test with no engine
/// exception recorded.
/// </summary>
public class MenuTests : EngineTest
{
    /// <summary>
    /// Loads a fresh LevelSelector. Calling it again rebuilds the map from the current prefs.
    /// </summary>
    static void Open()
    {
        Scenes.Register();
        EngineLoop.LoadFirstScene("LevelSelector");
        EngineLoop.Run(2);
    }

    /// <summary>
    /// Clicks the button and then runs 30 frames, which the checks after each click rely on.
    /// </summary>
    static void Click(AdvancedButton b)
    {
        b.OnPointerClick(new PointerEventData());
        EngineLoop.Run(30);
    }

    static void Back()
    {
        StartTests.Back();
        EngineLoop.Run(30);
    }

    [Fact]
    public void LockedLevelDoesNotStart_UnlockedOneOpensPreLevelThatLoadsInGame()
    {
        Open();
        var ls = LevelSelector.I;
        Assert.False(ls.levels[0].locked);
        Assert.True(ls.levels[1].locked);
        var pre = ls.preLevel;

        // The banner ad shows on the map until a popup hides it.
        Assert.True(PluginScript.Instance.listAds[0].shown);
        Click(ls.levels[1].GetComponent<AdvancedButton>());
        Assert.False(pre.pan_classic.gameObject.activeSelf);
        // the "Locked" help popup hides the banner; a tap on it closes it, and so does the back key
        var popup = MainMenu.I.helpButton.pan_helpPopup;
        Assert.True(popup.activeSelf);
        Assert.False(PluginScript.Instance.listAds[0].shown);
        Click(popup.GetComponent<AdvancedButton>());
        Assert.False(popup.activeSelf);
        Click(ls.levels[1].GetComponent<AdvancedButton>());
        Back();
        Assert.False(popup.activeSelf);

        Click(ls.levels[0].GetComponent<AdvancedButton>());
        Assert.True(pre.pan_classic.gameObject.activeSelf);
        Assert.Equal(0, Data.I.pref_lastLevel.val);

        // Infinite is set beforehand to show that starting a level from the pre-level panel
        // switches the mode back to Normal.
        Data.I.pref_lastMode.val = IngameMode.Infinite;
        pre.GoToInGame();
        EngineLoop.Step();
        Assert.Equal(IngameMode.Normal, Data.I.pref_lastMode.val);
        Assert.Equal(LoadingScreen.LoadingTo.InGame, LoadingScreen.currentScene);
        Assert.Equal("Loading", SceneManager.GetActiveScene().name);

        // level 0 done: level 1 opens, and an SOS mission waits on level 0
        Data.I.pref_missionsDone[0, 0, 0] = true;
        Open();
        ls = LevelSelector.I;
        Assert.False(ls.levels[1].locked);
        Assert.True(ls.levels[2].locked);
        Click(ls.levels[0].GetComponent<AdvancedButton>());
        // Once level 0 is done, its pre-level panel offers its SOS mission.
        Assert.True(ls.preLevel.pan_sos.gameObject.activeSelf);
        ls.preLevel.GoToInGame();
        Assert.Equal(IngameMode.Sos, Data.I.pref_lastMode.val);
        Assert.True(Data.I.pref_sos_started.val);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void CardGaugeFollowsCount_EvolutionRaisesTier_SelectorEquips()
    {
        Open();
        var mm = MainMenu.I;
        // a locked config says from which level it opens
        Click(mm.btn_configs[1]);
        // Config 1 is locked, so the current config stays 0 and the help popup opens.
        Assert.Equal(0, Data.I.pref_currentConfig.val);
        Assert.True(mm.helpButton.pan_helpPopup.activeSelf);
        Click(mm.helpButton.pan_helpPopup.GetComponent<AdvancedButton>());
        // a fresh profile's empty passive slot opens the selector: its first passive is equipped
        Assert.False(mm.weapons[4].GetComponentInChildren<SelectCard>(true).gameObject.activeSelf);
        Data.AddWeapon(Data.WeaponType.Passif, 2);
        Click(mm.weapons[4].GetComponent<AdvancedButton>());
        Click(mm.gridSelector.GetComponentsInChildren<SelectCard>()[2].advBtn);
        Assert.Equal(2, Data.I.pref_configPassif[0]);
        Click(mm.pan_shipSelector.transform.Find("Close").GetComponent<AdvancedButton>());
        Assert.False(mm.pan_shipSelector.activeSelf);
        Assert.True(mm.weapons[4].GetComponentInChildren<SelectCard>().gameObject.activeSelf);

        Data.AddWeapon(Data.WeaponType.Ship, 0, 4);
        mm.Go_Config();
        var card = mm.weapons[0].GetComponentInChildren<SelectCard>();
        // 4 cards out of the 10 needed give a gauge of 0.4.
        Assert.Equal("4/10", card.txt_gauge.text);
        Assert.Equal(0.4f, card.sld_gauge.value, 3);
        Assert.Equal("1", card.txt_level.text);
        // its preview fires the ship's weapon on the beat, and the bullets fly up
        EngineLoop.Run(60);
        var shots = card.weaponIcon.GetComponentInChildren<Bullets>();
        Assert.True(shots.count >= 2);
        Assert.True(shots.bullets[0].center.y > 0.3f);

        // 10 more cards through the reward popup, then evolve
        mm.giftsParam.DisplayAndGive(RouletteShop.ItemType.Ship, 0, 10);
        EngineLoop.Run(150);
        // 4 + 10 = 14 cards, more than the 10 needed, so the gauge shows MAX and evolving is
        // allowed.
        Assert.Equal(14, Data.I.pref_nbShip[0]);
        Assert.Equal("MAX", mm.giftsParam.txt_gaugeProgress.text);
        var evolve = mm.giftsParam.evolveCard;
        Assert.True(evolve.btn_evolve.interactable);
        Click(evolve.btn_evolve);
        EngineLoop.Run(60);
        Assert.Equal(1, Data.GetItemTiers(Data.WeaponType.Ship, 0));
        // Evolving uses 10 of the 14 cards, leaving 4 toward the 30 that tier 1 needs.
        Assert.Equal("4/30", card.txt_gauge.text);

        // the active slot: its holder opens the selector, an owned card equips it
        Data.AddWeapon(Data.WeaponType.Actif, 2);
        Click(mm.weapons[3].GetComponentInChildren<SelectCard>().advBtn);
        Assert.True(mm.pan_shipSelector.activeSelf);
        var grid = mm.gridSelector.GetComponentsInChildren<SelectCard>();
        Assert.Equal(Data.nbActifs, grid.Length);
        // Active 1 is not owned, so it is not equipped and the help popup opens. Only active 2 was
        // added.
        Click(grid[1].advBtn);
        Assert.Equal(0, Data.I.pref_configActif[0]);
        Assert.True(mm.helpButton.pan_helpPopup.activeSelf);
        Click(mm.helpButton.pan_helpPopup.GetComponent<AdvancedButton>());
        Click(grid[2].advBtn);
        Assert.Equal(2, Data.I.pref_configActif[0]);
        // the back key closes the selector too, the card back in its slot; a main weapon already in another slot swaps with the slot's one
        Assert.Same(mm.targetCardPos, mm.weapons[3].parent);
        Back();
        Assert.False(mm.pan_shipSelector.activeSelf);
        Assert.Equal("Slot3", mm.weapons[3].parent.name);
        Click(mm.weapons[0].GetComponentInChildren<SelectCard>().advBtn);
        Click(mm.gridSelector.GetComponentsInChildren<SelectCard>()[2].advBtn);
        // Picking main weapon 2 for the first slot swaps it with the slot holding 2: the slots
        // were 0, 1, 2 and become 2, 1, 0.
        Assert.Equal(new[] { 2, 1, 0 }, new[] { Data.I.pref_configMain1[0], Data.I.pref_configMain2[0], Data.I.pref_configMain3[0] });
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void RouletteShopPaysSpinsGrantsAndRefills()
    {
        Open();
        // today's 8 lots, saved: all the starter avatar, which the player owns already
        var lots = new PlayerPreferenceArrayInt[] { new PlayerPreferenceArrayInt { key = "pref_itemsType" }, new PlayerPreferenceArrayInt { key = "pref_itemsAmount" } };
        for (int i = 0; i < 8; i++) { lots[0][i] = (int)RouletteShop.ItemType.Avatar; lots[1][i] = 1; }
        // Setting the reset time to now keeps the shop on these lots.
        Data.I.pref_lastShopReset.val = DateTime.Now;
        Data.I.pref_crystals.val = 2;
        var mm = MainMenu.I;
        mm.Go_Shop();
        EngineLoop.Run(70);
        var shop = mm.pan_buyCards.GetComponent<RouletteShop>();
        Assert.All(shop.cardsShop, c => Assert.Equal(RouletteShop.ItemType.Avatar, c.itemConfig.itemType));

        Click(shop.btnPayCrystals);
        // 2 crystals are too few for a spin: nothing is paid and the help popup opens.
        Assert.Equal(2, Data.I.pref_crystals.val);
        Assert.True(mm.helpButton.pan_helpPopup.activeSelf);

        Data.I.pref_crystals.val = 7;
        Click(shop.btnPayCrystals);
        // With 7 crystals the spin goes through and costs 5, leaving 2.
        Assert.Equal(2, Data.I.pref_crystals.val);
        Assert.True(shop.ShopInAnim());
        Assert.True(EngineLoop.RunUntil(() => !shop.ShopInAnim()));
        EngineLoop.Run(60);
        var popup = mm.giftsParam;
        Assert.Equal(RouletteShop.ItemType.Avatar, popup.GetComponentInChildren<ShopItem>().itemConfig.itemType);
        popup.ClosePopup();
        // The avatar is already owned, so it is turned into 500 coins instead.
        Assert.Equal(500, Data.I.pref_coins.val);

        Data.I.pref_nbFreeShop.val = 1;
        EngineLoop.Run(70);
        Click(shop.btnPayFree.GetComponent<AdvancedButton>());
        Assert.Equal(0, Data.I.pref_nbFreeShop.val);
        Assert.True(EngineLoop.RunUntil(() => !shop.ShopInAnim()));

        Click(shop.btnPayVideo);
        Assert.True(shop.ShopInAnim());
        Assert.False(Data.I.pref_videoShopAvailable.val);
        Assert.True(EngineLoop.RunUntil(() => !shop.ShopInAnim()));
        // The crystal, free and video spins each count once.
        Assert.Equal(3, Data.I.pref_quests_CountRouletteShop.val);

        // after the reset time, new lots
        Data.I.pref_lastShopReset.val = DateTime.Now.AddMinutes(-Data.minutesBetweenShopResets - 1);
        EngineLoop.Run(70);
        Assert.Contains(shop.cardsShop, c => c.itemConfig.itemType == RouletteShop.ItemType.Ship);
        Assert.True(Data.I.pref_lastShopReset.val > DateTime.Now.AddMinutes(-2));
        Assert.Empty(EngineLoop.exceptions);
    }

    /// <summary>
    /// Writes the last spin time straight to its pref, as the given number of hours from now.
    /// </summary>
    static void LastSpin(int hours)
    {
        new PlayerPreferenceDateTime { key = "pref_lastRouletteRun", defaultValue = new SerDateTime() }.val = DateTime.Now.AddHours(hours);
    }

    [Fact]
    public void WheelSpinsOncePerPeriodGivesItsSegmentAndShowsTimeLeft()
    {
        // A spin 13 hours ago leaves the free spin ready.
        LastSpin(-13);
        Open();
        var wheel = UnityEngine.Object.FindObjectOfType<Roulette>();
        Assert.True(wheel.buttonShowRouletteReady.activeSelf);
        Click(wheel.buttonShowRouletteReady.GetComponent<AdvancedButton>());
        Assert.True(wheel.roulette_toujours_active.activeSelf);
        wheel.Run();
        EngineLoop.Run(60 * 8);
        var lit = wheel.recompenses.Single(g => g.light);
        // A gift segment gives one free shop token instead of coins.
        Assert.Equal(lit.mayBeGift ? 0 : lit.recompense, Data.I.pref_coins.val);
        Assert.Equal(lit.mayBeGift ? 1 : 0, Data.I.pref_nbFreeShop.val);
        Assert.False(wheel.roulette_toujours_active.activeSelf);
        Assert.True(wheel.buttonShowOtherButton.activeSelf);

        // 8 hours later: the time left to the free spin, or a video
        LastSpin(-8);
        Open();
        wheel = UnityEngine.Object.FindObjectOfType<Roulette>();
        Assert.True(wheel.buttonShowRouletteWithTimer.activeSelf);
        // 8 hours after a spin with a 12-hour period, about 4 hours are left. The time shows 03:59
        // or 04:00 depending on the second.
        Assert.Matches("0(3:59|4:00)", wheel.TimerButton.text);
        AndroidPlugin.Adskit.videoResult = AndroidPlugin.Adskit.VideoResult.Skipped;
        // A skipped video does not open the wheel. The finally block restores Finished so later
        // tests still get their videos.
        try { wheel.ClickedProxyVideoMenu(); EngineLoop.Run(2); } finally { AndroidPlugin.Adskit.videoResult = AndroidPlugin.Adskit.VideoResult.Finished; }
        Assert.False(wheel.roulette_toujours_active.activeSelf);
        wheel.ClickedProxyVideoMenu();
        EngineLoop.Run(2);
        Assert.True(wheel.roulette_toujours_active.activeSelf);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void DailyGiftClaimedTodayNextOneTomorrowMissedDayResetsTheRow()
    {
        Open();
        var mm = MainMenu.I;
        Assert.True(mm.pan_config.activeSelf);
        LevelSelector.I.mainMenuSliders[0].slider.value = 0;
        Assert.False(mm.pan_config.activeSelf);
        var dg = mm.pan_dailyGifts.GetComponent<DailyGifts>();
        var gift = dg.CurrentItem;
        Assert.Equal(0, gift.pickIndice);
        Assert.Equal(9, dg.GetComponentsInChildren<GiftItem>().Length);
        Click(gift.btn);
        EngineLoop.Run(60);
        var cfg = gift.itemConfig;
        // The gift pays either coins or crystals, in the amount its config states.
        Assert.Equal(cfg.itemAmount, cfg.itemType == RouletteShop.ItemType.Coins ? Data.I.pref_coins.val : Data.I.pref_crystals.val);
        Assert.Null(dg.CurrentItem);
        Assert.False(gift.btn.interactable);

        // Moving the start date back a day and re-enabling the object makes the gifts re-evaluate
        // as on a new day.
        Action nextDay = () => { dg.startDate = dg.startDate.AddDays(-1); dg.gameObject.SetActive(false); dg.gameObject.SetActive(true); };
        nextDay();
        Assert.Equal(1, dg.CurrentItem.pickIndice);
        Assert.Equal(GiftItem.GiftType.Done, gift.giftState);
        nextDay();
        // Two days with no claim reset the row to its first gift, and last_pick goes back to -1.
        nextDay();
        Assert.Equal(0, dg.CurrentItem.pickIndice);
        Assert.Equal(-1, Data.I.pref_last_pick.val);

        // the whole row claimed day after day (the gift shown for each day): the day after the last one starts a new row
        for (int day = 0; day < dg.nbr_continuous; day++) { Click(dg.GetComponentsInChildren<GiftItem>().Single(g => g.pickIndice == day).btn); nextDay(); }
        Assert.Equal(-1, Data.I.pref_last_pick.val);
        Assert.Equal(0, dg.CurrentItem.pickIndice);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void QuestProgressFromPrefsClaimedOnce_DailyQuestsResetAfter12HoursOrPaid()
    {
        Open();
        MainMenu.I.Go_Quests();
        EngineLoop.Run(5);
        var pan = MainMenu.I.pan_quests;

        // the daily quests first: each counts from its reset
        var daily = pan.GetComponentInChildren<DailyQuests>();
        var picked = Enumerable.Range(0, 5).Select(i => Data.I.pref_quests_daily_picked[i]).ToArray();
        // The five daily quests picked are all different.
        Assert.Equal(5, picked.Distinct().Count());
        var d = pan.GetComponentsInChildren<QuestsItem>()[0];
        Assert.True(d.item.quests.daily);
        // Raises the quest's pref by exactly its current rank's goal, so the quest can be claimed.
        d.item.pref.value += d.item.values[d.item.rang];
        EngineLoop.Run(2);
        Click(d.btn);
        Assert.Equal(1, Data.I.pref_quests_count_daily_quests.val);
        Assert.True(d.item.done);
        EngineLoop.Run(60);
        MainMenu.I.giftsParam.ClosePopup();

        Data.I.pref_quests_daily_reset_date.val = DateTime.Now.AddHours(-11);
        EngineLoop.Run(5);
        // After 11 hours the daily quests have not reset yet.
        Assert.True(Data.I.pref_quests_daily_reset_date.val < DateTime.Now.AddHours(-10));
        Data.I.pref_quests_daily_reset_date.val = DateTime.Now.AddHours(-13);
        EngineLoop.Run(5);
        // After 13 hours they reset, so the reset date is renewed to now.
        Assert.True(Data.I.pref_quests_daily_reset_date.val > DateTime.Now.AddMinutes(-1));

        var spawn = daily.GetComponent<DailyQuestsGraphicalSpawn>();
        Data.I.pref_crystals.val = 4;
        Data.I.pref_quests_daily_reset_date.val = DateTime.Now.AddHours(-1);
        Click(spawn.buttonReset);
        // 4 crystals are too few for a paid reset, so the date stays an hour old.
        Assert.True(Data.I.pref_quests_daily_reset_date.val < DateTime.Now.AddMinutes(-50));
        Data.I.pref_crystals.val = 9;
        Click(spawn.buttonReset);
        // With 9 crystals the paid reset costs 5 and renews the date.
        Assert.Equal(4, Data.I.pref_crystals.val);
        Assert.True(Data.I.pref_quests_daily_reset_date.val > DateTime.Now.AddMinutes(-1));

        // the quests: progress from the prefs, each level claimed once
        Data.I.pref_quests_total_killed.val = 15;
        pan.GetComponentInChildren<SwitchQuests>().swm.slider.value = 1;
        EngineLoop.Run(5);
        var kill = pan.GetComponentsInChildren<QuestsItem>().First(q => q.item.name == "kill");
        // 15 kills complete the first goal of 10.
        Assert.Equal("10 / 10", kill.txtNumber.text);
        Assert.Equal("Kill 10 enemies", kill.txtTitle.text);
        // No quest title is left as an untranslated key.
        Assert.DoesNotContain(pan.GetComponentsInChildren<QuestsItem>(true), q => q.txtTitle.text.StartsWith("quests_"));
        int coins = Data.I.pref_coins.val;
        Click(kill.btn);
        EngineLoop.Run(60);
        Assert.Equal(coins + 100, Data.I.pref_coins.val);
        Assert.False(kill.btnContainer.activeSelf);
        // After the claim, the 5 kills left over (15 - 10) count toward the next goal of 10.
        Assert.Equal("5 / 10", kill.txtNumber.text);
        // A second click goes straight to the button and pays nothing more.
        kill.btn.OnPointerClick(new PointerEventData());
        EngineLoop.Run(60);
        Assert.Equal(coins + 100, Data.I.pref_coins.val);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void TopBarAvatarXpGaugeAndCoinsForCrystals()
    {
        Open();
        var top = TopUI.I;
        // 4.5 levels of XP fill half the gauge.
        Data.I.pref_playerExp.val = Data.XpPerPlayerLevel * 4 + Data.XpPerPlayerLevel / 2;
        Assert.Equal(0.5f, top.xpGauge.value, 3);
        // At this XP the second config, locked on a fresh profile, is open.
        Assert.True(MainMenu.I.btn_configs[1].interactable);

        Data.AddAvatar(5);
        Click(top.btn_avatar);
        var avatars = top.gridSelector.GetComponentsInChildren<SelectAvatar>();
        Assert.Equal(Data.nbAvatars, avatars.Length);
        Click(avatars.First(a => a.config.itemID == 6).advBtn);
        // Avatar 6 is not owned, so the current avatar stays 0.
        Assert.Equal(0, Data.I.pref_currentAvatar.val);
        Click(avatars.First(a => a.config.itemID == 5).advBtn);
        Assert.Equal(5, Data.I.pref_currentAvatar.val);
        Assert.False(top.popup_avatarSelector.activeSelf);

        Data.I.pref_crystals.val = 2;
        Click(top.btn_coins);
        top.coinSlider.value = 2;
        // Each crystal buys 1200 coins: 2 crystals give 2400.
        Assert.Equal("2400", top.txt_nbCoins.text);
        Click(top.popup_buyCoins.transform.Find("Less").GetComponent<AdvancedButton>());
        Assert.Equal("1200", top.txt_nbCoins.text);
        Click(top.popup_buyCoins.transform.Find("More").GetComponent<AdvancedButton>());
        Assert.Equal("2", top.txt_nbCrystals.text);
        Click(top.btn_buyCoinsWithCrystals);
        EngineLoop.Run(60);
        Assert.Equal(0, Data.I.pref_crystals.val);
        Assert.Equal(2400, Data.I.pref_coins.val);
        Click(MainMenu.I.helpButton.pan_helpPopup.GetComponent<AdvancedButton>());
        // With no crystals left, the purchase does nothing and the help popup opens.
        Click(top.btn_buyCoinsWithCrystals);
        Assert.Equal(2400, Data.I.pref_coins.val);
        Assert.True(MainMenu.I.helpButton.pan_helpPopup.activeSelf);
        MainMenu.I.giftsParam.ClosePopup();
        Click(top.btn_buyCoinsWithVideo.GetComponent<AdvancedButton>());
        EngineLoop.Run(60);
        // The video adds 10000 coins: 2400 + 10000 = 12400.
        Assert.Equal(12400, Data.I.pref_coins.val);
        MainMenu.I.giftsParam.ClosePopup();
        Click(top.popup_buyCoins.transform.Find("Close").GetComponent<AdvancedButton>());
        Assert.False(top.popup_buyCoins.activeSelf);
        Click(top.btn_coins); // closed, it opens again
        Assert.True(top.popup_buyCoins.activeSelf);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void HelpShopSellsForCoinsVideoOrFreeItemsForTheLevel()
    {
        // the help shop of the level start, in the game scene, before the finger starts the level
        Scenes.Register();
        // The game scene is loaded on its own, and the test waits for the start panel that comes
        // before the finger starts the level.
        EngineLoop.LoadFirstScene("InGame");
        Assert.True(EngineLoop.RunUntil(() => Menu.I.pan_startPlaying.activeSelf, 60));
        var help = Menu.I.helpItems;
        var weapons = GlobalWeapons.I;
        Data.I.pref_coins.val = 999;
        Data.I.pref_consommables[1] = 1;
        help.UpdateStates();
        // The active weapon costs 1000 coins, one more than the 999 set here.
        Assert.Equal("1000", help.txt_free[0].text);
        Assert.Equal("Free [1]", help.txt_free[1].text);

        // not enough coins for the active weapon: the top bar's popup says so
        help.AddActiveWeapon();
        Assert.True(Menu.I.topUI.helpButton.pan_helpPopup.activeSelf);
        Assert.Equal("Not enough coins!", Menu.I.topUI.helpButton.txt_helpPopup.text);
        Assert.Equal(999, Data.I.pref_coins.val);
        Click(Menu.I.topUI.helpButton.pan_helpPopup.GetComponent<AdvancedButton>());

        // the free shield is put on for the level
        Click(help.advBtns[1]);
        Assert.True(help.items[1].activeSelf);
        Assert.Equal(0, Data.I.pref_consommables[1]);
        Assert.False(help.advBtns[1].interactable);
        // Using the free shield counts toward its help item quest.
        Assert.Equal(1, Data.I.pref_quests_help_item[1]);

        // with the coins, the active weapon is bought and armed
        Data.I.pref_coins.val = 1000;
        int ammo = weapons.current.ammo;
        Click(help.advBtns[0]);
        Assert.Equal(0, Data.I.pref_coins.val);
        Assert.Equal(ammo + 1, weapons.current.ammo);

        // the protect ball for a video
        Click(help.advBtns[2]);
        Assert.Equal("1", help.txt_nbActivates[2].text);

        // double rewards for a video, in infinite mode
        Data.I.pref_lastMode.val = IngameMode.Infinite;
        help.UpdateStates();
        Assert.True(help.advBtns[3].gameObject.activeSelf);
        Click(help.advBtns[3]);
        Assert.True(weapons.DoubleRewardsEnabled);
        Assert.Equal(AndroidPlugin.Adskit.VideoResult.Finished, AndroidPlugin.Adskit.videosShown.Last());

        // the next level starts without them
        help.Reset();
        Assert.False(weapons.DoubleRewardsEnabled);
        Assert.False(help.items[1].activeSelf);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void Rules_CardsPerRarityAndTier_DifficultiesOpenInTurn_DuplicatesWorthCoins()
    {
        Open();
        var card = MainMenu.I.weapons[0].GetComponentInChildren<SelectCard>();
        Data.AddWeapon(Data.WeaponType.Ship, 10, 1);
        Data.AddWeapon(Data.WeaponType.Ship, 6, 1);
        var shown = new Func<int, int, string>((id, tier) => { Data.I.pref_tiersShip[id] = tier; card.UpdateState(Data.WeaponType.Ship, id); return card.txt_gauge.text; });
        // Ship 10 needs 2 cards, then 6, then shows MAX at tier 2. Ship 6 needs 5, then 15.
        Assert.Equal(new[] { "1/2", "1/6", "MAX", "1/5", "1/15" }, new[] { shown(10, 0), shown(10, 1), shown(10, 2), shown(6, 0), shown(6, 1) });
        Assert.False(card.icn_canEvolve.activeSelf);

        var sd = LevelSelector.I.preLevel.selectDifficulties;
        Data.I.pref_lastDifficulty.val = 2;
        sd.Refresh();
        // Difficulty 2 is saved but not open, so Refresh falls back to 0.
        Assert.Equal(0, Data.I.pref_lastDifficulty.val);
        Data.I.pref_missionsDone[0, 0, 0] = true;
        sd.Select(2);
        Assert.Equal(0, Data.I.pref_lastDifficulty.val);
        sd.Select(1);
        // With level 0 done, difficulty 1 opens but 2 is still refused: the difficulties open one
        // after the other.
        Assert.Equal(1, Data.I.pref_lastDifficulty.val);

        var popup = MainMenu.I.giftsParam;
        Func<RouletteShop.ItemType, int, int> coins = (type, id) => popup.GetAmoutToConvert(new RouletteShop.ItemConfig { itemType = type, itemID = id, itemAmount = 1 });
        // A duplicate's coin value depends on the item: ship 10 20000, ship 6 10000, ship 0 5000,
        // an avatar 500, coins 0.
        Assert.Equal(new[] { 20000, 10000, 5000, 500, 0 }, new[] { coins(RouletteShop.ItemType.Ship, 10), coins(RouletteShop.ItemType.Ship, 6), coins(RouletteShop.ItemType.Ship, 0), coins(RouletteShop.ItemType.Avatar, 0), coins(RouletteShop.ItemType.Coins, 0) });
        Assert.Empty(EngineLoop.exceptions);
    }
}
