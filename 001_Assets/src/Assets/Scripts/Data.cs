/*
 * Holds the game's saved player preferences as fields, each built with a key, plus static helpers
 * over them for ownership, levels, card evolution, rarity and names. One Data survives Awake and
 * is reached through I, and every static helper goes through I, so a Data must exist in the scene.
 * Weapon prefs are split per WeaponType into card counts, levels and tiers, chosen by the pref_nb,
 * pref_lv and pref_tiers switches. Awake also grants the starter ships and the first avatar when
 * they are not yet owned.
 */
using UnityEngine;
using System;

/// <summary>
/// A concrete, non-generic subclass of the generic enum preference over ConfigUIMode, so the field
/// type Unity serializes is not an open generic.
/// </summary>
[Serializable]
public class PlayerPreferenceEnumConfigUIMode : PlayerPreferenceEnum<Data.ConfigUIMode> { }
/// <summary>
/// The same concrete closing, for the ScriptField wrapper of that preference type.
/// </summary>
[Serializable]
public class ScriptFieldPlayerPreferenceEnumConfigUIMode : ScriptField<PlayerPreferenceEnumConfigUIMode> { }

//Save data (player preferences) and item catalogue of the game
public class Data : MonoBehaviour
{
	#region singleton
	static Data _i;
	public static Data I
	{
		get
		{
			// Falls back to a scene search when no Data has registered, and keeps the result.
			if (_i == null)
				_i = FindObjectOfType<Data>();
			return _i;
		}
	}

	void Awake()
	{
		// A second Data destroys only this component, not its GameObject, and skips the rest of
		// Awake, so the first instance keeps its state and the starter grant is not run by the
		// duplicate.
		if (_i != null && _i != this)
		{
			Destroy(this);
			return;
		}
		_i = this;
		// DontDestroyOnLoad only applies to root objects, so a Data placed under a parent lives
		// and dies with its scene.
		if (!transform.parent)
			DontDestroyOnLoad(gameObject);
		GiveStarterItems();
	}

	void OnDestroy()
	{
		if (_i == this)
			_i = null;
	}
	#endregion

	#region enums
	/// <summary>
	/// Left has no preference arrays: pref_nb, pref_tiers and pref_lv return null for it, and the
	/// item helpers treat it as not owned and level 1.
	/// </summary>
	public enum WeaponType
	{
		Ship = 0,
		Actif = 1,
		Passif = 2,
		Left = 3,
	}

	public enum ConfigUIMode
	{
		Gauche,
		Droite,
	}
	#endregion

	#region counts and constants
	public static int nb_ennemis = 100;
	/// <summary>
	/// The 12 ships match the 12 entries of shipsRarity; any ship id past that list reads as rarity
	/// 0 in GetShipRarity.
	/// </summary>
	public static int nbShips = 12;
	public static int nbActifs = 10;
	public static int nbPassifs = 8;
	public static int nbAvatars = 24;
	public static int nbConso = 3;
	/// <summary>
	/// nbDifficulties and nbLevels are the loop bounds of ComputeLastLevelUnlocked over
	/// pref_missionsDone.
	/// </summary>
	public static int nbDifficulties = 3;
	public static int levelsPerWorld = 10;
	public static int nbLevels = 80;//8 planets
	public static int nbMissions = 3;
	/// <summary>
	/// cardsRequired has one column per step up to this top tier, so two columns for a top tier of
	/// 2.
	/// </summary>
	public static int maxTransfoItem = 2;
	/// <summary>
	/// Divisor in GetPlayerLevel and GetCurrentXp; a value of 0 would make both throw on integer
	/// division.
	/// </summary>
	public static int XpPerPlayerLevel = 1000;

	public static int minutesBetweenShopResets = 360;
	public static int minutesBetweenVideoResets = 60;

	/// <summary>
	/// Of these ranges, only the Epic and Legendary minimums are read in this class, as the rarity
	/// thresholds in getRarity for coins and crystals.
	/// </summary>
	public static int minValue_CommonCoins = 1000;
	public static int maxValue_CommonCoins = 3000;
	public static int minValue_EpicCoins = 4000;
	public static int maxValue_EpicCoins = 8000;
	public static int minValue_LegendaryCoins = 10000;
	public static int maxValue_LegendaryCoins = 20000;
	public static int minValue_CommonCrystals = 1;
	public static int maxValue_CommonCrystals = 3;
	public static int minValue_EpicCrystals = 4;
	public static int maxValue_EpicCrystals = 8;
	public static int minValue_LegendaryCrystals = 10;
	public static int maxValue_LegendaryCrystals = 20;

