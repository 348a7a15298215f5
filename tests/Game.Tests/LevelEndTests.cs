using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The end of a level in the InGame scene (example/Start's builder) on the shipped levels: good job, game over, SOS, infinite, daily.</summary>
public class LevelEndTests : EngineTest
{
    public LevelEndTests() { ConfigIngame.levelEnded = false; }

    public override void Dispose()
    {
        var thrown = EngineLoop.exceptions.ToArray();
        base.Dispose();
        Assert.Empty(thrown);
    }

    // The managers first (as the Loading scene leaves them), the mode and level the level selector would set, then the game scene.
    static Menu Open(IngameMode mode, int world = 0, int level = 0)
    {
        Scenes.Register();
        Scenes.Managers();
        Data.I.pref_lastMode.val = mode;
        Data.I.pref_lastWorld.val = world;
        Data.I.pref_lastLevel.val = level;
        EngineLoop.LoadFirstScene("InGame");
        Assert.True(EngineLoop.RunUntil(() => Menu.I.pan_startPlaying.activeSelf, 120), "the level loaded, waiting for the finger");
        return Menu.I;
    }

    // The finger held on "hold to play" until the countdown lets the game run.
    static void Hold(Menu menu)
    {
        Input.mousePosition = new Vector2(540, 500);
        Input.touches = new[] { new Touch { phase = TouchPhase.Stationary, position = Input.mousePosition } };
        menu.timerBeforeStart.OnPointerDown(new PointerEventData { position = Input.mousePosition });
        Assert.True(EngineLoop.RunUntil(() => menu.timerBeforeStart.canPlay && !menu.pan_startPlaying.activeSelf, 200), "the countdown ends");
    }

    static void Click(Menu menu, string path) { menu.transform.parent.Find(path).GetComponent<AdvancedButton>().onClick.Invoke(); }

    [Fact]
    public void FinishingLevelZeroGivesTheComputedCoinsAndXpRecordsItsMedalAndUnlocksLevelOne()
    {
        var menu = Open(IngameMode.Normal);
        Assert.Equal(0, Data.I.ComputeLastLevelUnlocked());
        Hold(menu);
        Assert.True(EngineLoop.RunUntil(() => ConfigIngame.levelEnded, 3000), "the level ends");
        int coins = GoodJobManager.instance.ComputeBaseCoins(), xp = GoodJobManager.instance.ComputeBaseXp();
        bool noDeath = PlayerStats.stats.death == 0, allKilled = GoodJobManager.instance.GetPercentEnnemiesKilled() >= 0.9f;
        Assert.True(EngineLoop.RunUntil(() => GoodJobManager.instance.isActive, 600), "the good job screen");
        Assert.True(menu.transform.parent.Find("pan_goodJob").gameObject.activeSelf);
        // mission rewards of the catalogue: 50 coins for finishing, 20 XP for no ship lost, 2 crystals for 90% killed
        Assert.Equal(coins + 50, Data.I.pref_coins.val);
        Assert.Equal(xp + 250 + (noDeath ? 20 : 0), Data.I.pref_playerExp.val);
        Assert.Equal(allKilled ? 2 : 0, Data.I.pref_crystals.val);
        Assert.True(Data.I.pref_missionsDone[0, 0, 0]);
        Assert.Equal(1, Data.I.ComputeLastLevelUnlocked());
        Assert.True(menu.transform.parent.Find("pan_goodJob/Medal0").gameObject.activeSelf);
        Assert.Equal(1, Data.I.pref_quests_total_level_done.val);

        Click(menu, "pan_goodJob/Next");
        EngineLoop.Step();
        Assert.Equal(LoadingScreen.LoadingTo.LevelSelector, LoadingScreen.loadingTo);
    }

    [Fact]
    public void AfterTheLastLevelTheEndScreenShowsThenTheLevelSelector()
    {
        var menu = Open(IngameMode.Normal, Data.nbLevels / Data.levelsPerWorld - 1, Data.levelsPerWorld - 1);
        Hold(menu);
        Assert.True(EngineLoop.RunUntil(() => GoodJobManager.instance.isActive, 4000), "the good job screen");
        Assert.True(Data.I.pref_missionsDone[0, Data.nbLevels - 1, 0]);
        var end = menu.transform.parent.Find("EndScreen/pan_end").gameObject;
        Assert.False(end.activeSelf);
        Click(menu, "pan_goodJob/Next");
        Assert.True(end.activeSelf);
        Assert.False(GoodJobManager.instance.isActive);
        Click(menu, "EndScreen/Continue");
        EngineLoop.Step();
        Assert.Equal(LoadingScreen.LoadingTo.LevelSelector, LoadingScreen.loadingTo);
    }

    static void Touch(TouchPhase phase) { Input.touches = new[] { new Touch { phase = phase, position = Input.mousePosition } }; }

    // The ship hit as a collision hits it, each time the next one has come in and the finger is back on the screen.
    static void LoseShips(int count)
    {
        for (int i = 0; i < count; i++)
        {
            Assert.True(EngineLoop.RunUntil(() => !Player.invulnerable && !Player.Current.dead, 600), "a ship in play");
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
        LoseShips(2);
        EngineLoop.Run(120);
        Assert.False(GameOverManager.instance.isOnScreen);
        LoseShips(1);
        Assert.True(EngineLoop.RunUntil(() => GameOverManager.instance.isOnScreen, 600), "game over");
        Assert.True(menu.transform.parent.Find("pan_gameOver").gameObject.activeSelf);
        Assert.False(menu.pan_game.activeSelf);
        Assert.Null(PlayerStats.stats);  // the level's statistics went into the quests
        Assert.Equal(3, Data.I.pref_quests_death.val);
        Assert.False(Data.I.pref_missionsDone[0, 0, 0]);
        Click(menu, "pan_gameOver/Retry");
        EngineLoop.Step();
        Assert.Equal(LoadingScreen.LoadingTo.InGame, LoadingScreen.loadingTo);
    }
}
