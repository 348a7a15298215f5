using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The end of a level in the InGame scene (example/Start's builder) on the shipped levels: good job, game over, SOS, infinite, daily.</summary>
public class LevelEndTests : GameSceneTest
{
    /// <summary>
    /// Paths are looked up under the menu's parent, where the game scene's panels sit.
    /// </summary>
    static void Click(Menu menu, string path) { Tap(menu.transform.parent.Find(path).GetComponent<AdvancedButton>()); }

    [Fact]
    public void FinishingLevelZeroGivesTheComputedCoinsAndXpRecordsItsMedalAndUnlocksLevelOne()
    {
        var menu = Open(IngameMode.Normal);
        // On a fresh profile only level 0 is open.
        Assert.Equal(0, Data.I.ComputeLastLevelUnlocked());
        Hold(menu);
        Assert.True(EngineLoop.RunUntil(() => ConfigIngame.levelEnded, 3000), "the level ends");
        // Read after the level ends but before the good job screen pays out, so the checks below
        // can separate the base rewards from the mission rewards.
        int coins = GoodJobManager.instance.ComputeBaseCoins(), xp = GoodJobManager.instance.ComputeBaseXp();
        bool noDeath = PlayerStats.stats.death == 0, allKilled = GoodJobManager.instance.GetPercentEnnemiesKilled() >= 0.9f;
        Assert.True(EngineLoop.RunUntil(() => GoodJobManager.instance.isActive, 600), "the good job screen");
        Assert.True(menu.transform.parent.Find("pan_goodJob").gameObject.activeSelf);
        // mission rewards of the catalogue: 50 coins for finishing, 20 XP for no ship lost, 2 crystals for 90% killed
        Assert.Equal(coins + 50, Data.I.pref_coins.val);
        Assert.Equal(xp + 250 + (noDeath ? 20 : 0), Data.I.pref_playerExp.val);
        Assert.Equal(allKilled ? 2 : 0, Data.I.pref_crystals.val);
        Assert.True(Data.I.pref_missionsDone[0, 0, 0]);
        // Finishing level 0 unlocks level 1.
        Assert.Equal(1, Data.I.ComputeLastLevelUnlocked());
        Assert.True(menu.transform.parent.Find("pan_goodJob/Medal0").gameObject.activeSelf);
        Assert.Equal(1, Data.I.pref_quests_total_level_done.val);

        Click(menu, "pan_goodJob/Next");
        Assert.Equal(LoadingScreen.LoadingTo.LevelSelector, LoadingScreen.loadingTo);
    }

    [Fact]
    public void AfterTheLastLevelTheEndScreenShowsThenTheLevelSelector()
    {
        // The last level of the last world, for example world 1, level 9 with 20 levels at 10 per
        // world.
        var menu = Open(IngameMode.Normal, Data.nbLevels / Data.levelsPerWorld - 1, Data.levelsPerWorld - 1);
        Hold(menu);
        Assert.True(EngineLoop.RunUntil(() => ConfigIngame.levelEnded, 4000), "the level ends");
        int coins = GoodJobManager.instance.ComputeBaseCoins();
        Assert.True(EngineLoop.RunUntil(() => GoodJobManager.instance.isActive, 600), "the good job screen");
        Assert.True(Data.I.pref_missionsDone[0, Data.nbLevels - 1, 0]);
        Assert.Equal(coins + 50 * Data.nbLevels, Data.I.pref_coins.val);  // the level's mission reward
        var end = menu.transform.parent.Find("EndScreen/pan_end").gameObject;
        // The end screen stays hidden until Next is pressed on the good job screen.
        Assert.False(end.activeSelf);
        Click(menu, "pan_goodJob/Next");
        Assert.True(end.activeSelf);
        Assert.False(GoodJobManager.instance.isActive);
        Click(menu, "EndScreen/Continue");
        Assert.Equal(LoadingScreen.LoadingTo.LevelSelector, LoadingScreen.loadingTo);
    }

    // The ship hit as a collision hits it, each time the next one has come in and the finger is back on the screen.
    static void LoseShips(int count)
    {
        // Each loss waits for a ship in play and for its hitbox to become vulnerable, so that
        // Destroyed counts as a real loss and not a hit on an invulnerable ship.
        for (int i = 0; i < count; i++)
        {
            Assert.True(EngineLoop.RunUntil(() => !Player.invulnerable && !Player.Current.dead, 600), "a ship in play");
            // Began then Stationary puts the finger on the screen again for the new ship.
            Touch(TouchPhase.Began);
            EngineLoop.Step();
            Touch(TouchPhase.Stationary);
            Assert.True(EngineLoop.RunUntil(() => !Player.Current.pHitbox.invulnerable, 600), "the ship can be hit");
            Player.Current.Destroyed();
        }
    }

    [Fact]
    public void LosingEveryShipShowsGameOverWhoseRetryReloadsTheLevel()
    {
        var menu = Open(IngameMode.Normal);
        Hold(menu);
        // Two ships lost still leaves one, so there is no game over after 120 frames. The third
        // loss ends the game, which matches the 3 deaths counted below.
        LoseShips(2);
        EngineLoop.Run(120);
        Assert.False(GameOverManager.instance.isOnScreen);
        LoseShips(1);
        Assert.True(EngineLoop.RunUntil(() => GameOverManager.instance.isOnScreen, 600), "game over");
        Assert.True(menu.transform.parent.Find("pan_gameOver").gameObject.activeSelf);
        Assert.False(menu.pan_game.activeSelf);
        // The game over does not stop the level: the waves run to their end before Retry is
        // pressed.
        Assert.True(EngineLoop.RunUntil(() => ConfigIngame.levelEnded, 3000), "the waves go on behind it to their end");
        Click(menu, "pan_gameOver/Retry");
        Assert.Equal(LoadingScreen.LoadingTo.InGame, LoadingScreen.loadingTo);
        Assert.Null(PlayerStats.stats);  // the level's statistics went into the quests
        Assert.Equal(3, Data.I.pref_quests_death.val);
        // A lost level does not count its mission as done.
        Assert.False(Data.I.pref_missionsDone[0, 0, 0]);
        // the level is played again, not ended at once
        menu = Loaded();
        Hold(menu);
        // Enemies are spawned again, so the retried level really restarts.
        Assert.True(EngineLoop.RunUntil(() => menu.ennemySP.ennemysMover.bullets.count > 0, 300), "its waves again");
        Assert.False(ConfigIngame.levelEnded);
        Assert.False(menu.pre_goodJob.alreadyPlayedAnim);
    }

    // The level selector, as Home's Play opens it (the managers first, as the Loading scene leaves them).
    static Transform Map()
    {
        Scenes.Register();
        // The managers are created only when there are none yet, so prefs set beforehand (as
        // OpenSos does) survive into the map.
        if (!Data.I) Scenes.Managers();
        EngineLoop.LoadFirstScene("LevelSelector");
        EngineLoop.Run(2);
        return LevelSelector.I.transform;
    }

    // A button of the level selector that starts a level: the loading screen loads the game scene.
    static Menu Start(Transform t, string path)
    {
        // The click is sent straight to the button. The loading screen then has up to 300 frames
        // to reach InGame with its start panel shown.
        t.Find(path).GetComponent<AdvancedButton>().OnPointerClick(new UnityEngine.EventSystems.PointerEventData());
        Assert.True(EngineLoop.RunUntil(() => SceneManager.GetActiveScene().name == "InGame" && Menu.I && Menu.I.pan_startPlaying.activeSelf, 300), "the level loaded");
        return Menu.I;
    }

    // The SOS mission the level selector's SOS manager rolls, with its rewards, on the only level finished; its button
    // and the pre-level panel start it. Every shipped level has its 15 astronauts.
    static Menu OpenSos(int level = 1)
    {
        // The managers come first so that the level marked done below is in place before the map's
        // SOS manager rolls its mission.
        Scenes.Managers();
        Data.I.pref_missionsDone[0, level, 0] = true;
        var map = Map();
        Assert.True(SOSManager.instance.IsSOS(0, level));
        Press(map, "Map/Level0-" + level);
        var menu = Start(LevelSelector.I.preLevel.pan_sos.transform, "Sos/Play");
        // Starting the mission pushes the next available date into the future.
        Assert.True(Data.I.pref_next_sos_available_date.val > System.DateTime.Now);  // it left the map
        Assert.True(menu.ennemySP.isSos);
        Assert.Equal(15, Score.I.sosMaxScore);
        return menu;
    }

    // The finger brings the ship over the lowest astronaut still high enough to be caught.
    static bool Hover(Bullets astronauts)
    {
        // Astronauts at or below y 0.15 are skipped, since they are too low to be caught.
        int low = -1;
        for (int i = 0; i < astronauts.count; i++)
            if (astronauts.bullets[i].center.y > 0.15f && (low < 0 || astronauts.bullets[i].center.y < astronauts.bullets[low].center.y)) low = i;
        if (low >= 0) Player.Current.transform.localPosition = astronauts.toLocalPosition(astronauts.bullets[low].center);
        Touch(Player.newShip && !Player.invulnerable ? TouchPhase.Began : TouchPhase.Stationary);  // back on the screen for a new ship
        // Always true, so it can be chained with && inside a RunUntil condition and still run
        // every frame.
        return true;
    }

    [Fact]
    public void SosAstronautsAreRescuedByHoveringLostOffScreenAndTheRankChestGivesTheRolledRewards()
    {
        var menu = OpenSos(0);
        // Card index 1 is the rank B card and index 2 is the rank A card (see the chest test
        // below).
        int coins = Data.I.pref_sos_reward_coins.val, card = Data.I.pref_sos_reward_card_index[1], tokens = Data.I.pref_sos_reward_tokens.val;
        Assert.InRange(coins, 1000, 2000);
        Hold(menu);
        var astronauts = menu.ennemySP.bulletRescue.bullets;
        Assert.True(EngineLoop.RunUntil(() => astronauts.count == 1, 300), "an astronaut comes in");
        // One frame later the astronaut has fallen straight down: same x, lower y, and still above
        // 0.5.
        Vector2 from = astronauts.bullets[0].center;
        EngineLoop.Step();
        Assert.Equal(from.x, astronauts.bullets[0].center.x, 3);
        Assert.InRange(astronauts.bullets[0].center.y, 0.5f, from.y - 0.001f);
        // hovered until caught, one after the other: the counter rises
        for (int n = 1; n <= SOSManager.RankB; n++)
            Assert.True(EngineLoop.RunUntil(() => Hover(astronauts) && Score.I.sosScore == n, 120), "rescued " + n);
        Assert.Equal(SOSManager.RankB, Data.I.pref_sos_saved_astronauts.val);
        // left alone, they go down and out of the screen: lost
        Assert.True(EngineLoop.RunUntil(() => Score.I.txt_txtEvent.text == "Astronaut lost!", 600), "lost");
        // Hovering resumes until the good job screen, so the score lands between RankB and RankA -
        // 1.
        Assert.True(EngineLoop.RunUntil(() => Hover(astronauts) && GoodJobManager.instance.isActive, 3000), "the SOS good job");
        int score = Score.I.sosScore;
        Assert.InRange(score, SOSManager.RankB, SOSManager.RankA - 1);

        // rank B (10 to 14 rescued): the card of rank B, no crystals; the chest opens on a touch
        var pan = menu.transform.parent.Find("pan_goodJobSos");
        Assert.True(pan.gameObject.activeSelf);
        Assert.Equal(score + "/15", pan.Find("Score").GetComponent<Text>().text);
        Assert.True(EngineLoop.RunUntil(() => pan.Find("pan_chest").gameObject.activeSelf, 600), "the chest");
        int before = Data.I.pref_coins.val, crystals = Data.I.pref_crystals.val, cards = Data.I.pref_nb(Data.WeaponType.Ship)[card];
        EngineLoop.Run(40);
        Tap(pan.Find("pan_chest/Chest/Touch").GetComponent<AdvancedButton>());
        Assert.True(EngineLoop.RunUntil(() => pan.Find("pan_buttons").gameObject.activeSelf, 600), "the chest opened");
        Assert.Equal(before + coins, Data.I.pref_coins.val);
        Assert.Equal(crystals, Data.I.pref_crystals.val);
        Assert.Equal(tokens, Data.I.pref_nbFreeShop.val);
        Assert.Equal(cards + 1, Data.I.pref_nb(Data.WeaponType.Ship)[card]);

        // back on the map once the waiting time has passed: the mission played gives way to a new one
        Data.I.pref_next_sos_available_date.val = System.DateTime.Now.AddMinutes(-1);
        Tap(pan.Find("pan_buttons/Next").GetComponent<AdvancedButton>());
        Assert.True(EngineLoop.RunUntil(() => SceneManager.GetActiveScene().name == "LevelSelector", 600), "the map");
        EngineLoop.Run(2);
        Assert.False(Data.I.pref_sos_started.val);
    }

    [Fact]
    public void SosGameOverWhenTooFewAreLeftOffersTheVideoRetryWhichStartsTheMissionAgain()
    {
        var menu = OpenSos();
        Hold(menu);
        // 3 rescued, then none: once fewer are left, neither lost nor rescued, than rank C still asks for, the mission fails
        var astronauts = menu.ennemySP.bulletRescue.bullets;
        for (int n = 1; n <= 3; n++)
            Assert.True(EngineLoop.RunUntil(() => Hover(astronauts) && Score.I.sosScore == n, 300), "rescued " + n);
        // The ship is moved away from the astronauts so that no more are caught.
        Player.Current.transform.localPosition = new Vector3(0, -2f, 0);
        Assert.True(Play(() => GameOverManager.instance.isOnScreen, 6000), "game over");
        var over = menu.transform.parent.Find("GameOverSos");
        Assert.True(over.Find("pan_gameOverSos").gameObject.activeSelf);
        Assert.Equal("Too many astronauts lost!", over.Find("Intro").GetComponent<Text>().text);
        Assert.Equal(3, Score.I.sosScore);
        // The rescue count is read through reflection. 15 minus those gone leaves one fewer than
        // rank C needs, which is the failing condition.
        Assert.Equal(SOSManager.RankC - 1, 15 - (int)typeof(GameOverSos).GetField("_rescueCountGone", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(over.GetComponent<GameOverSos>()));

        // the video watched to its end: the mission again, from its start
        Tap(over.Find("Video").GetComponent<AdvancedButton>());
        menu = Loaded();
        Assert.Single(AndroidPlugin.Adskit.videosShown);
        Assert.Equal(1, GameOverSos.nbRetrySOS);
        Assert.True(menu.ennemySP.isSos);
        // The retry restarts the score from 0 out of 15.
        Assert.Equal((0, 15), (Score.I.sosScore, Score.I.sosMaxScore));
        Assert.False(GameOverManager.instance.isOnScreen);
        Hold(menu);
        Assert.True(EngineLoop.RunUntil(() => menu.ennemySP.bulletRescue.bullets.count > 0, 300), "the astronauts come in again");
    }

    // The game played with the finger on the screen, back on it for each new ship.
    static bool Play(System.Func<bool> until, int frames)
    {
        // The touch runs before the condition on every frame, so the ship stays controlled while
        // waiting.
        return EngineLoop.RunUntil(() => { Touch(Player.newShip && !Player.invulnerable ? TouchPhase.Began : TouchPhase.Stationary); return until(); }, frames);
    }

    // A stage has begun: the stage counter, the saved stage, the bar and the difficulty of DifficultyForInfinity.
    static void StageBegun(int stage)
    {
        Assert.True(Play(() => InfiniteParams.InfiniteProxy.stage == stage, 2000), "stage " + stage);
        // The saved stage is one behind the stage shown: stage 5 is saved as 4.
        Assert.Equal(stage - 1, Data.I.pref_lastStage.val);
        Assert.Equal(stage.ToString(), InfiniteProgressionBar.instance.txt_stage.text);
        // The private level mapping is called through reflection, so that level_bonus can be
        // checked against the damage scale of that level.
        int level = (int)typeof(DifficultyForInfinity).GetMethod("EvaluateLevelDifficulty", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { (float)stage });
        Assert.Equal(ConfigIngame.GetScaleDamage(level), ConfigIngame.level_bonus);
        Assert.InRange(Data.I.pref_lastDifficulty.val, 0, 2);
    }

    [Fact]
    public void InfiniteStagesFollowWithTheirDifficultyAPaidCheckpointRestartsThereAndStageRewardsAreCounted()
    {
        // the map's infinite mode starts a run from the first stage
        var map = Map();
        Press(map, "Map/Infinite/Open");
        Start(map, "Map/Infinite/Popup/Play");
        Assert.Equal((IngameMode.Infinite, 0), (Data.I.pref_lastMode.val, Data.I.pref_lastStage.val));

        // A saved stage 4 makes the run start at stage 5.
        Data.I.pref_lastStage.val = 4;  // a run that reached stage 5
        var menu = Open(IngameMode.Infinite, 0, -1);
        InfiniteProgressionBar.instance.baseDuration = 3;
        Hold(menu);
        StageBegun(5);

        // from half-way through the stage the waves carry its rewards: the enemies are shot down until rewards drop,
        // which are pulled to the ship, picked up and counted
        var ennemies = menu.ennemySP.ennemysMover;
        Assert.True(Play(() => InfiniteProgressionBar.instance.fill.fillAmount > 0.55f, 1000), "half-way");
        // Every enemy takes 1e9 damage, visited from the last one back so that an enemy removed by
        // its hit does not shift one not yet visited. This repeats until a reward drops.
        Assert.True(Play(() => { for (int i = ennemies.bullets.count - 1; i >= 0; i--) ennemies.HasBeenHit(i, 1e9f); return ConfigIngame.I.bonusMover.bullets.count > 0; }, 1000), "rewards dropped");
        Assert.True(Play(() => ConfigIngame.I.bonusMover.bullets.count == 0, 600), "the rewards picked up");
        Assert.True(Data.I.pref_coins.val + Data.I.pref_crystals.val > 0);

        // after the fifth stage the checkpoint line comes down; once the ship is past it, it is the run's checkpoint
        Assert.True(Play(() => BulletMoverCheckpoint.instance.bullets.count == 1, 1000), "the checkpoint");
        // Stage 5 ends by setting the checkpoint, so the retry below restarts at stage 6.
        Assert.True(Play(() => Data.I.pref_lastCheckpointStage.val == 5, 600), "the checkpoint crossed");
        StageBegun(6);

        // every ship lost
        Assert.True(Play(() => { if (!Player.invulnerable && !Player.Current.dead && !Player.Current.pHitbox.invulnerable) Player.Current.Destroyed(); return GameOverManager.instance.isOnScreen; }, 3000), "game over");
        var over = menu.transform.parent.Find("GameOverInfinite/pan_gameOverInfinite");
        Assert.True(over.gameObject.activeSelf);
        Assert.Equal("Stage 6", over.Find("Stage").GetComponent<Text>().text);
        Assert.True(over.Find("Rewards").childCount > 0);
        Assert.False(over.Find("NoReward").gameObject.activeSelf);

        // the checkpoint paid: the run again from the stage after it
        int coins = Data.I.pref_coins.val += 5000;
        Tap(over.Find("RetryFromCheckpoint").GetComponent<AdvancedButton>());
        Assert.True(menu.pan_confirmPayCheckpoint.activeSelf);
        Assert.Equal("5000", menu.txt_checkpointPrice.text);
        Tap(menu.pan_confirmPayCheckpoint.transform.Find("Pay").GetComponent<AdvancedButton>());
        Assert.Equal(coins - 5000, Data.I.pref_coins.val);
        menu = Loaded();
        Hold(menu);
        StageBegun(6);
    }

    // The app opened again: the daily manager of the new session.
    static int[] Reopen()
    {
        // The old manager is destroyed and a new one added, which acts like a new session reading
        // the saved daily state.
        Object.DestroyImmediate(Object.FindObjectOfType<DailyLevelManager>());
        new GameObject("Plugin").AddComponent<DailyLevelManager>().count_days = 3;
        var m = DailyLevelManager.I;
        return new[] { Data.I.pref_daily_level_selected[0], Data.I.pref_daily_level_selected[1], Data.I.pref_daily_level_selected[2] };
    }

    [Fact]
    public void TheDailyLevelIsTheSameAllDayChangesTheNextDayAndGivesItsRewardOnce()
    {
        Scenes.Register();
        Scenes.Managers();
        // Marking the first planet done makes the daily levels available.
        for (int l = 0; l < Data.levelsPerWorld; l++) Data.I.pref_missionsDone[0, l, 0] = true;  // the first planet done
        int[] today = Reopen();
        Assert.All(today, l => Assert.InRange(l, 0, 99));
        // Reopening on the same day keeps the same levels.
        Assert.Equal(today, Reopen());

        // the map's first day starts it, the second waits for it
        var map = Map();
        // Day 1 does not start yet, so the scene stays the level selector.
        Press(map, "Map/Daily/Day1/Start");
        Assert.Equal("LevelSelector", SceneManager.GetActiveScene().name);
        var menu = Start(map, "Map/Daily/Day0/Start");
        Assert.Equal(IngameMode.Daily, Data.I.pref_lastMode.val);
        Assert.Equal(today[0], Data.I.pref_lastLevel.val);
        Hold(menu);
        Assert.True(EngineLoop.RunUntil(() => ConfigIngame.levelEnded, 3000), "the level ends");
        int coins = GoodJobManager.instance.ComputeBaseCoins(), xp = GoodJobManager.instance.ComputeBaseXp();
        Assert.True(EngineLoop.RunUntil(() => GoodJobManager.instance.isActive, 600), "the good job screen");
        Assert.True(menu.transform.parent.Find("pan_goodJobDaily").gameObject.activeSelf);
        // A daily level pays only its base coins and XP, with no mission reward.
        Assert.Equal((coins, xp), (Data.I.pref_coins.val, Data.I.pref_playerExp.val));
        Assert.True(Data.I.pref_daily_level_Done[0]);

        // done: its button starts nothing; played again all the same, it gives nothing
        Tap(menu.transform.parent.Find("pan_goodJobDaily/Next").GetComponent<AdvancedButton>());
        Assert.Equal("Loading", SceneManager.GetActiveScene().name);
        // The mode is set to Normal first, so an unchanged mode after the press shows that day 0
        // started nothing.
        Data.I.pref_lastMode.val = IngameMode.Normal;
        Press(Map(), "Map/Daily/Day0/Start");
        Assert.Equal(IngameMode.Normal, Data.I.pref_lastMode.val);
        // Played anyway through Open, it pays nothing a second time.
        menu = Open(IngameMode.Daily, 0, today[0]);
        Hold(menu);
        Assert.True(EngineLoop.RunUntil(() => GoodJobManager.instance.isActive, 3600), "the good job screen");
        Assert.Equal((coins, xp), (Data.I.pref_coins.val, Data.I.pref_playerExp.val));

        // the next day (the date the manager set has come): new levels, none done
        Assert.True(Data.I.pref_daily_level_date.val > System.DateTime.Now);
        // Setting the date to now makes the manager's next day arrive.
        Data.I.pref_daily_level_date.val = System.DateTime.Now;
        int[] tomorrow = Reopen();
        Assert.NotEqual(today, tomorrow);
        Assert.False(Data.I.pref_daily_level_Done[0]);
        Assert.True(Data.I.pref_daily_level_date.val > System.DateTime.Now);
    }

    // The chest of each rank: C the rolled coins and items, B adds the rank B card, A the rank A card and the crystals.
    [Theory]
    [InlineData(9, false, false)]
    [InlineData(10, true, false)]
    [InlineData(14, true, false)]
    [InlineData(15, true, true)]
    public void SosChestRewardsFollowTheRanks(int rescued, bool card, bool crystals)
    {
        OpenSos();
        Score.I.sosScore = rescued;
        var sos = GoodJobManager.instance.goodJobSos;
        sos.Init();
        var types = new System.Collections.Generic.List<RouletteShop.ItemType>();
        foreach (var item in sos.popup_packReward.items) if (item.gameObject.activeSelf) types.Add(item.itemConfig.itemType);
        Assert.Contains(RouletteShop.ItemType.Coins, types);
        Assert.Equal(card, types.Contains(RouletteShop.ItemType.Ship));
        Assert.Equal(crystals, types.Contains(RouletteShop.ItemType.Crystals));
        // The rank A card sits at index 2 and the rank B card at index 1.
        int id = Data.I.pref_sos_reward_card_index[rescued == SOSManager.RankA ? 2 : 1];
        int gems = Data.I.pref_crystals.val, cards = Data.I.pref_nb(Data.WeaponType.Ship)[id];
        sos.EarnReward();
        Assert.Equal(gems + (crystals ? Data.I.pref_sos_reward_crystals.val : 0), Data.I.pref_crystals.val);
        Assert.Equal(cards + (card ? 1 : 0), Data.I.pref_nb(Data.WeaponType.Ship)[id]);
    }
}
