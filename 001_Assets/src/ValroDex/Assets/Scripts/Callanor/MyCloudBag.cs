/*
 * Lazily builds the table of player preferences that take part in cloud save and decides whether a
 * cloud copy should replace the local values. The `datas` getter fills a dictionary once, passing
 * each preference with the sizes of its dimensions. `OverrideValues` reads values from the cloud
 * byte buffer at the offsets recorded per key and compares them with local values in a fixed
 * priority order. `register_onchange` attaches a callback to coin changes only.
 */
using System.Collections.Generic;

public class MyCloudBag : Cloud.DataBag {
	/// <summary>
	/// Cache for the `datas` getter. It stays null until the first read and is then reused for the
	/// life of the bag.
	/// </summary>
	private Dictionary<string, Cloud.OverridableData> d;
	public MyCloudBag () { }

	public override Dictionary<string, Cloud.OverridableData> datas {
		get {
			// Built only once; every later call returns the same dictionary, so preferences added
			// after the first read never appear in it.
			if (d == null) {
				d = new Dictionary<string, Cloud.OverridableData> ();
				int nb_ennemis = Data.nb_ennemis;

				// Sizes local to this method, used only as dimension counts for the preferences
				// below. For example, each quest record preference is given 150 slots.
				int nbRecords = 150;
				int nbConfigs = 3;
				int nbDailies = 25;
				int nbDifferentDailyQuest = 3;

				A(d, Data.I.pref_movingMode);
				A(d, Data.I.pref_uiMode);
				A(d, Data.I.pref_nbLaunch);
				A(d, Data.I.pref_inAppBuyed);
				A(d, Data.I.pref_bestScore, Data.nbDifficulties, Data.nbLevels);
				A(d, Data.I.pref_missionsDone, Data.nbDifficulties, Data.nbLevels, Data.nbMissions);
				A(d, Data.I.pref_coins);
				A(d, Data.I.pref_crystals);
				A(d, Data.I.pref_playerExp);
				A(d, Data.I.pref_lastLevel);
				A(d, Data.I.pref_lastWorld);
				A(d, Data.I.pref_lastDifficulty);
				A(d, Data.I.pref_nbShip, Data.nbShips);
				A(d, Data.I.pref_lvShip, Data.nbShips);
				A(d, Data.I.pref_tiersShip, Data.nbShips);
				A(d, Data.I.pref_nbPassif, Data.nbPassifs);
				A(d, Data.I.pref_lvPassif, Data.nbPassifs);
				A(d, Data.I.pref_tiersPassif, Data.nbPassifs);
				A(d, Data.I.pref_nbActif, Data.nbActifs);
				A(d, Data.I.pref_lvActif, Data.nbActifs);
				A(d, Data.I.pref_tiersActif, Data.nbActifs);
				A(d, Data.I.pref_avatars, Data.nbAvatars);
				A(d, Data.I.pref_currentAvatar);
				A(d, Data.I.pref_consommables, Data.nbConso);
				A(d, Data.I.pref_currentConfig);
				A(d, Data.I.pref_configMain1, nbConfigs);
				A(d, Data.I.pref_configMain2, nbConfigs);
				A(d, Data.I.pref_configMain3, nbConfigs);
				A(d, Data.I.pref_configActif, nbConfigs);
				A(d, Data.I.pref_configPassif, nbConfigs);
				A(d, Data.I.pref_shopRandomSeed);
				A(d, Data.I.pref_lastShopReset);
				A(d, Data.I.pref_videoShopAvailable);
				A(d, Data.I.pref_lastVideoUsed);
				A(d, Data.I.pref_nbFreeShop);
				A(d, Data.I.pref_quests_rang, nbRecords);
				A(d, Data.I.pref_quests_daily_picked, nbRecords);
				A(d, Data.I.pref_quests_daily_rang, nbRecords);
				A(d, Data.I.pref_quests_daily_max_rang, nbRecords);
				A(d, Data.I.pref_quests_daily_base_val, nbRecords);
				A(d, Data.I.pref_quests_daily_reset_date);
				A(d, Data.I.pref_quests_nodeath);
				A(d, Data.I.pref_quests_death);
				A(d, Data.I.pref_quests_activeWeapons);
				A(d, Data.I.pref_quests_activeWeaponsKind, Data.nbActifs);
				A(d, Data.I.pref_quests_activeWeaponsKind_forDaily, Data.nbActifs);
				A(d, Data.I.pref_quests_total_level_done);
				A(d, Data.I.pref_quests_level_done_by_difficulty, Data.nbDifficulties);
				A(d, Data.I.pref_quests_count_powerup);
				A(d, Data.I.pref_quests_total_killed);
				A(d, Data.I.pref_quests_killed, nb_ennemis);
				A(d, Data.I.pref_quests_deathByKind, nb_ennemis);
				A(d, Data.I.pref_quests_ntimes_level_done_per_difficulty, Data.nbDifficulties, Data.nbLevels);
				A(d, Data.I.pref_quests_killed_by_difficulty, nb_ennemis, Data.nbDifficulties);
				A(d, Data.I.pref_quests_nodeath_by_level, Data.nbLevels);
				A(d, Data.I.pref_quests_nodeath_by_levelDifficulty, Data.nbLevels, Data.nbDifficulties);
				A(d, Data.I.pref_quests_count_daily_quests);
				A(d, Data.I.pref_quests_KillThemAll);
				A(d, Data.I.pref_quests_KillThemAll_by_Difficulty, Data.nbDifficulties);
				A(d, Data.I.pref_quests_KillThemAll_by_levelDifficulty, Data.nbLevels, Data.nbDifficulties);
				A(d, Data.I.pref_quests_help_item, nbDifferentDailyQuest);
				A(d, Data.I.pref_quests_CountLevelUpCard);
				A(d, Data.I.pref_quests_CountResetShop);
				A(d, Data.I.pref_quests_activeWeaponsKindDifficulty_LevelEnded, Data.nbActifs, Data.nbDifficulties);
				A(d, Data.I.pref_quests_activeWeaponsKindDifficulty_LevelEndedOnce, Data.nbActifs, Data.nbDifficulties);
				A(d, Data.I.pref_quests_usedMainWeapons, Data.nbShips);
				A(d, Data.I.pref_quests_usedMainWeaponsPerDifficulty, Data.nbShips, Data.nbDifficulties);
				A(d, Data.I.pref_quests_CountRouletteShop);
				A(d, Data.I.pref_quests_CountMainWeaponPicked);
				A(d, Data.I.pref_quests_CountActifPicked);
				A(d, Data.I.pref_quests_CountPassifPicked);
				A(d, Data.I.pref_quests_CountMainWeaponLevelUp);
				A(d, Data.I.pref_quests_CountActifLevelUp);
				A(d, Data.I.pref_quests_CountPassifLevelUp);
				A(d, Data.I.pref_quests_CountMainWeaponUpgrade);
				A(d, Data.I.pref_quests_CountActifUpgrade);
				A(d, Data.I.pref_quests_CountPassifUpgrade);
				A(d, Data.I.pref_quests_CountMainWeaponPickedByRarity, Data.nbShips);
				A(d, Data.I.pref_quests_CountActifPickedByRarity, Data.nbActifs);
				A(d, Data.I.pref_quests_CountPassifPickedByRarity, Data.nbPassifs);
				A(d, Data.I.pref_daily_enabled, nbDailies);
				A(d, Data.I.pref_last_pick);
				A(d, Data.I.pref_last_day);

				A(d, Data.I.pref_lastCheckpointStage);
			}
			return d;
		}
	}

