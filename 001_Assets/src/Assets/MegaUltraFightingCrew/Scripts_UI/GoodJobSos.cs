/*
 * Drives the results screen after an SOS level. Init reads the score and rank thresholds, fills
 * the progress slider and score text, and picks the chest tier. It also hands a preview reward
 * list to the pack popup, then tracks the result and marks the game finished. When the chest's
 * opening animation ends, RewardChest calls EarnReward, which grants the rewards the preview
 * listed, using the _score stored by Init. ClickBack, ClickChest and ShowChest are UI entry
 * points, and Init must run before them so the chest tier and _score are set.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GoodJobSos : MonoBehaviour
{
	[Header("Recolor 1")]
	[SerializeField]
	private Color _useToRecolor1;

	[SerializeField]
	private Graphic[] _toRecolor1;

	[Header("Recolor 2")]
	[SerializeField]
	private Color _useToRecolor2;

	[SerializeField]
	private Graphic[] _toRecolor2;

	[Header("Linking")]
	[SerializeField]
	private Text _nodeText_A;

	[SerializeField]
	private Text _nodeText_B;

	[SerializeField]
	private Text _nodeText_C;

	[SerializeField]
	private FillSliderAnim _fillSliderAnim;

	[SerializeField]
	private Text _scoreText;

	[SerializeField]
	private RewardChest _chest;

	[SerializeField]
	private GameObject pan_chest;

	[SerializeField]
	private GameObject pan_finger;

	public GameObject pan_buttons;

	public PopupPackReward popup_packReward;

	private int _score;

	public void Init()
	{
		int num = GoodJobManager.instance.ComputeBaseCoins();
		int num2 = GoodJobManager.instance.ComputeBaseXp();
		SoundLibrary.instance.PlayGoodJobMusic();
		GoodJobReward.instance.SetVisible(num, num2, 0, 1f, 0.5f);
		_nodeText_A.text = SOSManager.RankA.ToString();
		_nodeText_B.text = SOSManager.RankB.ToString();
		_nodeText_C.text = SOSManager.RankC.ToString();
		_score = Score.I.sosScore;
		int sosMaxScore = Score.I.sosMaxScore;
		Data.I.pref_sos_total_achieved.val++;
		// The slider fill is (score - 5) / (max - 5); for example, a score of 10 out of 15 gives 5
		// / 10 = 0.5.
		float num3 = 5f;
		float num4 = (float)_score - num3;
		float num5 = (float)sosMaxScore - num3;
		float endValue = num4 / num5;
		_fillSliderAnim.Init(endValue);
		_scoreText.text = _score + "/" + sosMaxScore;
		SetChest(_score);
		Recolor();
		// The score is padded to two digits in the tracking string, so 7 rescues are sent as
		// "NbRescue-07".
		PluginScript.Instance.track("GoodJob/SOS/" + CommonAnalytics.GetLevelTrack(LevelSelector.LevelInfo) + "/NbRescue-" + _score.ToString("D2") + "/NbRetry-" + GameOverSos.nbRetrySOS);
		GoodJobManager.instance.GoToSpace();
		PlayerStats.FinishGame(goodJob: true);
	}

	public void Play_SFX_Pastille()
	{
		SoundEventManager.I.PlayLocked(SoundLibrary.instance.sosRescuePastilleOK);
	}

	/// <summary>
	/// Maps the score to a chest tier: below RankB gives 0, from RankB up to below RankA gives 1,
	/// and RankA or more gives 2. The same thresholds pick the reward card and the rarity color in
	/// the methods below.
	/// </summary>
	private void SetChest(int score)
	{
		if (score < SOSManager.RankB)
		{
			_chest.Init(0);
		}
		else if (score < SOSManager.RankA)
		{
			_chest.Init(1);
		}
		else
		{
			_chest.Init(2);
		}
		ConvertRewardsToItemConfig(score);
	}

	/// <summary>
	/// Builds the preview list only and grants nothing. Coins, avatar, tokens and consumables are
	/// listed whenever their stored values qualify, a weapon card is added from RankB up, and
	/// crystals from RankA up. equateRank follows the same 0/1/2 tiers to pick the popup's rarity
	/// color.
	/// </summary>
	private void ConvertRewardsToItemConfig(int score)
	{
		List<RouletteShop.ItemConfig> list = new List<RouletteShop.ItemConfig>();
		int equateRank = 0;
		if (Data.I.pref_sos_reward_coins.val > 0)
		{
			RouletteShop.ItemConfig itemConfig = new RouletteShop.ItemConfig();
			itemConfig.itemType = RouletteShop.ItemType.Coins;
			itemConfig.itemID = 0;
			itemConfig.itemAmount = Data.I.pref_sos_reward_coins.val;
			list.Add(itemConfig);
		}
		int val = Data.I.pref_sos_reward_avatar.val;
		// An avatar id of 0 counts as a reward, so only negative values mean no avatar.
		if (val >= 0)
		{
			RouletteShop.ItemConfig itemConfig2 = new RouletteShop.ItemConfig();
			itemConfig2.itemType = RouletteShop.ItemType.Avatar;
			itemConfig2.itemID = val;
			itemConfig2.itemAmount = 1;
			list.Add(itemConfig2);
		}
		int val2 = Data.I.pref_sos_reward_tokens.val;
		if (val2 > 0)
		{
			RouletteShop.ItemConfig itemConfig3 = new RouletteShop.ItemConfig();
			itemConfig3.itemType = RouletteShop.ItemType.Token;
			itemConfig3.itemID = 0;
			itemConfig3.itemAmount = val2;
			list.Add(itemConfig3);
		}
		int val3 = Data.I.pref_sos_reward_bonus_count.val;
		if (val3 > 0)
		{
			int val4 = Data.I.pref_sos_reward_bonus_index.val;
			RouletteShop.ItemConfig itemConfig4 = new RouletteShop.ItemConfig();
			itemConfig4.itemType = RouletteShop.ItemType.Consommable;
			itemConfig4.itemID = val4;
			itemConfig4.itemAmount = val3;
			list.Add(itemConfig4);
		}
		if (score >= SOSManager.RankB)
		{
			equateRank = 1;
			// The card tables are read at index 1 below RankA and at index 2 from RankA up; index
			// 0 is not read here.
			Data.WeaponType weaponType = (Data.WeaponType)Data.I.pref_sos_reward_card_type[(score < SOSManager.RankA) ? 1 : 2];
			int id = Data.I.pref_sos_reward_card_index[(score < SOSManager.RankA) ? 1 : 2];
			RouletteShop.ItemConfig itemConfig5 = new RouletteShop.ItemConfig();
			itemConfig5.itemType = RouletteShop.Convert(weaponType);
			itemConfig5.itemID = id;
			itemConfig5.itemAmount = 1;
			list.Add(itemConfig5);
		}
		if (score >= SOSManager.RankA)
		{
			equateRank = 2;
			RouletteShop.ItemConfig itemConfig6 = new RouletteShop.ItemConfig();
			itemConfig6.itemType = RouletteShop.ItemType.Crystals;
			itemConfig6.itemID = 0;
			itemConfig6.itemAmount = Data.I.pref_sos_reward_crystals.val;
			list.Add(itemConfig6);
		}
		Color rarityColor = SpritesLib.I.GetRarityColor(equateRank, SpritesLib.ColorFor.Card);
		popup_packReward.Init_PopupContent(list, rarityColor, null, null);
	}

	private void Recolor()
	{
		for (int i = 0; i < _toRecolor1.Length; i++)
		{
			_toRecolor1[i].color = _useToRecolor1;
		}
		for (int j = 0; j < _toRecolor2.Length; j++)
		{
			_toRecolor2[j].color = _useToRecolor2;
		}
	}

	public void EarnReward()
	{
		EarnReward(_score);
	}

	/// <summary>
	/// Grants what ConvertRewardsToItemConfig listed, keyed on the same score thresholds. Coins and
	/// crystals are handed to GoodJobReward.SetVisible rather than to Data: coins alone below
	/// RankA, and coins with crystals from RankA up.
	/// </summary>
	private void EarnReward(int score)
	{
		int val = Data.I.pref_sos_reward_avatar.val;
		if (val >= 0)
		{
			Data.AddAvatar(val);
		}
		int val2 = Data.I.pref_sos_reward_tokens.val;
		if (val2 > 0)
		{
			Data.I.pref_nbFreeShop.val += val2;
		}
		int val3 = Data.I.pref_sos_reward_bonus_count.val;
		if (val3 > 0)
		{
			int val4 = Data.I.pref_sos_reward_bonus_index.val;
			Data.AddConsommable(val4, val3);
		}
		if (score < SOSManager.RankB)
		{
			if (Data.I.pref_sos_reward_coins.val > 0)
			{
				GoodJobReward.instance.SetVisible(Data.I.pref_sos_reward_coins.val, 0, 0, 0f, 0.25f);
			}
			return;
		}
		Data.WeaponType fixedType = (Data.WeaponType)Data.I.pref_sos_reward_card_type[(score < SOSManager.RankA) ? 1 : 2];
		int fixedWeapon = Data.I.pref_sos_reward_card_index[(score < SOSManager.RankA) ? 1 : 2];
		Data.AddWeapon(fixedType, fixedWeapon);
		if (score < SOSManager.RankA)
		{
			if (Data.I.pref_sos_reward_coins.val > 0)
			{
				GoodJobReward.instance.SetVisible(Data.I.pref_sos_reward_coins.val, 0, 0, 0f, 0.25f);
			}
		}
		else if (Data.I.pref_sos_reward_coins.val > 0 || Data.I.pref_sos_reward_crystals.val > 0)
		{
			GoodJobReward.instance.SetVisible(Data.I.pref_sos_reward_coins.val, 0, Data.I.pref_sos_reward_crystals.val, 0f, 0.25f);
		}
	}

	/// <summary>
	/// Does nothing while the chest or menu is animating or while the chest panel is hidden.
	/// ClickChest hides the finger hint, so while the hint still shows, a back press opens the
	/// chest instead of leaving.
	/// </summary>
	public void ClickBack()
	{
		if (!_chest.InAnim() && !Menu.I.ui.inAnim && pan_chest.activeSelf)
		{
			if (pan_finger.activeSelf)
			{
				ClickChest();
			}
			else
			{
				Menu.I.ReturnToLevelSelector();
			}
		}
	}

	public void ClickChest()
	{
		_chest.StartAnimChest();
		pan_finger.SetActive(value: false);
	}

	public void ShowChest()
	{
		_chest.SetToMini();
		pan_chest.SetActive(value: true);
	}
}
