/*
 * Builds the level selector scene in code. LevelSelector first makes sure the persistent managers
 * exist, then uses a MenuKit on a fresh canvas to build the help popup, the reward popup, the
 * in-app shop, the top bar, the main menu screens, the wheel and the level map, wiring fields and
 * click handlers as it goes. MenuKit keeps the root inactive and creates most nodes inactive,
 * adding components before activation so their Awake sees the fields already set; Done then
 * activates the canvas. The card and shop card prefabs are built once, cached, and cloned with
 * Instantiate. MenuCatalogue and MenuSprites fill GameLib and SpritesLib with what the menus read.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>The main menu (cards, shops, gifts, quests, wheel, top bar) and the level map with its pre-level panel.</summary>
    public static void LevelSelector()
    {
        // The managers are made before any menu component exists or wakes.
        LevelSelectorManagers();
        // The kit deactivates the canvas and adds a UI and a 1080×1920 reference CanvasScaler.
        var k = new MenuKit(Canvas("Canvas"));
        var root = k.root;
        var ui = k.ui;

        // top bar, help popup, reward popup
        var help = k.Help(root);
        var popup = k.Popup(root);
        // The in-app shop is built before the top bar so that the top bar reuses the shop screen's
        // amount and price texts instead of making its own.
        var shop = k.TrueShop(root, popup, help, out var amounts, out var prices);
        var top = k.TopBar(root, help, popup, amounts, prices);

        // main menu
        k.PreviewConfig();
        var mm = k.Add<MainMenu>(root, "MainMenu");
        mm.canvas = root.GetComponent<Canvas>();
        mm.ui = ui;
        mm.helpButton = help;
        mm.checkAds = root.gameObject.AddComponent<CheckAds>();
        mm.giftsParam = popup;
        mm.pan_mainUI = k.Node(root, "MainUI").gameObject;
        mm.dragParent = k.Node(root, "DragParent");
        // Config fills mm.pan_config, which the Navigation call below needs.
        k.Config(mm);
        mm.pan_dailyGifts = k.Gifts(root).gameObject;
        mm.pan_quests = k.QuestScreen(root);
        mm.pan_buyCards = k.Shop(root).gameObject;
        mm.pan_trueShop = shop.gameObject;
        // The screens' order sets the slider positions: 0 gifts, 1 quests, 2 config, 3 card shop,
        // 4 in-app shop; the crystals popup's Shop button below jumps to position 4.
        var nav = k.Navigation(mm.pan_dailyGifts, mm.pan_quests, mm.pan_config, mm.pan_buyCards, mm.pan_trueShop);
        // the top bar's crystals popup leads to the shop screen
        k.Btn(top.popup_buyCrystals.transform, "Shop", () => { top.Popup_BuyCrystals(false); top.EndAnimPopup(2); nav.sliderMenus.GetComponent<SliderWithMask>().SetPositionID(4); });
        // CheckAds handles the banner that Navigation made.
        mm.checkAds.adsSprites = new[] { nav.adsSprite };
        k.Wheel(root, popup);

        // level map
        var ls = root.gameObject.AddComponent<LevelSelector>();
        ls.ui = ui;
        ls.pan_TopUI = top.gameObject;
        // The map holds the navigation's own slider, so both act on the same menu position.
        ls.mainMenuSliders = new[] { nav.sliderMenus.GetComponent<SliderWithMask>() };
        ls.preLevel = k.PreLevelPanel(root);
        var map = k.Node(root, "Map");
        // One button per level, in world order.
        ls.levels = new LevelButton[Data.nbLevels];
        for (int i = 0; i < ls.levels.Length; i++)
        {
            // Example with levelsPerWorld taken as 5: i = 0, 5, 10 each begin a world and add that
            // planet's label before its levels, and i = 7 becomes level 2 of planet 1.
            if (i % Data.levelsPerWorld == 0)
                k.Planet(map, i / Data.levelsPerWorld);
            ls.levels[i] = k.Level(map, i / Data.levelsPerWorld, i % Data.levelsPerWorld);
        }
        k.Infinite(map, ls.preLevel);
        k.Daily(map);
        k.Sos(root);
        // the back key, with no panel open above the map, goes back to Home
        root.gameObject.AddComponent<BackButton>().vnt.AddListener(() => LoadingScreen.Go_LoadingScreen(LoadingScreen.LoadingTo.Home));
        // Activating the root wakes everything built above at once.
        k.Done();
    }

    /// <summary>
    /// The persistent managers the menus need, made only when not alive yet (the Loading scene makes them when the game
    /// starts from there): Data, GameLib and SpritesLib (with the menu catalogue below), PluginScript (ads on: a banner,
    /// a rewarded video; CollectionEventManager), TextManager, SoundEventManager (the "click" sound), SoundLibrary,
    /// Cloud, ResLoader.
    /// </summary>
    public static void LevelSelectorManagers()
    {
        // Only Data.I is tested, so the whole set of managers is made together or not at all.
        if (!Data.I) Managers();
    }

    /// <summary>
    /// What the menus read of GameLib, added to what it holds: every ship (Data.nbShips) with a 3-tier weapon the card
    /// previews fire, a player bullet sprite, and the items the card shop may offer.
    /// </summary>
    public static void MenuCatalogue(GameLib g)
    {
        // Starts at the current count, so ships already in GameLib keep their weapons and only the
        // missing ones up to Data.nbShips are added; names count from 1 and sprites from 0, so
        // "Ship 1" uses ship0.
        for (int i = g.l_weapons.Count; i < Data.nbShips; i++)
            g.l_weapons.Add(new GameLib.ShipWeapon { name = "Ship " + (i + 1), ship = MenuKit.Spr("ship" + i), tiers = MenuKit.ShipTiers() });
        if (g.res_sprites_playerBullet.Length == 0)
        {
            // Made only when GameLib has no player bullet; the resource is registered under the
            // same path that the ResRef names.
            g.res_sprites_playerBullet = new[] { new ResRef { res = "menus/bullet" } };
            var bs = ScriptableObject.CreateInstance<BulletSprite>();
            bs.s = MenuKit.Spr("bullet");
            bs.size = 0.05f;
            bs.color = new[] { Color.white, Color.yellow, Color.red };
            bs.decorations = new List<BulletSprite.DecoData>();
            EngineLoop.AddResource("menus/bullet", bs);
        }
        // Each shop list is filled with every index only when it is empty, so a list already set
        // keeps its own choice.
        if (g.shipsOnShop.Count == 0)
            for (int i = 0; i < Data.nbShips; i++) g.shipsOnShop.Add(i);
        if (g.actifsOnShop.Count == 0)
            for (int i = 0; i < Data.nbActifs; i++) g.actifsOnShop.Add(i);
        if (g.avatarsOnShop.Count == 0)
            for (int i = 0; i < Data.nbAvatars; i++) g.avatarsOnShop.Add(i);
    }

    /// <summary>
    /// What the menus read of SpritesLib: the card art, avatars, active and passive weapons, rewards, the 8 planets'
    /// names, the rarity colours (if none), and the GaugeAnim of the card gauges.
    /// </summary>
    public static void MenuSprites(SpritesLib s)
    {
        // 11 backgrounds and 11 borders, loaded as cardbg0 to cardbg10 and cardbord0 to
        // cardbord10.
        s.card_background = MenuKit.Sprs("cardbg", 11);
        s.card_bord = MenuKit.Sprs("cardbord", 11);
        s.l_avatars = new SpritesLib.Avatars[Data.nbAvatars];
        for (int i = 0; i < s.l_avatars.Length; i++)
            s.l_avatars[i] = new SpritesLib.Avatars { rarity = i % 3, avatar = MenuKit.Spr("avatar" + i) };
        s.activWeapons = new SpritesLib.Transfo[Data.nbActifs];
        // Each active weapon has three transformation sprites, for example actif2_0, actif2_1 and
        // actif2_2 for the third weapon.
        for (int i = 0; i < s.activWeapons.Length; i++)
            s.activWeapons[i] = new SpritesLib.Transfo { name = "Active " + (i + 1), rarity = i % 3, transfo = MenuKit.Sprs("actif" + i + "_", 3) };
        s.passivWeapons = MenuKit.Sprs("passif", Data.nbPassifs);
        s.coins = MenuKit.Sprs("coins", 3);
        s.crystals = MenuKit.Sprs("crystals", 4);
        s.consommables = MenuKit.Sprs("conso", 4);
        s.token = MenuKit.Spr("token");
        s.exp = MenuKit.Spr("exp");
        s.locker = MenuKit.Spr("locker");
        s.randomConso = MenuKit.Spr("randomconso");
        s.planetsNames = new[] { "Mercury", "Venus", "Earth", "Mars", "Jupiter", "Saturn", "Uranus", "Neptune" };
        // Replaced only when fewer than three colours exist; the chained assignment makes all
        // three fields share one array.
        if (s.rarityColor == null || s.rarityColor.Length < 3)
            s.rarityColor = s.rarityBGColor = s.rarityTextColor = new[] { Color.white, Color.green, Color.yellow };
        // A GaugeAnim is added to the library's own GameObject only when none is set.
        if (!s.gaugeAnim)
            s.gaugeAnim = s.gameObject.AddComponent<GaugeAnim>();
    }

    /// <summary>Builds the menu objects under an inactive canvas; Done() wakes them all, as a loaded scene does.</summary>
    public class MenuKit
    {
        /// <summary>
        /// The canvas that every builder method places its nodes under.
        /// </summary>
        public readonly RectTransform root;
        public readonly UI ui;

        public MenuKit(RectTransform canvas)
        {
            // The root is deactivated before any component is added, so none of them wakes until
            // Done.
            root = canvas;
            root.gameObject.SetActive(false);
            ui = root.gameObject.AddComponent<UI>();
            root.gameObject.AddComponent<CanvasScaler>().referenceResolution = new Vector2(1080, 1920);
        }

        /// <summary>Menu pieces on a scene's canvas that already has its UI (the InGame scene's top bar and help shop).</summary>
        public MenuKit(RectTransform canvas, UI ui) { root = canvas; this.ui = ui; }

        /// <summary>
        /// Components on nodes left inactive, such as closed panels and popups, still wait until
        /// those nodes are opened.
        /// </summary>
        public void Done() { root.gameObject.SetActive(true); }

        public static void Manager<T>(string name, Action<T> set) where T : Component
        {
            // The GameObject stays inactive while set configures the component, so Awake sees the
            // configured fields; DontDestroyOnLoad then keeps it across scene loads.
            var go = new GameObject(name);
            go.SetActive(false);
            set(go.AddComponent<T>());
            UnityEngine.Object.DontDestroyOnLoad(go);
            go.SetActive(true);
        }

        /// <summary>A ship weapon of 3 tiers: each tier a straight shot of 1, 2, 3 bullets on every beat.</summary>
        public static List<Player.BulletShotData> ShipTiers()
        {
            var tiers = new List<Player.BulletShotData>();
            for (int t = 0; t < 3; t++)
            {
                var bw = ScriptableObject.CreateInstance<BulletWeaponScriptable>();
                bw.kind = BulletWeaponScriptable.Kind.Player;
                bw.damage = 1;
                bw.n = t + 1;
                bw.angular = 0.2f;
                bw.spawns = new[] { Vector2.zero };
                // Each tier wraps its weapon as the only item of a sequence of length 1, inside a
                // multi-sequence that holds only that sequence.
                var seq = ScriptableObject.CreateInstance<BulletWeaponSeqScriptable>();
                seq.items = new BulletWeaponScriptableROOT[] { bw };
                seq.Length = new[] { 1 };
                var ms = ScriptableObject.CreateInstance<BulletWeaponMultiSeq>();
                ms.sequences = new[] { seq };
                tiers.Add(new Player.BulletShotData { seqs = ms });
            }
            return tiers;
        }

        /// <summary>
        /// Loads from a Resources folder under menus; a missing sprite gives null, as
        /// Resources.Load does.
        /// </summary>
        public static Sprite Spr(string name) { return Resources.Load<Sprite>("menus/" + name); }
        public static Sprite[] Sprs(string name, int n)
        {
            var s = new Sprite[n];
            // Example: Sprs("coins", 3) loads coins0, coins1 and coins2.
            for (int i = 0; i < n; i++) s[i] = Spr(name + i);
            return s;
        }

        public RectTransform Node(Transform parent, string name, bool active = true)
        {
            // The node is parented while inactive and stretches over its parent: anchors 0 to 1
            // with a zero size delta; it is activated only when asked.
            var go = new GameObject(name, typeof(RectTransform));
            go.SetActive(false);
            var rt = (RectTransform)go.transform;
            rt.SetParent(parent, false);
            rt.anchorMin = Vector2.zero;
            rt.anchorMax = Vector2.one;
            rt.sizeDelta = Vector2.zero;
            go.SetActive(active);
            return rt;
        }

        public T Add<T>(Transform parent, string name, bool active = true) where T : Component
        {
            // The node stays inactive while the component is added, so Awake and OnEnable run at
            // the activation below, or later when active is false.
            var rt = Node(parent, name, false);
            var c = rt.gameObject.AddComponent<T>();
            rt.gameObject.SetActive(active);
            return c;
        }

        public GameObject Prefab(string name)
        {
            // A 200×200 root for a prefab that is built once and then cloned.
            var go = new GameObject(name, typeof(RectTransform)).AsPrefab();
            ((RectTransform)go.transform).sizeDelta = new Vector2(200, 200);
            return go;
        }

        public Text Txt(Transform p, string name) { return WithFont(Add<Text>(p, name)); }
        public Image Img(Transform p, string name) { return Add<Image>(p, name); }
        public GameObject Go(Transform p, string name, bool active = true) { return Node(p, name, active).gameObject; }

        public AdvancedButton Btn(Transform p, string name, UnityAction click = null)
        {
            return Clicks(Add<AdvancedButton>(p, name), click);
        }

        public AdvancedButton Clicks(AdvancedButton b, UnityAction click = null)
        {
            // Each button gets the kit's UI and the click sound; a null action adds no listener.
            b.ui = ui;
            b.clipSound = new RefAudioClip { username = "click" };
            if (click != null) b.OnClick.AddListener(click);
            return b;
        }

        /// <summary>A closed panel with its transition; the back button closes it.</summary>
        public Pan Panel(Transform p, string name)
        {
            // Created inactive, so the panel starts closed; the back listener captures the panel's
            // GameObject and deactivates it.
            var pan = Add<Pan>(p, name, false);
            pan.ui = ui;
            var go = pan.gameObject;
            pan.GetComponent<BackButton>().vnt.AddListener(() => go.SetActive(false));
            return pan;
        }

        /// <summary>A slider with n positions (SliderWithMask) that calls back when its position changes.</summary>
        public SliderWithMask Switch(Transform p, int n, UnityAction changed)
        {
            // Built inactive so the slider and the position count are set before SliderWithMask
            // wakes; every change of the slider value calls UpdatePos.
            var swm = Add<SliderWithMask>(p, "Switch", false);
            swm.slider = swm.gameObject.AddComponent<Slider>();
            swm.slider.onValueChanged.AddListener(v => swm.UpdatePos());
            swm.nbPos = n;
            swm.callback.AddListener(changed);
            swm.gameObject.SetActive(true);
            return swm;
        }

        public Slider Gauge(Transform p, string name) { return Add<Slider>(p, name); }

        /// <summary>
        /// The help button and its popup: a panel under the button whose text and icon sit under a
        /// pivot node.
        /// </summary>
        public HelpButton Help(Transform p)
        {
            var h = Add<HelpButton>(p, "HelpButton");
            h.canvas = root;
            // the popup opens through EnablePopup; a tap on it or the back key closes it, through DisablePopup
            var pan = Panel(h.transform, "Popup");
            h.pan_helpPopup = pan.gameObject;
            var open = new Button.ButtonClickedEvent();
            open.AddListener(h.EnablePopup);
            var close = new Button.ButtonClickedEvent();
            close.AddListener(h.DisablePopup);
            pan.anim.Add(new Pan.Anim { mode = Pan.Transition.Action, active = Pan.Active.In, run = open });
            pan.anim.Add(new Pan.Anim { mode = Pan.Transition.Action, active = Pan.Active.Out, run = close });
            // The popup panel itself is made clickable through an AdvancedButton.
            Clicks(pan.gameObject.AddComponent<AdvancedButton>(), () => h.pan_helpPopup.SetActive(false));
            h.pivot_helpPopup = Node(pan.transform, "Pivot");
            h.txt_helpPopup = Txt(h.pivot_helpPopup, "Text");
            h.icn = Img(h.pivot_helpPopup, "Icon");
            Txt(h.icn.transform, "Extra");
            return h;
        }

        /// <summary>The reward popup (PopupReward on the panel it opens) and the shop card it shows.</summary>
        public PopupReward Popup(Transform p)
        {
            // Built inactive; its popup panel is its own GameObject, so opening the popup
            // activates this component.
            var pr = Add<PopupReward>(p, "PopupGift", false);
            var t = pr.transform;
            Set(pr, "pan_popupGift", pr.gameObject);
            Set(pr, "giftHolder", Node(t, "GiftHolder"));
            pr.gauge = Gauge(t, "Gauge");
            Set(pr, "img_bgGauge", Img(t, "GaugeBG"));
            Set(pr, "img_progressGauge", Img(t, "GaugeFill"));
            // An empty array, so there are no extra images to colour.
            Set(pr, "img_toColor", new Image[0]);
            pr.txt_gaugeProgress = Txt(t, "GaugeText");
            pr.newItem = Go(t, "New");
            Set(pr, "convertHolder", Go(t, "Convert"));
            Set(pr, "txt_convert", Txt(t, "ConvertText"));
            pr.txt_giftType = Txt(t, "GiftType");
            pr.txt_giftName = Txt(t, "GiftName");
            pr.evolveCard = Add<EvolveCard>(t, "Evolve", false);
            pr.evolveCard.popup = pr;
            pr.evolveCard.btn_evolve = Btn(pr.evolveCard.transform, "BtnEvolve", pr.evolveCard.Evolve);
            // Uses the cached shop card prefab.
            pr.prefab_shopItem = ShopCard();
            Btn(t, "Close", pr.ClosePopup);
            return pr;
        }

        static void Set(object o, string field, object v)
        {
            // Writes a field by name, public or private; a wrong name makes GetField return null
            // and SetValue throw.
            o.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).SetValue(o, v);
        }

        /// <summary>
        /// Cached by Card: the first call builds the prefab and later calls return it.
        /// </summary>
        SelectCard cardPrefab;
        /// <summary>The weapon card prefab.</summary>
        public SelectCard Card()
        {
            if (cardPrefab) return cardPrefab;
            var t = Prefab("Card").transform;
            var c = t.gameObject.AddComponent<SelectCard>();
            c.img_background = Img(t, "BG");
            c.img_icon = Img(t, "Icon");
            c.txt_name = Txt(t, "Name");
            c.pastilleLevel = Img(t, "Level");
            c.txt_level = Txt(c.pastilleLevel.transform, "Text");
            c.gauge = Go(t, "Gauge");
            c.sld_gauge = Gauge(c.gauge.transform, "Slider");
            c.txt_gauge = Txt(c.gauge.transform, "Text");
            c.icn_canEvolve = Go(t, "CanEvolve");
            c.icn_locked = Go(t, "Locked");
            c.icn_used_actifs = Go(t, "UsedActif");
            c.icn_used_ship = Go(t, "UsedShip");
            c.advBtn = Clicks(t.gameObject.AddComponent<AdvancedButton>());
            // Two previews per card, a live one and a static one, both built inactive.
            c.weaponIcon = Icon<WeaponIcon>(t, "Preview");
            c.weaponStaticIcon = Icon<WeaponStaticIcon>(t, "StaticPreview");
            return cardPrefab = c;
        }

        T Icon<T>(Transform card, string name) where T : WeaponIconBase
        {
            var icon = Add<T>(card, name, false);
            // The card root is cast to RectTransform; Prefab gives it one.
            icon.card = (RectTransform)card;
            icon.player = Node(icon.transform, "Player");
            icon.hitboxFX = ScriptableObject.CreateInstance<EmitShootFX>();
            icon._shootFX = ScriptableObject.CreateInstance<EmitShootFX>();
            return icon;
        }

        /// <summary>What the card previews draw with: the player bullet pool of the menu, and the particles.</summary>
        public void PreviewConfig()
        {
            Go(root, "PapierAMusiqueFactory");
            var cfg = Add<ConfigLevelSelector>(root, "ConfigLevelSelector");
            // The pool is configured while inactive and woken only once its mover is added.
            var bullets = Add<Bullets>(cfg.transform, "PlayerBullets", false);
            bullets.kind = GameLib.KindConfig.PlayerBullet;
            bullets.shader = Shader.Find("Custom/Bullets");
            var bm = bullets.gameObject.AddComponent<BulletMoverDirection>();
            bm.bullets = bullets;
            bullets.gameObject.SetActive(true);
            // The single mover serves as the players' bullet mover and as the mover of the spawner
            // config.
            cfg.playersBulletMover = new[] { bm };
            cfg.playersBulletSpawnConfig = new[] { new ConfigIngame.BulletSpawnerConfig { bm = bm } };
            cfg.particule = Add<Particule>(cfg.transform, "Particles", false);
            cfg.particule.shaderUI = Shader.Find("Custom/Particles");
            cfg.particule.gameObject.SetActive(true);
        }

        ShopItem shopItemPrefab;
        /// <summary>The shop card prefab (roulette, rewards, gifts, quests).</summary>
        public ShopItem ShopCard()
        {
            if (shopItemPrefab) return shopItemPrefab;
            var go = Prefab("ShopItem");
            var t = go.transform;
            var si = go.AddComponent<ShopItem>();
            go.AddComponent<AspectRatioFitter>();
            go.AddComponent<LayoutElement>();
            go.AddComponent<UpdateLayoutElement_WithAspectRatioFitter>();
            si.itemConfig = new RouletteShop.ItemConfig();
            si.BG_roulette = Img(t, "BGRoulette");
            si.card_BG = Img(t, "CardBG");
            si.card_BG.gameObject.AddComponent<AspectRatioFitter>();
            si.card_BG_bord = Img(t, "CardBord");
            si.card_ICN = Img(t, "Icon");
            si.card_Desc = Txt(t, "Desc");
            si.txt_exp = Txt(t, "Exp");
            si.doubleCard = Go(t, "Double");
            // Each shop card holds the weapon card prefab, so Card is built first when it is not
            // cached yet.
            si.cardPrefab = Card();
            return shopItemPrefab = si;
        }

        /// <summary>
        /// The top bar: avatar, XP, the coins and crystals popups. The amounts and prices of the in-apps are the shop
        /// screen's when given, else texts of the crystals popup (an amount per crystals in-app, a price per in-app).
        /// </summary>
        public TopUI TopBar(Transform p, HelpButton help, PopupReward popup, Text[] amounts = null, Text[] prices = null)
        {
            var top = Add<TopUI>(p, "TopUI", false);
            var t = top.transform;
            top.ui = ui;
            top.helpButton = help;
            top.giftsParam = popup;
            top.pan_popupGift = popup.gameObject;
            top.xpGauge = Gauge(t, "XP");
            top.txt_playerLevel = Txt(t, "PlayerLevel");
            // avatars
            var av = Prefab("Avatar");
            var sa = av.AddComponent<SelectAvatar>();
            sa.config = new RouletteShop.ItemConfig();
            // Clicking an avatar runs its own Go_SelectAvatar.
            sa.advBtn = Clicks(av.AddComponent<AdvancedButton>(), sa.Go_SelectAvatar);
            sa.btnImg = av.AddComponent<Image>();
            sa.btnImg.sprite = Spr("avatarbtn");
            sa.img = Img(av.transform, "Avatar");
            sa.icn_lock = Go(av.transform, "Lock");
            sa.currentActif = Go(av.transform, "Current");
            top.prefab_avatar = av;
            // The top bar's avatar button opens the selector through ClickAvatar.
            top.btn_avatar = Btn(t, "BtnAvatar", top.ClickAvatar);
            top.currentAvatar = Img(top.btn_avatar.transform, "Avatar");
            top.popup_avatarSelector = Go(t, "AvatarSelector", false);
            top.cv_avatar = top.popup_avatarSelector.AddComponent<Canvas>();
            top.gridSelector = Add<GridLayoutGroup>(top.popup_avatarSelector.transform, "Grid").transform;
            top.crossSelection = Node(top.popup_avatarSelector.transform, "Cross");
            top.btn_avatars = new List<SelectAvatar>();
            // coins and crystals
            top.btn_coins = Btn(t, "BtnCoins", () => top.Popup_BuyCoins(true));
            top.popup_buyCoins = Go(t, "BuyCoins", false);
            var bc = top.popup_buyCoins.transform;
            top.cv_coins = top.popup_buyCoins.AddComponent<Canvas>();
            top.txt_buyCoins = Txt(bc, "Title");
            top.txt_buyCoinsWithVideo = Txt(bc, "VideoAmount");
            top.btn_buyCoinsWithVideo = Btn(bc, "BtnVideo", top.BuyCoinsWithVideo).gameObject;
            top.btn_buyCoinsWithCrystals = Btn(bc, "BtnCrystals", top.BuyCoinsWithCrystals);
            top.txt_nbCoins = Txt(bc, "Coins");
            top.txt_nbCrystals = Txt(bc, "Crystals");
            top.txt_nbCoinsToBuy = Txt(bc, "CoinsToBuy");
            top.coinSlider = Gauge(bc, "Slider");
            // Every slider change recomputes the coins to buy.
            top.coinSlider.onValueChanged.AddListener(v => top.CoinSlider());
            // More and Less step the coins amount up or down.
            Btn(bc, "More", () => top.ChangeCoinsAmount(true));
            Btn(bc, "Less", () => top.ChangeCoinsAmount(false));
            // a popup closes with its button; the end of its closing animation lets the top bar open it again
            Btn(bc, "Close", () => { top.Popup_BuyCoins(false); top.EndAnimPopup(1); });
            top.btn_crystals = Btn(t, "BtnCrystals", () => top.Popup_BuyCrystals(true));
            top.popup_buyCrystals = Go(t, "BuyCrystals", false);
            top.cv_crystals = top.popup_buyCrystals.AddComponent<Canvas>();
            top.txt_buyCrystals = Txt(top.popup_buyCrystals.transform, "Title");
            Btn(top.popup_buyCrystals.transform, "Close", () => { top.Popup_BuyCrystals(false); top.EndAnimPopup(2); });
            // Texts passed in from the in-app shop are used when given; otherwise one text per
            // value of crystalsAmount, named after that amount.
            top.txt_inApp_nbCrystals = amounts ?? Array.ConvertAll(InAppManager.crystalsAmount, n => Txt(top.popup_buyCrystals.transform, "Crystals" + n));
            // The fallback needs PluginScript.Instance: one text per listInApp entry, named Price
            // plus its identifier.
            top.txt_inAppPrices = prices ?? PluginScript.Instance.listInApp.ConvertAll(a => Txt(top.popup_buyCrystals.transform, "Price" + a.identifier)).ToArray();
            top.gameObject.SetActive(true);
            return top;
        }

        /// <summary>
        /// The main menu's screens side by side (gifts, quests, config, card shop, in-app shop), scrolled by the menu
        /// slider: it opens on the config screen; the banner below.
        /// </summary>
        public ScrollMenus Navigation(params GameObject[] screens)
        {
            var sm = Add<ScrollMenus>(root, "ScrollMenus", false);
            sm.scrollRect = Node(sm.transform, "Screens");
            sm.aspRat = sm.scrollRect.gameObject.AddComponent<AspectRatioFitter>();
            for (int i = 0; i < screens.Length; i++)
                screens[i].transform.SetParent(Node(sm.scrollRect, "Screen" + i), false);
            sm.pan_screens = screens;
            sm.anims = new Pan.Anim[0];
            sm.adsSprite = Add<AdsSprite>(root, "Banner");
            sm.adsSprite.canvas = root.GetComponent<Canvas>();
            // The banner takes the first ad of the plugin's list.
            sm.adsSprite.indexPubPluginScript = 0;
            sm.sliderMenus = Add<Slider>(sm.transform, "Slider");
            // Every change of the slider repositions the screens.
            sm.sliderMenus.onValueChanged.AddListener(v => sm.ReposScroll());
            var swm = sm.sliderMenus.gameObject.AddComponent<SliderWithMask>();
            swm.slider = sm.sliderMenus;
            // One slider position per screen; startPos 2 is the third screen, the config screen in
            // LevelSelector's order.
            swm.nbPos = screens.Length;
            swm.startPos = 2;
            sm.gameObject.SetActive(true);
            return sm;
        }

        /// <summary>The config screen: the 5 card holders (3 main weapons, active, passive) and the selector that equips a card.</summary>
        public void Config(MainMenu mm)
        {
            var pan = Go(root, "Config", false);
            mm.pan_config = pan;
            var slots = Node(pan.transform, "Slots");
            // Five slots, each holding a clone of the card in a holder node, with a DragCard whose
            // origin is that holder.
            for (int i = 0; i < 5; i++)
            {
                var origin = Node(slots, "Slot" + i);
                var holder = Node(origin, "Holder");
                var card = UnityEngine.Object.Instantiate(Card(), holder);
                var drag = card.gameObject.AddComponent<DragCard>();
                drag.card = card;
                drag.originParent = holder;
                drag.surbrillance = Go(card.transform, "Highlight", false);
                // Tapping the card opens the ship selector for its slot.
                card.advBtn.OnClick.AddListener(drag.Go_ShipSelector);
                // an empty slot (no passive yet) hides its card: the holder under it opens the selector
                Clicks(holder.gameObject.AddComponent<AdvancedButton>(), drag.Go_ShipSelector);
                // mm.weapons receives the holders in slot order.
                mm.weapons.Add(holder);
            }
            mm.pan_shipSelector = Go(pan.transform, "ShipSelector", false);
            // its close button and the back key put the card back in its slot
            Btn(mm.pan_shipSelector.transform, "Close", mm.Close_ShipSelector);
            mm.pan_shipSelector.AddComponent<BackButton>().vnt.AddListener(mm.Close_ShipSelector);
            mm.switchShip = Add<SwitchShip>(mm.pan_shipSelector.transform, "SwitchShip");
            // The selector's switch has 5 positions.
            mm.switchShip.swm = Switch(mm.switchShip.transform, 5, mm.switchShip.OnSwitch);
            mm.targetCardPos = Node(mm.pan_shipSelector.transform, "Target");
            mm.gridSelector = Add<GridLayoutGroup>(mm.pan_shipSelector.transform, "Grid").transform;
            mm.prefab_gridCard = Card();
            mm.btn_configs = new AdvancedButton[3];
            mm.configsLocker = new GameObject[3];
            mm.configsSelected = new GameObject[3];
            for (int i = 0; i < 3; i++)
            {
                // Copies i so each lambda keeps its own index; a closure on the loop variable
                // would see 3 for every button.
                int c = i;
                mm.btn_configs[i] = Btn(pan.transform, "Config" + i, () => mm.Select_Config(c));
                // A disabled config button still calls Select_Config through OnClickDisabled.
                mm.btn_configs[i].OnClickDisabled.AddListener(() => mm.Select_Config(c));
                mm.configsLocker[i] = Go(mm.btn_configs[i].transform, "Locker");
                mm.configsSelected[i] = Go(mm.btn_configs[i].transform, "Selected");
            }
        }

        /// <summary>The daily gifts: a pool of 12 gifts, of which DailyGifts draws the row of 9.</summary>
        public DailyGifts Gifts(Transform p)
        {
            var dg = Add<DailyGifts>(p, "DailyGifts", false);
            dg.claimButton = Go(dg.transform, "Claim");
            dg.noClaimButton = Go(dg.transform, "NoClaim");
            var grid = Node(dg.transform, "Grid");
            for (int i = 0; i < 12; i++)
            {
                var g = Add<GiftItem>(grid, "Gift" + i);
                var t = g.transform;
                // Every third gift, where i % 3 == 2, is crystals: i = 2, 5, 8, 11 give 1, 2, 3,
                // 4; the others give 500 × (i + 1) coins, so i = 0 gives 500 and i = 10 gives
                // 5500.
                g.itemConfig = i % 3 == 2 ? new RouletteShop.ItemConfig { itemType = RouletteShop.ItemType.Crystals, itemAmount = 1 + i / 3 }
                    : new RouletteShop.ItemConfig { itemType = RouletteShop.ItemType.Coins, itemAmount = 500 * (i + 1) };
                g.locked = Go(t, "Locked");
                g.current = Go(t, "Current");
                g.validate = Go(t, "Validate");
                g.validateIcn = Go(t, "ValidateIcn");
                g.cardBG = Go(t, "CardBG");
                g.giftIcn = Img(t, "Icon");
                g.txt_xp = Txt(t, "Xp");
                g.txt_amount = Txt(t, "Amount");
                // Every gift shares the cached shop card prefab.
                g.prefab_shopItem = ShopCard().gameObject;
                g.weaponParent = Node(t, "Weapon");
                g.btn = Clicks(g.gameObject.AddComponent<AdvancedButton>());
                g.alerady_picked = new TranslatedString { key = "res_daily_aleradypicked" };
                g.come_back_tomorrow = new TranslatedString { key = "res_daily_comebacktomorrow" };
                g.come_back_in_n_days = new TranslatedString { key = "res_daily_comebackinndays" };
            }
            return dg;
        }

        public static T Field<T>(string singletonType, string instance, string field) where T : ScriptFieldRoot, new()
        {
            // A field read by name on a singleton: the type name, its static instance member and
            // the field on that instance.
            return new T { isSingleton = true, singletonTy = singletonType, singletonInstance = instance, singletonField = field };
        }
        /// <summary>
        /// Integer array prefs read from Data.I.
        /// </summary>
        static ScriptFieldPlayerPreferenceArrayInt DataArray(string field) { return Field<ScriptFieldPlayerPreferenceArrayInt>("Data", "I", field); }

        /// <summary>A quest (or daily quest) counted by a Data pref, rewarded in coins or crystals.</summary>
        static void Quest<T>(List<T> items, string name, string pref, int v0, int incr, string reward, int r0) where T : Quests.ItemAddon, new()
        {
            // remiseAZero is false only for daily quest items. The reward list takes r0 as both
            // its first value and its increment. Only pp_int of pref is bound, to the counting
            // pref on Data.I. Only pp_arrayInt of recompense_target is bound, to the
            // QuestsRecompenses.I field named by reward. The other slots get empty instances.
            items.Add(new T
            {
                name = name,
                remiseAZero = !(typeof(T) == typeof(DailyQuests.ItemAddon)),
                descr = new TranslatedString { key = "quests_" + name },
                values = new InfiniteList { v0 = v0, incr = incr, times = 1 },
                recompenses = new InfiniteList { v0 = r0, incr = r0, times = 1 },
                pref = new SelectIntObservable { pp_int = Field<ScriptFieldPlayerPreference>("Data", "I", pref), pp_intObs = new ScriptFieldIntObservable(), pp_tr = new ScriptFieldPlayerPreferenceTransaction(), pp_arrayInt = new ScriptFieldPlayerPreferenceArrayInt(), pp_array2DInt = new ScriptFieldPlayerPreferenceArray2DInt(), pp_array3DInt = new ScriptFieldPlayerPreferenceArray3DInt() },
                recompense_target = new SelectIntObservable { pp_int = new ScriptFieldPlayerPreference(), pp_intObs = new ScriptFieldIntObservable(), pp_tr = new ScriptFieldPlayerPreferenceTransaction(), pp_arrayInt = Field<ScriptFieldPlayerPreferenceArrayInt>("QuestsRecompenses", "I", reward), pp_array2DInt = new ScriptFieldPlayerPreferenceArray2DInt(), pp_array3DInt = new ScriptFieldPlayerPreferenceArray3DInt() },
            });
        }

        /// <summary>The quests screen: the quests, the daily quests (with their paid reset), and the item they spawn.</summary>
        public GameObject QuestScreen(Transform p)
        {
            // Starts hidden, as a screen that Navigation scrolls to.
            var pan = Go(p, "Quests", false);
            var prefab = Prefab("QuestItem");
            var qi = prefab.AddComponent<QuestsItem>();
            var t = prefab.transform;
            qi.btnContainer = Go(t, "BtnContainer");
            // The item's claim button calls its Claim.
            qi.btn = Clicks(Add<AdvancedButton>(qi.btnContainer.transform, "Claim"), qi.Claim);
            qi.txtBtnClaim = Txt(qi.btn.transform, "Text");
            qi.claim = new TranslatedString { key = "res_claim" };
            qi.txtTitle = Txt(t, "Title");
            qi.txtNumber = Txt(t, "Number");
            qi.prefab = ShopCard();
            qi.cardsRecompenseHolder = Node(t, "Reward");
            qi.cardsQuestHolder = Node(t, "Card");
            qi.illustration = Img(t, "Illustration");
            qi.b = Add<Bullets>(t, "Ennemy");
            qi.toSaturate = new Image[0];
            qi.textColors = new Text[0];
            qi.completedObject = Go(t, "Completed");
            qi.bg_claim = Img(t, "BGClaim");
            qi.base_bg = Img(t, "BG");
            qi.enabled = false;

            var quests = Add<Quests>(pan.transform, "AllQuests", false);
            quests.achievment_Rang = DataArray("pref_quests_rang");
            quests.base_value = DataArray("pref_quests_daily_base_val");
            quests.maxrang = DataArray("pref_quests_daily_max_rang");
            quests.items = new List<Quests.ItemAddon>();
            // These three quests count the same prefs as three of the daily quests below.
            Quest(quests.items, "kill", "pref_quests_total_killed", 10, 10, "Coins", 100);
            Quest(quests.items, "levels", "pref_quests_total_level_done", 1, 1, "Crystals", 1);
            Quest(quests.items, "powerups", "pref_quests_count_powerup", 5, 5, "Coins", 200);
            var qs = quests.gameObject.AddComponent<QuestsGraphicalSpawn>();
            qs.prefab = qi;
            qs.parent = Node(quests.transform, "List");
            qs.q = quests;
            qs.ui = ui;
            quests.gameObject.SetActive(true);

            var daily = Add<DailyQuests>(pan.transform, "DailyQuest", false);
            daily.daily = true;
            daily.achievment_Rang = DataArray("pref_quests_daily_rang");
            daily.base_value = DataArray("pref_quests_daily_base_val");
            daily.maxrang = DataArray("pref_quests_daily_max_rang");
            daily.available_quests = DataArray("pref_quests_daily_picked");
            daily.lastReset = Field<ScriptFieldPlayerPreferenceDateTime>("Data", "I", "pref_quests_daily_reset_date");
            daily.items = new List<DailyQuests.ItemAddon>();
            Quest(daily.items, "daily_kill", "pref_quests_total_killed", 50, 50, "Coins", 300);
            Quest(daily.items, "daily_levels", "pref_quests_total_level_done", 2, 2, "Coins", 300);
            Quest(daily.items, "daily_powerups", "pref_quests_count_powerup", 10, 10, "Coins", 300);
            Quest(daily.items, "daily_deaths", "pref_quests_death", 3, 3, "Coins", 200);
            Quest(daily.items, "daily_nodeath", "pref_quests_nodeath", 1, 1, "Crystals", 1);
            Quest(daily.items, "daily_killall", "pref_quests_KillThemAll", 1, 1, "Crystals", 2);
            var ds = daily.gameObject.AddComponent<DailyQuestsGraphicalSpawn>();
            ds.prefab = qi;
            ds.parent = Node(daily.transform, "List");
            ds.q = daily;
            ds.ui = ui;
            // A daily reset costs 5, taken through the pref_crystals transaction.
            ds.price = 5;
            ds.money = Field<ScriptFieldPlayerPreferenceTransaction>("Data", "I", "pref_crystals");
            ds.buttonReset = Btn(daily.transform, "BtnReset");
            ds.txt_resetPrice = Txt(ds.buttonReset.transform, "Price");
            daily.gameObject.SetActive(true);

            var sq = Add<SwitchQuests>(pan.transform, "SwitchQuests", false);
            // Two positions, one for each quest list.
            sq.swm = Switch(sq.transform, 2, sq.Switch);
            sq.dailyQuests_content = (RectTransform)daily.transform;
            sq.quests_content = (RectTransform)quests.transform;
            sq.scrollRect = Add<ScrollRect>(pan.transform, "Scroll");
            sq.scrollBar = Add<Scrollbar>(sq.scrollRect.transform, "Bar");
            sq.dailyElems = new[] { ds.buttonReset.gameObject };
            sq.gameObject.SetActive(true);
            return pan;
        }
        /// <summary>The card shop: 8 lots, the roulette behind its doors, pay buttons (free token, crystals, video), reset.</summary>
        public RouletteShop Shop(Transform p)
        {
            var shop = Add<RouletteShop>(p, "RouletteShop", false);
            var t = shop.transform;
            shop.lotsParent = Add<GridLayoutGroup>(t, "Lots").transform;
            shop.maskCanvas = Add<Canvas>(t, "Mask");
            var roulette = Node(shop.maskCanvas.transform, "Roulette");
            shop.hrzlLayout = Add<HorizontalLayoutGroup>(Node(roulette, "Viewport"), "Cards");
            // The card holder and the roulette parent are the same Cards layout.
            shop.cardHodler = shop.rouletteParent = shop.hrzlLayout.transform;
            // A spacer node on each side of the roulette's cards.
            shop.spacingsRoulette = new Transform[] { Node(shop.cardHodler, "SpacingL"), Node(shop.cardHodler, "SpacingR") };
            shop.prefab_item = ShopCard().gameObject;
            shop.cardsDropPercent = new List<int>();
            shop.elemsToResize = new[] { Node(t, "Frame") };
            shop.lockAll = Go(t, "LockAll", false);
            shop.locker2 = Node(t, "Locker2");
            shop.cg_locker = Add<CanvasGroup>(t, "Locker");
            shop.doorLeft = Node(t, "DoorLeft");
            shop.doorRight = Node(t, "DoorRight");
            // All four lock and door timings are 0.25 s.
            shop.timePosLock2 = shop.timeRotLock2 = shop.timeScaleLock = shop.timeOpenDoors = 0.25f;
            // Both sounds use the click clip.
            shop.sfx_openDoors = shop.sfx_animRoulette = new RefAudioClip { username = "click" };
            shop.txt_shopReset_timer = Txt(t, "ResetTimer");
            shop.txt_shopVideo_timer = Txt(t, "VideoTimer");
            shop.go_BtnFreeCrystals = Go(t, "Pay");
            shop.go_btnFree = Go(shop.go_BtnFreeCrystals.transform, "Free");
            shop.go_btnCrystals = Go(shop.go_BtnFreeCrystals.transform, "Crystals");
            shop.btnPayFree = Btn(shop.go_BtnFreeCrystals.transform, "BtnFree", shop.PayWithFree).gameObject;
            shop.txt_nbFree = Txt(shop.btnPayFree.transform, "Text");
            shop.btnPayCrystals = Btn(shop.go_BtnFreeCrystals.transform, "BtnCrystals", shop.PayWithCrystals);
            shop.txt_crystalsPrice = Txt(shop.btnPayCrystals.transform, "Price");
            shop.btnPayVideo = Btn(t, "BtnVideo", shop.PayWithVideo);
            shop.btnPayVideo.OnClickDisabled.AddListener(shop.VideoNotAvailable);
            shop.icn_BtnVideo = Go(shop.btnPayVideo.transform, "Icon");
            shop.btn_reset = Btn(t, "BtnReset", shop.Go_Reset);
            shop.txt_resetPrice = Txt(shop.btn_reset.transform, "Price");
            shop.shopBtns = new[] { shop.btnPayVideo, shop.btnPayCrystals, shop.btn_reset };
            // Each array pref of the lots is keyed by its own name.
            shop.pref_itemsType = new PlayerPreferenceArrayInt { key = "pref_itemsType" };
            shop.pref_itemsID = new PlayerPreferenceArrayInt { key = "pref_itemsID" };
            shop.pref_itemsRarity = new PlayerPreferenceArrayInt { key = "pref_itemsRarity" };
            shop.pref_itemsAmount = new PlayerPreferenceArrayInt { key = "pref_itemsAmount" };
            var timer = shop.gameObject.AddComponent<CheckTimer>();
            // CheckTimer's callback refreshes the reset timer, then the video timer, then the
            // buttons.
            timer.callback.AddListener(() => shop.Update_ShopTimer());
            timer.callback.AddListener(shop.Update_VideoTimer);
            timer.callback.AddListener(shop.UpdateBtns);
            return shop;
        }
        /// <summary>The wheel: its button (free every 12 hours, else for a video), its panel, and 8 segments (coins or a gift: a free shop token).</summary>
        public Roulette Wheel(Transform p, PopupReward popup)
        {
            var r = Add<Roulette>(p, "Wheel", false);
            var t = r.transform;
            r.LastRouletteRun = new PlayerPreferenceDateTime { key = "pref_lastRouletteRun", defaultValue = new SerDateTime() };
            r.money = Field<ScriptFieldPlayerPreferenceTransaction>("Data", "I", "pref_coins");
            r.UILocker = ui;
            r.v0m = 900;
            r.v0M = 1500;
            r.frottementsC = -0.002f;
            r.sfx_click = r.sfx_sound = new RefAudioClip { username = "click" };
            // Both wheel buttons call the same handler.
            r.buttonShowRouletteReady = Btn(t, "BtnReady", r.ClickedProxyVideoMenu).gameObject;
            r.buttonShowRouletteWithTimer = Btn(t, "BtnTimer", r.ClickedProxyVideoMenu).gameObject;
            r.TimerButton = Txt(r.buttonShowRouletteWithTimer.transform, "Timer");
            r.buttonShowOtherButton = Go(t, "Other");
            r.OnVideo = new GameObject[0];
            var pan = Panel(t, "Panel");
            r.roulette_toujours_active = pan.gameObject;
            // ShowMe opens the panel.
            r.ShowMe.AddListener(() => pan.gameObject.SetActive(true));
            // A gift segment gives 1 token through the reward popup.
            r.OnGift.AddListener(() => popup.DisplayAndGive(RouletteShop.ItemType.Token, 0, 1));
            Btn(pan.transform, "Spin", r.Run);
            r.roue = Node(pan.transform, "Wheel");
            r.prefabRoulette = Txt(r.roue, "Segment");
            // The segment and gift templates start hidden.
            r.prefabRoulette.gameObject.SetActive(false);
            r.prefabGift = Img(r.roue, "Gift");
            r.prefabGift.gameObject.SetActive(false);
            r.recompenses = new Roulette.Gift[8];
            // -1 marks a segment that may be a gift: segments 3 and 7 pay 0 coins and may be
            // gifts, and segment 6 pays 1000.
            int[] coins = { 0, 100, 200, -1, 500, 100, 1000, -1 };
            for (int i = 0; i < 8; i++)
                r.recompenses[i] = new Roulette.Gift { recompense = Math.Max(0, coins[i]), mayBeGift = coins[i] < 0 };
            r.gameObject.SetActive(true);
            return r;
        }

        /// <summary>
        /// The help shop shown before a level (in the InGame scene: Menu.pan_helpItems / Menu.helpItems): active weapon
        /// (coins or a free one), shield, protect ball, double rewards (video or a free one); items[1] is the shield.
        /// </summary>
        public HelpItems HelpShop(Transform p, GameObject shield)
        {
            var h = Add<HelpItems>(p, "HelpItems", false);
            // Data.nbConso + 1 items; the buy list has four actions, indexed by item: 0 active
            // weapon, 1 shield, 2 protect ball, 3 double rewards.
            int n = Data.nbConso + 1;
            h.advBtns = new AdvancedButton[n];
            h.go_pastille = new GameObject[n];
            h.txt_nbActivates = new Text[n];
            h.txt_free = new Text[n];
            h.go_video = new GameObject[n];
            h.items = new GameObject[n];
            h.items[1] = shield;
            UnityAction[] buy = { h.AddActiveWeapon, h.AddShield, h.AddProtectBall, h.AddDoubleRewards };
            for (int i = 0; i < n; i++)
            {
                // Copies i for the disabled-click lambda.
                int id = i;
                h.advBtns[i] = Btn(h.transform, "Item" + i, buy[i]);
                // A disabled item 0 reports missing crystals; any other disabled item reports that
                // no video is available.
                h.advBtns[i].OnClickDisabled.AddListener(() => { if (id == 0) h.Click_NotEnoughCrystals(id); else h.Click_NoVideo(id); });
                h.go_pastille[i] = Go(h.advBtns[i].transform, "Pastille", false);
                h.txt_nbActivates[i] = Txt(h.go_pastille[i].transform, "Count");
                h.txt_free[i] = Txt(h.advBtns[i].transform, "Free");
                h.go_video[i] = Go(h.advBtns[i].transform, "Video");
            }
            h.gameObject.SetActive(true);
            return h;
        }

        public PreLevel PreLevelPanel(Transform p)
        {
            var pl = Add<PreLevel>(p, "PreLevel", false);
            var t = pl.transform;
            pl.pan_classic = Panel(t, "PanClassic");
            pl.pan_sos = Panel(t, "PanSos");
            pl.classicContent = Go(pl.pan_classic.transform, "Classic");
            pl.txt_planetName = Txt(pl.classicContent.transform, "PlanetName");
            pl.img_planetIllu = Img(pl.classicContent.transform, "Illu");
            // One illustration path per world: menus/planet0, menus/planet1, and so on.
            var paths = new string[Data.nbLevels / Data.levelsPerWorld];
            for (int i = 0; i < paths.Length; i++) paths[i] = "menus/planet" + i;
            Set(pl, "path_planetIllu", paths);
            Set(pl, "path_SOSillu", "menus/sos");
            pl.selectDifficulties = Add<SelectDifficulties>(pl.classicContent.transform, "Difficulties");
            var sd = pl.selectDifficulties;
            sd.btn_difficulties = new AdvancedButton[Data.nbDifficulties];
            sd.lockers = new GameObject[Data.nbDifficulties];
            sd.selected = new GameObject[Data.nbDifficulties];
            for (int d = 0; d < Data.nbDifficulties; d++)
            {
                // Copies d for the select lambda.
                int dd = d;
                sd.btn_difficulties[d] = Btn(sd.transform, "Difficulty" + d, () => sd.Select(dd));
                sd.lockers[d] = Go(sd.btn_difficulties[d].transform, "Locker");
                sd.selected[d] = Go(sd.btn_difficulties[d].transform, "Selected");
            }
            Btn(pl.classicContent.transform, "Play", pl.GoToInGame);
            pl.sosContent = Go(pl.pan_sos.transform, "Sos");
            pl.img_SOSillu = Img(pl.sosContent.transform, "Illu");
            pl.preLevelSos = Add<PreLevelSos>(pl.sosContent.transform, "Ranks");
            // The three SOS ranks, each written into the private field of the same name.
            foreach (var rank in new[] { "_rankC", "_rankB", "_rankA" })
                Set(pl.preLevelSos, rank, SosRank(pl.preLevelSos.transform, rank));
            Btn(pl.sosContent.transform, "Play", pl.GoToInGame);
            pl.gameObject.SetActive(true);
            return pl;
        }

        /// <summary>
        /// The infinite mode on the map: its button opens the popup (its illustration is the pre-level's), which starts
        /// a run from the first stage, or from the last checkpoint for coins.
        /// </summary>
        public PreLevelInfinite Infinite(Transform map, PreLevel pl)
        {
            var pi = Add<PreLevelInfinite>(map, "Infinite", false);
            var t = pi.transform;
            // The infinite illustration is built here but held by the pre-level, which receives
            // both the image and its path.
            pl.img_infinitIllu = new[] { Img(t, "Illu") };
            Set(pl, "path_infinitIllu", new[] { "menus/infinite" });
            // The state is refreshed before the popup opens.
            Btn(t, "Open", () => { pi.UpdateState(); pi.ActionPopup(true); });
            var popup = Node(t, "Popup", false);
            Set(pi, "pan_popup", popup.gameObject);
            // Four private nodes, each named after the field it fills.
            foreach (var n in new[] { "basePopup", "popupToResize", "popupMaskToResize", "stageElem" })
                Set(pi, n, Node(popup, n));
            Set(pi, "txt_stageTitle", Txt(popup, "StageTitle"));
            var checkpoint = Img(popup, "Checkpoint");
            Set(pi, "bgCheckpoint", checkpoint);
            Set(pi, "txt_checkpointDesc", Txt(checkpoint.transform, "Desc"));
            var pay = Btn(checkpoint.transform, "Pay", pi.PayCoins_CheckPoint);
            Set(pi, "txt_coinsPrice", Txt(pay.transform, "Price"));
            // toDisableIfNoCheckpoint holds the pay button, and toDisableIfCheckpoint holds the
            // NoCheckpoint node.
            Set(pi, "toDisableIfNoCheckpoint", new[] { pay.gameObject });
            Set(pi, "toDisableIfCheckpoint", new[] { Go(popup, "NoCheckpoint") });
            Set(pi, "toColorIfNoCheckpoint", new Graphic[] { Txt(checkpoint.transform, "Title") });
            Btn(popup, "Play", pi.Click_GoInfiniteMode);
            Btn(popup, "Close", () => pi.ActionPopup(false));
            pi.gameObject.SetActive(true);
            return pi;
        }

        /// <summary>The daily levels on the map, one per day of DailyLevelManager, in order, each with its start button.</summary>
        public void Daily(Transform map)
        {
            var days = Node(map, "Daily");
            // Reads DailyLevelManager.I, which must exist before the map is built.
            for (int i = 0; i < DailyLevelManager.I.count_days; i++)
            {
                var d = Add<DailyLevel>(days, "Day" + i, false);
                d.startBtn = Btn(d.transform, "Start");
                d.gameObject.SetActive(true);
            }
        }

        /// <summary>The SOS manager and what its missions' rewards are drawn from.</summary>
        public SOSManager Sos(Transform p)
        {
            var sos = Add<SOSManager>(p, "SOS", false);
            var reward = new SOSReward();
            // Each tuple names a private SOSReward field and its bounds, stored as a Vector2(min,
            // max) in a new SOSRewardFieldRange.
            foreach (var (field, min, max) in new[] { ("_coinsRange", 1000, 2000), ("_tokensRange", 1, 3), ("_bonusRange", 1, 3), ("_cardCount", 1, 2), ("_crystalsRange", 10, 20) })
            {
                var range = new SOSRewardFieldRange();
                Set(range, "_range", new Vector2(min, max));
                Set(reward, field, range);
            }
            // The only avatar index offered is 3.
            Set(reward, "_specificAvatarIndices", new[] { 3 });
            Set(reward, "_mainWeaponRate", 1f);  // the cards are ships: a new player has no active weapon to draw from
            Set(sos, "_reward", reward);
            sos.gameObject.SetActive(true);
            return sos;
        }

        /// <summary>
        /// The in-app shop screen and its InAppManager: the crystals in-apps, the packs with their cards, restore; the
        /// top bar shows their amounts and prices (in the order of PluginScript.listInApp: the crystals, then the packs).
        /// </summary>
        public InAppManager TrueShop(Transform p, PopupReward popup, HelpButton help, out Text[] amounts, out Text[] prices)
        {
            var shop = Add<InAppManager>(p, "TrueShop", false);
            var t = shop.transform;
            // Example: with 4 crystal amounts, refs 0 to 3 are crystals and refs 4 to 6 are packs;
            // prices holds 7 texts and amounts holds 4.
            int crystals = InAppManager.crystalsAmount.Length, packs = 3;
            var refs = new InAppRef[crystals + packs];
            for (int i = 0; i < refs.Length; i++) refs[i] = new InAppRef { index = i };
            // C# ranges split the refs: the first crystals entries, then the rest.
            Set(shop, "ref_crystals", refs[..crystals]);
            Set(shop, "ref_packs", refs[crystals..]);
            shop.giftsParam = popup;
            shop.helpButton = help;
            amounts = new Text[crystals];
            prices = new Text[refs.Length];
            for (int i = 0; i < crystals; i++)
            {
                int id = i;
                var b = Btn(t, "Crystals" + i, () => shop.BuyCrystals(id));
                amounts[i] = Txt(b.transform, "Amount");
                prices[i] = Txt(b.transform, "Price");
            }
            shop.packs = Add<Packs>(t, "Packs", false);
            shop.packs.exclusivesPacks = new ExclusivePack[packs];
            shop.packs.packs = new Packs.PackSlot[packs];
            shop.packs.packsMainColor = new[] { Color.green, Color.red, Color.yellow };
            for (int i = 0; i < packs; i++)
            {
                int id = i;
                var pack = Add<ExclusivePack>(shop.packs.transform, "Pack" + i, false);
                pack.packBuyed = Field<ScriptFieldPlayerPreference>("Data", "I", "pref_pack" + (i + 1) + "Buyed");
                // two ships, an active and a passive weapon, an avatar
                var lots = new[] { (RouletteShop.ItemType.Ship, 4 * i + 2), (RouletteShop.ItemType.Ship, 4 * i + 3), (RouletteShop.ItemType.ActivWeapon, 3 * i + 1), (RouletteShop.ItemType.PassivWeapon, 2 * i + 1), (RouletteShop.ItemType.Avatar, Data.nbAvatars - 3 + i) };
                // Each lot gets its own shop card clone under the pack.
                pack.all_lots = Array.ConvertAll(lots, l => new ExclusivePack.Lot { itemType = l.Item1, itemID = l.Item2, linkedItem = UnityEngine.Object.Instantiate(ShopCard(), pack.transform) });
                pack.go_obtained = Go(pack.transform, "Obtained", false);
                var b = Btn(pack.transform, "Buy", () => shop.BuyPack(id));
                // Pack prices follow the crystal prices in the same array.
                prices[crystals + i] = Txt(b.transform, "Price");
                shop.packs.exclusivesPacks[i] = pack;
                shop.packs.packs[i] = new Packs.PackSlot { pack = pack, background = Img(pack.transform, "BG") };
                pack.gameObject.SetActive(true);
            }
            shop.packs.gameObject.SetActive(true);
            shop.packGiftsParam = PackPopup(p);
            Btn(t, "Restore", shop.RestorePurchases);
            return shop;
        }

        /// <summary>The popup that shows the cards of a pack bought, behind its door.</summary>
        PopupPackReward PackPopup(Transform p)
        {
            var pp = Add<PopupPackReward>(p, "PopupPack", false);
            var t = pp.transform;
            pp.pan_PackGift = pp.gameObject;
            pp.backgroundPack = Add<RawImage>(t, "BG");
            Set(pp, "path_bg", "menus/packbg");
            // Five cards, matching the five lots of a pack.
            pp.items = new ShopItem[5];
            for (int i = 0; i < pp.items.Length; i++) pp.items[i] = UnityEngine.Object.Instantiate(ShopCard(), t);
            pp.anims = Add<Animations>(t, "Door", false);
            // The door scales from 1 to 0 in 0.3 s.
            pp.anims.anims = new[] { new Animations.Anim { type = Animations.AnimType.Scale, target = (RectTransform)pp.anims.transform, from = Vector3.one, to = Vector3.zero, duration = 0.3f } };
            pp.anims.gameObject.SetActive(true);
            pp.img_packName = Img(t, "Name");
            pp.txt_packName = Txt(t, "NameText");
            pp.halo = Node(t, "Halo");
            pp.sfx_paf = pp.sfx_openDoors = new RefAudioClip { username = "click" };
            Btn(t, "Close", pp.Hide_Popup);
            return pp;
        }

        /// <summary>The name label of a planet of the map, shown while the planet is on screen.</summary>
        public PlanetName Planet(Transform map, int id)
        {
            var pn = Add<PlanetName>(map, "Planet" + id, false);
            pn.id = id;
            pn.canvas = root;
            pn.minPosY = 0.1f;
            pn.maxPosY = 0.9f;
            pn.pan_planetName = Go(pn.transform, "Name");
            pn.content = Node(pn.pan_planetName.transform, "Content");
            pn.txt_planetName = Txt(pn.pan_planetName.transform, "Text");
            pn.gameObject.SetActive(true);
            return pn;
        }

        /// <summary>A rank of the SOS pre-level: its medal, its chest, the astronauts it asks for.</summary>
        PreLevelRank_SOS SosRank(Transform p, string name)
        {
            var r = Add<PreLevelRank_SOS>(p, name);
            var chest = Add<RewardChest>(r.transform, "Chest");
            // SpriteSet is a private nested type, so its array and its three instances are created
            // through reflection.
            var setType = typeof(RewardChest).GetNestedType("SpriteSet", System.Reflection.BindingFlags.NonPublic);
            var sets = Array.CreateInstance(setType, 3);
            for (int i = 0; i < 3; i++) sets.SetValue(Activator.CreateInstance(setType), i);
            Set(chest, "_sets", sets);
            foreach (var img in new[] { "_bottomLock", "_topLock", "_door", "_bgDoor" })
                Set(chest, img, Img(chest.transform, img));
            Set(r, "_chest", chest);
            Set(r, "_medal", Img(r.transform, "Medal"));
            Set(r, "_target", Txt(r.transform, "Target"));
            return r;
        }

        public LevelButton Level(Transform map, int planet, int level)
        {
            var b = Node(map, "Level" + planet + "-" + level, false);
            var lb = b.gameObject.AddComponent<LevelButton>();
            lb.planetID = planet;
            lb.levelID = level;
            // The last level of each world is the boss level: with 5 per world, that is level 4.
            lb.isBoosLevel = level == Data.levelsPerWorld - 1;
            lb.coef_currentLevelSize = 1.2f;
            lb.img_level = Img(b, "Img");
            lb.img_level.sprite = Spr("level");
            lb.medalBox = Go(b, "Medals");
            lb.backgroundMedals = Go(b, "MedalsBG");
            // The medal array is not created here, so LevelButton's own array must hold at least 3
            // slots.
            for (int m = 0; m < 3; m++) lb.medalsUnlocked[m] = Go(lb.medalBox.transform, "Medal" + m);
            lb.SosIcon = Img(b, "Sos");
            var btn = Clicks(b.gameObject.AddComponent<AdvancedButton>(), lb.ClickLevel);
            // A click on a locked level goes to LevelLocked through OnClickDisabled.
            btn.OnClickDisabled.AddListener(lb.LevelLocked);
            b.gameObject.SetActive(true);
            return lb;
        }
    }
}