	//cards needed to evolve from a tier to the next one, per rarity (Common, Epic, Legendary)
	static readonly int[][] cardsRequired = {
		new int[] { 10, 30 },
		new int[] { 5, 15 },
		new int[] { 2, 6 },
	};

	//main weapons given on the first launch (and equipped by the default configs)
	static readonly int[] starterShips = { 0, 1, 2 };
	#endregion

	#region catalogue
	[SerializeField]
	SpritesLib _lib;
	public SpritesLib Lib
	{
		get
		{
			// Falls back to SpritesLib.I when left unset in the inspector, and keeps the first
			// non-null result.
			if (_lib == null)
				_lib = SpritesLib.I;
			return _lib;
		}
	}

	//rarity of each main weapon (0 Common, 1 Epic, 2 Legendary)
	public int[] shipsRarity = { 0, 0, 0, 0, 0, 0, 1, 1, 1, 1, 2, 2 };
	#endregion

	#region preferences
	[Header("Config")]
	public PlayerPreferenceEnumIngameMode pref_lastMode = new PlayerPreferenceEnumIngameMode { key = "pref_lastMode", defaultValue = "Normal" };
	public PlayerPreferenceEnumConfigUIMode pref_uiMode = new PlayerPreferenceEnumConfigUIMode { key = "pref_uiMode", defaultValue = "Gauche" };
	public PlayerPreferenceEnumMoverDigitMode pref_movingMode = new PlayerPreferenceEnumMoverDigitMode { key = "pref_movingMode", defaultValue = "Dynamique" };
	public PlayerPreferenceFloat pref_sfxVolume = new PlayerPreferenceFloat { key = "pref_sfxVolume", defaultValue = 1f };
	public PlayerPreferenceBool pref_debug = new PlayerPreferenceBool { key = "pref_debug" };
	public PlayerPreference pref_nbLaunch = new PlayerPreference { key = "pref_nbLaunch" };
	/// <summary>
	/// Read as a purchase count by CheckAds: any value above 0 turns banners off.
	/// </summary>
	public PlayerPreference pref_inAppBuyed = new PlayerPreference { key = "pref_inAppBuyed" };
	/// <summary>
	/// Used by Get_MaxWeaponLevelEquiped as the index into each pref_config array.
	/// </summary>
	public PlayerPreference pref_currentConfig = new PlayerPreference { key = "pref_currentConfig" };
	public PlayerPreference pref_currentAvatar = new PlayerPreference { key = "pref_currentAvatar" };
	public PlayerPreference pref_lastWorld = new PlayerPreference { key = "pref_lastWorld" };
	public PlayerPreference pref_lastLevel = new PlayerPreference { key = "pref_lastLevel" };
	public PlayerPreference pref_lastStage = new PlayerPreference { key = "pref_lastStage" };
	public PlayerPreference pref_lastDifficulty = new PlayerPreference { key = "pref_lastDifficulty" };
	public PlayerPreference pref_lastCheckpointStage = new PlayerPreference { key = "pref_lastCheckpointStage" };
	public PlayerPreference pref_text_event_score_done = new PlayerPreference { key = "pref_text_event_score_done" };

	[Header("Levels")]
	public PlayerPreferenceArray3DBoolPackaged pref_missionsDone = new PlayerPreferenceArray3DBoolPackaged { key = "pref_missionsDone" };
	public PlayerPreferenceArray2DIntPackaged pref_bestScore = new PlayerPreferenceArray2DIntPackaged { key = "pref_bestScore" };

