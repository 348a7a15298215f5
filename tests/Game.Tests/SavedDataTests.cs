/*
 * Round-trips the game's saved state through a simulated restart, the cipher of protected prefs,
 * the cloud save with its conflict rule, and the end-of-game quest counters. Boot builds the
 * persistent managers on one object. NewRun drops every engine object and reads prefs from a given
 * folder. Each test writes values, calls NewRun, boots again and checks what came back. A folder
 * other than dataPath starts an empty profile, so any value seen there must have come from the
 * cloud copy rather than from local prefs.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class SavedDataTests : EngineTest
{
    // The persistent managers as the Loading scene holds them: the plugin with the game's in-apps, ads and game
    // services, Data and the cloud save.
    internal static Data Boot()
    {
        var go = new GameObject("Plugin");
        // The object stays inactive while its components are added, so Unity defers their Awake
        // until SetActive(true) below. By then the plugin lists, the cloud's compression flag and
        // its bag are all in place.
        go.SetActive(false);
        var plugin = go.AddComponent<PluginScript>();
        plugin.eventHandler = "CollectionEventManager";
        plugin.cloud = plugin.inAppAndroid = plugin.pub = plugin.gameCenter = plugin.tracker = true;
        plugin.listInApp.Add(new PluginProps.InApp { identifier = "crystals_200", consumable = true });
        plugin.listInApp.Add(new PluginProps.InApp { identifier = "pack_starter" });
        plugin.listAds.Add(new PluginProps.AdConfig { identifierAndroid = "banner", position = PluginProps.AdUserPos.BOTTOM, type = PluginProps.AdUserType.BANNER, keywords = new string[0] });
        plugin.listVideoAds.Add(new PluginProps.AdVideoConfig { mediationID = "video", facebookID = "" });
        plugin.listAchievements.Add(new PluginProps.Achievement { idIOS = "killer", idAndroid = "CgkI_killer" });
        plugin.listLeaderboards.Add(new PluginProps.Leaderboard { idIOS = "best", idAndroid = "CgkI_best" });
        plugin.listEvents.Add(new PluginProps.ServicesEvent { name = "kills", idAndroid = "CgkE_kills" });
        plugin.listEvents.Add(new PluginProps.ServicesEvent { name = "spent", idAndroid = "CgkE_spent" });
        var data = go.AddComponent<Data>();
        var cloud = go.AddComponent<Cloud>();
        cloud.zipCompression = true;
        cloud.dataBehaviour.Add(go.AddComponent<MyCloudBag>());
        go.SetActive(true);
        return data;
    }

    // A new run: the engine forgets every object and reads the prefs back from the given folder (another one is
    // another phone or a reinstall); the plugin's store and cloud keep what they hold.
    internal static void NewRun(string path)
    {
        Directory.CreateDirectory(path);
        // Every object from before is gone after the reset, so callers must Boot again before
        // touching Data.
        EngineLoop.Reset(path);
        SecurePrefs.reloadKey();
    }

    [Fact]
    public void PrefsOfEveryKindKeepTheirValuesAcrossARestart()
    {
        var d = Boot();
        var day = new DateTime(2024, 3, 5, 10, 30, 0);
        d.pref_lastDifficulty.val = 2;
        d.pref_debug.val = true;
        d.pref_uiMode.val = Data.ConfigUIMode.Droite;
        d.pref_lastShopReset.val = day;
        d.pref_coins.val = 500;
        // Lowering the coins counts the drop as spent: 500 then 380 gives a spent of 120, which is
        // checked after the restart.
        d.pref_coins.val = 380;
        d.pref_nbShip[4] = 7;
        d.pref_quests_killed_by_difficulty[9, 1] = 12;
        d.pref_missionsDone[1, 3, 2] = true;
        d.pref_quests_killed[5] = 40;
        // The array pref has no file of its own right after the assignment; its file is checked
        // again after the Step and the restart.
        Assert.False(File.Exists(Path.Combine(dataPath, "pref_quests_killed.data")));
        EngineLoop.Step();

        // This is the same folder as the first run, so every pref written above must be read back
        // from it.
        NewRun(dataPath);
        d = Boot();
        Assert.Equal(2, d.pref_lastDifficulty.val);
        Assert.True(d.pref_debug.val);
        Assert.Equal(Data.ConfigUIMode.Droite, d.pref_uiMode.val);
        Assert.Equal(day, d.pref_lastShopReset.val);
        Assert.Equal(380, d.pref_coins.val);
        Assert.Equal(120, d.pref_coins.spent);
        Assert.Equal(7, d.pref_nbShip[4]);
        Assert.Equal(12, d.pref_quests_killed_by_difficulty[9, 1]);
        Assert.True(d.pref_missionsDone[1, 3, 2]);
        // A neighbouring cell of the 3D pref stays false, so only the index that was set reads
        // true.
        Assert.False(d.pref_missionsDone[1, 3, 1]);
        Assert.Equal(40, d.pref_quests_killed[5]);
        Assert.True(File.Exists(Path.Combine(dataPath, "pref_quests_killed.data")));
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void SecurePrefsKeepValuesCipheredAndReadThemBack()
    {
        var app = new PluginProps.InApp { identifier = "crystals_pack_1" };
        app.paid = true;
        var pref = new PlayerPreference { key = "pref_secret_level", crypt = true };
        // Both values go through their setters before NewRun, and nothing is booted, so the check
        // depends on the prefs file alone.
        pref.val = 4242;

        NewRun(dataPath);
        // After the restart, the raw file shows neither the in-app identifier, the pref key nor
        // the value as plain text.
        string file = File.ReadAllText(Path.Combine(dataPath, "playerprefs.txt"));
        Assert.DoesNotContain("crystals_pack_1", file);
        Assert.DoesNotContain("pref_secret_level", file);
        Assert.DoesNotContain("4242", file);
        // Fresh objects with the same identifier or key read the stored values back, and an
        // identifier never marked paid reads false.
        Assert.True(new PluginProps.InApp { identifier = "crystals_pack_1" }.paid);
        Assert.False(new PluginProps.InApp { identifier = "crystals_pack_2" }.paid);
        Assert.Equal(4242, new PlayerPreference { key = "pref_secret_level", crypt = true }.val);
    }

    [Fact]
    public void CloudSavesTheBagAndRestoresItOnAFreshProfile()
    {
        var d = Boot();
        EngineLoop.Step();
        d.pref_coins.val = 900;
        // Going from 900 to 700 leaves 200 spent, which must come back from the cloud together
        // with the value.
        d.pref_coins.val = 700;
        d.pref_nbShip[6] = 3;
        d.pref_bestScore[1, 7] = 12345;
        d.pref_missionsDone[0, 2, 1] = true;
        d.pref_lastShopReset.val = new DateTime(2024, 1, 2);
        // Signing in lets the cloud push the bag to slot 0 of the simulated app state; 720 frames
        // run before the stored copy is checked.
        AndroidPlugin.GameServices.signIn();
        EngineLoop.Run(60 * 12);
        Assert.NotNull(AndroidPlugin.GameServices.AppState.stored(0));

        NewRun(Path.Combine(dataPath, "fresh"));
        d = Boot();
        // The fresh folder holds no prefs, so the coins read 0 until the cloud copy arrives during
        // the next 180 frames.
        Assert.Equal(0, d.pref_coins.val);
        EngineLoop.Run(60 * 3);
        Assert.Equal(700, d.pref_coins.val);
        Assert.Equal(200, d.pref_coins.spent);
        Assert.Equal(3, d.pref_nbShip[6]);
        Assert.Equal(12345, d.pref_bestScore[1, 7]);
        Assert.True(d.pref_missionsDone[0, 2, 1]);
        Assert.Equal(new DateTime(2024, 1, 2), d.pref_lastShopReset.val);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void ACloudConflictIsSettledByTheBagRule()
    {
        // The server's copy: fewer coins, but one more in-app bought, which the rule weighs first.
        var d = Boot();
        EngineLoop.Step();
        d.pref_inAppBuyed.val = 1;
        d.pref_coins.val = 100;
        d.pref_nbActif[2] = 9;
        // The blob the cloud holds for this first profile is kept as the server's copy.
        byte[] server = Cloud.I.data;

        NewRun(Path.Combine(dataPath, "phone"));
        d = Boot();
        EngineLoop.Step();
        d.pref_coins.val = 5000;
        // The conflict is set before signing in, so the first load after sign-in meets it, against
        // this phone's 5000 coins and zero in-apps.
        AndroidPlugin.GameServices.AppState.setConflict(0, server);
        AndroidPlugin.GameServices.signIn();
        EngineLoop.Run(60 * 3);
        Assert.Equal(1, d.pref_inAppBuyed.val);
        Assert.Equal(100, d.pref_coins.val);
        Assert.Equal(9, d.pref_nbActif[2]);
        // The settled copy is written back to slot 0, so the server then holds exactly what the
        // cloud holds.
        Assert.Equal(Cloud.I.data, AndroidPlugin.GameServices.AppState.stored(0));

        // Same in-apps, more coins earned here than on the server: this phone's copy stays.
        AndroidPlugin.GameServices.AppState.setConflict(0, server);
        // Taking the server copy above set the local in-app count to 1, so both sides now tie on
        // in-apps and the coins decide.
        d.pref_coins.val = 8000;
        // Loading slot 0 meets the conflict again, and one Step settles it.
        AndroidPlugin.GameServices.AppState.load(0);
        EngineLoop.Step();
        Assert.Equal(8000, d.pref_coins.val);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void FinishGameFoldsTheGameCountsIntoTheQuestPrefs()
    {
        var d = Boot();
        d.pref_lastWorld.val = 1;
        // With world 1 and level 3, the per-level prefs below are read at index 13; difficulty 2
        // is the per-difficulty index.
        d.pref_lastLevel.val = 3;
        d.pref_lastDifficulty.val = 2;
        d.pref_quests_killed[4] = 10;
        PlayerStats.NewGame();
        var stats = PlayerStats.stats;
        var bd = new Bullets.BulletData { sprite = 4 };
        // Nine kills with bullet sprite 4 add to the 10 already stored, giving 19. The
        // per-difficulty and total counters start at 0 and reach 9.
        for (int i = 0; i < 9; i++) stats.Kill(bd);
        stats.countEnnemySpawned = 10;
        stats.activeWeaponsUsed = 2;
        stats.activeWeaponsUsedKind[1] = 2;
        // Passing true counts a won level, and with no death recorded it adds to the no-death
        // counters. FinishGame also clears PlayerStats.stats.
        PlayerStats.FinishGame(true);

        Assert.Null(PlayerStats.stats);
        Assert.Equal(19, d.pref_quests_killed[4]);
        Assert.Equal(9, d.pref_quests_killed_by_difficulty[4, 2]);
        Assert.Equal(9, d.pref_quests_total_killed.val);
        Assert.Equal(1, d.pref_quests_nodeath.val);
        Assert.Equal(1, d.pref_quests_nodeath_by_level[13]);
        Assert.Equal(1, d.pref_quests_nodeath_by_levelDifficulty[13, 2]);
        Assert.Equal(1, d.pref_quests_total_level_done.val);
        Assert.Equal(1, d.pref_quests_level_done_by_difficulty[2]);
        Assert.Equal(1, d.pref_quests_ntimes_level_done_per_difficulty[2, 13]);
        Assert.Equal(2, d.pref_quests_activeWeaponsKindDifficulty_LevelEnded[1, 2]);
        Assert.Equal(1, d.pref_quests_activeWeaponsKindDifficulty_LevelEndedOnce[1, 2]);
        Assert.Equal(1, d.pref_quests_usedMainWeapons[d.pref_configMain1[0]]);
        Assert.Equal(2, d.pref_quests_activeWeapons.val);
        Assert.Equal(1, d.pref_quests_KillThemAll_by_levelDifficulty[13, 2]);

        // A lost game with a death: no level done, no "no death", the death counted.
        PlayerStats.NewGame();
        PlayerStats.stats.death = 1;
        // KillThemAll also stays at 1 from the won game.
        PlayerStats.FinishGame(false);
        Assert.Equal(1, d.pref_quests_death.val);
        Assert.Equal(1, d.pref_quests_nodeath.val);
        Assert.Equal(1, d.pref_quests_total_level_done.val);
        Assert.Equal(1, d.pref_quests_KillThemAll.val);
        Assert.Empty(EngineLoop.exceptions);
    }
}
