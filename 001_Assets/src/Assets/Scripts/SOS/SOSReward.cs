/*
 * Rolls a random set of SOS rewards and writes them to saved preferences. Init must run first: it
 * builds the avatar pool from the shop avatar list plus extra serialized indices. SaveReward then
 * fills the rank C values (coins, tokens, bonus, avatar), a rank B weapon card with a card count,
 * and a rank A weapon card with crystals. Amounts are scaled by level and difficulty through
 * SOSRewardFieldRange. Weapon cards are picked by type and rarity among weapons whose tier is not
 * negative.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class SOSReward {
	[SerializeField]
	[Header("For Rank C")]
	private SOSRewardFieldRange _coinsRange;
	[SerializeField]
	private SOSRewardFieldRange _tokensRange;
	[SerializeField]
	private SOSRewardFieldRange _bonusRange;
	[SerializeField]
	private int[] _specificAvatarIndices;

	private List<int> _allAvatars;
	private List<int> _availableAvatars;

	[SerializeField]
	[Header("For Rank B")]
	private SOSRewardFieldRange _cardCount;

	[SerializeField]
	[Header("For Rank A")]
	private SOSRewardFieldRange _crystalsRange;

	[Range(0f, 1f)]
	[SerializeField]
	private float _mainWeaponRate = 0.75f;
	[Range(0f, 1f)]
	[SerializeField]
	private float _epicMainRateB = 0.75f;
	[SerializeField]
	[Range(0f, 1f)]
	private float _legendaryMainRateB = 0.75f;
	[SerializeField]
	[Range(0f, 1f)]
	private float _epicActiveRateB = 0.75f;
	[Range(0f, 1f)]
	[SerializeField]
	private float _legendaryActiveRateB = 0.75f;
	[Range(0f, 1f)]
	[SerializeField]
	private float _epicMainRateA = 0.75f;
	[Range(0f, 1f)]
	[SerializeField]
	private float _legendaryMainRateA = 0.75f;
	[SerializeField]
	[Range(0f, 1f)]
	private float _epicActiveRateA = 0.75f;
	[Range(0f, 1f)]
	[SerializeField]
	private float _legendaryActiveRateA = 0.75f;

	public void Init() {
		_allAvatars = GameLib.I.GetAvatarOnShopListCopy();
		for (int i = 0; i < _specificAvatarIndices.Length; i++) {
			_allAvatars.Add(_specificAvatarIndices[i]);
		}
		_availableAvatars = new List<int>(_allAvatars.Count);
	}

	public void SaveReward(int levelId, int difficulty) {
		int avatar = GetRandomAvatar();
		int coins = _coinsRange.GetRandomValue(levelId, difficulty);
		// Integer division rounds down to a multiple of 100, e.g. 1234 becomes 1200 and 99 becomes
		// 0.
		coins = coins / 100 * 100;
		Data.I.pref_sos_reward_coins.val = coins;

		// One of the three rank C extras is dropped: 0 drops tokens, 1 the bonus, 2 the avatar
		// (the int overload of Random.Range excludes 3). With no unowned avatar left, the avatar
		// is the one dropped, so tokens and bonus are both kept.
		int excluded = avatar < 0 ? 2 : Random.Range(0, 3);
		if (excluded != 0) {
			Data.I.pref_sos_reward_tokens.val = _tokensRange.GetRandomValue(levelId, difficulty);
		} else {
			Data.I.pref_sos_reward_tokens.val = 0;
		}
		if (excluded != 1) {
			Data.I.pref_sos_reward_bonus_index.val = Random.Range(0, 3);
			Data.I.pref_sos_reward_bonus_count.val = _bonusRange.GetRandomValue(levelId, difficulty);
		} else {
			Data.I.pref_sos_reward_bonus_count.val = 0;
		}
		if (excluded != 2) {
			Data.I.pref_sos_reward_avatar.val = avatar;
		} else {
			Data.I.pref_sos_reward_avatar.val = -1;
		}

		// Rank 1 uses the B rates and rank 2 the A rates; each writes its own slot of the card
		// type and index arrays.
		SetWeaponPref(1);
		Data.I.pref_sos_reward_card_count.val = _cardCount.GetRandomValue(levelId, difficulty);

		SetWeaponPref(2);
		Data.I.pref_sos_reward_crystals.val = _crystalsRange.GetRandomValue(levelId, difficulty);
	}

	private void SetWeaponPref(int rank) {
		Data.WeaponType type = Random.value < _mainWeaponRate ? Data.WeaponType.Ship : Data.WeaponType.Actif;
		bool isMain = type == Data.WeaponType.Ship;
		// Legendary is rolled first and epic only when legendary fails, so with both rates at 0.75
		// epic ends up with a 0.25 * 0.75 = 0.1875 chance.
		bool legendary = Random.value < (isMain
			? (rank == 2 ? _legendaryMainRateA : _legendaryMainRateB)
			: (rank == 2 ? _legendaryActiveRateA : _legendaryActiveRateB));
		bool epic = !legendary && Random.value < (isMain
			? (rank == 2 ? _epicMainRateA : _epicMainRateB)
			: (rank == 2 ? _epicActiveRateA : _epicActiveRateB));

		Data.I.pref_sos_reward_card_type[rank] = (int) type;

		int weapon = -1;
		// Falls back to lower rarities when no eligible weapon exists at the rolled one; if none
		// exists at all, -1 is stored.
		if (legendary) {
			weapon = GetRandomWeapon(type, 2);
			if (weapon < 0) {
				weapon = GetRandomWeapon(type, 1);
			}
			if (weapon < 0) {
				weapon = GetRandomWeapon(type, 0);
			}
		} else if (epic) {
			weapon = GetRandomWeapon(type, 1);
			if (weapon < 0) {
				weapon = GetRandomWeapon(type, 0);
			}
		} else {
			weapon = GetRandomWeapon(type, 0);
		}
		Data.I.pref_sos_reward_card_index[rank] = weapon;
	}

	private int GetRandomWeapon(Data.WeaponType type, int rarity) {
		List<int> candidates = new List<int>();
		IPlayerPreferenceArrayInt tiers = Data.I.pref_tiers(type);
		int count = type == Data.WeaponType.Ship ? Data.nbShips : Data.nbActifs;
		switch (type) {
			case Data.WeaponType.Ship:
			case Data.WeaponType.Actif:
				for (int i = 0; i < count; i++) {
					// A negative tier entry keeps the weapon out of the pool.
					if (Data.getRarity(type, i) == rarity && tiers[i] >= 0) {
						candidates.Add(i);
					}
				}
				break;
			case Data.WeaponType.Passif:
				return -1;
		}
		if (candidates.Count > 0) {
			return candidates[Random.Range(0, candidates.Count)];
		}
		return -1;
	}

	private int GetRandomAvatar() {
		_availableAvatars.Clear();
		for (int i = 0; i < _allAvatars.Count; i++) {
			int avatarId = _allAvatars[i];
			// Avatars whose pref value is 0 count as not owned yet and stay in the pool.
			if (Data.I.pref_avatars[avatarId] == 0) {
				_availableAvatars.Add(avatarId);
			}
		}
		if (_availableAvatars.Count == 0) {
			return -1;
		}
		int index = Random.Range(0, _availableAvatars.Count);
		return _availableAvatars[index];
	}
}
