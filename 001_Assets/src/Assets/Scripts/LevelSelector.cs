using UnityEngine;

/// <summary>
/// The level map: locks and medals of the level buttons, SOS levels, and the pre-level panel of the clicked level.
/// Also keeps the analytics identifier of the level being played.
/// </summary>
public class LevelSelector : MonoBehaviour
{
    public static LevelSelector I { get; private set; }

    /// <summary>The level being played, for the analytics.</summary>
    public static CommonAnalytics.LevelIdentifier LevelInfo = new CommonAnalytics.PackLevel(0, 0);

    /// <summary>Builds LevelInfo from the last mode, world and level (and the stage in infinite mode).</summary>
    public static void SetLevelTrack(int stage)
    {
        int world = Data.I.pref_lastWorld.val;
        int level = Data.I.pref_lastLevel.val;
        switch (Data.I.pref_lastMode.val)
        {
            case IngameMode.Infinite:
                LevelInfo = new CommonAnalytics.ModeLevel(IngameMode.Infinite.ToString(), stage);
                break;
            case IngameMode.Daily:
                LevelInfo = new CommonAnalytics.ModePackLevel(IngameMode.Daily.ToString(), world, level);
                break;
            default:
                LevelInfo = new CommonAnalytics.PackLevel(world, level);
                break;
        }
    }

    public UI ui;
    [Tooltip("The level buttons, planet after planet (index = planet * Data.levelsPerWorld + level).")]
    public LevelButton[] levels;
    public SliderWithMask[] mainMenuSliders;
    public GameObject pan_TopUI;
    public PreLevel preLevel;

    void Awake()
    {
        I = this;
    }

    void OnDestroy()
    {
        if (I == this)
            I = null;
    }

    void Start()
    {
        CommonAnalytics.TrackLevelSelector();
        UpdateLevels();
    }

    bool[] shown;

    /// <summary>Locks the levels after the last unlocked one and marks the SOS levels.</summary>
    public void UpdateLevels()
    {
        int lastUnlocked = Data.I.ComputeLastLevelUnlocked();
        shown = new bool[levels.Length];
        for (int i = 0; i < levels.Length; i++)
        {
            var lb = levels[i];
            if (lb == null)
                continue;
            lb.locked = i > lastUnlocked;
            lb.isLastLevel = i == lastUnlocked;
            ShowLevel(i);
        }
    }

    // a level button shows its state only while active: the ones of the planets shown later are refreshed then
    void Update()
    {
        if (shown == null)
            return;
        for (int i = 0; i < levels.Length; i++)
            if (!shown[i] && levels[i] != null && levels[i].gameObject.activeInHierarchy)
                ShowLevel(i);
    }

    void ShowLevel(int i)
    {
        var lb = levels[i];
        if (!lb.gameObject.activeInHierarchy)
            return;
        lb.UpdateState();
        lb.SetSos(!lb.locked && SOSManager.instance != null && SOSManager.instance.IsSOS(lb.planetID, lb.levelID));
        shown[i] = true;
    }

    /// <summary>Opens the pre-level panel of an unlocked level.</summary>
    public void ClickLevel(int planet, int level)
    {
        int index = planet * Data.levelsPerWorld + level;
        if (index < levels.Length && levels[index] != null && levels[index].locked)
            return;
        var p = preLevel != null ? preLevel : PreLevel.I;
        p.Init(planet, level);
    }
}
