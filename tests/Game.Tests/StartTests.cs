/*
 * Drives the game from the Loading scene into Home through the simulated engine loop. It checks
 * the managers, Home's panels and settings, translations, sound events and ResLoader. StartToHome
 * is the shared entry: it registers the scenes, loads Loading and steps until Home is active and
 * its Start has run. Click and Back feed UI input, and most steps wait for UI.inAnim to drop,
 * because transitions lock input while they play. LoadingScreen's static destination and origin
 * are cleared before each start.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>The start (Loading scene, then Home), its panels and settings, translations, sound events and ResLoader.</summary>
public class StartTests : EngineTest
{
    public StartTests()
    {
        // These fields are static and survive between tests, so a leftover value would change
        // where the Loading scene goes.
        LoadingScreen.loadingTo = LoadingScreen.comeFrom = LoadingScreen.LoadingTo.Empty;
    }

    // Starts the game as the program does and runs until Home's Start has run; gives the loading bar's values.
    internal static LoadingScreen StartToHome(List<float> values = null)
    {
        Scenes.Register();
        EngineLoop.LoadFirstScene("Loading");
        var screen = Object.FindObjectOfType<LoadingScreen>();
        // The bar is sampled every frame while the loading screen exists; once Unity has destroyed
        // it, the null check skips it.
        Assert.True(EngineLoop.RunUntil(() => { if (screen) values?.Add(screen.loadingBar.value); return SceneManager.GetActiveScene().name == "Home"; }, 20));
        // One more frame lets Home's Start run before callers inspect it; the returned screen may
        // already be destroyed.
        EngineLoop.Step();
        return screen;
    }

    [Fact]
    public void TheLoadingSceneBringsUpTheManagersAndLoadsHomeWithItsBar()
    {
        var values = new List<float>();
        var screen = StartToHome(values);
        // At least three samples with the last above the first show that the bar moved during the
        // load; the samples are printed on failure.
        Assert.True(values.Count >= 3 && values.Last() > values.First(), string.Join(",", values));
        Assert.Contains(screen.background.sprite.name, screen.menusBgs);
        var home = Object.FindObjectOfType<Home>();
        // A first launch on an empty profile counts as 1.
        Assert.Equal(1, Data.I.pref_nbLaunch.val);
        Assert.True(home.icn_sound[1].activeSelf && !home.icn_sound[0].activeSelf);
        Assert.True(home.pan_home.activeSelf && !home.pan_settings.activeSelf && !home.pan_quit.activeSelf);
        Assert.True(SoundEventManager.I.findcfg(SoundLibrary.instance.music_mainMenus).isPlaying);
        Assert.True(PluginScript.Instance && GameLib.I && SpritesLib.I && TextManager.translate && Cloud.I);
        Assert.Empty(EngineLoop.exceptions);

        // Play: the Loading scene comes again; its managers give way to the kept ones.
        home.Play();
        Assert.True(EngineLoop.RunUntil(() => SceneManager.GetActiveScene().name == "LevelSelector", 20));
        Assert.Single(Object.FindObjectsOfType<Data>());
        Assert.Single(Object.FindObjectsOfType<SoundEventManager>());
        Assert.Single(Object.FindObjectsOfType<TextManager>());
        Assert.Equal(LoadingScreen.LoadingTo.Home, LoadingScreen.comeFrom);
        Assert.Empty(EngineLoop.exceptions);
    }

    /// <summary>
    /// GameObject.Find only returns active objects, so a button on a hidden panel cannot be clicked
    /// this way.
    /// </summary>
    internal static void Click(string button) { GameObject.Find(button).GetComponent<AdvancedButton>().OnPointerClick(new PointerEventData()); }
    /// <summary>
    /// Escape reads as released for exactly one frame and is then cleared, so later steps do not
    /// repeat it.
    /// </summary>
    internal static void Back() { Input.keysUp.Add(KeyCode.Escape); EngineLoop.Step(); Input.keysUp.Clear(); }

    [Fact]
    public void HomePanelsPlayTheirTransitionsLockInputAndCloseWithBack()
    {
        StartToHome();
        var home = Object.FindObjectOfType<Home>();
        var ui = Object.FindObjectOfType<UI>();
        Assert.True(EngineLoop.RunUntil(() => !ui.inAnim, 200));
        Assert.Single(home.homePan.anim); // the first show ended with EndAnimHome

        Click("Settings");
        Assert.True(EngineLoop.RunUntil(() => home.pan_settings.activeSelf, 60));
        var rect = (RectTransform)home.pan_settings.transform;
        EngineLoop.Run(8); // past the click's own lock: only the transition holds the input now
        Assert.True(ui.inAnim && rect.offsetMin.y < 0, "settings slides in from the bottom");
        Click("Credits"); // ignored while the transition plays
        Assert.True(EngineLoop.RunUntil(() => !ui.inAnim, 120));
        Assert.Equal(Vector2.zero, rect.offsetMin);
        // The extra 30 frames show that the ignored Credits click was dropped, not queued until
        // the transition ended.
        EngineLoop.Run(30);
        Assert.False(home.pan_credits.activeSelf);

        Click("Credits");
        Assert.True(EngineLoop.RunUntil(() => home.pan_credits.activeSelf, 60));
        EngineLoop.RunUntil(() => !ui.inAnim, 120);
        // Back closes one level at a time: credits to settings, then settings to home. Each call
        // waits for the previous transition first.
        Back();
        Assert.True(home.pan_settings.activeSelf && !home.pan_credits.activeSelf);
        EngineLoop.RunUntil(() => !ui.inAnim, 120);
        Back();
        Assert.True(home.pan_home.activeSelf && !home.pan_settings.activeSelf);
        EngineLoop.RunUntil(() => !ui.inAnim, 120);
        Back(); // on the home panel, back asks to quit
        Assert.True(home.pan_quit.activeSelf && !home.pan_home.activeSelf);
        EngineLoop.Run(3);
        // The quit panel grows from below scale 1 and ends at exactly one when its animation
        // finishes.
        Assert.True(home.pan_quit.transform.localScale.x < 1f);
        EngineLoop.RunUntil(() => !ui.inAnim, 120);
        Assert.Equal(Vector3.one, home.pan_quit.transform.localScale);
        Click("No");
        Assert.True(EngineLoop.RunUntil(() => home.pan_home.activeSelf, 60));

        // Settings: the sound toggle and the UI-side radio change their prefs.
        home.GoSettings();
        EngineLoop.RunUntil(() => !ui.inAnim, 120);
        var sound = GameObject.Find("Sound").GetComponent<Slider>();
        Assert.Equal(1f, sound.value);
        // Moving the slider writes pref_sfxVolume and swaps the sound icon at once, without a
        // frame step.
        sound.value = 0;
        Assert.Equal(0f, Data.I.pref_sfxVolume.val);
        Assert.True(home.icn_sound[0].activeSelf && !home.icn_sound[1].activeSelf);
        // Gauche is the default side. Once Droite is chosen, its button is disabled and the other
        // side's button is enabled.
        Assert.Equal(Data.ConfigUIMode.Gauche, Data.I.pref_uiMode.val);
        Click("UiSideDroite");
        Assert.True(EngineLoop.RunUntil(() => Data.I.pref_uiMode.val == Data.ConfigUIMode.Droite, 60));
        EngineLoop.Step();
        Assert.False(GameObject.Find("UiSideDroite").GetComponent<AdvancedButton>().interactable);
        Assert.True(GameObject.Find("UiSideGauche").GetComponent<AdvancedButton>().interactable);
        Assert.Empty(EngineLoop.exceptions);

        // After a restart with the sound off, the icon follows the slider up.
        SavedDataTests.NewRun(dataPath);
        LoadingScreen.loadingTo = LoadingScreen.comeFrom = LoadingScreen.LoadingTo.Empty;
        StartToHome();
        home = Object.FindObjectOfType<Home>();
        EngineLoop.RunUntil(() => !Object.FindObjectOfType<UI>().inAnim, 200);
        Click("Settings");
        Assert.True(EngineLoop.RunUntil(() => home.pan_settings.activeSelf, 60));
        Assert.True(home.icn_sound[0].activeSelf);
        GameObject.Find("Sound").GetComponent<Slider>().value = 1;
        Assert.True(home.icn_sound[1].activeSelf && !home.icn_sound[0].activeSelf);

        // Play, then the back key on the level map: Home again, as come from the level selector
        EngineLoop.RunUntil(() => !Object.FindObjectOfType<UI>().inAnim, 120);
        // Back closes settings first, so Play is clicked on the home panel.
        Back();
        EngineLoop.RunUntil(() => !Object.FindObjectOfType<UI>().inAnim, 120);
        Click("Play");
        Assert.True(EngineLoop.RunUntil(() => SceneManager.GetActiveScene().name == "LevelSelector", 60));
        EngineLoop.RunUntil(() => !Object.FindObjectOfType<UI>().inAnim, 120);
        Back();
        Assert.True(EngineLoop.RunUntil(() => SceneManager.GetActiveScene().name == "Home", 60));
        EngineLoop.Step();
        Assert.Equal(LoadingScreen.LoadingTo.LevelSelector, LoadingScreen.comeFrom);
        // Going back from the level map records LevelSelector as Home's origin, and the screen
        // change is tracked in analytics.
        Assert.Contains("LevelSelector/Home", AndroidPlugin.Analytics.tracked);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void TextsShowTheSystemLanguageThenEnglishThenTheKey()
    {
        var language = Application.systemLanguage;
        // The system language is static engine state, so the finally block restores it whatever
        // the outcome.
        Application.systemLanguage = SystemLanguage.French;
        try
        {
            StartToHome();
            var settings = GameObject.Find("res_settings").GetComponent<Text>();
            Assert.Equal("Réglages", settings.text);
            // A key with no translation shows the key itself.
            Assert.Equal("res_unknown", TextManager.translate["res_unknown"]);
            Assert.Equal("Se connecter", GameObject.Find("Connect").GetComponentInChildren<Text>().text);
            // the managers' FontPicker gives the labels the font of their language
            Assert.Same(Object.FindObjectOfType<FontPicker>().specials.Find(s => s.lang == SystemLanguage.French).font, settings.font);

            // Every res_ key of the game's code and of the scene builders has its English and French text,
            var root = System.AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "Game.csproj"))) root = Path.GetDirectoryName(root);
            // Every quoted literal starting with res_ in the three trees counts as a key; Distinct
            // below drops keys found in several files.
            var keys = new[] { "001_Assets/src", "002_part/src", "example/Start" }
                .SelectMany(d => Directory.GetFiles(Path.Combine(root, d), "*.cs", SearchOption.AllDirectories))
                .SelectMany(f => Regex.Matches(File.ReadAllText(f), "\"(res_\\w+)\"").Select(m => m.Groups[1].Value)).ToList();
            // and every key a TranslatedString of the builders names (the quests' keys: "quests_" and the quest's name)
            var builders = string.Concat(Directory.GetFiles(Path.Combine(root, "example/Start"), "*.cs").Select(File.ReadAllText));
            keys.AddRange(Regex.Matches(builders, "TranslatedString \\{ key = \"(\\w+)\" \\}").Select(m => m.Groups[1].Value));
            keys.AddRange(Regex.Matches(builders, "Quest\\(\\w+\\.items, \"(\\w+)\"").Select(m => "quests_" + m.Groups[1].Value));
            keys = keys.Distinct().ToList();
            // More than 40 keys shows the scans found something; with no keys, the checks below
            // would check nothing.
            Assert.True(keys.Count > 40);
            foreach (var lang in new[] { SystemLanguage.English, SystemLanguage.French })
                Assert.DoesNotContain(keys, k => !TextManager.translate.find(lang)[0].contains(k));

            Application.systemLanguage = SystemLanguage.German; // no German file: English
            // LanguageChanged retranslates labels already on screen, so the same Text now reads
            // the English fallback.
            TextManager.LanguageChanged();
            Assert.Equal("Settings", settings.text);
            Assert.Empty(EngineLoop.exceptions);
        }
        finally { Application.systemLanguage = language; }
    }

    [Fact]
    public void SoundEventsPlayLoopFadeAndLockAndTheLibraryPlaysTheMenuMusic()
    {
        StartToHome();
        var sounds = SoundEventManager.I;
        var lib = SoundLibrary.instance;
        var menus = sounds.findcfg(lib.music_mainMenus);
        var menusSource = menus.source;
        EngineLoop.Run(120); // twice the clip's length
        // The menu music keeps looping at full volume.
        Assert.True(menus.isPlaying && menusSource.isPlaying && menusSource.loop && menusSource.volume == 1f);

        // A one-shot from PlayMulti plays once without looping and has stopped within 70 frames.
        var shot = sounds.PlayMulti(new RefAudioClip { username = "Coins" }).source;
        EngineLoop.Step();
        Assert.True(shot.isPlaying && !shot.loop);
        EngineLoop.Run(70);
        Assert.False(shot.isPlaying);

        var coins = new RefAudioClip { username = "Coins" };
        // A second call on the same clip in the same frame is refused while the lock holds; 4
        // frames later it plays again.
        Assert.True(sounds.PlayLocked(coins));
        Assert.False(sounds.PlayLocked(coins));
        EngineLoop.Run(4);
        Assert.True(sounds.PlayLocked(coins));

        lib.RestartWithPlanetSelectorMusic(); // the menu music fades out
        EngineLoop.Run(2);
        // Two frames into the fade the volume has dropped but the music still plays; ten frames
        // later it has stopped.
        Assert.True(menus.isPlaying && menusSource.volume < 1f);
        EngineLoop.Run(10);
        Assert.False(menus.isPlaying || menusSource.isPlaying);
        var selector = sounds.findcfg(lib.music_planetSelector);
        Assert.True(selector.isPlaying);

        Data.I.pref_sfxVolume.val = 0; // the sound setting scales every event
        EngineLoop.Step();
        // The volume pref reaches the sources on the next frame and scales music as well as
        // effects.
        Assert.Equal(0f, selector.source.volume);
        sounds.PlayLoop(lib.music_boss); // a loop started muted starts silent
        EngineLoop.Step();
        var boss = sounds.findcfg(lib.music_boss).source;
        Assert.True(boss.isPlaying && boss.volume == 0f);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void ResLoaderKeepsWhatItLoadedAndRunsQueuedLoadsInTurn()
    {
        Scenes.Register();
        EngineLoop.LoadFirstScene("Loading");
        var res = ResLoader.I;
        // Get keeps what it loaded: after UnloadUnusedAssets a direct Resources.Load gives a new
        // object, while Get still returns the first one.
        var first = res.Get<Sprite>("Illustrations/planet0");
        Resources.UnloadUnusedAssets();
        Assert.NotSame(first, Resources.Load<Sprite>("Illustrations/planet0"));
        Assert.Same(first, res.Get<Sprite>("Illustrations/planet0"));

        var done = new List<string>();
        // Callbacks run in the order queued, each on a later frame than the one before. The cached
        // sprite still waits its turn and gets the same instance.
        res.WithRes<TextAsset>("lang/en", t => done.Add("en " + Time.frameCount));
        res.WithRes<TextAsset>("lang/fr", t => done.Add("fr " + Time.frameCount));
        res.WithRes<Sprite>("Illustrations/planet0", s => { Assert.Same(first, s); done.Add("planet0 " + Time.frameCount); });
        int start = Time.frameCount;
        EngineLoop.RunUntil(() => done.Count == 3, 20);
        Assert.Equal(new[] { "en", "fr", "planet0" }, done.Select(d => d.Split(' ')[0]));
        var frames = done.Select(d => int.Parse(d.Split(' ')[1])).ToArray();
        Assert.True(frames[0] > start && frames[1] > frames[0], string.Join(",", done));
        Assert.StartsWith("msgid", res.Get<TextAsset>("lang/en").text);
    }
}