	[Header("Economy")]
	public PlayerPreferenceTransaction pref_coins = new PlayerPreferenceTransaction { key = "pref_coins" };
	public PlayerPreferenceTransaction pref_crystals = new PlayerPreferenceTransaction { key = "pref_crystals" };
	public PlayerPreference pref_playerExp = new PlayerPreference { key = "pref_playerExp" };
	public PlayerPreferenceFloat pref_reward_coins_multiplier = new PlayerPreferenceFloat { key = "pref_reward_coins_multiplier", defaultValue = 1f };
	//times each exclusive pack of the in-app shop was bought (what ExclusivePack.packBuyed points at)
	public PlayerPreference pref_pack1Buyed = new PlayerPreference { key = "pref_pack1Buyed" };
	public PlayerPreference pref_pack2Buyed = new PlayerPreference { key = "pref_pack2Buyed" };
	public PlayerPreference pref_pack3Buyed = new PlayerPreference { key = "pref_pack3Buyed" };

	[Header("Cards")]
	public PlayerPreferenceArrayInt pref_nbShip = new PlayerPreferenceArrayInt { key = "pref_nbShip" };
	/// <summary>
	/// Levels default to 1, the same value GetItemLevel returns for Left or a negative id.
	/// </summary>
	public PlayerPreferenceArrayInt pref_lvShip = new PlayerPreferenceArrayInt { key = "pref_lvShip", defaultValue = 1 };
	/// <summary>
	/// -1 marks a ship that is not owned; AddWeapon and GiveStarterItems lift it to 0 on first
	/// acquisition.
	/// </summary>
	public PlayerPreferenceArrayInt pref_tiersShip = new PlayerPreferenceArrayInt { key = "pref_tiersShip", defaultValue = -1 };
	public PlayerPreferenceArrayInt pref_nbActif = new PlayerPreferenceArrayInt { key = "pref_nbActif" };
	public PlayerPreferenceArrayInt pref_lvActif = new PlayerPreferenceArrayInt { key = "pref_lvActif", defaultValue = 1 };
	public PlayerPreferenceArrayInt pref_tiersActif = new PlayerPreferenceArrayInt { key = "pref_tiersActif", defaultValue = -1 };
	public PlayerPreferenceArrayInt pref_nbPassif = new PlayerPreferenceArrayInt { key = "pref_nbPassif" };
	public PlayerPreferenceArrayInt pref_lvPassif = new PlayerPreferenceArrayInt { key = "pref_lvPassif", defaultValue = 1 };
	public PlayerPreferenceArrayInt pref_tiersPassif = new PlayerPreferenceArrayInt { key = "pref_tiersPassif", defaultValue = -1 };
	/// <summary>
	/// An avatar is owned when its entry is above 0; AddAvatar and GiveStarterItems only ever set
	/// 1.
	/// </summary>
	public PlayerPreferenceArrayInt pref_avatars = new PlayerPreferenceArrayInt { key = "pref_avatars" };
	public PlayerPreferenceArrayInt pref_consommables = new PlayerPreferenceArrayInt { key = "pref_consommables" };

	[Header("Configs (index = pref_currentConfig)")]
	public PlayerPreferenceArrayInt pref_configMain1 = new PlayerPreferenceArrayInt { key = "pref_configMain1", defaultValue = 0 };
	public PlayerPreferenceArrayInt pref_configMain2 = new PlayerPreferenceArrayInt { key = "pref_configMain2", defaultValue = 1 };
	public PlayerPreferenceArrayInt pref_configMain3 = new PlayerPreferenceArrayInt { key = "pref_configMain3", defaultValue = 2 };
	public PlayerPreferenceArrayInt pref_configActif = new PlayerPreferenceArrayInt { key = "pref_configActif", defaultValue = 0 };
	/// <summary>
	/// A default of -1 means no passive: GetItemTiers returns -1 for a negative id, so
	/// Get_MaxWeaponLevelEquiped skips the slot.
	/// </summary>
	public PlayerPreferenceArrayInt pref_configPassif = new PlayerPreferenceArrayInt { key = "pref_configPassif", defaultValue = -1 };

