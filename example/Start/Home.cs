/*
 * Builds the title screen in code on an inactive canvas. A UI, the Home controller, an ads check
 * and an A/B split are added to the root first. Each panel is then made through local helpers and
 * wired to Home's methods, with private fields of Home and the sign-in panel set by reflection.
 * The canvas is activated only at the end, so no component's Awake or OnEnable runs before every
 * reference is in place. Only the home panel starts active. Back leads from home to quit, from
 * settings, quit and sign-in to home, and from credits to settings.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static partial class Scenes
{
    // The title screen: the home panel (play, settings, sign-in) and the settings, credits, quit and sign-in panels,
    // each a Pan with its transition and its back button; the canvas root is the UI that plays them.
    public static void Home()
    {
        var canvas = Canvas("Canvas");
        // Kept inactive while it is built, so no component wakes with unset fields.
        canvas.gameObject.SetActive(false);
        var ui = canvas.gameObject.AddComponent<UI>();
        // The sound of the UI's back action, named by its SoundEventManager username.
        ui.backSound = new RefAudioClip { username = "back" };
        var home = canvas.gameObject.AddComponent<global::Home>();
        home.checkAds = canvas.gameObject.AddComponent<CheckAds>();
        // The A/B group: drawn on the first start, then kept; tracked with each home screen.
        var ab = canvas.gameObject.AddComponent<ABTesting>();
        // Two groups with equal repartition values, tied to the app's version.
        ab.ngroups = 2;
        ab.repartitions = new[] { 1, 1 };
        ab.version = Application.version;
        // Writes a private instance field by name through reflection; a misspelt name makes
        // GetField return null and SetValue then throws a NullReferenceException.
        void Set(object o, string field, object v) { o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(o, v); }
        T Ui<T>(string name, Transform parent) where T : Component
        {
            // Every element gets a RectTransform and is parented with worldPositionStays false, so
            // it keeps its local layout under the parent.
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent, false);
            return go.AddComponent<T>();
        }
        // A translated label: the key names both the GameObject and its translation key.
        Text Label(string key, Transform parent) { var t = WithFont(Ui<Text>(key, parent)); t.gameObject.AddComponent<TextTranslation>().key = key; return t; }
        AdvancedButton Btn(string name, Transform parent, UnityAction onClick)
        {
            var b = Ui<AdvancedButton>(name, parent);
            b.ui = ui;
            b.clipSound = new RefAudioClip { username = "click" };
            if (onClick != null) b.OnClick.AddListener(onClick);
            return b;
        }
        // Each panel stretches over the whole canvas and animates its rect and CanvasGroup with
        // one transition, 0.3 s in and 0.3 s out; the given action is added to the panel's back
        // event.
        Pan Panel(string name, Pan.Transition mode, UnityAction back, bool active = false)
        {
            var rt = Ui<RectTransform>(name, canvas);
            rt.anchorMin = Vector2.zero; rt.anchorMax = Vector2.one; rt.sizeDelta = Vector2.zero;
            var cg = rt.gameObject.AddComponent<CanvasGroup>();
            var pan = rt.gameObject.AddComponent<Pan>();
            pan.ui = ui;
            pan.anim = new List<Pan.Anim> { new Pan.Anim { rect = rt, canvasGroup = cg, mode = mode, timeIn = 0.3f, timeOut = 0.3f } };
            pan.GetComponent<BackButton>().vnt.AddListener(back);
            rt.gameObject.SetActive(active);
            return pan;
        }

        Set(home, "bg_stars", Ui<RawImage>("BgStars", canvas));
        Set(home, "path_bg_stars", "Backgrounds/stars");
        Set(home, "bg_planetSelector", Ui<RawImage>("BgPlanetSelector", canvas));
        Set(home, "path_bg_planetSelector", "Backgrounds/planetSelector");

        // Home panel: its first transition is slower (homeTimeFirst) until its last anim calls EndAnimHome.
        home.homePan = Panel("PanHome", Pan.Transition.FadeOut, home.GoQuit, true);
        // The home panel fades in over 1 s instead of 0.3 s.
        home.homePan.anim[0].timeIn = 1f;
        // An Action anim run on the In transition; its timeIn of 1 s matches the slower fade-in
        // set above.
        var end = new Pan.Anim { mode = Pan.Transition.Action, active = Pan.Active.In, timeIn = 1f, run = new Button.ButtonClickedEvent() };
        end.run.AddListener(home.EndAnimHome);
        home.homePan.anim.Add(end);
        home.pan_home = home.homePan.gameObject;
        var pHome = home.pan_home.transform;
        Label("res_tap_to_play", pHome);
        Label("res_play", Btn("Play", pHome, home.Play).transform);
        Label("res_settings", Btn("Settings", pHome, home.GoSettings).transform);
        // The debug button gets no click action here; Home only receives its GameObject.
        home.DebugBtn = Btn("DebugBtn", pHome, null).gameObject;
        // The app of the day the plugin offers: its icon shows once loaded; a tap opens its page.
        var appOfTheDay = Ui<RawImage>("Icon", Btn("AppOfTheDay", pHome, null).transform);
        appOfTheDay.enabled = false;
        appOfTheDay.gameObject.AddComponent<AppOfTheDayTexture>();

        var settings = Panel("PanSettings", Pan.Transition.MoveToBottom, home.ShowHome).transform;
        home.pan_settings = settings.gameObject;
        Label("res_sound", settings);
        var sound = Ui<Slider>("Sound", settings);
        // Whole numbers only, so the volume pref receives integral steps.
        sound.wholeNumbers = true;
        sound.gameObject.AddComponent<SliderPlayerPref>().preference = MenuKit.Field<ScriptFieldPlayerPreferenceFloat>("Data", "I", "pref_sfxVolume");
        // Every change lets Home switch the icons below to match the value.
        sound.onValueChanged.AddListener(v => home.CheckSoundValue(sound));
        // Index 0 is the off icon, index 1 the on icon.
        home.icn_sound = new[] { Ui<Image>("IcnSoundOff", sound.transform).gameObject, Ui<Image>("IcnSoundOn", sound.transform).gameObject };
        Label("res_ui_side", settings);
        // One radio button per side, both bound to pref_uiMode; each carries the enum value it
        // stands for, and its label is chosen from that value.
        foreach (var side in new[] { Data.ConfigUIMode.Gauche, Data.ConfigUIMode.Droite })
        {
            var radio = Btn("UiSide" + side, settings, null).gameObject.AddComponent<RadioConfigUIMode>();
            radio.value = side;
            radio.preference = MenuKit.Field<ScriptFieldPlayerPreferenceEnumConfigUIMode>("Data", "I", "pref_uiMode");
            Label(side == Data.ConfigUIMode.Gauche ? "res_left" : "res_right", radio.transform);
        }
        Label("res_mover_mode", settings);
        // Same pattern for the mover mode: both radios share pref_movingMode, each with its own
        // value and label.
        foreach (var mode in new[] { PlayerMoverDigit.Mode.Dynamique, PlayerMoverDigit.Mode.Normal })
        {
            var radio = Btn("Mover" + mode, settings, null).gameObject.AddComponent<RadioMoverDigitMode>();
            radio.value = mode;
            radio.preference = MenuKit.Field<ScriptFieldPlayerPreferenceEnumMoverDigitMode>("Data", "I", "pref_movingMode");
            Label(mode == PlayerMoverDigit.Mode.Dynamique ? "res_mover_dynamic" : "res_mover_normal", radio.transform);
        }
        Label("res_credits", Btn("Credits", settings, home.GoCredits).transform);

        // Back from the credits returns to the settings panel, not to home.
        var credits = Panel("PanCredits", Pan.Transition.MoveToRight, home.GoSettings).transform;
        home.pan_credits = credits.gameObject;
        Label("res_credits_text", credits);

        var quit = Panel("PanQuit", Pan.Transition.ScaleToZero, home.ShowHome).transform;
        home.pan_quit = quit.gameObject;
        Label("res_quit_confirm", quit);
        Label("res_yes", Btn("Yes", quit, home.Click_Quit).transform);
        Label("res_no", Btn("No", quit, home.ShowHome).transform);

        var gpgsPan = Panel("PanGPGS", Pan.Transition.FadeOut, home.ShowHome);
        home.pan_GPGS = gpgsPan.gameObject;
        // The sign-in component sits on the home panel while its panel is PanGPGS; its private
        // panel, icon, connect text and leaderboard and achievement buttons are set by reflection.
        home.gpgsPanel = Ui<GPGSPanel>("GPGS", pHome);
        Set(home.gpgsPanel, "_pan", gpgsPan);
        Set(home.gpgsPanel, "_gpgsIcon", Ui<Image>("GpgsIcon", home.gpgsPanel.transform));
        // The connect text is a plain font label inside the Connect button, with no
        // TextTranslation.
        Set(home.gpgsPanel, "_text", WithFont(Ui<Text>("Connect", Btn("Connect", home.gpgsPanel.transform, home.gpgsPanel.Connect).transform)));
        Set(home.gpgsPanel, "_leaderboardButton", Btn("Leaderboards", gpgsPan.transform, home.gpgsPanel.Leaderboards));
        Set(home.gpgsPanel, "_achievementButton", Btn("Achievements", gpgsPan.transform, home.gpgsPanel.Achievements));
        // This button calls DisplayPanel on the sign-in component.
        Btn("ShowGPGS", home.gpgsPanel.transform, home.gpgsPanel.DisplayPanel);
        // Activation comes last, so every component wakes with its references set.
        canvas.gameObject.SetActive(true);
    }
}
