using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.SceneManagement;

/// <summary>
/// Affichage d'écran de chargement après un changement de scène.
/// Gère une curve pour avoir un fondu sur le loading.
/// </summary>
public class LoadingScreen : MonoBehaviour
{
    /// <summary>
    /// Each value's name doubles as a scene name: Start and Go_LoadingScreen convert between them
    /// with ToString, so scene names must match these names exactly.
    /// </summary>
    public enum LoadingTo { Empty, Home, LevelSelector, InGame };

    public static LoadingTo currentScene = LoadingTo.Empty;
    public static LoadingTo loadingTo = LoadingTo.Empty;
    /// <summary>
    /// Set by Go_LoadingScreen from the active scene name; a scene not named like any value gives
    /// Empty.
    /// </summary>
    public static LoadingTo comeFrom = LoadingTo.Empty;
    /// <summary>
    /// Read only when going from InGame to LevelSelector: true restarts the main menus music, false
    /// the planet selector music.
    /// </summary>
    public static bool loadShipConfig;

    /// <summary>
    /// Non-null only while an InGame loading screen is kept across the load; SetBackground clears
    /// it at every Start before deciding.
    /// </summary>
    private static LoadingScreen _i;
    public static LoadingScreen I { get { return _i; } }

    static string scene_Loading_name = "Loading";
    [SerializeField, Header("Illustrations")]
    string pathIllustrations;
    public string[] planetBgs;
    public string sosBgs;
    public string[] infinitBgs;
    public string[] menusBgs;

    //Public dans le non-Design-Pattern
    [Header("Visuel")]
    public GameObject illuHolder;
    public Image planetIllu;
    public Degrade illuDegrade;
    public Image background;
    public Slider loadingBar;
    AsyncOperation asyncLoad;
    string sceneToLoad = string.Empty;
    public CheckAds checkAds;

    [SerializeField]
    float timeFade = 0.5f;
    AnimationCurve curveFade = AnimationCurve.EaseInOut(0, 0, 1, 1);

    #region Load InGame
    [Header("Load InGame")]
    public AudioListener cameraAudio;
    public CanvasGroup cg_loadingScreen, cg_bar;
    #endregion

    public RectTransform canvas;

    void Start()
    {
        checkAds.HidePub();
        checkAds.ShowPub(0);

        ResLoader.I.GC();
        // The target is turned into a scene name here and kept in sceneToLoad, because loadingTo
        // itself is cleared at the end of Start.
        sceneToLoad = loadingTo.ToString();
        loadingBar.value = 0;

        //Starts asynchronous load operation the current scene. Ne cause de lags qu'à l'instanciation des GameObjects du niveau.
        asyncLoad = SceneManager.LoadSceneAsync(sceneToLoad);
        // The target scene activates as soon as it finishes loading, with no manual gate.
        asyncLoad.allowSceneActivation = true;

        SetBackground();
        // Must stay after SetBackground, which reads loadingTo through GetIllustration to choose
        // the images.
        loadingTo = LoadingTo.Empty;
    }

    void OnDisable()
    {
        // sceneToLoad still holds the target name set in Start, so ad slot 0 is hidden only when
        // the target was Home or InGame.
        if (PluginScript.Instance)
        {
            if (sceneToLoad == LoadingTo.Home.ToString() || sceneToLoad == LoadingTo.InGame.ToString())
                PluginScript.Instance.hidePub(0);
        }
    }
    private void OnDestroy()
    {
        
        if (PluginScript.Instance)
        {

            if (sceneToLoad == LoadingTo.Home.ToString() || sceneToLoad == LoadingTo.InGame.ToString())
                PluginScript.Instance.hidePub(0);
        }
    }

    #region Tool Methods
    /// <summary>
    /// Gets the illustration to show for the loading.
    /// </summary>
    /// <returns>The sprite of the illustration.</returns>
    /// <param name="isSOS">Whether an SOS mission is started.</param>
    /// <param name="planetID">Planet.</param>
    Sprite GetIllustration(bool isSOS, int planetID)
    {
        if (loadingTo == LoadingTo.Home || loadingTo == LoadingTo.LevelSelector)
        {
            // Random.Range with ints excludes the upper bound, so any index from 0 to
            // menusBgs.Length - 1 can be picked.
            return ResLoader.I.Get<Sprite>(pathIllustrations + menusBgs[Random.Range(0, menusBgs.Length)]);

        }
        else if (loadingTo == LoadingTo.InGame)
        {
            // SOS missions use sosBgs. Otherwise Infinite mode uses infinitBgs[0] when the last
            // stage is 0 and infinitBgs[1] for any other stage, and every other mode indexes
            // planetBgs by the last world.
            return ResLoader.I.Get<Sprite>(pathIllustrations + (isSOS ? sosBgs : Data.I.pref_lastMode.val == IngameMode.Infinite ? infinitBgs[(Data.I.pref_lastStage.val == 0 ? 0 : 1)] : planetBgs[Data.I.pref_lastWorld.val]));
        }

        return null;
    }