	[Header("Shop")]
	public PlayerPreference pref_shopRandomSeed = new PlayerPreference { key = "pref_shopRandomSeed" };
	public PlayerPreferenceDateTime pref_lastShopReset = new PlayerPreferenceDateTime { key = "pref_lastShopReset", defaultValue = new SerDateTime() };
	public PlayerPreferenceBool pref_videoShopAvailable = new PlayerPreferenceBool { key = "pref_videoShopAvailable", defaultValue = true };
	public PlayerPreferenceDateTime pref_lastVideoUsed = new PlayerPreferenceDateTime { key = "pref_lastVideoUsed", defaultValue = new SerDateTime() };
	public PlayerPreference pref_nbFreeShop = new PlayerPreference { key = "pref_nbFreeShop" };

	[Header("Daily")]
	public PlayerPreferenceArrayBool pref_daily_enabled = new PlayerPreferenceArrayBool { key = "pref_daily_enabled" };
	public PlayerPreference pref_last_pick = new PlayerPreference { key = "pref_last_pick", defaultValue = -1 };
	public PlayerPreference pref_last_day = new PlayerPreference { key = "pref_last_day" };
	public PlayerPreferenceDateTime pref_daily_level_date = new PlayerPreferenceDateTime { key = "pref_daily_level_date", defaultValue = new SerDateTime() };
	public PlayerPreferenceArrayBool pref_daily_level_Done = new PlayerPreferenceArrayBool { key = "pref_daily_level_Done" };
	public PlayerPreferenceArrayInt pref_daily_level_selected = new PlayerPreferenceArrayInt { key = "pref_daily_level_selected" };

	[Header("SOS")]
	public PlayerPreferenceBool pref_sos_started = new PlayerPreferenceBool { key = "pref_sos_started" };
	public PlayerPreferenceDateTime pref_next_sos_available_date = new PlayerPreferenceDateTime { key = "pref_next_sos_available_date", defaultValue = new SerDateTime() };
	public PlayerPreference pref_sos_level = new PlayerPreference { key = "pref_sos_level" };
	public PlayerPreference pref_sos_planet = new PlayerPreference { key = "pref_sos_planet" };
	public PlayerPreference pref_sos_type = new PlayerPreference { key = "pref_sos_type" };
	public PlayerPreference pref_sos_difficulty_mode = new PlayerPreference { key = "pref_sos_difficulty_mode" };
	public PlayerPreference pref_sos_saved_astronauts = new PlayerPreference { key = "pref_sos_saved_astronauts" };
	public PlayerPreference pref_sos_total_achieved = new PlayerPreference { key = "pref_sos_total_achieved" };
	public PlayerPreference pref_sos_reward_coins = new PlayerPreference { key = "pref_sos_reward_coins" };
	public PlayerPreference pref_sos_reward_tokens = new PlayerPreference { key = "pref_sos_reward_tokens" };
	public PlayerPreference pref_sos_reward_avatar = new PlayerPreference { key = "pref_sos_reward_avatar", defaultValue = -1 };
	public PlayerPreference pref_sos_reward_bonus_count = new PlayerPreference { key = "pref_sos_reward_bonus_count" };
	public PlayerPreference pref_sos_reward_bonus_index = new PlayerPreference { key = "pref_sos_reward_bonus_index" };
	public PlayerPreference pref_sos_reward_card_count = new PlayerPreference { key = "pref_sos_reward_card_count" };
	public PlayerPreference pref_sos_reward_crystals = new PlayerPreference { key = "pref_sos_reward_crystals" };
	public PlayerPreferenceArrayInt pref_sos_reward_card_type = new PlayerPreferenceArrayInt { key = "pref_sos_reward_card_type" };
	public PlayerPreferenceArrayInt pref_sos_reward_card_index = new PlayerPreferenceArrayInt { key = "pref_sos_reward_card_index", defaultValue = -1 };