	/// <summary>
	/// Returns true when the cloud data should win. Preferences are compared in priority order:
	/// purchase flag, then crystals, then coins, then the remaining counters. The first difference
	/// decides. If the cloud purchase flag is 1 and the local one is 0, this returns true before
	/// any currency is looked at.
	/// </summary>
	public override bool OverrideValues (byte[] datasss, Dictionary<string, int> offsets, Dictionary<string, int> lengths) {
		PlayerPreference[] prefInts = { Data.I.pref_inAppBuyed };
		foreach (var pref in prefInts) {
			// Reads a 4-byte int at this key's offset. A key missing from `offsets` throws
			// `KeyNotFoundException`.
			int valFile = System.BitConverter.ToInt32(datasss, offsets[key(pref)]);
			int valNew = pref.val ;
			if (valFile > valNew) return true;
			else if (valFile < valNew) return false;
		}

		PlayerPreferenceTransaction[] prefTransactions = { Data.I.pref_crystals, Data.I.pref_coins };
		foreach (var pref in prefTransactions) {
			int offset = offsets[key(pref)];
			long spentF = CloudUtils.GetTransactionSpent(datasss, offset);
			int valF = CloudUtils.GetTransactionVal(datasss, offset);
			int valN = pref.val;
			long spentN = pref.spent;
			// Compares the total ever gained (spent plus current) first and the amount spent
			// second. With cloud spent 100 and val 50 against local spent 120 and val 20, the
			// totals are 150 and 140, so this returns true. With equal totals, the larger spent
			// amount wins.
			long[] valFiles = { spentF + valF, spentF };
			long[] valNews = { spentN + valN, spentN };
			for (int i = 0; i < valFiles.Length; i++) {
				if (valFiles[i] > valNews[i]) return true;
				else if (valFiles[i] < valNews[i]) return false;
			}
		}

		// Tie-breakers, reached only when the purchase flag and both currencies are identical.
		prefInts = new PlayerPreference[] { Data.I.pref_playerExp, Data.I.pref_quests_CountLevelUpCard, Data.I.pref_quests_CountResetShop, Data.I.pref_last_pick, Data.I.pref_nbFreeShop };
		foreach (var pref in prefInts) {
			int valFile = System.BitConverter.ToInt32(datasss, offsets[key(pref)]);
			int valNew = pref.val;
			if (valFile > valNew) return true;
			else if (valFile < valNew) return false;
		}

		// Every compared value is equal, so the local data is kept.
		return false;
	}

	public override void register_onchange (System.Action onchange) {
		// Only changes to coins fire `onchange`; other preferences do not.
		Data.I.pref_coins.addOnChange(onchange);
	}
}
