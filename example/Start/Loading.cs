/*
 * Builds the first scene's objects: Loading picks Home as the target on a fresh start, then calls
 * Managers and LoadingScreenCanvas in that order. Managers puts every persistent component on one
 * GameObject that stays inactive while each component is added and configured, and turns it on
 * only at the end, so in Unity their Awake and OnEnable run with every field already set. Sound
 * clips are registered by name in SoundEventManager, and SoundLibrary refers back to them by the
 * same names. Achievements and events are matched the same way, by name, between the plugin's
 * lists and the components that feed them. LoadingScreenCanvas uses the same inactive-then-active
 * pattern for the loading screen's canvas and wires its widgets into the LoadingScreen component.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    // The first scene: the persistent managers and the loading screen. Go_LoadingScreen loads it again before each
    // scene; the managers built again then destroy themselves in their Awake (the first ones are kept on load).
    public static void Loading()
    {
        // Unity's part before the first scene (the splash): nothing in the game names the first target, so a fresh
        // start goes to Home, coming from nowhere.
        if (LoadingScreen.loadingTo == LoadingScreen.LoadingTo.Empty)
        {
            LoadingScreen.loadingTo = LoadingScreen.LoadingTo.Home;
            LoadingScreen.comeFrom = LoadingScreen.LoadingTo.Empty;
        }

        // Managers runs first, so the managers' object already exists when the loading screen's
        // labels are built.
        Managers();
        LoadingScreenCanvas();
    }

    // The persistent managers, on one object kept on load (built again with Loading, the copies destroy themselves).
    public static void Managers()
    {
        var m = new GameObject("Plugin");
        // The object stays inactive until the SetActive(true) at the end of this method, so no
        // component wakes up before its fields are filled.
        m.SetActive(false);
        var plugin = m.AddComponent<PluginScript>();
        plugin.eventHandler = "CollectionEventManager";
        // The chained assignment sets all six flags to true.
        plugin.inAppAndroid = plugin.tracker = plugin.gameCenter = plugin.pub = plugin.interstitiel = plugin.cloud = true;
        plugin.interstitielAndroid = "interstitial";
        plugin.idApp = plugin.packageName = Application.identifier;
        // the in-apps of the shop: the crystals (consumed), then the packs
        foreach (int n in InAppManager.crystalsAmount)
            plugin.listInApp.Add(new PluginProps.InApp { identifier = "crystals_" + n, consumable = true });
        // The three packs are pack_1, pack_2 and pack_3; they are added after the crystals and
        // leave consumable unset.
        for (int i = 1; i <= 3; i++)
            plugin.listInApp.Add(new PluginProps.InApp { identifier = "pack_" + i });
        // A single bottom banner that uses the same identifier on phones and on both tablet sizes,
        // with no keywords.
        plugin.listAds.Add(new PluginProps.AdConfig { name = "banner", identifierAndroid = "banner", identifierOnTabletAndroid = "banner", identifierOnSmallTabletAndroid = "banner", keywords = new string[0], type = PluginProps.AdUserType.BANNER, position = PluginProps.AdUserPos.BOTTOM });
        plugin.listVideoAds.Add(new PluginProps.AdVideoConfig { adcolonyAppID = "", adcolonyZoneID = "", facebookID = "", mediationID = "video" });
        m.AddComponent<Data>();
        var gameLib = m.AddComponent<GameLib>();
        GameLibCatalogue(gameLib);
        MenuCatalogue(gameLib);
        var spritesLib = m.AddComponent<SpritesLib>();
        SpritesCatalogue(spritesLib);
        MenuSprites(spritesLib);
        m.AddComponent<ResLoader>();
        m.AddComponent<DailyLevelManager>().count_days = 3;
        var gpgs = m.AddComponent<GPGSManager>();
        // The field is private, so it is set through reflection. If the field is renamed, GetField
        // returns null and the SetValue call throws a NullReferenceException.
        typeof(GPGSManager).GetField("_connectString", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(gpgs, new TranslatedString { key = "res_connect" });
        typeof(GPGSManager).GetField("_disconnectString", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(gpgs, new TranslatedString { key = "res_disconnect" });
        var texts = m.AddComponent<TextManager>();
        // Two translation files, English and French, each read from its lang/ path.
        texts.files = new List<TextManager.ConfigTranslationFile> {
            new TextManager.ConfigTranslationFile { path = "lang/en.txt", language = SystemLanguage.English },
            new TextManager.ConfigTranslationFile { path = "lang/fr.txt", language = SystemLanguage.French },
        };
        // Every sound event by name; its clip is Resources/Sounds/<name>, its volume the sound setting.
        var sounds = m.AddComponent<SoundEventManager>();
        // This one volume preference scales the manager's default volume and every clip registered
        // below.
        var volume = MenuKit.Field<ScriptFieldPlayerPreferenceFloat>("Data", "I", "pref_sfxVolume");
        sounds.defaultPreferenceVolumeScaler = volume;
        string[] inGame = { "Ammo", "BallShieldActivated", "Card", "Checkpoint", "Coins", "Crystals", "EarnCollectible", "EarnMedal", "EarnTampon",
            "Life", "MegaBomb", "MessagePowerUp", "MessageScore", "PlayerExplosion", "ShieldActivated", "ShieldDestroyed", "ShipArriving", "SwitchShip",
            "WingsStart", "WormSmokes", "BossExplosionInsect", "BossExplosionNormal" };
        // the shipped levels name their enemies' explosion as the first clip
        string[] others = { "DefaultExplosion", "ShipShot", "MolotovLand", "click", "back", "music_menus", "music_planetSelector", "music_boss", "music_goodJob", "ambiance_beginning", "readyGo",
            "jingle_goodJob", "InsectoidExplosion", "scream_base", "scream_insectoid", "scream_boss", "warning_boss",
            "sos_catching", "sos_catched", "sos_pastilleOK", "sos_failed", "music_planet0", "music_planet1", "music_planet2", "music_planet3",
            "music_planet4", "music_planet5", "music_planet6", "music_planet7" };
        // Others come first, then inGame. A name such as "Coins" gives the clip resource
        // "Sounds/Coins", with a 0.05 s fade-in and a 0.9 s fade-out.
        foreach (var n in others.Concat(inGame))
            sounds.clips.Add(new AudioClipConfig { username = n, clipRes = new ResRef { res = "Sounds/" + n }, preferenceVolumeScaler = volume, fadeInTime = 0.05f, fadeOutTime = 0.9f });
        // R builds a reference from a username only. Every name passed to R below is one of the
        // clips registered above.
        RefAudioClip R(string n) => new RefAudioClip { username = n };
        var lib = m.AddComponent<SoundLibrary>();
        lib.music_mainMenus = R("music_menus"); lib.music_planetSelector = R("music_planetSelector"); lib.music_boss = R("music_boss"); lib.music_goodJob = R("music_goodJob");
        lib.music_planets = new RefAudioClip[8];
        // Index i takes "music_planet" + i, so the eight slots map to music_planet0 through
        // music_planet7, which are all registered clips.
        for (int i = 0; i < 8; i++) lib.music_planets[i] = R("music_planet" + i);
        lib.beginningAmbiance = R("ambiance_beginning"); lib.readyGo = R("readyGo"); lib.goodJobJingle = R("jingle_goodJob");
        foreach (var n in inGame)
            lib.inGameSounds.Add(new SoundLibrary.NamedSound { name = n, sound = R(n) });
        // The order matters here: InsectoidExplosion is the first element and DefaultExplosion the
        // second.
        lib.lockedSounds = new[] { R("InsectoidExplosion"), R("DefaultExplosion") };
        lib.screams = new RefAudioClip[14];
        // Index 1 takes scream_insectoid. Indices 4 to 11 and 13 take scream_boss. Indices 0, 2, 3
        // and 12 take scream_base: for i = 12, i >= 4 holds but i != 12 fails.
        for (int i = 0; i < 14; i++) lib.screams[i] = R(i == 1 ? "scream_insectoid" : i >= 4 && i != 12 ? "scream_boss" : "scream_base");
        // sosRescueCatched is an array, here with a single element.
        lib.sosRescueCatching = R("sos_catching"); lib.sosRescueCatched = new[] { R("sos_catched") };
        lib.sosRescuePastilleOK = R("sos_pastilleOK"); lib.sosRescueFailed = R("sos_failed");
        // Game services: the levels done and the kills the game counts give an achievement and an event each.
        T Pref<T>(string field) where T : ScriptFieldRoot, new() { return MenuKit.Field<T>("Data", "I", field); }
        // Each achievement carries an iOS and an Android identifier. The iOS identifier is the
        // name that the AchievmentPlayerPref observers below use.
        plugin.listAchievements.Add(new PluginProps.Achievement { idIOS = "first_level", idAndroid = "CgkI_first_level" });
        plugin.listAchievements.Add(new PluginProps.Achievement { idIOS = "killer", idAndroid = "CgkI_killer" });
        plugin.listEvents.Add(new PluginProps.ServicesEvent { name = "levels_done", idAndroid = "CgkE_levels_done" });
        plugin.listEvents.Add(new PluginProps.ServicesEvent { name = "kills", idAndroid = "CgkE_kills" });
        var achievements = m.AddComponent<AchievmentPlayerPref>();
        // first_level is reached at 1 level done and killer at 100 kills. Both are driven by the
        // same two counters that feed the events below, read there as a different field type.
        achievements.observers.Add(new AchievmentPlayerPref.A { achievment = "first_level", maximum = 1, preference = Pref<ScriptFieldIntObservable>("pref_quests_total_level_done") });
        achievements.observers.Add(new AchievmentPlayerPref.A { achievment = "killer", maximum = 100, preference = Pref<ScriptFieldIntObservable>("pref_quests_total_killed") });
        var events = m.AddComponent<QuestEvents>();
        // The vnt names here match the plugin's event names added above.
        events.propertiesSimple.Add(new QuestEvents.Props { vnt = "levels_done", pref = Pref<ScriptFieldPlayerPreference>("pref_quests_total_level_done") });
        events.propertiesSimple.Add(new QuestEvents.Props { vnt = "kills", pref = Pref<ScriptFieldPlayerPreference>("pref_quests_total_killed") });
        // The labels' font (labelFont, each label's FontText finds it by that font); French needs accents the main font lacks.
        var fonts = m.AddComponent<FontPicker>();
        fonts.defaultFont = labelFont;
        // If Fonts/Main_fr is missing, Resources.Load returns null and French is given a null
        // font.
        fonts.specials = new List<FontPicker.SpecialCase> { new FontPicker.SpecialCase { lang = SystemLanguage.French, font = Resources.Load<Font>("Fonts/Main_fr") } };
        var cloud = m.AddComponent<Cloud>();
        // The cloud bag sits on the same object, and the cloud component saves and loads it
        // through its dataBehaviour list.
        cloud.dataBehaviour.Add(m.AddComponent<MyCloudBag>());
        // Every component wakes up here, after all fields are set.
        m.SetActive(true);
    }

    /// <summary>
    /// Builds the camera with its audio listener and the inactive canvas carrying the
    /// LoadingScreen, then activates the canvas once every field is wired.
    /// </summary>
    static void LoadingScreenCanvas()
    {
        var camera = new GameObject("Main Camera", typeof(Camera), typeof(AudioListener));
        var canvas = Canvas("Canvas");
        canvas.gameObject.SetActive(false);
        // Ui creates a child object with a RectTransform. It parents the object with
        // worldPositionStays false, so the child keeps its local layout values, and returns the
        // added component.
        T Ui<T>(string name, Transform parent) where T : Component
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent, false);
            return go.AddComponent<T>();
        }
        var screen = canvas.gameObject.AddComponent<LoadingScreen>();
        screen.canvas = canvas;
        // This CanvasGroup covers the whole loading screen; the bar gets its own group below.
        screen.cg_loadingScreen = canvas.gameObject.AddComponent<CanvasGroup>();
        screen.checkAds = canvas.gameObject.AddComponent<CheckAds>();
        // The screen is handed the camera's AudioListener.
        screen.cameraAudio = camera.GetComponent<AudioListener>();
        screen.background = Ui<Image>("Background", canvas);
        screen.illuHolder = Ui<RectTransform>("Illustration", canvas).gameObject;
        screen.planetIllu = Ui<Image>("PlanetIllu", screen.illuHolder.transform);
        screen.planetIllu.rectTransform.sizeDelta = new Vector2(0, 600);
        screen.illuDegrade = Ui<Degrade>("IlluDegrade", screen.illuHolder.transform);
        screen.illuDegrade.pointsMiddle = new Degrade.pointDeg[4];
        screen.loadingBar = Ui<Slider>("LoadingBar", canvas);
        screen.cg_bar = screen.loadingBar.gameObject.AddComponent<CanvasGroup>();
        // The "Loading" label is a child of the bar, uses labelFont with a FontText, and is
        // translated from the key res_loading.
        WithFont(Ui<Text>("Loading", screen.loadingBar.transform)).gameObject.AddComponent<TextTranslation>().key = "res_loading";
        // pathIllustrations is private and set by reflection; a renamed field makes GetField
        // return null and SetValue throw.
        typeof(LoadingScreen).GetField("pathIllustrations", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(screen, "Illustrations/");
        screen.menusBgs = new[] { "menus0", "menus1" };
        screen.planetBgs = new[] { "planet0", "planet1", "planet2", "planet3", "planet4", "planet5", "planet6", "planet7" };
        screen.infinitBgs = new[] { "infinite0", "infinite1" };
        // Unlike the other background lists, sosBgs is a single name.
        screen.sosBgs = "sos";
        // Each time the loading screen comes (the player leaves a scene), the notification of the next SOS is scheduled.
        var sos = canvas.gameObject.AddComponent<NotificationSOS>();
        sos.notifString = "Astronauts need your help: a new SOS mission is open!";
        Set(sos, "_enable", true);
        // Activating the canvas wakes LoadingScreen and NotificationSOS with their fields already
        // set.
        canvas.gameObject.SetActive(true);
    }
}