	[Header("Quests")]
	public PlayerPreferenceArrayIntPackaged pref_quests_rang = new PlayerPreferenceArrayIntPackaged { key = "pref_quests_rang" };
	public PlayerPreferenceArrayIntPackaged pref_quests_daily_picked = new PlayerPreferenceArrayIntPackaged { key = "pref_quests_daily_picked" };
	public PlayerPreferenceArrayIntPackaged pref_quests_daily_rang = new PlayerPreferenceArrayIntPackaged { key = "pref_quests_daily_rang" };
	public PlayerPreferenceArrayIntPackaged pref_quests_daily_max_rang = new PlayerPreferenceArrayIntPackaged { key = "pref_quests_daily_max_rang" };
	public PlayerPreferenceArrayIntPackaged pref_quests_daily_base_val = new PlayerPreferenceArrayIntPackaged { key = "pref_quests_daily_base_val" };
	public PlayerPreferenceDateTime pref_quests_daily_reset_date = new PlayerPreferenceDateTime { key = "pref_quests_daily_reset_date", defaultValue = new SerDateTime() };
	public PlayerPreference pref_quests_nodeath = new PlayerPreference { key = "pref_quests_nodeath" };
	public PlayerPreference pref_quests_death = new PlayerPreference { key = "pref_quests_death" };
	public PlayerPreference pref_quests_activeWeapons = new PlayerPreference { key = "pref_quests_activeWeapons" };
	public PlayerPreferenceArrayInt pref_quests_activeWeaponsKind = new PlayerPreferenceArrayInt { key = "pref_quests_activeWeaponsKind" };
	public PlayerPreferenceArrayInt pref_quests_activeWeaponsKind_forDaily = new PlayerPreferenceArrayInt { key = "pref_quests_activeWeaponsKind_forDaily" };
	public PlayerPreference pref_quests_total_level_done = new PlayerPreference { key = "pref_quests_total_level_done" };
	public PlayerPreferenceArrayInt pref_quests_level_done_by_difficulty = new PlayerPreferenceArrayInt { key = "pref_quests_level_done_by_difficulty" };
	public PlayerPreference pref_quests_count_powerup = new PlayerPreference { key = "pref_quests_count_powerup" };
	public PlayerPreference pref_quests_total_killed = new PlayerPreference { key = "pref_quests_total_killed" };
	public PlayerPreferenceArrayIntPackaged pref_quests_killed = new PlayerPreferenceArrayIntPackaged { key = "pref_quests_killed" };
	public PlayerPreferenceArrayIntPackaged pref_quests_deathByKind = new PlayerPreferenceArrayIntPackaged { key = "pref_quests_deathByKind" };
	public PlayerPreferenceArray2DIntPackaged pref_quests_ntimes_level_done_per_difficulty = new PlayerPreferenceArray2DIntPackaged { key = "pref_quests_ntimes_level_done_per_difficulty" };
	public PlayerPreferenceArray2DIntPackaged pref_quests_killed_by_difficulty = new PlayerPreferenceArray2DIntPackaged { key = "pref_quests_killed_by_difficulty" };
	public PlayerPreferenceArrayIntPackaged pref_quests_nodeath_by_level = new PlayerPreferenceArrayIntPackaged { key = "pref_quests_nodeath_by_level" };
	public PlayerPreferenceArray2DIntPackaged pref_quests_nodeath_by_levelDifficulty = new PlayerPreferenceArray2DIntPackaged { key = "pref_quests_nodeath_by_levelDifficulty" };
	public PlayerPreference pref_quests_count_daily_quests = new PlayerPreference { key = "pref_quests_count_daily_quests" };
	public PlayerPreference pref_quests_KillThemAll = new PlayerPreference { key = "pref_quests_KillThemAll" };
	public PlayerPreferenceArrayInt pref_quests_KillThemAll_by_Difficulty = new PlayerPreferenceArrayInt { key = "pref_quests_KillThemAll_by_Difficulty" };
	public PlayerPreferenceArray2DIntPackaged pref_quests_KillThemAll_by_levelDifficulty = new PlayerPreferenceArray2DIntPackaged { key = "pref_quests_KillThemAll_by_levelDifficulty" };
	public PlayerPreferenceArrayInt pref_quests_help_item = new PlayerPreferenceArrayInt { key = "pref_quests_help_item" };
	public PlayerPreference pref_quests_CountLevelUpCard = new PlayerPreference { key = "pref_quests_CountLevelUpCard" };
	public PlayerPreference pref_quests_CountResetShop = new PlayerPreference { key = "pref_quests_CountResetShop" };
	public PlayerPreference pref_quests_CountRouletteShop = new PlayerPreference { key = "pref_quests_CountRouletteShop" };
	public PlayerPreferenceArray2DIntPackaged pref_quests_activeWeaponsKindDifficulty_LevelEnded = new PlayerPreferenceArray2DIntPackaged { key = "pref_quests_activeWeaponsKindDifficulty_LevelEnded" };
	public PlayerPreferenceArray2DIntPackaged pref_quests_activeWeaponsKindDifficulty_LevelEndedOnce = new PlayerPreferenceArray2DIntPackaged { key = "pref_quests_activeWeaponsKindDifficulty_LevelEndedOnce" };
	public PlayerPreferenceArrayInt pref_quests_usedMainWeapons = new PlayerPreferenceArrayInt { key = "pref_quests_usedMainWeapons" };
	public PlayerPreferenceArray2DIntPackaged pref_quests_usedMainWeaponsPerDifficulty = new PlayerPreferenceArray2DIntPackaged { key = "pref_quests_usedMainWeaponsPerDifficulty" };
	public PlayerPreference pref_quests_CountMainWeaponPicked = new PlayerPreference { key = "pref_quests_CountMainWeaponPicked" };
	public PlayerPreference pref_quests_CountActifPicked = new PlayerPreference { key = "pref_quests_CountActifPicked" };
	public PlayerPreference pref_quests_CountPassifPicked = new PlayerPreference { key = "pref_quests_CountPassifPicked" };
	public PlayerPreference pref_quests_CountMainWeaponLevelUp = new PlayerPreference { key = "pref_quests_CountMainWeaponLevelUp" };
	public PlayerPreference pref_quests_CountActifLevelUp = new PlayerPreference { key = "pref_quests_CountActifLevelUp" };
	public PlayerPreference pref_quests_CountPassifLevelUp = new PlayerPreference { key = "pref_quests_CountPassifLevelUp" };
	public PlayerPreference pref_quests_CountMainWeaponUpgrade = new PlayerPreference { key = "pref_quests_CountMainWeaponUpgrade" };
	public PlayerPreference pref_quests_CountActifUpgrade = new PlayerPreference { key = "pref_quests_CountActifUpgrade" };
	public PlayerPreference pref_quests_CountPassifUpgrade = new PlayerPreference { key = "pref_quests_CountPassifUpgrade" };
	//index = rarity of the picked card
	public PlayerPreferenceArrayInt pref_quests_CountMainWeaponPickedByRarity = new PlayerPreferenceArrayInt { key = "pref_quests_CountMainWeaponPickedByRarity" };
	public PlayerPreferenceArrayInt pref_quests_CountActifPickedByRarity = new PlayerPreferenceArrayInt { key = "pref_quests_CountActifPickedByRarity" };
	public PlayerPreferenceArrayInt pref_quests_CountPassifPickedByRarity = new PlayerPreferenceArrayInt { key = "pref_quests_CountPassifPickedByRarity" };
	#endregion

