/*
 * Shows one level on the level-select screen: its lock state, its medals, and a sprite and
 * material that switch once every mission of the level is done. Init caches the inspector sprite
 * and size once, then UpdateState reads Data.I.pref_missionsDone to refresh the look. A click is
 * passed to LevelSelector only while the level is unlocked, and LevelLocked shows a locked message
 * through the main menu's help popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelButton : MonoBehaviour
{
    public int levelID;
    public int planetID;
    public bool locked = true;

    public bool isLastLevel;
    public bool isBoosLevel;

    public GameObject[] medalsUnlocked = new GameObject[3];

    public Image img_level;

    /// <summary>
    /// Captured from img_level in Init before any sprite swap, so it keeps the sprite set in the
    /// inspector.
    /// </summary>
    Sprite s_baseLevel;
    public Sprite s_bossLevel;
    public Sprite s_baseLevelAllDone;
    public Sprite s_bossLevelAllDone;

    public float coef_currentLevelSize;
    /// <summary>
    /// Cached once in Init; UpdateState always scales from this size, so repeated calls never
    /// compound coef_currentLevelSize.
    /// </summary>
    Vector2 baseSize;

    AdvancedButton advBtn;

    public Transform originPack;

    public int medalsRequired;

    bool inited;

    public GameObject medalBox;
    public GameObject backgroundMedals;

    public Image SosIcon;

    public Material materialShiny = null;

    void Awake()
    {
        Init();
    }

    private void OnEnable()
    {
        Init();
    }

    void Init()
    {
        if (inited) return; // prevent multi init
        baseSize = img_level.rectTransform.sizeDelta;
        s_baseLevel = img_level.sprite;
        advBtn = GetComponent<AdvancedButton>();

		if (isBoosLevel)
			img_level.sprite = s_bossLevel;
		else
			img_level.sprite = s_baseLevel;

		// Set before UpdateState, which calls Init itself; without this the two methods would
		// recurse.
		inited = true;
        UpdateState();
        SetSos(false);
    }

    public void SetSos(bool on)
    {
        img_level.enabled = !on;
        medalBox.SetActive(!on);
        backgroundMedals.SetActive(!on);
        SosIcon.gameObject.SetActive(on);
    }

    public void UpdateState()
    {
        // Inactive buttons are left as they are, and Init only runs UpdateState on its first call,
        // so a later refresh needs an explicit call.
        if (!gameObject.activeInHierarchy) return;

        Init();

        advBtn.interactable = !locked;

        if (locked)
        {
            for (int i = 0; i < medalsUnlocked.Length; i++)
            {
                medalsUnlocked[i].SetActive(false);
            }
        }
        else
        {
            bool allDone = true;

            // Every mission slot j of every medal row i must be true. The break only leaves the
            // inner loop, so later rows are still read but cannot reset allDone. The level index
            // is levelID + levelsPerWorld * planetID; with 10 levels per world, level 3 of planet
            // 2 reads index 23.
            for (int i = 0; i < medalsUnlocked.Length; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    if (Data.I.pref_missionsDone[i, levelID + Data.levelsPerWorld * planetID, j] == false)
                    {
                        allDone = false;
                        break;
                    }
                }
            }

            if (allDone)
            {
                if (isBoosLevel)
                    img_level.sprite = s_bossLevelAllDone;
                else
                    img_level.sprite = s_baseLevelAllDone;

                img_level.material = materialShiny;
            }
            else
            {
                if (isBoosLevel)
                    img_level.sprite = s_bossLevel;
                else
                    img_level.sprite = s_baseLevel;

                img_level.material = null;
            }

            for (int i = 0; i < medalsUnlocked.Length; i++)
            {
                // A medal shows once its first mission slot (j = 0) is done.
                medalsUnlocked[i].SetActive(Data.I.pref_missionsDone[i, levelID + Data.levelsPerWorld * planetID, 0]);
            }
        }

        if (isLastLevel)
        {
            img_level.rectTransform.sizeDelta = baseSize * coef_currentLevelSize;
        }
        else
        {
            img_level.rectTransform.sizeDelta = baseSize;
        }
    }

    public void LevelLocked()
    {
        // The locked text's %1s is filled with the level word, whose own %1s is removed.
        MainMenu.I.helpButton.ClickHelp(TextManager.translate["res_locked"].Replace("%1s", TextManager.translate["res_level"].Replace("%1s", string.Empty)));
    }

    public void ClickLevel()
    {
        if (locked) return;

        LevelSelector.I.ClickLevel(planetID, levelID);
    }
}
