using System;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;
using UnityEngine.UI;
using Xunit;
using Plugin = AndroidPlugin;

public class PlatformTests : GameSceneTest
{

    // A component on its own object, with the fields the scene gives it; Awake runs once the object is active.
    static T Make<T>(Transform parent = null, params (string field, object value)[] fields) where T : Component
    {
        var go = new GameObject(typeof(T).Name, typeof(RectTransform));
        go.SetActive(false);
        if (parent) go.transform.SetParent(parent, false);
        var c = go.AddComponent<T>();
        foreach (var f in fields) Set(c, f.field, f.value);
        go.SetActive(true);
        return c;
    }

    // A screen part as its scene holds it: T on its own object and, `depth` levels down, every empty object field of
    // the game's components pointing at a child object made for it (or at the parent that has that component).
    static T Build<T>(Action<T> scene = null, int depth = 2, bool active = true) where T : Component
    {
        var go = new GameObject(typeof(T).Name, typeof(RectTransform));
        // Inactive while the scene callback and Fill run. With active false it stays inactive and
        // serves as a prefab (the shop card and reward popup).
        go.SetActive(false);
        var c = go.AddComponent<T>();
        scene?.Invoke(c);
        Fill(c, depth);
        go.SetActive(active);
        return c;
    }

    static Component Fill(Component c, int depth)
    {
        // Walks up the class chain only while the type is in the game's assembly, so Unity's own
        // base classes are never filled.
        for (var t = c.GetType(); t.Assembly == typeof(Data).Assembly; t = t.BaseType)
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                var ft = f.FieldType;
                // Skips fields Unity would not serialize and fields already set. The cast lets
                // Unity's null check count destroyed objects as empty.
                if (f.IsDefined(typeof(NonSerializedAttribute)) || !(f.IsPublic || f.IsDefined(typeof(SerializeField))) || (f.GetValue(c) as UnityEngine.Object) != null
                    || !(ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract && depth > 0)) continue;
                Component up = null;
                // An ancestor holding the field's type is reused, so a child part points back at
                // its owner instead of getting a copy. GameObject fields never match here.
                for (var p = c.transform.parent; p && !up; p = p.parent) up = ft == typeof(GameObject) ? null : p.GetComponent(ft);
                if (up) { f.SetValue(c, up); continue; }
                var child = new GameObject(f.Name, typeof(RectTransform));
                child.transform.SetParent(c.transform, false);
                // Transform fields take the child's own RectTransform, since a second Transform
                // can't be added. Other components are filled one level shallower.
                f.SetValue(c, ft == typeof(GameObject) ? child : typeof(Transform).IsAssignableFrom(ft) ? child.transform : Fill(child.AddComponent(ft), depth - 1));
            }
        return c;
    }

    // A tap once the home screen's transitions are over.
    static void Click(string button)
    {
        // Waits up to 200 frames for transitions to end, then lets 30 frames run after the tap.
        EngineLoop.RunUntil(() => !Object.FindObjectOfType<UI>().inAnim, 200);
        StartTests.Click(button);
        EngineLoop.Run(30);
    }

    [Fact]
    public void GameServicesSignInUnlockScoreAndEventsReachThePlugin()
    {
        // Both events start at 0 so the assertions below count only this level.
        Plugin.GameServices.Events.values["CgkE_levels_done"] = Plugin.GameServices.Events.values["CgkE_kills"] = 0; // the game's events on the service
        StartTests.StartToHome();
        var panel = Object.FindObjectOfType<GPGSPanel>();
        Assert.False(panel.achievement.interactable);

        Click("Connect");
        Assert.True(Plugin.GameServices.isSignedIn());
        Assert.True(panel.achievement.interactable);
        Assert.Contains(Plugin.Analytics.tracked, t => t.EndsWith("/GameServices/Connect"));
        Click("ShowGPGS");
        Click("Achievements");
        Assert.Equal(1, Plugin.GameServices.Achievements.shown);

        // A level played to its end unlocks its achievement, and the counts reach their events.
        Hold(Open());
        Assert.True(EngineLoop.RunUntil(() => GoodJobManager.instance.isActive, 3600), "the good job screen");
        EngineLoop.Run(60 * 11);
        Assert.Contains("CgkI_first_level", Plugin.GameServices.Achievements.unlocked);
        Assert.Equal(1, Plugin.GameServices.Events.values["CgkE_levels_done"]);
        Assert.Equal(Data.I.pref_quests_total_killed.val, Plugin.GameServices.Events.values["CgkE_kills"]);
    }

    [Fact]
    public void AnalyticsABGroupAppOfTheDayAndNotifications()
    {
        // From the start: the app of the day is asked of the plugin; a tap on the one it offers is logged and opens its page.
        Plugin.Mmusia.appOfTheDay = "x§http://icons.example/a.png§app42§http://store.example/app42";
        StartTests.StartToHome();
        EngineLoop.Run(90);
        Assert.Contains("sendAppOfTheDay", Plugin.Mmusia.calls);
        var console = Console.Out;
        var output = new System.IO.StringWriter();
        // OpenURL is checked through console output. The original writer is restored in finally
        // even if the tap throws.
        Console.SetOut(output);
        try { Click("AppOfTheDay"); }
        finally { Console.SetOut(console); }
        Assert.Contains("logAppOfDayClick app42", Plugin.Mmusia.calls);
        Assert.Contains("OpenURL http://store.example/app42", output.ToString());

        CommonAnalytics.TrackNewGame(new CommonAnalytics.ModePackLevel("Normal", 2, 7));
        CommonAnalytics.TrackBuyOk("pack_starter");
        // Only the last two entries are compared. Pack and level are padded to four digits, so 2
        // and 7 become "0002-0007".
        Assert.Equal(new[] { "NewGame/Normal/0002-0007", "InApp/BuyOk/pack_starter" }, Plugin.Analytics.tracked.ToArray()[^2..]);

        // Leaving the menus with the next SOS due later schedules its notification for that date.
        var date = DateTime.Now.AddHours(3);
        Data.I.pref_next_sos_available_date.val = date;
        Click("Play");
        var alert = Assert.Single(Plugin.Alerts.scheduled);
        // A two-second tolerance, since the scheduled date need not match to the tick.
        Assert.True(Math.Abs((alert.date - date).TotalSeconds) < 2);

        // The A/B group is drawn once and kept by the next run (whose own draw would give the other group).
        int group = PlayerPrefs.GetInt("abtesting_group");
        SavedDataTests.NewRun(dataPath);
        // A fixed seed makes the second run's own draw predictable.
        UnityEngine.Random.seed = 3;
        // Cleared so the new run starts at the home screen and not at the last loading target.
        LoadingScreen.loadingTo = LoadingScreen.comeFrom = LoadingScreen.LoadingTo.Empty;
        StartTests.StartToHome();
        var ab = "ABTesting/group" + group + "/version" + Application.version;
        // The same group is tracked twice, once per run, so the second run kept the stored group.
        Assert.Equal(new[] { ab, ab }, Plugin.Analytics.tracked.FindAll(t => t.StartsWith("ABTesting")));

        // In game, a reward notice shows on the side of the UI the player chose.
        var d = Data.I;
        var notice = Build<InGame_MessageNotif>(m => m.icns = new Sprite[11], 1);
        notice.pan_notif_L.SetActive(false);
        notice.pan_notif_R.SetActive(false);
        EngineLoop.Step();
        notice.AddNotif(RouletteShop.ItemType.Coins, 500);
        Assert.True(notice.pan_notif_L.activeSelf);
        Assert.Equal("+500", notice.txt_notif_L.text);
        notice.HideNotif();
        // The hide is finished before the next notice, so the right-hand panel is used.
        notice.EndHideNotif();
        d.pref_uiMode.val = Data.ConfigUIMode.Droite;
        notice.AddNotif(RouletteShop.ItemType.Crystals, 20);
        Assert.True(notice.pan_notif_R.activeSelf);
        Assert.Equal("+20", notice.txt_notif_R.text);
    }

    // What the shop screens share: the sprites, the texts, the reward popup (hidden until a reward shows) and the help popup.
    static (PopupReward popup, HelpButton help) Shop()
    {
        var lib = Make<SpritesLib>(null, ("rarityColor", new Color[3]), ("rarityBGColor", new Color[3]), ("rarityTextColor", new Color[3]),
            ("card_background", new Sprite[11]), ("crystals", new Sprite[1]), ("coins", new Sprite[1]),
            ("l_avatars", new[] { new SpritesLib.Avatars(), new SpritesLib.Avatars(), new SpritesLib.Avatars(), new SpritesLib.Avatars(), new SpritesLib.Avatars(), new SpritesLib.Avatars() }));
        Make<TextManager>();
        var card = Build<ShopItem>(i => i.gameObject.AddComponent<AspectRatioFitter>(), 1, false);
        // The popup is its own gift panel, so Fill adds no child for it.
        var popup = Build<PopupReward>(p => { Set(p, "pan_popupGift", p.gameObject); p.prefab_shopItem = card; }, 2, false);
        var help = Build<HelpButton>();
        Make<Text>(help.icn.transform);
        help.pan_helpPopup.SetActive(false);
        return (popup, help);
    }

    [Fact]
    public void BannersFollowCheckAdsAndARewardedVideoPaysOnlyWhenFinished()
    {
        var d = SavedDataTests.Boot();
        var (popup, help) = Shop();
        var canvas = Scenes.Canvas("Canvas").gameObject.AddComponent<CanvasScaler>();
        var banner = Make<AdsSprite>(canvas.transform, ("canvas", canvas.GetComponent<Canvas>()), ("indexPubPluginScript", 0));
        var ads = Make<CheckAds>(null, ("adsSprites", new[] { banner }));
        var top = Build<TopUI>(t =>
        {
            t.isPreLevelTopUI = true;
            t.giftsParam = popup;
            t.helpButton = help;
            t.txt_inAppPrices = new[] { Make<Text>(t.transform), Make<Text>(t.transform) };
        }, 1);
        EngineLoop.Run(2);

        ads.CheckPub();
        Assert.True(Plugin.Adskit.banners[0].shown);
        ads.HidePub();
        Assert.False(Plugin.Adskit.banners[0].shown);
        ads.ShowPub(0);
        Assert.True(Plugin.Adskit.banners[0].shown);
        // Once an in-app is bought, CheckPub hides the banner and deactivates its object.
        d.pref_inAppBuyed.val = 1;
        ads.CheckPub();
        Assert.False(Plugin.Adskit.banners[0].shown);
        Assert.False(banner.gameObject.activeSelf);

        foreach (var result in new[] { Plugin.Adskit.VideoResult.Skipped, Plugin.Adskit.VideoResult.Finished, Plugin.Adskit.VideoResult.Failed })
        {
            Plugin.Adskit.videoResult = result;
            Assert.True(VideoReward.Instance.IsReady());
            top.BuyCoinsWithVideo();
            EngineLoop.Run(60);
            // Coins add up across the loop: Skipped gives 0, Finished gives 10000, and Failed
            // leaves 10000, so only a finished video pays.
            Assert.Equal(result == Plugin.Adskit.VideoResult.Skipped ? 0 : 10000, d.pref_coins.val);
            // The help popup shows for every result except a finished video.
            Assert.Equal(result != Plugin.Adskit.VideoResult.Finished, help.pan_helpPopup.activeSelf);
            // Hidden again so the next result's check starts clean.
            help.pan_helpPopup.SetActive(false);
        }
        Assert.Empty(EngineLoop.exceptions);
    }

    // The level selector's in-app shop screen, reached from the top bar's crystals popup.
    static Transform InAppShop()
    {
        Scenes.Register();
        EngineLoop.LoadFirstScene("LevelSelector");
        EngineLoop.Run(2);
        var top = TopUI.I;
        Press(top.transform, "BtnCrystals");
        Press(top.popup_buyCrystals.transform, "Shop");
        Assert.True(MainMenu.I.pan_trueShop.activeSelf);
        return MainMenu.I.pan_trueShop.transform;
    }

    [Fact]
    public void PurchasesRewardOnlyWhenTheStoreSaysPaidAndRestoreBringsBackThePack()
    {
        var shop = InAppShop();
        var d = Data.I;
        // the crystals in-apps with their amount and the store's price
        Assert.Equal(new[] { "200", "900", "2200" }, Array.ConvertAll(new[] { 0, 1, 2 }, i => shop.Find("Crystals" + i + "/Amount").GetComponent<Text>().text));
        Assert.Equal(TextManager.translate["res_pay"].Replace("%1s", Plugin.Inapp.PRICE), shop.Find("Crystals0/Price").GetComponent<Text>().text);

        Press(shop, "Crystals0");
        Press(shop, "Packs/Pack0/Buy");
        Assert.Equal(0, d.pref_crystals.val);
        Assert.Equal(0, d.pref_avatars[21]);
        Assert.Equal(0, d.pref_inAppBuyed.val);
        Assert.False(PluginScript.Instance.listInApp[3].paid);

        Plugin.Inapp.testPaid = true;
        Press(shop, "Crystals0", 200);
        Assert.Equal(200, d.pref_crystals.val);
        Press(shop, "Packs/Pack0/Buy");
        Assert.Equal(1, d.pref_avatars[21]);
        Assert.Equal(1, d.pref_pack1Buyed.val);
        // Counts both paid purchases, the crystals and the pack.
        Assert.Equal(2, d.pref_inAppBuyed.val);
        Assert.True(PluginScript.Instance.listInApp[3].paid);
        Assert.Contains("InApp/BuyOk/pack_1", Plugin.Analytics.tracked);

        // A new phone: the store still holds the pack (the crystals were consumed); restore brings it back.
        SavedDataTests.NewRun(System.IO.Path.Combine(dataPath, "new"));
        shop = InAppShop();
        d = Data.I;
        Assert.False(PluginScript.Instance.listInApp[3].paid);
        Press(shop, "Restore");
        Assert.True(PluginScript.Instance.listInApp[3].paid);
        Assert.Equal(1, d.pref_avatars[21]);
        // Crystals are consumed and are not restored.
        Assert.Equal(0, d.pref_crystals.val);
        Assert.Empty(EngineLoop.exceptions);
    }
}
