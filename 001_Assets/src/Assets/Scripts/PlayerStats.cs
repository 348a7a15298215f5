/*
 * Holds the statistics of one game in a single static instance. NewGame creates it, gameplay code
 * adds kills, deaths, power-ups and weapon use during play, and FinishGame merges everything into
 * the persistent quest counters on Data.I before setting the instance to null. Collected rewards
 * skip these counters and go straight to the infinite game-over list.
 */
using UnityEngine;

//Game statistics (score) => reset in game and score at the end in "Stats" component
public class PlayerStats
{
    private PlayerStats()
    {
        // Per-kind arrays are indexed by sprite id or active-weapon id, so those ids must stay
        // below Data.nb_ennemis and Data.nbActifs.
        killedByKind = new int[Data.nb_ennemis];
        deathByKind = new int[Data.nb_ennemis];
        activeWeaponsUsedKind = new int[Data.nbActifs];
    }

    public int killed;                  //count of enemies killed
    public float killedTotalLife;
    public int death;                   //death count
    public int[] killedByKind;
    public int[] deathByKind;

    public int collected_gift; //count of objects collected
    public int activeWeaponsUsed;       //count count of  activeWeapons used
    public int[] activeWeaponsUsedKind; //count count by kind
    public int countEnnemySpawned;      //total of ennemies, compared with killed to unlok quests


	public int powerup = 0;

    #region stats internes à la partie

    public void Count(BulletLife bulletLife, int indexBulletLife)
    {
        // Adds the starting life of the killed bullet, not its remaining life.
        killedTotalLife += bulletLife.startlife[indexBulletLife];
    }

    public void Kill(Bullets.BulletData bd)
    {
        killed++;
        // The bullet's sprite id serves as its enemy kind.
        killedByKind[bd.sprite]++;
    }

    public void DeathPlayer(BulletSprite sprite, Bullets.BulletData bd, GameLib.KindConfig kind)
    {
        // Deaths from bullets of other kinds are not counted by kind.
        if (kind == GameLib.KindConfig.Ennemy)
        {
            deathByKind[bd.sprite]++;

            // Stored deaths plus this game's deaths are compared with the sprite's limit. With 8
            // stored, 2 now and a limit of 10, the achievement is submitted. A limit of 0 disables
            // it, and every later death past the limit submits it again.
            if (Data.I.pref_quests_deathByKind[bd.sprite] + deathByKind[bd.sprite] >= sprite.achievment_suicide_limit && sprite.achievment_suicide_limit != 0)
							PluginScript.Instance.submitAchievement(sprite.achievment);
        }
    }

