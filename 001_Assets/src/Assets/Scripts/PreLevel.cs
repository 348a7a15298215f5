/*
 * Pre-level screen that stores the chosen world and level, then shows either the classic panel
 * with planet art, name and difficulty picker or the SOS panel, as SOSManager decides. Each GoTo
 * method writes the mode and related prefs into Data.I, sets the analytics level track, logs the
 * equipped weapons through Track, then opens the in-game loading screen. The in-game Menu later
 * reads those prefs when the scene loads.
 */
using UnityEngine;
using UnityEngine.UI;

public class PreLevel : MonoBehaviour {

    [Header("Pan")]
    public Pan pan_classic;
    public Pan pan_sos;

    [Header("Linking Classic")]
    public GameObject classicContent;
	public Text txt_planetName;
    public Image img_planetIllu;
    [SerializeField]
    private string[] path_planetIllu;
    /// <summary>
    /// Loaded in Start and indexed by packId in Init, so Init needs Start to have run and packId
    /// below the number of paths.
    /// </summary>
    private Sprite[] s_planetIllus;

    public SelectDifficulties selectDifficulties;

    [Header("Linking SOS")]
    public GameObject sosContent;
    public Image img_SOSillu;
    [SerializeField]
    private string path_SOSillu;
    public PreLevelSos preLevelSos;

    private bool _isSos;

    [Header("Linking Infinit")]
    public Image[] img_infinitIllu;
    [SerializeField]
    private string[] path_infinitIllu;

    private static PreLevel _i = null;
    public static PreLevel I
    {
        get
        {
            if (_i == null) _i = FindObjectOfType<PreLevel>();
            return _i;
        }
    }

    void Start()
    {
        s_planetIllus = new Sprite[path_planetIllu.Length];
        for (int i = 0; i < path_planetIllu.Length; i++)
            s_planetIllus[i] = ResLoader.I.Get<Sprite>(path_planetIllu[i]);

        // img_infinitIllu must have at least as many entries as path_infinitIllu.
        for (int i = 0; i < path_infinitIllu.Length; i++)
            img_infinitIllu[i].sprite = ResLoader.I.Get<Sprite>(path_infinitIllu[i]);

        img_SOSillu.sprite = ResLoader.I.Get<Sprite>(path_SOSillu);
    }

    public void Init(int packId, int lvlId)
    {
        // Stored first so GoToInGame can re-read world and level for its SOS check.
        Data.I.pref_lastWorld.val = packId;
        Data.I.pref_lastLevel.val = lvlId;

        _isSos = SOSManager.instance.IsSOS(packId, lvlId);

        selectDifficulties.enabled = !_isSos;
        classicContent.SetActive(!_isSos);
        sosContent.SetActive(_isSos);

        // SOS content comes from preLevelSos; the classic label is 1-based, so level 2 reads as
        // "Planet - 3".
        if (_isSos) preLevelSos.Init();
        else
        {
            img_planetIllu.sprite = s_planetIllus[packId];
            txt_planetName.text = Data.I.Lib.GetPlanetName(packId) + " - " + (lvlId + 1);
        }

        pan_classic.gameObject.SetActive(!_isSos);
        pan_sos.gameObject.SetActive(_isSos);
    }

    public void ClosePreLevel()
    {
        pan_classic.gameObject.SetActive(false);
        pan_sos.gameObject.SetActive(false);
    }

    public void GoToInGameDaily()
    {
        Debug.Log("GoToInGameDaily");
        Track();
        LoadingScreen.Go_LoadingScreen(LoadingScreen.LoadingTo.InGame);
    }

    public void GoToInGameInfinite()
    {
        Data.I.pref_lastMode.val = IngameMode.Infinite;
        // Infinite runs are stored as world 0, level -1, and their tracking uses the 1-based
        // stage.
        Data.I.pref_lastLevel.val = -1;
        Data.I.pref_lastWorld.val = 0;
        LevelSelector.SetLevelTrack(Data.I.pref_lastStage.val + 1);
        CommonAnalytics.TrackNewGame(LevelSelector.LevelInfo);
        Track();
        LoadingScreen.Go_LoadingScreen(LoadingScreen.LoadingTo.InGame);
    }

    /* NORMAL ET SOS CLASSIC */
    public void GoToInGame()
    {
        // The SOS branch marks the SOS as started, uses the SOS difficulty and resets the retry
        // count; Menu's ResetGame then picks the SOS mission type when world and level match the
        // saved SOS.
        if(SOSManager.instance.IsSOS(Data.I.pref_lastWorld.val, Data.I.pref_lastLevel.val))
        {
            SOSManager.instance.Unspawn();
            Data.I.pref_sos_started.val = true;
            Data.I.pref_lastDifficulty.val = Data.I.pref_sos_difficulty_mode.val;
            GameOverSos.nbRetrySOS = 0;
            Data.I.pref_lastMode.val = IngameMode.Sos;
            LevelSelector.SetLevelTrack(0);
            PluginScript.Instance.track("NewGame/SOS/" + CommonAnalytics.GetLevelTrack(LevelSelector.LevelInfo));
        }
        else
        {
            Data.I.pref_lastMode.val = IngameMode.Normal;
            Data.I.pref_sos_started.val = false;
            LevelSelector.SetLevelTrack(0);
            CommonAnalytics.TrackNewGame(LevelSelector.LevelInfo);
        }

        Track();
        LoadingScreen.Go_LoadingScreen(LoadingScreen.LoadingTo.InGame);
    }

    /// <summary>
    /// Logs the three main weapons of the current configuration, and the active weapon only when
    /// GetItemTiers returns zero or more for it.
    /// </summary>
    private void Track()
    {
        PluginScript.Instance.track("UseWeapon/Main/" + GameLib.I.l_weapons[Data.I.pref_configMain1[Data.I.pref_currentConfig.val]].name);
        PluginScript.Instance.track("UseWeapon/Main/" + GameLib.I.l_weapons[Data.I.pref_configMain2[Data.I.pref_currentConfig.val]].name);
        PluginScript.Instance.track("UseWeapon/Main/" + GameLib.I.l_weapons[Data.I.pref_configMain3[Data.I.pref_currentConfig.val]].name);
        if(Data.GetItemTiers(Data.WeaponType.Actif, Data.I.pref_configActif[Data.I.pref_currentConfig.val]) >= 0)
            PluginScript.Instance.track("UseWeapon/Active/" + Data.I.Lib.activWeapons[Data.I.pref_configActif[Data.I.pref_currentConfig.val]].name);
    }
}
