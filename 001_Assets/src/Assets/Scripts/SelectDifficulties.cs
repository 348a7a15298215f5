/*
 * Difficulty d opens once mission 0 of the level is done in d-1, for the level built from the last
 * world and level. Refresh runs on enable and whenever that level changes, fixing the saved
 * difficulty if it is locked. Select writes a click that passes the lock.
 */
using UnityEngine;

/// <summary>
/// The difficulty choice of the pre-level panel: a difficulty opens once the level is done in the one before.
/// </summary>
public class SelectDifficulties : MonoBehaviour
{
    [Tooltip("One per difficulty.")]
    public AdvancedButton[] btn_difficulties = new AdvancedButton[0];
    public GameObject[] selected = new GameObject[0];
    public GameObject[] lockers = new GameObject[0];

    /// <summary>
    /// The level the buttons were last drawn for; Update compares it each frame, so the panel
    /// follows a level change while open.
    /// </summary>
    int shownLevel = -1;

    int LevelIndex
    {
        get { return Data.I.pref_lastLevel.val + Data.levelsPerWorld * Data.I.pref_lastWorld.val; }
    }

    void OnEnable()
    {
        Refresh();
    }

    void Update()
    {
        if (shownLevel != LevelIndex)
            Refresh();
    }

    public bool Unlocked(int difficulty)
    {
        if (difficulty <= 0)
            return true;
        int level = LevelIndex;
        // Out-of-range difficulty or level counts as locked, keeping the array read in bounds.
        if (difficulty >= Data.nbDifficulties || level < 0 || level >= Data.nbLevels)
            return false;
        return Data.I.pref_missionsDone[difficulty - 1, level, 0];
    }

    /// <summary>Shows the difficulties of the level; a locked current difficulty falls back to the highest one open.</summary>
    public void Refresh()
    {
        shownLevel = LevelIndex;
        int current = Data.I.pref_lastDifficulty.val;
        if (!Unlocked(current))
        {
            current = 0;
            // With difficulty 1 open and 2 not, current stops at 1; the fallback is saved too.
            while (current + 1 < Data.nbDifficulties && Unlocked(current + 1))
                current++;
            Data.I.pref_lastDifficulty.val = current;
        }
        for (int d = 0; d < btn_difficulties.Length; d++)
            if (btn_difficulties[d] != null)
                btn_difficulties[d].interactable = Unlocked(d);
        for (int d = 0; d < lockers.Length; d++)
            if (lockers[d] != null)
                lockers[d].SetActive(!Unlocked(d));
        for (int d = 0; d < selected.Length; d++)
            if (selected[d] != null)
                selected[d].SetActive(d == current);
    }

    public void Select(int difficulty)
    {
        // A disabled panel ignores clicks.
        if (!enabled || !Unlocked(difficulty))
            return;
        Data.I.pref_lastDifficulty.val = difficulty;
        Refresh();
    }
}
