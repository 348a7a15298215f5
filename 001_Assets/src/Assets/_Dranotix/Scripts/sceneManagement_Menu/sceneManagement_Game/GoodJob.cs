/*
 * Runs the level-complete screen. On enable it resets the animation state, plays the music and
 * works out the rewards for the level just finished. UpdateStats first shows the mission stamps
 * and difficulty medals from saved progress. For each mission met for the first time, it then adds
 * that slot's coin, XP or crystal reward, saves the mission as done and starts a delayed stamp
 * animation, with the delays staggered through globalDelay. Item rewards are granted by
 * GiveSpecialRewards, cut to one displayed reward by Check_DoubleReward, and shown once the last
 * stamp coroutine ends. The navigation methods lead to the end screen, a rating prompt or the
 * menus.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;

public class GoodJob : MonoBehaviour {
    public Text txt_coins;
    public Text txt_xp;
    public Text txt_crystals;
    public Text txt_score;
    public Text txt_bestScore;
    public Image[] image_medals;
    public GameObject[] go_medals;
    public Image[] go_medalsShadow;
    public GameObject[] objectif_done;
    public ShopItem[] giftItems;
    public Image[] go_tampons;
    public CanvasGroup[] objectifsContents;
    public CanvasGroup rewardsAlpha;
    public EndScreen endScreen;
    public PopupReward giftsParam;
    public AdvancedButton[] btnsBuy;
    public TopUI topUi_GJ;
    bool newMedal = false;

    /// <summary>
    /// Handles of running coroutines, indexed by mission or difficulty, so StopAllAnims can stop
    /// them and AnimTampon can see whether a later stamp is still pending.
    /// </summary>
    private IEnumerator[] ie_medal = new IEnumerator[3];
    private IEnumerator[] ie_tampon = new IEnumerator[3];

    /// <summary>
    /// When set, UpdateStats treats every mission as newly completed, whatever the saved data says.
    /// </summary>
    bool _test = false;
    /// <summary>
    /// Completion state of each mission as shown on this screen; it is reported in the GoodJob
    /// analytics event.
    /// </summary>
    bool[] objectif = new bool[3];

    /// <summary>
    /// Marks the slots whose reward is an item rather than currency; set in UpdateStats and
    /// narrowed by Check_DoubleReward.
    /// </summary>
    bool[] haveSpecialReward = new bool[3];
    bool[] isNew = new bool[3];

    float timeDecrement = 1.5f;
    float timeAlpha = 1.0f;
    AnimationCurve curve = AnimationCurve.Linear(0, 0, 1, 1);

    float medalTime = 0.5f;
    float baseMedalDelay = 1.0f;
    AnimationCurve medalCurve = AnimationCurve.Linear(0, 0, 1, 1);

    float tamponTime = 0.5f;
    float baseTamponDelay = 1.0f;
    AnimationCurve tamponCurve = AnimationCurve.Linear(0, 0, 1, 1);

    [PreselectPan] public GameObject Ask4Rate;

    /// <summary>
    /// Static and never reset here, so once set the rating prompt is not offered again while it
    /// stays true.
    /// </summary>
    public static bool asked = false;

    void OnEnable()
    {
        if(_test)
        {
            Debug.LogError("TEST ON!!!!!!!!!!!!!!");
            Debug.LogError("TEST ON!!!!!!!!!!!!!!");
            Debug.LogError("TEST ON!!!!!!!!!!!!!!");
            Debug.LogError("TEST ON!!!!!!!!!!!!!!");
            Debug.LogError("TEST ON!!!!!!!!!!!!!!");
            Debug.LogError("TEST ON!!!!!!!!!!!!!!");
            Debug.LogError("TEST ON!!!!!!!!!!!!!!");
            Debug.LogError("TEST ON!!!!!!!!!!!!!!");
        }

        // Clears flags and coroutines left from an earlier showing before UpdateStats schedules
        // new ones.
        Reset();
        SoundLibrary.instance.PlayGoodJobMusic();
        UpdateStats();
    }

    void OnDisable()
    {
        StopAllAnims();
        Menu.I.pre_goodJob.alreadyPlayedAnim = false;
        // Closing the popup is skipped when Data.I or giftsParam is missing.
        if (Data.I && giftsParam)
        {
            giftsParam.ForceClosePopup();
        }
    }

    void Reset()
    {
        newMedal = false;
        haveSpecialReward[0] = haveSpecialReward[1] = haveSpecialReward[2] = false;
        StopAllAnims();
    }

    float globalDelay = 0;

    void StopAllAnims()
    {
        // Must go back to 0, because UpdateStats reads 0 as "no stamp scheduled yet".
        globalDelay = 0;
        GoodJobReward.instance.StopAllAnims();
        for (int i = 0; i < ie_medal.Length; i++)
        {
            if (ie_medal[i] != null)
            {
                StopCoroutine(ie_medal[i]);
                ie_medal[i] = null;
            }
        }

        for (int i = 0; i < ie_tampon.Length; i++)
        {
            if (ie_tampon[i] != null)
            {
                StopCoroutine(ie_tampon[i]);
                ie_tampon[i] = null;
            }
        }
    }

    void UpdateStats()
    {
        SoundLibrary.instance.PlayInGameSound("EarnCollectible", 0);
        int gainCoins = 0;
        int gainXP = 0;
        int gainCrystals = 0;
        int baseXP = 250;
        // Flat level index: world * levelsPerWorld + level. Example: 10 levels per world, world 2,
        // level 3 gives 23. It keys the best score, and nextLevel below, computed the same way,
        // keys the missions table.
        int level = Data.I.pref_lastLevel.val + Data.I.pref_lastWorld.val * Data.levelsPerWorld;

        float ennemyKilled = GoodJobManager.instance.GetPercentEnnemiesKilled();

        gainCoins = GoodJobManager.instance.ComputeBaseCoins();
        gainXP = GoodJobManager.instance.ComputeBaseXp();

        int nextLevel = Data.I.pref_lastLevel.val + Data.I.pref_lastWorld.val * Data.levelsPerWorld;
        if (!_test)
        {
            // The first pass shows saved progress without animation; missions are indexed
            // [difficulty, level, mission].
            for (int i = 0; i < 3; i++)
            {
                go_tampons[i].color = Color.white;
                ObjectifDone(i, Data.I.pref_missionsDone[Data.I.pref_lastDifficulty.val, nextLevel, i]);
            }

            for (int i = 0; i < 3; i++)
            {
                go_medalsShadow[i].gameObject.SetActive(false);
                image_medals[i].color = Color.white;
                // The medal of difficulty i follows mission 0 at that difficulty, but
                // DifficultyDone hides every medal except the current difficulty's.
                DifficultyDone(i, Data.I.pref_missionsDone[i, nextLevel, 0]);
            }
        }
        else
        {
            for (int i = 0; i < 3; i++)
            {
                go_tampons[i].color = Color.white;
                ObjectifDone(i, false);
            }

            for (int i = 0; i < 3; i++)
            {
                go_medalsShadow[i].gameObject.SetActive(false);
                image_medals[i].color = Color.white;
                DifficultyDone(i, false);
            }
        }
        
        RouletteShop.ItemConfig conf0 = GameLib.I.GetLevelRewards(Data.I.pref_lastWorld.val, Data.I.pref_lastLevel.val, Data.I.pref_lastDifficulty.val, 0);
        RouletteShop.ItemConfig conf1 = GameLib.I.GetLevelRewards(Data.I.pref_lastWorld.val, Data.I.pref_lastLevel.val, Data.I.pref_lastDifficulty.val, 1);
        RouletteShop.ItemConfig conf2 = GameLib.I.GetLevelRewards(Data.I.pref_lastWorld.val, Data.I.pref_lastLevel.val, Data.I.pref_lastDifficulty.val, 2);

        // For a Coins or Crystals slot 0, the roulette background reaches 60% height unshifted;
        // other types get 50% height, moved down 10 units.
        if(conf0.itemType == RouletteShop.ItemType.Coins || conf0.itemType == RouletteShop.ItemType.Crystals)
        {
            giftItems[0].BG_roulette.rectTransform.anchorMax = new Vector2(1, 0.6f);
            giftItems[0].BG_roulette.rectTransform.anchoredPosition = new Vector2(0, 0);
        }
        else
        {
            giftItems[0].BG_roulette.rectTransform.anchorMax = new Vector2(1, 0.5f);
            giftItems[0].BG_roulette.rectTransform.anchoredPosition = new Vector2(0, -10);
        }

        

        giftItems[0].UpdateState(conf0, true, conf0.itemLevel);
        giftItems[1].UpdateState(conf1, true, conf1.itemLevel);
        giftItems[2].UpdateState(conf2, true, conf2.itemLevel);

        // OBJECTIF 1 -> DONE
        if (!Data.I.pref_missionsDone[Data.I.pref_lastDifficulty.val, nextLevel, 0] || _test)
        {
            // Mission 0 pays out the first time the level is cleared at this difficulty: the slot
            // amount goes to the matching currency, and 250 base XP is added whatever the slot
            // type.
            gainCoins += giftItems[0].itemConfig.itemType == RouletteShop.ItemType.Coins ? giftItems[0].itemConfig.itemAmount : 0;
            gainXP += baseXP + (giftItems[0].itemConfig.itemType == RouletteShop.ItemType.Exp ? giftItems[0].itemConfig.itemAmount : 0);
            gainCrystals += giftItems[0].itemConfig.itemType == RouletteShop.ItemType.Crystals ? giftItems[0].itemConfig.itemAmount : 0;

            haveSpecialReward[0] = IsSpecial(giftItems[0].itemConfig.itemType);

            // Staggers the stamps: the first new one waits baseTamponDelay (1s) and each later one
            // tamponTime (0.5s) more. Example: missions 0 and 2 new give delays 1.0 and 1.5.
            if (globalDelay == 0)
            {
                globalDelay = baseTamponDelay;
            }
            else
            {
                globalDelay += tamponTime;
            }
            ObjectifDone(0, true, true);

            // Only mission 0, clearing the level, earns the difficulty medal.
            newMedal = true;

            // Saved at once, so later clears of the same level and difficulty do not pay again.
            Data.I.pref_missionsDone[Data.I.pref_lastDifficulty.val, nextLevel, 0] = true;
        }

        // OBJECTIF 2 -> DONE
        if (PlayerStats.stats.death == 0 || _test)
        {
            // Mission 1 needs a run with no death and pays once per difficulty.
            if (!Data.I.pref_missionsDone[Data.I.pref_lastDifficulty.val, nextLevel, 1] || _test)
            {
                gainCoins += giftItems[1].itemConfig.itemType == RouletteShop.ItemType.Coins ? giftItems[1].itemConfig.itemAmount : 0;
                gainXP += giftItems[1].itemConfig.itemType == RouletteShop.ItemType.Exp ? giftItems[1].itemConfig.itemAmount : 0;
                gainCrystals += giftItems[1].itemConfig.itemType == RouletteShop.ItemType.Crystals ? giftItems[1].itemConfig.itemAmount : 0;

                haveSpecialReward[1] = IsSpecial(giftItems[1].itemConfig.itemType);

                if (globalDelay == 0)
                {
                    globalDelay = baseTamponDelay;
                }
                else
                {
                    globalDelay += tamponTime;
                }

                ObjectifDone(1, true, true);
                Data.I.pref_missionsDone[Data.I.pref_lastDifficulty.val, nextLevel, 1] = true;
            }    
        }

        // OBJECTIF 3 -> DONE
        if (ennemyKilled >= 0.9f || _test)
        {
            // Mission 2 needs GetPercentEnnemiesKilled to return at least 0.9 and pays once per
            // difficulty.
            if (!Data.I.pref_missionsDone[Data.I.pref_lastDifficulty.val, nextLevel, 2] || _test)
            {

                gainCoins += giftItems[2].itemConfig.itemType == RouletteShop.ItemType.Coins ? giftItems[2].itemConfig.itemAmount : 0;
                gainXP += giftItems[2].itemConfig.itemType == RouletteShop.ItemType.Exp ? giftItems[2].itemConfig.itemAmount : 0;
                gainCrystals += giftItems[2].itemConfig.itemType == RouletteShop.ItemType.Crystals ? giftItems[2].itemConfig.itemAmount : 0;

                haveSpecialReward[2] = IsSpecial(giftItems[2].itemConfig.itemType);

                if (globalDelay == 0)
                {
                    globalDelay = baseTamponDelay;
                }
                else
                {
                    globalDelay += tamponTime;
                }
                ObjectifDone(2, true, true);
                Data.I.pref_missionsDone[Data.I.pref_lastDifficulty.val, nextLevel, 2] = true;
            }
        }

        // Each flag is appended through bool.ToString, so it reads "True" or "False".
        PluginScript.Instance.track("GoodJob/" + CommonAnalytics.GetLevelTrack(LevelSelector.LevelInfo) + "/" + objectif[0] + "/" + objectif[1] + "/" + objectif[2]);

        // DIFFICULTY
        if (newMedal || _test)
        {
            // The medal step starts baseMedalDelay after the stamp delays.
            globalDelay += baseMedalDelay;
            // DifficultyDone on the current difficulty also clears newMedal, so the stamp
            // coroutines' newMedal check passes once they finish.
            DifficultyDone(Data.I.pref_lastDifficulty.val, true, true);
        }

        GoodJobManager.instance.GoToSpace();

        for (int i = 0; i < 3; i++)
        {
            isNew[i] = false;
            // Missions done at this difficulty are shown at full opacity and the others at half.
            objectifsContents[i].alpha = Data.I.pref_missionsDone[Data.I.pref_lastDifficulty.val, nextLevel, i] ? 1.0f : 0.5f;
        }

        if (haveSpecialReward[0] || haveSpecialReward[1] || haveSpecialReward[2])
        {
            // Returns the coin total plus the conversion value of any item the player already
            // owns.
            gainCoins = GiveSpecialRewards(gainCoins);
            Check_DoubleReward();
        }

        GoodJobReward.instance.SetVisible(gainCoins, gainXP, gainCrystals);
        txt_score.text = Score.score.ToString();

        // The float score is truncated to int when stored as a new best.
        if (Score.score > Data.I.pref_bestScore[Data.I.pref_lastDifficulty.val, level])
        {
            Data.I.pref_bestScore[Data.I.pref_lastDifficulty.val, level] = (int)Score.score;
        }
        txt_bestScore.text = TextManager.translate["res_bestscore"] + " " + Data.I.pref_bestScore[Data.I.pref_lastDifficulty.val, level].ToString();

        // Called after PlayerStats.stats.death has been read for mission 1.
        PlayerStats.FinishGame(true);
    }

    /// <summary>
    /// True for item kinds (ships, weapons, avatars, consumables, tokens), false for Coins,
    /// Crystals and Exp.
    /// </summary>
    static bool IsSpecial(RouletteShop.ItemType type)
    {
        return (type == RouletteShop.ItemType.Ship || type == RouletteShop.ItemType.ActivWeapon || type == RouletteShop.ItemType.PassivWeapon || type == RouletteShop.ItemType.Avatar || type == RouletteShop.ItemType.Consommable || type == RouletteShop.ItemType.Token || type == RouletteShop.ItemType.RandomConso);
    }

    /// <summary>
    /// For each flagged slot: if the item is already owned, adds giftsParam's conversion amount to
    /// the coins; decides whether it counts as new for display; then passes the config to
    /// AddRewardWithConfig. This runs before Check_DoubleReward, so every flagged slot is granted
    /// here.
    /// </summary>
    int GiveSpecialRewards(int _addCoins)
    {
        for (int i = 0; i < haveSpecialReward.Length; i++)
        {
            if (haveSpecialReward[i])
            {
                if (giftsParam.AlreadyObtain(giftItems[i].itemConfig.itemType, giftItems[i].itemConfig.itemID))
                {
                    _addCoins += giftsParam.GetAmoutToConvert(giftItems[i].itemConfig);
                }
                switch (giftItems[i].itemConfig.itemType)
                {
                    case RouletteShop.ItemType.Ship:
                    case RouletteShop.ItemType.ActivWeapon:
                    case RouletteShop.ItemType.PassivWeapon:
                        {
                            // Ships and weapons count as new when Data.GetItemTiers returns a
                            // negative tier for that id.
                            isNew[i] = Data.GetItemTiers(giftItems[i].itemConfig.dataty, giftItems[i].itemConfig.itemID) < 0;
                        }
                        break;
                    case RouletteShop.ItemType.Avatar:
                        {
                            // An avatar counts as new when its pref_avatars entry is 0 or less; a
                            // new avatar also turns on the avatar badge of the top UI.
                            isNew[i] = Data.I.pref_avatars[giftItems[i].itemConfig.itemID] <= 0;
                            if (isNew[i])
                            {
                                topUi_GJ.pastilleAvatar.SetActive(true);
                            }
                        }
                        break;

                    case RouletteShop.ItemType.Crystals:
                    case RouletteShop.ItemType.Coins:
                    case RouletteShop.ItemType.Consommable:
                    case RouletteShop.ItemType.Exp:
                    case RouletteShop.ItemType.Token:
                    case RouletteShop.ItemType.RandomConso:
                        {
                            isNew[i] = false;
                        } break;
                }
                giftsParam.AddRewardWithConfig(giftItems[i].itemConfig);
            }

        }

        return _addCoins;
    }

    /// <summary>
    /// With more than one flagged slot, keeps only one by priority Ship &gt; ActivWeapon &gt;
    /// Avatar &gt; PassivWeapon/Token &gt; Consommable/RandomConso. When two slots share a kind,
    /// the later index wins because it overwrites the id. Example: slot 0 Avatar and slot 2 Ship
    /// keep only slot 2. The flags now control only which reward AddReward displays.
    /// </summary>
    void Check_DoubleReward()
    {
        int btnAmount = 0;
        for (int i = 0; i < haveSpecialReward.Length; i++)
        {
            if (haveSpecialReward[i])
            {
                btnAmount++;
            }
        }
        if (btnAmount > 1)
        {
            int shipID = -1;
            int activID = -1;
            int avatarID = -1;
            int passivID = -1;
            int consomableID = -1;
            int btnID = -1;

            for (int i = 0; i < haveSpecialReward.Length; i++)
            {
                if (haveSpecialReward[i])
                {

                    switch (giftItems[i].itemConfig.itemType)
                    {
                        case RouletteShop.ItemType.Ship:
                            shipID = i;
                            break;
                        case RouletteShop.ItemType.ActivWeapon:
                            activID = i;
                            break;
                        case RouletteShop.ItemType.Avatar:
                            avatarID = i;
                            break;
                        case RouletteShop.ItemType.PassivWeapon:
                        case RouletteShop.ItemType.Token:
                            passivID = i;
                            break;
                        case RouletteShop.ItemType.Consommable:
                        case RouletteShop.ItemType.RandomConso:
                            consomableID = i;
                            break;
                    }
                }
            }

            if (shipID >= 0)
            {
                btnID = shipID;
            }
            else
            {
                if (activID >= 0)
                {
                    btnID = activID;
                }
                else
                {
                    if (avatarID >= 0)
                    {
                        btnID = avatarID;
                    }
                    else
                    {
                        if (passivID >= 0)
                        {
                            btnID = passivID;
                        }
                        else
                        {
                            if (consomableID >= 0)
                            {
                                btnID = consomableID;
                            }
                        }
                    }
                }
            }

            for (int i = 0; i < haveSpecialReward.Length; i++)
            {
                if (i != btnID)
                {
                    if (haveSpecialReward[i])
                    {
                        haveSpecialReward[i] = false;
                    }
                }
            }
        }
    }

    /// <summary>
    /// With isNew, the stamp appears through AnimTampon after the current globalDelay; otherwise it
    /// is shown or hidden at once. The handle is stored before StartCoroutine runs, so stamps
    /// started later in the same pass are already visible to the isLastTampon check.
    /// </summary>
    void ObjectifDone(int id, bool done, bool isNew = false)
    {
        objectif_done[id].SetActive(done);
        objectif[id] = done;

        if (isNew)
        {
            StartCoroutine(ie_tampon[id] = AnimTampon(id, globalDelay));
        }
        else
        {
            go_tampons[id].gameObject.SetActive(done);
        }
    }

    /// <summary>
    /// Shows only the medal of the current difficulty, hides the others, and clears newMedal when
    /// called for the current difficulty.
    /// </summary>
    void DifficultyDone(int id, bool done, bool isNew = false)
    {
        if (id == Data.I.pref_lastDifficulty.val)
        {
            go_medals[id].gameObject.SetActive(done);
            newMedal = false;
        }
        else
        {
            go_medals[id].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// True on a world's last level that is also the last level overall. Example: 10 per world and
    /// nbLevels 30 makes world 2, level 9 give 29 &gt;= 29, so true.
    /// </summary>
    bool IsEnding()
    {
        return (Data.I.pref_lastLevel.val >= Data.levelsPerWorld - 1) && (Data.I.pref_lastLevel.val + Data.I.pref_lastWorld.val * Data.levelsPerWorld >= Data.nbLevels - 1);
    }
    /// <summary>
    /// True on the last level of any world.
    /// </summary>
    bool IsAfterBoss()
    {
        return (Data.I.pref_lastLevel.val >= Data.levelsPerWorld - 1);
    }

    public void NextLevel()
    {
        if (IsEnding())
        {
            EndScreen(Menu.I.ReturnToLevelSelector);
        }
        else
        {
            // The rating prompt is offered once, only after a world's last level and only if the
            // player has not opted out; otherwise the player goes straight to the level selector.
            if(!asked && IsAfterBoss() && PluginUtils.shared.ask4Rate_never.val == false)
            {
                asked = true;
                Ask4Rate.SetActive(true);
            }
            else
            {
                Menu.I.ReturnToLevelSelector();
            }
        }
    }

    /// <summary>
    /// Hides the GoodJob manager, then hands the next navigation action to the end screen.
    /// </summary>
    public void EndScreen(System.Action next)
    {
        GoodJobManager.instance.Hide();
        endScreen.Display(next);
    }

    public void RetryLevel()
    {
        Menu.I.GoodJob2Game();
    }

    public void BackToHome()
    {
        if (IsEnding())
        {
            EndScreen(Menu.I.ReturnToMainMenu);
        }
        else
        {
            if (!asked && IsAfterBoss() && PluginUtils.shared.ask4Rate_never.val == false)
            {
                asked = true;
                Ask4Rate.SetActive(true);
            }
            else
            {
                Menu.I.ReturnToMainMenu();
            }
        }
    }

    #region ANIM
    /// <summary>
    /// After the delay, shrinks the medal and its shadow from 10x to 1x over medalTime while the
    /// shadow fades out and the medal fades in. It then displays each flagged reward, 0.5s apart.
    /// </summary>
    IEnumerator AnimMedal(int id, float delay)
    {
        yield return new WaitForSeconds(delay);
        Vector3 sFrom = new Vector3(10, 10, 10);
        Vector3 sTo = new Vector3(1, 1, 1);
        Color clFrom = new Color(1, 1, 1, 1);
        Color clTo = new Color(1, 1, 1, 0);
        Color cmFrom = new Color(1, 1, 1, 0);
        Color cmTo = new Color(1, 1, 1, 1);

        float lerp = 0;

        go_medals[id].gameObject.SetActive(true);
        go_medalsShadow[id].gameObject.SetActive(true);

        while (lerp < 1)
        {
            lerp += 1 / medalTime * Time.deltaTime;

            go_medals[id].transform.localScale = go_medalsShadow[id].transform.localScale = sFrom + (sTo - sFrom) * medalCurve.Evaluate(lerp);
            go_medalsShadow[id].color = clFrom + (clTo - clFrom) * medalCurve.Evaluate(lerp);
            

            image_medals[id].color = cmFrom + (cmTo - cmFrom) * medalCurve.Evaluate(lerp);
            yield return null;
        }

        SoundLibrary.instance.PlayInGameSound("EarnMedal", 0);

        for (int i = 0; i < haveSpecialReward.Length; i++)
        {
            if (haveSpecialReward[i])
            {
                yield return new WaitForSeconds(0.5f);
                AddReward(i);
            }
        }

        ie_medal[id] = null;
    }

    /// <summary>
    /// After the delay, plays a sound and shrinks the stamp from 10x to 1x over tamponTime while it
    /// fades in. Example: tamponTime 0.5 advances lerp by 2 per second, so about 0.5s.
    /// </summary>
    IEnumerator AnimTampon(int id, float delay)
    {
        yield return new WaitForSeconds(delay);
        SoundLibrary.instance.PlayInGameSound("EarnTampon", 0);
        Vector3 sFrom = new Vector3(10, 10, 10);
        Vector3 sTo = new Vector3(1, 1, 1);
        Color cFrom = new Color(1, 1, 1, 0);
        Color cTo = new Color(1, 1, 1, 1);
        float lerp = 0;

        bool isLastTampon = true;

        go_tampons[id].gameObject.SetActive(true);
        // A stamp is last only when no higher-index stamp handle is still set; since delays grow
        // with the index, the highest new mission finishes last and shows the rewards once.
        for (int i = id + 1; i < ie_tampon.Length; i++)
        {
            if (ie_tampon[i] != null)
            {
                isLastTampon = false;
            }
        }

        while (lerp < 1)
        {
            lerp += 1 / tamponTime * Time.deltaTime;

            go_tampons[id].transform.localScale = sFrom + (sTo - sFrom) * tamponCurve.Evaluate(lerp);
            go_tampons[id].color = cFrom + (cTo - cFrom) * tamponCurve.Evaluate(lerp);
            yield return null;
        }
        
        // Rewards are shown here only when no medal is pending and this is the last stamp.
        if (!newMedal && isLastTampon)
        {
            if (haveSpecialReward[0] || haveSpecialReward[1] || haveSpecialReward[2])
            {
                yield return new WaitForSeconds(0.5f);

                for (int i = 0; i < haveSpecialReward.Length; i++)
                {
                    if (haveSpecialReward[i])
                    {
                        AddReward(i);
                    }
                }
            }
        }

        // Clearing the handle tells StopAllAnims this stamp is finished.
        ie_tampon[id] = null;
    }

    /// <summary>
    /// Only displays the reward through the top UI gifts popup, using its type, id, amount and
    /// isNew flag; GiveSpecialRewards already granted it.
    /// </summary>
    void AddReward(int id)
    {
        RouletteShop.ItemType type = giftItems[id].itemConfig.itemType;
        int itemID = giftItems[id].itemConfig.itemID;
        int amt = giftItems[id].itemConfig.itemAmount;
        Menu.I.topUI.giftsParam.JustDisplayAdvanced(type, itemID, amt, isNew[id]);
    }
    #endregion
}
