/*
 * Links store products to rewards. While the component is enabled, one closure per crystal and
 * pack product is subscribed to that product's onchange; the same instances are kept in arrays so
 * they can be removed later. Buy and restore calls record clickType, track the attempt and start
 * the store request; the onchange result grants crystals or pack contents, shows a popup or
 * message, tracks the outcome and resets clickType. Every entry point returns early on Amazon.
 * ref_packs[i] must match packs.exclusivesPacks[i].
 */
using System;
using UnityEngine;
using UnityEngine.UI;


public class InAppManager: MonoBehaviour
{
	/// <summary>
	/// Indexed like ref_crystals and passed as the third argument to DisplayAndGive.
	/// </summary>
	public static int[] crystalsAmount = new int[] { 200, 900, 2200 };
	[SerializeField] private  InAppRef[] ref_crystals;
	[SerializeField] private InAppRef[] ref_packs;
	public PopupReward giftsParam;
	public PopupPackReward packGiftsParam;
	public Packs packs;
	public HelpButton helpButton;

	public enum ClickType
	{
		None,
		BuyCrystals,
		BuyPack,
		RestorePurchase
	}
	/// <summary>
	/// Set by the last buy or restore call; it only tells a restore from a purchase, and every
	/// reward callback resets it to None.
	/// </summary>
	private ClickType clickType;

	/// <summary>
	/// Keeping the exact delegate instances lets -= remove them; a fresh lambda would not match.
	/// </summary>
	private Action<bool>[] _reward_Crystals;
	private Action<bool>[] _reward_Packs;

	private int nbPacksBuyed_before;
	private int nbPacksBuyed_after;

/// <summary>
/// Disable followed by destroy removes twice, which is harmless because removing an absent delegate
/// does nothing.
/// </summary>
void OnEnable()
	{
		AddOnChange();
	}

	void OnDisable()
	{
		RemoveOnChange();
	}

	void OnDestroy()
	{
		RemoveOnChange();
	}

	void AddOnChange()
	{
		if (AndroidPlugin.Core.IsAmazon()) return;

		_reward_Crystals = new Action<bool>[ref_crystals.Length];
		for (int i = 0; i < ref_crystals.Length; i++)
		{
			// Copies i so each closure captures its own index instead of the single loop variable.
			int _i = i;
			_reward_Crystals[i] = (bool b) => Reward_Crystals(b, _i);
			ref_crystals[i].prop.onchange += _reward_Crystals[i];
		}
		_reward_Packs = new Action<bool>[ref_packs.Length];
		for (int i = 0; i < ref_packs.Length; i++)
		{
			int _i = i;
			_reward_Packs[i] = (bool b) => Reward_Packs(b, _i);
			ref_packs[i].prop.onchange += _reward_Packs[i];
		}
		clickType = ClickType.None;
	}

	void RemoveOnChange()
	{
		if (AndroidPlugin.Core.IsAmazon()) return;

		// Skips unsubscribing when PluginScript.Instance is missing or destroyed.
		if (!PluginScript.Instance) return;

		for (int i = 0; i < ref_crystals.Length; i++)
		{
			ref_crystals[i].prop.onchange -= _reward_Crystals[i];
		}
		for (int i = 0; i < ref_packs.Length; i++)
		{
			ref_packs[i].prop.onchange -= _reward_Packs[i];
		}
	}

	public void BuyCrystals(int id)
	{
		if (AndroidPlugin.Core.IsAmazon()) return;

		var bla = ref_crystals[id].id;
		clickType = ClickType.BuyCrystals;
		string text = "Try buy " + bla;
		CommonAnalytics.TrackTryBuy(bla);
		ref_crystals[id].BuyFeature(text);
	}

	public void BuyPack(int id)
	{
		if (AndroidPlugin.Core.IsAmazon()) return;

		string bla = ref_packs[id].id;
		clickType = ClickType.BuyPack;
		string text = "Try buy " + bla;
		CommonAnalytics.TrackTryBuy(bla);
		// Counts paid and obtained packs before the purchase starts.
		CheckPackBuyed(true);
		ref_packs[id].BuyFeature(text);
	}

	void Reward_Crystals(bool bought, int id)
	{
		if (AndroidPlugin.Core.IsAmazon()) return;
		if (bought)
		{
			RouletteShop.ItemType type = RouletteShop.ItemType.Crystals;
			// For example, id 1 gives 900 crystals.
			int giftID = crystalsAmount[id];

			giftsParam.DisplayAndGive(type, id, giftID);

			CommonAnalytics.TrackBuyOk(ref_crystals[id].id);

			Data.I.pref_inAppBuyed.val++;
		}
		else
		{
			CommonAnalytics.TrackBuyFail(ref_crystals[id].id);
			helpButton.ClickHelp(TextManager.translate["res_inapp_failed"], null);
		}
		clickType = ClickType.None;
	}