	#region prefs per weapon type
	public IPlayerPreferenceArrayInt pref_nb(WeaponType type)
	{
		switch (type)
		{
			case WeaponType.Ship: return pref_nbShip;
			case WeaponType.Actif: return pref_nbActif;
			case WeaponType.Passif: return pref_nbPassif;
			default: return null;
		}
	}

	public IPlayerPreferenceArrayInt pref_tiers(WeaponType type)
	{
		switch (type)
		{
			case WeaponType.Ship: return pref_tiersShip;
			case WeaponType.Actif: return pref_tiersActif;
			case WeaponType.Passif: return pref_tiersPassif;
			default: return null;
		}
	}

	/// <summary>
	/// Private, unlike pref_nb and pref_tiers; outside code reads levels through GetItemLevel.
	/// </summary>
	IPlayerPreferenceArrayInt pref_lv(WeaponType type)
	{
		switch (type)
		{
			case WeaponType.Ship: return pref_lvShip;
			case WeaponType.Actif: return pref_lvActif;
			case WeaponType.Passif: return pref_lvPassif;
			default: return null;
		}
	}

	void GiveStarterItems()
	{
		// Only tiers still below 0 are raised, so an existing save keeps its tiers and a second
		// run changes nothing.
		foreach (int ship in starterShips)
		{
			if (pref_tiersShip[ship] < 0)
				pref_tiersShip[ship] = 0;
		}
		// Catches both a missing and a zero entry, so avatar 0 is owned once this has run.
		if (pref_avatars[0] <= 0)
			pref_avatars[0] = 1;
	}
	#endregion

