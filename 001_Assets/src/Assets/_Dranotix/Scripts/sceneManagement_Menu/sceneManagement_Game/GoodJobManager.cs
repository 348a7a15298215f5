using UnityEngine;

public class GoodJobManager : MonoBehaviour
{
    [Header("Screens")]
    public GameObject pan_goodJob;
    public GameObject pan_goodJobSos;
    public GoodJobSos goodJobSos;
    public GameObject pan_goodJobDaily;

    [Header("Base rewards")]
    public int baseCoins = 100;
    public int coinsPerLevel = 25;
    public int baseXp = 100;
    public int xpPerLevel = 10;
    [Tooltip("Reward factor per difficulty (normal, hard, extreme).")]
    public float[] difficultyFactors = { 1f, 1.5f, 2f };
    [Tooltip("Daily levels are generated 100 per world.")]
    public int dailyLevelsPerWorld = 100;

    private bool _isActive;
    public bool isActive { get { return _isActive; } }

    private static GoodJobManager _instance;
    public static GoodJobManager instance
    {
        get
        {
            if (_instance == null)
                _instance = FindObjectOfType<GoodJobManager>();
            return _instance;
        }
    }

    void Awake()
    {
        _instance = this;
    }

    void OnDestroy()
    {
        if (_instance == this)
            _instance = null;
    }

    public void DisplayGoodJob(bool isSos)
    {
        _isActive = true;

        if (isSos)
        {
            pan_goodJobSos.SetActive(true);
            goodJobSos.Init();
        }
        else if (Data.I.pref_lastMode.val == IngameMode.Daily)
        {
            DisplayDaily();
        }
        else
        {
            pan_goodJob.SetActive(true);
        }
    }

    void DisplayDaily()
    {
        SoundLibrary.instance.PlayGoodJobMusic();
        if (pan_goodJobDaily)
            pan_goodJobDaily.SetActive(true);

        int day = CurrentDailyDay();
        if (day >= 0)
        {
            GoodJobReward.instance.SetVisible(ComputeBaseCoins(), ComputeBaseXp(), 0);
            DailyLevelManager.I.OnEndedLevel(day);
        }
        PluginScript.Instance.track("GoodJob/Daily/" + (day >= 0 ? day.ToString("D2") : "Done") + "/" + Data.I.pref_lastLevel.val.ToString("D3"));
        GoToSpace();
    }

    /// <summary>
    /// The day of the daily chain being played: the first not done, if it is the level just finished; -1 otherwise.
    /// </summary>
    int CurrentDailyDay()
    {
        DailyLevelManager manager = DailyLevelManager.I;
        for (int i = 0; i < manager.count_days; i++)
        {
            if (!Data.I.pref_daily_level_Done[i])
                return Data.I.pref_daily_level_selected[i] == Data.I.pref_lastLevel.val ? i : -1;
        }
        return -1;
    }

    public void Hide()
    {
        _isActive = false;
        if (pan_goodJob) pan_goodJob.SetActive(false);
        if (pan_goodJobSos) pan_goodJobSos.SetActive(false);
        if (pan_goodJobDaily) pan_goodJobDaily.SetActive(false);
    }

    /// <summary>
    /// Share of the spawned enemies that were killed in this level, from 0 to 1.
    /// </summary>
    public float GetPercentEnnemiesKilled()
    {
        PlayerStats stats = PlayerStats.stats;
        if (stats == null || stats.countEnnemySpawned <= 0)
            return 1f;
        return Mathf.Clamp01((float)stats.killed / stats.countEnnemySpawned);
    }

    int levelIndex
    {
        get
        {
            if (Data.I.pref_lastMode.val == IngameMode.Daily)
                return Mathf.Max(0, Data.I.pref_lastLevel.val) / dailyLevelsPerWorld * Data.levelsPerWorld;
            return Mathf.Max(0, Data.I.pref_lastLevel.val + Data.I.pref_lastWorld.val * Data.levelsPerWorld);
        }
    }

    float difficultyFactor
    {
        get
        {
            int d = Mathf.Clamp(Data.I.pref_lastDifficulty.val, 0, difficultyFactors.Length - 1);
            return difficultyFactors[d];
        }
    }

    /// <summary>
    /// Coins for finishing the level: they grow with the level and the difficulty, in proportion to the enemies killed.
    /// </summary>
    public int ComputeBaseCoins()
    {
        float coins = (baseCoins + coinsPerLevel * levelIndex) * difficultyFactor * GetPercentEnnemiesKilled();
        int result = Mathf.RoundToInt(coins / 10f) * 10;
        if (GlobalWeapons.I && GlobalWeapons.I.DoubleRewardsEnabled)
            result *= 2;
        return result;
    }

    /// <summary>
    /// XP for finishing the level: it grows with the level and the difficulty.
    /// </summary>
    public int ComputeBaseXp()
    {
        return Mathf.RoundToInt((baseXp + xpPerLevel * levelIndex) * difficultyFactor);
    }

    /// <summary>
    /// The ship has flown off into space: the pre-good-job screen and its trail are put away under the good job screen.
    /// </summary>
    public void GoToSpace()
    {
        PreGoodJob pre = Menu.I.pre_goodJob;
        if (pre == null)
            return;
        if (pre.playerTrail)
            pre.playerTrail.Clear();
        if (pre.pan_trail) pre.pan_trail.SetActive(false);
        if (pre.pan) pre.pan.SetActive(false);
    }
}