    public static void FinishGame(bool goodJob)
    {
        int difficultyID = Data.I.pref_lastDifficulty.val;
        // Flattens world and level into one index; with levelsPerWorld at 10, world 2 level 3
        // gives 23.
        int levelID = Data.I.pref_lastLevel.val + Data.I.pref_lastWorld.val * Data.levelsPerWorld;

        // Colecting
        Data.I.pref_quests_count_powerup.val += stats.powerup;

        #region killing & dying

		//Count bullets killed by kind during one level, and per difficulty too (by kind)
        for (int i = 0; i < stats.killedByKind.Length; i++)
        {
            Data.I.pref_quests_killed[i] += stats.killedByKind[i];        // By kind

            // by Kind & Difficulty
            Data.I.pref_quests_killed_by_difficulty[i, difficultyID]
                = Data.I.pref_quests_killed_by_difficulty[i, difficultyID] + stats.killedByKind[i];
        }

        //count of death (should be 0 if player has won the level)
        for (int i = 0; i < stats.deathByKind.Length; i++)
        {
            Data.I.pref_quests_deathByKind[i] += stats.deathByKind[i];
        }

        Data.I.pref_quests_total_killed.val += stats.killed;

        //CHECK DEATH AND NODEATH

			//one more level with no death
			if (stats.death == 0)
			{
					// Counted whether or not the level was won, as long as no death occurred.
					Data.I.pref_quests_nodeath.val++;

					// by Level
					Data.I.pref_quests_nodeath_by_level[levelID]++;

					// by Level & Difficulty
					Data.I.pref_quests_nodeath_by_levelDifficulty[levelID, difficultyID]
							= Data.I.pref_quests_nodeath_by_levelDifficulty[levelID, difficultyID] + 1;
			}

        //add the gloal death
        Data.I.pref_quests_death.val += stats.death;

        #endregion killing & dying


        //Levels difficulty
        if (goodJob)
        {
            // One more Level Finished
            Data.I.pref_quests_total_level_done.val++;

            Data.I.pref_quests_level_done_by_difficulty[difficultyID]++;

            // This table is indexed difficulty first and level second, unlike the level-first
            // tables above.
            Data.I.pref_quests_ntimes_level_done_per_difficulty[difficultyID, levelID]
                = Data.I.pref_quests_ntimes_level_done_per_difficulty[difficultyID, levelID] + 1;

            //wepon active
            for (int i = 0; i < Data.nbActifs; i++)
            {
                Data.I.pref_quests_activeWeaponsKindDifficulty_LevelEnded[i, difficultyID]
                    = Data.I.pref_quests_activeWeaponsKindDifficulty_LevelEnded[i, difficultyID] + stats.activeWeaponsUsedKind[i];

                // Adds one per active weapon kind used at least once in the level, however many
                // times it was used.
                Data.I.pref_quests_activeWeaponsKindDifficulty_LevelEndedOnce[i, difficultyID]
                    =
                    Data.I.pref_quests_activeWeaponsKindDifficulty_LevelEndedOnce[i, difficultyID] +
                                                      (stats.activeWeaponsUsedKind[i] == 0 ? 0 : 1);
            }

            //Main
            int cfg = Data.I.pref_currentConfig.val;
            // Ship ids of the current configuration's three main slots, the same ones PlayerLifes
            // shows.
            int[] mainUsed = {
                Data.I.pref_configMain1[cfg],
                Data.I.pref_configMain2[cfg],
                Data.I.pref_configMain3[cfg]
            };

            // A ship placed in two slots is counted once per slot.
            foreach (int main in mainUsed)
            {
                Data.I.pref_quests_usedMainWeapons[main]++;

                //count of main weapon used with difficultyID
                Data.I.pref_quests_usedMainWeaponsPerDifficulty[main, difficultyID]
                    = Data.I.pref_quests_usedMainWeaponsPerDifficulty[main, difficultyID] + 1;
            }
        }

        //global activeWeaponsUsed
        Data.I.pref_quests_activeWeapons.val += stats.activeWeaponsUsed;

        //kill them all
        if (goodJob && stats.countEnnemySpawned * 90 / 100 <= stats.killed)
        {
            // Integer arithmetic: with 25 enemies spawned, the threshold is 25*90/100 = 22 kills,
            // and only won levels qualify.
            Data.I.pref_quests_KillThemAll.val++;

            // by Difficulty
            Data.I.pref_quests_KillThemAll_by_Difficulty[difficultyID]++;

            // by Level & Difficulty
            Data.I.pref_quests_KillThemAll_by_levelDifficulty[levelID, difficultyID]
                = Data.I.pref_quests_KillThemAll_by_levelDifficulty[levelID, difficultyID] + 1;
        }

        // FinishGame needs a prior NewGame. After this, calls through stats throw until NewGame
        // runs again.
        stats = null;
    }
    public static void NewGame()
    {
        stats = new PlayerStats();
    }

    /// <summary>
    /// Only NewGame and FinishGame write it.
    /// </summary>
    public static PlayerStats stats { get; private set; }

    #endregion stats internes à la partie

    #region Gestion de l'argent, des cartes, des constructions (pour l'intérieur du jeu, à la place de money et map et construction)
    public void CollectActive(int quantity, int ID)
    {
        GameOverManager.instance._gameOverInfinite.AddItem(RouletteShop.ItemType.ActivWeapon, quantity, ID, -1);
    }

    public void CollectGold(int quantity)
    {
        // Gold and crystals are doubled while double rewards are enabled; the other collectors
        // pass the quantity unchanged.
        GameOverManager.instance._gameOverInfinite.AddItem(RouletteShop.ItemType.Coins, quantity * (GlobalWeapons.I.DoubleRewardsEnabled ? 2 : 1), -1,
            -1);
    }

    public void CollectCrystal(int quantity)
    {
        GameOverManager.instance._gameOverInfinite.AddItem(RouletteShop.ItemType.Crystals, quantity * (GlobalWeapons.I.DoubleRewardsEnabled ? 2 : 1),
            -1, -1);
    }

    public void CollectWeapon(int quantity, int ID)
    {
        GameOverManager.instance._gameOverInfinite.AddItem(RouletteShop.ItemType.Ship, quantity, ID, -1);
    }

    public void CollectToken(int quantity)
    {
        GameOverManager.instance._gameOverInfinite.AddItem(RouletteShop.ItemType.Token, quantity, -1, -1);
    }

    public void CollectRandomConso(int quantity)
    {
        GameOverManager.instance._gameOverInfinite.AddItem(RouletteShop.ItemType.RandomConso, quantity, -1, -1);
    }

    #endregion Chance
}