    /// <summary>
    /// Sets the background of the loading screen, with the illustration of the concerned level.
    /// </summary>
    void SetBackground()
    {
        // Default state.
        _i = null;

        // Menu targets put the image on the full background and hide the holder; only the InGame
        // branch fills planetIllu and keeps this object alive.
        if (loadingTo == LoadingTo.Home || loadingTo == LoadingTo.LevelSelector)
        {
            background.sprite = GetIllustration(false, -1);
            illuHolder.SetActive(false);
        }
        else if (loadingTo == LoadingTo.InGame)
        {
            bool isSOS = Data.I.pref_sos_started.val;
            planetIllu.sprite = GetIllustration(isSOS, Data.I.pref_lastWorld.val);

            // Top and bottom of the illustration as fractions of canvas height, from its anchor
            // plus or minus half its height. For example, anchorMin.y 0.5, height 400 and canvas
            // 1600 give 0.625 and 0.375, so the four gradient points become 0.375, 0.395, 0.605
            // and 0.625.
            float dist_top = planetIllu.rectTransform.anchorMin.y +
                (planetIllu.rectTransform.rect.size.y / 2) / canvas.rect.size.y;
            float dist_down = planetIllu.rectTransform.anchorMin.y -
                (planetIllu.rectTransform.rect.size.y / 2) / canvas.rect.size.y;

            illuDegrade.pointsMiddle[0].y = dist_down;
            illuDegrade.pointsMiddle[1].y = dist_down + .02f;
            illuDegrade.pointsMiddle[2].y = dist_top - .02f;
            illuDegrade.pointsMiddle[3].y = dist_top;
            background.color = Color.black;
            DontDestroyOnLoad(gameObject);
            _i = this;
        }
    }

    public void OnLoadingEnd()
    {
        StartCoroutine(FadeBG_ThenDestroy());
    }

    private IEnumerator FadeBG_ThenDestroy()
    {
        float from = 1;
        float to = 0;
        float lerp = 0;

        // The screen stays fully visible for one second before the fade starts.
        yield return new WaitForSeconds(1f);

        while (lerp < 1f)
        {
            // lerp grows by deltaTime / timeFade, so with the default 0.5 the whole screen fades
            // out in about half a second.
            lerp += 1 / timeFade * Time.deltaTime;
            cg_loadingScreen.alpha = from + (to - from) * curveFade.Evaluate(lerp);
            // The illustration and bar run the curve 1.5 times faster, and they stop being updated
            // once lerp passes two thirds.
            if (lerp * 1.5f < 1f)
            {
                planetIllu.color = new Color(planetIllu.color.r, planetIllu.color.g, planetIllu.color.b, from + (to - from) * curveFade.Evaluate(lerp * 1.5f));
                cg_bar.alpha = from + (to - from) * curveFade.Evaluate(lerp * 1.5f);
            }
            yield return 0;
        }

        Destroy(gameObject);
    }

    #endregion

    #region Controllers

    void Update()
    {
        if (asyncLoad == null)
        {
            return;
        }

        loadingBar.value = asyncLoad.progress;
        // Removes this screen's AudioListener once the load reports done, leaving audio to the
        // listeners of the loaded scene.
        if (loadingBar.value > 0.9f && asyncLoad.isDone)
        {
            Destroy(cameraAudio);
        }
    }

    #endregion

    public static void Go_LoadingScreen(LoadingTo sceneType)
    {
        loadingTo = sceneType;
        string sceneCurrent = SceneManager.GetActiveScene().name;
        if (sceneCurrent == LoadingTo.Home.ToString())
            comeFrom = LoadingTo.Home;
        else if (sceneCurrent == LoadingTo.LevelSelector.ToString())
            comeFrom = LoadingTo.LevelSelector;
        else if (sceneCurrent == LoadingTo.InGame.ToString())
            comeFrom = LoadingTo.InGame;
        else
            comeFrom = LoadingTo.Empty;
        // Pauses the current tracks and restarts music only when leaving a game for the level
        // selector.
        if (comeFrom == LoadingTo.InGame && sceneType == LoadingTo.LevelSelector)
        {
            SoundLibrary.instance.PauseMusicTrack();
            SoundLibrary.instance.PauseSlowMusic();
            if (loadShipConfig)
                SoundLibrary.instance.RestartWithMainMenusMusic();
            else
                SoundLibrary.instance.RestartWithPlanetSelectorMusic();
        }
        currentScene = sceneType;
        // Loads the Loading scene synchronously in place of the current one; its
        // LoadingScreen.Start then reads loadingTo and comeFrom as set above.
        SceneManager.LoadScene(scene_Loading_name);

    }
}