	#region items
	//evolution of the item (-1 = not owned, 0..maxTransfoItem)
	public static int GetItemTiers(WeaponType type, int id)
	{
		var tiers = I.pref_tiers(type);
		// Left or a negative id reads as not owned.
		if (tiers == null || id < 0)
			return -1;
		return tiers[id];
	}

	public static int GetItemLevel(WeaponType type, int id)
	{
		var lv = I.pref_lv(type);
		// Left or a negative id reads as level 1.
		if (lv == null || id < 0)
			return 1;
		return lv[id];
	}

	public static int NbCardsRequired(WeaponType type, int id, int tier = -1)
	{
		// An unowned item (-1) counts as tier 0.
		if (tier < 0)
			tier = Mathf.Max(0, GetItemTiers(type, id));
		// Rarity is clamped to the table's rows and the tier to its last column. For example, a
		// rarity 1 ship needs 5 cards at tier 0 and 15 at tier 1 or above, a common ship needs 10
		// at tier 0, and a rarity of 5 uses the Legendary row.
		int[] required = cardsRequired[Mathf.Clamp(getRarity(type, id), 0, cardsRequired.Length - 1)];
		return required[Mathf.Min(tier, required.Length - 1)];
	}

	public static void AddWeapon(WeaponType type, int id, int amount = 1, int level = -1)
	{
		var tiers = I.pref_tiers(type);
		if (tiers == null || id < 0)
			return;

		// The tier is lifted from -1 to 0 first, so the weapon counts as owned before its cards
		// are added.
		if (tiers[id] < 0)
			tiers[id] = 0;
		I.pref_nb(type)[id] += amount;

		var lv = I.pref_lv(type);
		// The level only rises. The default of -1 never beats a stored level of 0 or more, so the
		// level stays as it is unless a higher one is passed.
		if (level > lv[id])
			lv[id] = level;

		// Unlike in NbCardsRequired, rarity is not clamped before it indexes the ByRarity
		// counters, so it must be within their range; Left bumps no counter.
		int rarity = getRarity(type, id);
		switch (type)
		{
			case WeaponType.Ship:
				I.pref_quests_CountMainWeaponPicked.val += amount;
				I.pref_quests_CountMainWeaponPickedByRarity[rarity] += amount;
				break;
			case WeaponType.Actif:
				I.pref_quests_CountActifPicked.val += amount;
				I.pref_quests_CountActifPickedByRarity[rarity] += amount;
				break;
			case WeaponType.Passif:
				I.pref_quests_CountPassifPicked.val += amount;
				I.pref_quests_CountPassifPickedByRarity[rarity] += amount;
				break;
		}
	}

	public static void AddAvatar(int id)
	{
		if (id < 0)
			return;
		// Ownership only: granting the same avatar again changes nothing.
		if (I.pref_avatars[id] <= 0)
			I.pref_avatars[id] = 1;
	}

	public static void AddConsommable(int id, int amount)
	{
		if (id < 0)
			return;
		I.pref_consommables[id] += amount;
	}
	#endregion

	#region rarity
	public static int GetShipRarity(int id)
	{
		var r = I.shipsRarity;
		// Ids outside shipsRarity fall back to 0.
		return r != null && id >= 0 && id < r.Length ? r[id] : 0;
	}

	public static int GetActifRarity(int id)
	{
		var l = I.Lib != null ? I.Lib.activWeapons : null;
		// A missing library, a null entry or an out-of-range id all give 0.
		return l != null && id >= 0 && id < l.Length && l[id] != null ? l[id].rarity : 0;
	}

	//passive weapons are base items: every one is common
	public static int GetPassifRarity(int id)
	{
		return 0;
	}

	public static int GetAvatarRarity(int id)
	{
		var l = I.Lib != null ? I.Lib.l_avatars : null;
		return l != null && id >= 0 && id < l.Length && l[id] != null ? l[id].rarity : 0;
	}

	public static int getRarity(WeaponType type, int id)
	{
		switch (type)
		{
			case WeaponType.Ship: return GetShipRarity(id);
			case WeaponType.Actif: return GetActifRarity(id);
			case WeaponType.Passif: return GetPassifRarity(id);
			// Left and any other type give 0.
			default: return 0;
		}
	}

