using System;
using System.Collections.Generic;
using UnityEngine;

public class SOSManager : MonoBehaviour
{
    /// <summary>
    /// Astronauts to rescue for each rank: C passes the mission, B adds a card, A (every astronaut) adds crystals.
    /// </summary>
    public static int RankC = 5;
    public static int RankB = 10;
    public static int RankA = 15;

    [SerializeField] private SOSReward _reward = new SOSReward();
    [SerializeField] private SOSBadge _badge = null;
    [SerializeField] private float _hoursBetweenSos = 4f;
    [SerializeField] private float _checkInterval = 1f;

    private float _nextCheck;
    private bool _badgeOn;

    private static SOSManager _instance;
    public static SOSManager instance
    {
        get
        {
            if (_instance == null)
                _instance = FindObjectOfType<SOSManager>();
            return _instance;
        }
    }

    public static Color GetMedalColor(int rank)
    {
        return SpritesLib.I.GetRarityColor(rank, SpritesLib.ColorFor.Card);
    }

    /// <summary>
    /// What a rank asks for: the number of astronauts to rescue (rank 0 = C, 1 = B, 2 = A).
    /// </summary>
    public static string GetStringTier(int rank)
    {
        switch (rank)
        {
            case 0: return RankC.ToString();
            case 1: return RankB.ToString();
            default: return RankA.ToString();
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

    void Start()
    {
        _reward.Init();

        // On coming back to the map: none drawn yet, or the last one was played: draw the next one.
        bool played = Data.I.pref_sos_started.val;
        if (Data.I.pref_sos_type.val == (int)SOSSequenceType.None || played)
            Spawn();

        RefreshBadge();
    }

    void Update()
    {
        if (Time.time < _nextCheck)
            return;
        _nextCheck = Time.time + _checkInterval;
        RefreshBadge();
    }

    bool isOnMap
    {
        get
        {
            return Data.I.pref_sos_type.val != (int)SOSSequenceType.None
                && DateTime.Now >= Data.I.pref_next_sos_available_date.val;
        }
    }

    /// <summary>
    /// True when an SOS mission waits on this level of the map.
    /// </summary>
    public bool IsSOS(int pack, int level)
    {
        return isOnMap && Data.I.pref_sos_planet.val == pack && Data.I.pref_sos_level.val == level;
    }

    /// <summary>
    /// The mission is taken: it leaves the map, and the next one comes after the waiting time.
    /// </summary>
    public void Unspawn()
    {
        Data.I.pref_next_sos_available_date.val = DateTime.Now.AddHours(_hoursBetweenSos);
        RefreshBadge();
    }

    /// <summary>
    /// Draws the next mission: a level the player has finished, at the highest difficulty finished there, with its rewards.
    /// </summary>
    void Spawn()
    {
        List<int> levels = new List<int>();
        for (int i = 0; i < Data.nbLevels; i++)
        {
            if (HighestDifficultyDone(i) >= 0)
                levels.Add(i);
        }
        if (levels.Count == 0)
            return;

        int levelId = levels[UnityEngine.Random.Range(0, levels.Count)];
        int difficulty = HighestDifficultyDone(levelId);

        Data.I.pref_sos_planet.val = levelId / Data.levelsPerWorld;
        Data.I.pref_sos_level.val = levelId % Data.levelsPerWorld;
        Data.I.pref_sos_difficulty_mode.val = difficulty;
        Data.I.pref_sos_type.val = (int)SOSSequenceType.Rescue;
        Data.I.pref_sos_started.val = false;
        _reward.SaveReward(levelId, difficulty);
    }

    static int HighestDifficultyDone(int levelId)
    {
        for (int d = Data.nbDifficulties - 1; d >= 0; d--)
        {
            if (Data.I.pref_missionsDone[d, levelId, 0])
                return d;
        }
        return -1;
    }

    void RefreshBadge()
    {
        if (_badge == null)
            return;

        bool on = isOnMap;
        if (on && !_badgeOn)
            _badge.SetOn(Data.I.pref_sos_planet.val, Data.I.pref_sos_level.val);
        else if (!on && _badge.gameObject.activeSelf)
            _badge.gameObject.SetActive(false);
        _badgeOn = on;
    }
}