	void Reward_Packs(bool bought, int id)
	{
		if (AndroidPlugin.Core.IsAmazon()) return;

		if (bought)
		{
			// A pack already counted as bought and already obtained only shows a message; the
			// counters below are still increased.
			if (packs.exclusivesPacks[id].packBuyed.f.val > 0 && packs.exclusivesPacks[id].PackAlreadyObtained())
			{
				helpButton.ClickHelp(TextManager.translate["res_noPurchaseToRestore"], null);
			}
			else
			{
				// Contents are granted only when the pack is not yet obtained.
				if (!packs.exclusivesPacks[id].PackAlreadyObtained())
				{
					for (int i = 0; i < packs.exclusivesPacks[id].all_lots.Length; i++)
					{
						switch (packs.exclusivesPacks[id].all_lots[i].itemType)
						{
							case RouletteShop.ItemType.Ship:
								Data.AddWeapon(Data.WeaponType.Ship, packs.exclusivesPacks[id].all_lots[i].itemID, 1, 5);
							break;
							case RouletteShop.ItemType.ActivWeapon:
								Data.AddWeapon(Data.WeaponType.Actif, packs.exclusivesPacks[id].all_lots[i].itemID, 1, 5);
							break;
							case RouletteShop.ItemType.PassivWeapon:
								Data.AddWeapon(Data.WeaponType.Passif, packs.exclusivesPacks[id].all_lots[i].itemID, 1, 5);
							break;
							case RouletteShop.ItemType.Avatar:
								Data.AddAvatar(packs.exclusivesPacks[id].all_lots[i].itemID);
							break;
						}
					}
				}
				// Finds the index in packs.packs that holds this exclusive pack; a match must
				// exist, since -1 makes packsMainColor throw.
				int mainColor = -1;
				for (int i = 0; i < packs.packs.Length; i++)
				{
					if (packs.packs[i].pack == packs.exclusivesPacks[id])
					{
						mainColor = i;
						break;
					}
				}
				// Shows the first five lots, so the pack needs at least five.
				packGiftsParam.Show_Popup(new ShopItem[] {
					packs.exclusivesPacks[id].all_lots[0].linkedItem,
					packs.exclusivesPacks[id].all_lots[1].linkedItem,
					packs.exclusivesPacks[id].all_lots[2].linkedItem,
					packs.exclusivesPacks[id].all_lots[3].linkedItem,
					packs.exclusivesPacks[id].all_lots[4].linkedItem

				}, packs.packsMainColor[mainColor],
						(packs.exclusivesPacks[id].img_title != null ? packs.exclusivesPacks[id].img_title.sprite : null),
						(packs.exclusivesPacks[id].txt_title != null ? packs.exclusivesPacks[id].txt_title.text : string.Empty),
						packs.exclusivesPacks[id].WeaponsLevel, packs.exclusivesPacks[id].WeaponsUpgrade);

				// Results from RestorePurchases arrive through this same callback; clickType
				// decides whether to show the restore message or track a purchase.
				if (clickType == ClickType.RestorePurchase)
				{
					PluginScript.Instance.track("InApp/PurchaseRestored/" + ref_packs[id].id);
					helpButton.ClickHelp(TextManager.translate["res_purchasesRestored"], null);
				}
				else
				{
					CommonAnalytics.TrackBuyOk(ref_packs[id].id);
				}
			}

			// Runs on every successful callback, including the already-obtained branch.
			Data.I.pref_inAppBuyed.val++;
			packs.exclusivesPacks[id].packBuyed.f.val++;
		}
		else
		{
			CommonAnalytics.TrackBuyFail(ref_packs[id].id);
			helpButton.ClickHelp(TextManager.translate["res_inapp_failed"], null);
		}
		clickType = ClickType.None;
	}

	/// <summary>
	/// Counts packs that are both paid and obtained into either the before or the after counter,
	/// resetting that counter first.
	/// </summary>
	private void CheckPackBuyed(bool before)
	{
		if (before)
			nbPacksBuyed_before = 0;
		else
			nbPacksBuyed_after = 0;
		for (int i = 0; i < ref_packs.Length; i++)
		{
			if (ref_packs[i].paid && packs.exclusivesPacks[i].PackAlreadyObtained())
			{
				if (before)
					nbPacksBuyed_before++;
				else
					nbPacksBuyed_after++;
			}
		}
	}

	public void RestorePurchases()
	{
		if (AndroidPlugin.Core.IsAmazon()) return;
		clickType = ClickType.RestorePurchase;
		CheckPackBuyed(true);
		PluginScript.Instance.track("InApp/RestorePurchases");
		PluginScript.Instance.restorePurchases();
	}
}
