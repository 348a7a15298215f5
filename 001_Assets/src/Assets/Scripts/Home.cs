/*
 * Runs the main menu. Start loads the background textures, checks ads, matches the sound icon to
 * the saved volume and registers the GPGS panel. It then uses the screen the loading screen came
 * from to pick the analytics and the home animation timing, shows home and restarts the menu
 * music. Each navigation method activates one panel and hides the others. The slider callback
 * tracks when the volume crosses zero.
 */
using UnityEngine;

public class Home : MonoBehaviour
{
    public GameObject pan_home;
    public GameObject pan_settings;
    public GameObject pan_quit;
    public GameObject pan_credits;
    public GameObject pan_GPGS;
    public Pan homePan;
    public CheckAds checkAds;
    public GameObject[] icn_sound;
    public GPGSPanel gpgsPanel;
    public GameObject DebugBtn;

    [SerializeField]
    private UnityEngine.UI.RawImage bg_planetSelector;
    [SerializeField]
    private string path_bg_planetSelector;
    [SerializeField]
    private UnityEngine.UI.RawImage bg_stars;
    [SerializeField]
    private string path_bg_stars;

    /// <summary>
    /// Timing for the home screen's first appearance. homeTimeAfter is used after returning from
    /// the level selector or once the intro animation ends.
    /// </summary>
    [SerializeField] private float homeTimeFirst=1f;
    [SerializeField] private float homeTimeAfter=0.2f;
    /// <summary>
    /// Holds -1 only until Start stores the saved volume, so the first slider change is compared
    /// with the real previous value.
    /// </summary>
    private float lastSliderValue = -1;
    // Use this for initialization
    void Start()
    {
		// Removes the debug button and sets the debug preference to false each time the menu
		// starts.
		DestroyImmediate(DebugBtn);
		Data.I.pref_debug.val = false;
		bg_planetSelector.texture= ResLoader.I.Get<Texture>(path_bg_planetSelector);
		bg_stars.texture = ResLoader.I.Get<Texture>(path_bg_stars);
        checkAds.CheckPub();
        SwitchIcnSound(Data.I.pref_sfxVolume.val > 0);
        lastSliderValue = Data.I.pref_sfxVolume.val;
		gpgsPanel.Register();
		// An empty origin means the app has just launched rather than returned, so only then is
		// the launch count raised and the longer timing used.
		if (LoadingScreen.comeFrom ==LoadingScreen.LoadingTo.Empty)
		{
			CommonAnalytics.TrackHome();
		    Data.I.pref_nbLaunch.val++;
		    Set_PanHome_Times(homeTimeFirst);
		}
        else if (LoadingScreen.comeFrom == LoadingScreen.LoadingTo.LevelSelector)
        {
            PluginScript.Instance.track("LevelSelector/Home");
            Set_PanHome_Times(homeTimeAfter);
        }
        ShowHome();
        SoundLibrary.instance.RestartWithMainMenusMusic();
    }

    /// <summary>
    /// Replaces only nonzero values, so instant steps stay instant. For example, with times 0.2 a
    /// delayIn of 1 becomes 0.2 and a delayIn of 0 stays 0. Disable-mode entries keep their timeIn
    /// and timeOut.
    /// </summary>
    private void Set_PanHome_Times(float times)
    {
        for (var i = 0; i < homePan.anim.Count; i++)
        {
            if (homePan.anim[i].mode == Pan.Transition.Disable)
            {
                if (homePan.anim[i].delayIn > 0) { homePan.anim[i].delayIn = times; }
                if (homePan.anim[i].delayOut > 0) { homePan.anim[i].delayOut = times; }
            }
            else
            {
                if (homePan.anim[i].delayIn > 0) { homePan.anim[i].delayIn = times; }
                if (homePan.anim[i].delayOut > 0) { homePan.anim[i].delayOut = times; }
                if (homePan.anim[i].timeIn > 0) { homePan.anim[i].timeIn = times; }
                if (homePan.anim[i].timeOut > 0) { homePan.anim[i].timeOut = times;
                }
            }
        }
    }

    public void ShowHome()
    {
        // Going back to home while the quit panel is open counts as declining to quit.
        if(pan_quit.activeSelf)
        {
            CommonAnalytics.TrackQuitNo();
        }
        pan_home.SetActive(true);
        pan_GPGS.SetActive(false);
        pan_quit.SetActive(false);
        pan_settings.SetActive(false);
        pan_credits.SetActive(false);
    }

    public void EndAnimHome()
    {
        Set_PanHome_Times(homeTimeAfter);
        // Removes the last animation entry, so each call drops one more entry.
        homePan.anim.RemoveAt(homePan.anim.Count-1);

    }
    public void GoSettings()
    {
        pan_home.SetActive(false);
        pan_GPGS.SetActive(false);
        pan_quit.SetActive(false);
        pan_settings.SetActive(true);
        pan_credits.SetActive(false);
    }

    public void CheckSoundValue(UnityEngine.UI.Slider sfxSlider)
    {
        // Only crossings of zero are tracked. For example, moving from 0 to 0.3 logs sound on, and
        // moving from 0.3 to 0.5 logs nothing.
        if (lastSliderValue == 0 && sfxSlider.value > 0)
        {
            CommonAnalytics.TrackSettingsSoundOn();
            SwitchIcnSound(true);
        }
        else
          if (lastSliderValue > 0 && sfxSlider.value == 0)
        {
            CommonAnalytics.TrackSettingsSoundOff();
            SwitchIcnSound(false);
        }

       lastSliderValue = sfxSlider.value;
    }
    void SwitchIcnSound(bool on)
    {
        // Element 0 is the muted icon and element 1 is the sound-on icon.
        icn_sound[0].SetActive(!on);
        icn_sound[1].SetActive(on);
    }

    public void TapToPlay()
    {
        // Only hides the home panel. Play is the method that loads the level selector.
        pan_home.SetActive(false);
    }
    public void Play()
    {
        CommonAnalytics.TrackPlay();
        LoadingScreen.Go_LoadingScreen(LoadingScreen.LoadingTo.LevelSelector);
    }

    public void GoQuit()
    {
        CommonAnalytics.TrackHomeToQuit();
        pan_home.SetActive(false);
        pan_GPGS.SetActive(false);
        pan_quit.SetActive(true);
        pan_settings.SetActive(false);
        pan_credits.SetActive(false);
    }
    public void Click_Quit()
    {
        CommonAnalytics.TrackQuitYes();
        Application.Quit();

    }

    public void GoCredits()
    {
		PluginScript.Instance.track("Settings/Credits");
        pan_home.SetActive(false);
        pan_GPGS.SetActive(false);
        pan_quit.SetActive(false);
        pan_settings.SetActive(false);
        pan_credits.SetActive(true);
    }


}
