using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

public class MenuTests : EngineTest
{
    static void Open()
    {
        Scenes.Register();
        EngineLoop.LoadFirstScene("LevelSelector");
        EngineLoop.Run(2);
    }

    static void Click(AdvancedButton b)
    {
        b.OnPointerClick(new PointerEventData());
        EngineLoop.Run(20);
    }

    [Fact]
    public void J25_LockedLevelDoesNotStart_UnlockedOneOpensPreLevelThatLoadsInGame()
    {
        Open();
        var ls = LevelSelector.I;
        Assert.False(ls.levels[0].locked);
        Assert.True(ls.levels[1].locked);
        var pre = ls.preLevel;

        Click(ls.levels[1].GetComponent<AdvancedButton>());
        Assert.False(pre.pan_classic.gameObject.activeSelf);
        Assert.True(MainMenu.I.helpButton.pan_helpPopup.activeSelf);

        Click(ls.levels[0].GetComponent<AdvancedButton>());
        Assert.True(pre.pan_classic.gameObject.activeSelf);
        Assert.Equal(0, Data.I.pref_lastLevel.val);

        Data.I.pref_lastMode.val = IngameMode.Infinite;
        pre.GoToInGame();
        EngineLoop.Step();
        Assert.Equal(IngameMode.Normal, Data.I.pref_lastMode.val);
        Assert.Equal(LoadingScreen.LoadingTo.InGame, LoadingScreen.currentScene);
        Assert.Equal("Loading", SceneManager.GetActiveScene().name);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void J26_CardGaugeFollowsCount_EvolutionRaisesTier_SelectorEquips()
    {
        Open();
        var mm = MainMenu.I;
        Data.AddWeapon(Data.WeaponType.Ship, 0, 4);
        mm.Go_Config();
        var card = mm.weapons[0].GetComponentInChildren<SelectCard>();
        Assert.Equal("4/10", card.txt_gauge.text);
        Assert.Equal(0.4f, card.sld_gauge.value, 3);
        Assert.Equal("1", card.txt_level.text);

        // 10 more cards through the reward popup, then evolve
        mm.giftsParam.DisplayAndGive(RouletteShop.ItemType.Ship, 0, 10);
        EngineLoop.Run(150);
        Assert.Equal(14, Data.I.pref_nbShip[0]);
        Assert.Equal("MAX", mm.giftsParam.txt_gaugeProgress.text);
        var evolve = mm.giftsParam.evolveCard;
        Assert.True(evolve.btn_evolve.interactable);
        Click(evolve.btn_evolve);
        EngineLoop.Run(60);
        Assert.Equal(1, Data.GetItemTiers(Data.WeaponType.Ship, 0));
        Assert.Equal("4/30", card.txt_gauge.text);

        // the active slot: its holder opens the selector, an owned card equips it
        Data.AddWeapon(Data.WeaponType.Actif, 2);
        Click(mm.weapons[3].GetComponentInChildren<SelectCard>().advBtn);
        Assert.True(mm.pan_shipSelector.activeSelf);
        var grid = mm.gridSelector.GetComponentsInChildren<SelectCard>();
        Assert.Equal(Data.nbActifs, grid.Length);
        Click(grid[1].advBtn);
        Assert.Equal(0, Data.I.pref_configActif[0]);
        Click(grid[2].advBtn);
        Assert.Equal(2, Data.I.pref_configActif[0]);
        Assert.Empty(EngineLoop.exceptions);
    }
}