	public static int getRarity(RouletteShop.ItemType type, int id, int amount)
	{
		switch (type)
		{
			case RouletteShop.ItemType.Ship: return GetShipRarity(id);
			case RouletteShop.ItemType.ActivWeapon: return GetActifRarity(id);
			case RouletteShop.ItemType.PassivWeapon: return GetPassifRarity(id);
			case RouletteShop.ItemType.Avatar: return GetAvatarRarity(id);
			case RouletteShop.ItemType.Coins:
				// With the thresholds above, 3999 coins are rarity 0, 4000 are 1, and 10000 or
				// more are 2.
				return amount >= minValue_LegendaryCoins ? 2 : amount >= minValue_EpicCoins ? 1 : 0;
			case RouletteShop.ItemType.Crystals:
				// Likewise, 3 crystals are rarity 0, 4 are 1, and 10 or more are 2.
				return amount >= minValue_LegendaryCrystals ? 2 : amount >= minValue_EpicCrystals ? 1 : 0;
			default: return 0;
		}
	}
	#endregion

	#region names
	public static string GetShipName(int id)
	{
		// Ship names come from GameLib's weapon list, not from Lib as active and passive names do.
		return GameLib.I.l_weapons[id].name;
	}

	public static string GetActifName(int id)
	{
		return I.Lib.activWeapons[id].name;
	}

	public static string GetCardName(WeaponType type, int id)
	{
		switch (type)
		{
			case WeaponType.Ship: return GetShipName(id);
			case WeaponType.Actif: return GetActifName(id);
			case WeaponType.Passif:
				Sprite s = I.Lib.GetPassif(id);
				// A passive with no sprite gets an empty name, as do Left and any other type.
				return s != null ? s.name : string.Empty;
			default: return string.Empty;
		}
	}
	#endregion

	#region player level
	public static int GetPlayerLevel(int xp)
	{
		// Negative xp counts as 0. With 1000 per level, 0 and 999 xp are level 1, and 2500 xp is
		// level 3.
		return 1 + Mathf.Max(0, xp) / XpPerPlayerLevel;
	}

	//xp gained inside the current player level
	public static int GetCurrentXp(int xp)
	{
		// For example, 2500 xp gives 500 within level 3.
		return Mathf.Max(0, xp) % XpPerPlayerLevel;
	}
	#endregion

	#region levels
	//global index of the last level the player can play: the first one, or the one after a level done (mission 0) in any difficulty
	public int ComputeLastLevelUnlocked()
	{
		// Scans from the top level down and returns the first level whose previous level has
		// mission 0 done in any difficulty. For example, if level 4 is done only in difficulty 2,
		// the result is 5. Level 0 is never tested, since nothing comes before it, and with
		// nothing done the result is 0.
		for (int level = nbLevels - 1; level > 0; level--)
		{
			for (int d = 0; d < nbDifficulties; d++)
			{
				if (pref_missionsDone[d, level - 1, 0])
					return level;
			}
		}
		return 0;
	}

	//highest level of the main weapons of the current config (and of its active/passive weapon if asked)
	public int Get_MaxWeaponLevelEquiped(bool withActif, bool withPassif)
	{
		int cfg = pref_currentConfig.val;
		int max = Mathf.Max(GetItemLevel(WeaponType.Ship, pref_configMain1[cfg]),
			Mathf.Max(GetItemLevel(WeaponType.Ship, pref_configMain2[cfg]), GetItemLevel(WeaponType.Ship, pref_configMain3[cfg])));
		// Main weapons count whether they are owned or not, but the active and passive slots count
		// only when their item is owned (tier 0 or above).
		if (withActif && GetItemTiers(WeaponType.Actif, pref_configActif[cfg]) >= 0)
			max = Mathf.Max(max, GetItemLevel(WeaponType.Actif, pref_configActif[cfg]));
		if (withPassif && GetItemTiers(WeaponType.Passif, pref_configPassif[cfg]) >= 0)
			max = Mathf.Max(max, GetItemLevel(WeaponType.Passif, pref_configPassif[cfg]));
		return max;
	}
	#endregion
}
