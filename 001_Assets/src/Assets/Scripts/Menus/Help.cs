/*
 * Runs the in-game help-item panel, whose slots use indices 0 to 3: slot 0 is paid with free stock
 * or coins, and slots 1 to 3 with free stock or a rewarded video. Per-run usage counts live in
 * static fields and are capped by the max fields. UpdateStates redraws each slot's badge, counter,
 * price or free label, video icon and button state from those counts, Data.I's stock and coins,
 * and video readiness. The Add handlers spend stock, coins or a finished video, then AddItem bumps
 * the count, updates that slot and applies the effect. Reset clears the counts, and the
 * coin-change subscription refreshes slot 0.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public class HelpItems : MonoBehaviour
{
	public GameObject[] go_pastille;
	public Text[] txt_nbActivates;
	public Text[] txt_free;
	public GameObject[] go_video;
	public AdvancedButton[] advBtns;

	/// <summary>
	/// Indexed by how many actives were already bought, clamped to the last entry: 0 used costs
	/// 1000, 1 costs 3000, and 2 or more costs 6000.
	/// </summary>
	int[] activePrice = new int[] { 1000, 3000, 6000 };
	int maxActive = 3;
	int maxShield = 1;
	int maxProtectBall = 1;
	int maxDoubleRewards = 1;
	/// <summary>
	/// Static, so the counts are shared by every instance and survive the panel being disabled
	/// until Reset clears them.
	/// </summary>
	public static int nbActiveUsed = 0;
	public static int nbShieldUsed = 0;
	public static int nbProtectBallUsed = 0;
	public static int nbDoubleRewardsUsed = 0;

	public GameObject[] items;

	/// <summary>
	/// Also turns off double rewards and hides every non-null entry of items, undoing the effects
	/// AddItem turned on.
	/// </summary>
	public void Reset()
	{
		nbActiveUsed = 0;
		nbShieldUsed = 0;
		nbProtectBallUsed = 0;
		nbDoubleRewardsUsed = 0;

		GlobalWeapons.I.DoubleRewardsEnabled = false;

		for (int i = 0; i < items.Length; i++)
			if(items[i]!=null)
			items[i].SetActive(false);

	}

	// Automatically update UI if player earns crystals.
	private void OnEnable()
	{
		Data.I.pref_coins.onchange += UpdateFirstBtn;
	}

	private void OnDisable()
	{
		// Unity's bool conversion is false for a null or destroyed Data.I, so unsubscribing is
		// skipped when it is gone during teardown.
		if (Data.I)
		{
			Data.I.pref_coins.onchange -= UpdateFirstBtn;
		}
	}


	bool haveFreeConso(int id)
	{
		return Data.I.pref_consommables[id] > 0;
	}

	/// <summary>
	/// The unused int parameter lets this match the coin onchange handler; skip 0 makes
	/// UpdateStates refresh only slot 0, the only coin-priced slot.
	/// </summary>
	void UpdateFirstBtn(int value = 0)
	{
		UpdateStates(0);
	}

	/// <summary>
	/// skip is the last slot index to refresh, and -1 means up to Data.nbConso. The loop runs to
	/// nbConso minus one, or to nbConso in Infinite mode, which adds one slot.
	/// </summary>
	public void UpdateStates(int skip = -1)
	{
		if (skip == -1)
		{
			skip = Data.nbConso;
		}
		// Infinite mode shows the fourth button in place of the third; outside it the fourth slot
		// is beyond the loop bound and is not refreshed.
		bool isMode = Data.I.pref_lastMode.val == IngameMode.Infinite ? true : false;
		if (isMode)
		{
			advBtns[2].gameObject.SetActive(false);
			advBtns[3].gameObject.SetActive(true);
		}
		else
		{
			advBtns[2].gameObject.SetActive(true);
			advBtns[3].gameObject.SetActive(false);
		}

		int current = 0; int max = 0;
		for (int i = 0; i < Data.nbConso + (isMode ? 1 : 0); i++)
		{
			if (i > skip)
				break;

			// Maps a slot index to its counter and cap; any index from 3 up uses the
			// double-rewards pair.
			if (i == 0) { current = nbActiveUsed; max = maxActive; }
			else if (i == 1) { current = nbShieldUsed; max = maxShield; }
			else if (i == 2) { current = nbProtectBallUsed; max = maxProtectBall; }
			else { current = nbDoubleRewardsUsed; max = maxDoubleRewards; }

			go_pastille[i].SetActive(current > 0);

			advBtns[i].interactable = (current < max);

			txt_nbActivates[i].text = current.ToString();

			// Free stock takes priority: the label shows the remaining count in brackets and the
			// video icon is hidden.
			if (haveFreeConso(i))
			{
				txt_free[i].text = TextManager.translate["res_free2"] + " [" + Data.I.pref_consommables[i] + "]";
				txt_free[i].gameObject.SetActive(true);
				go_video[i].SetActive(false);
			}
			else
			{
				go_video[i].SetActive(true);
				if (i == 0)
				{
					txt_free[i].gameObject.SetActive(true);
					if (!haveFreeConso(i))
					{
						// The price label goes right-aligned in the left half of its parent.
						// Example: with current 1, the price is 3000, so a balance of 2500
						// disables the button even though the cap of 3 is not reached.
						txt_free[i].text = activePrice[current >= max ? max - 1 : current].ToString();
						txt_free[i].rectTransform.anchorMax = new Vector2(0.5f, 1);
						txt_free[i].alignment = TextAnchor.MiddleRight;
						txt_free[i].rectTransform.offsetMax = new Vector2(0, txt_free[i].rectTransform.offsetMax.y);
						advBtns[i].interactable = current < max && !(Data.I.pref_coins.val < activePrice[current >= max ? max - 1 : current]);
					}
					else
					{
						txt_free[i].rectTransform.anchorMax = new Vector2(0, 1);
						txt_free[i].alignment = TextAnchor.MiddleCenter;
						txt_free[i].rectTransform.offsetMax = new Vector2(0, txt_free[i].rectTransform.offsetMax.y);
					}
				}
				else
				{
					// Video slots hide the label and stay clickable only while a video is ready
					// and the slot's count is under its cap.
					txt_free[i].gameObject.SetActive(false);
					advBtns[i].interactable = VideoReward.Instance.IsReady() && (i == 1 ? (nbShieldUsed < maxShield) : (i == 2 ? nbProtectBallUsed < maxProtectBall : nbDoubleRewardsUsed < maxDoubleRewards));
				}

			}
		}
	}

	/// <summary>
	/// Only slot 0 checks its cap here; any other id, or slot 0 under its cap, shows the not-enough
	/// message with %1s replaced by the lowercased coins word.
	/// </summary>
	public void Click_NotEnoughCrystals(int id)
	{
		bool maxReach = false;
		switch (id)
		{
			case 0:
				if (nbActiveUsed >= maxActive)
				{
					maxReach = true;
				}
				break;
			case 1:
				break;
			case 2:
				break;
			case 3:
				break;
		}

		if (maxReach)
		{
			Menu.I.topUI.helpButton.ClickHelp(TextManager.translate["res_daily_aleradypicked"]);
		}
		else
		{
			Menu.I.topUI.helpButton.ClickHelp(TextManager.translate["res_not_enough"].Replace("%1s", TextManager.translate["res_coins"].ToLower()));
		}
	}

	/// <summary>
	/// Slots 1 to 3 report the cap when reached; otherwise, and always for id 0, the no-video
	/// message is shown.
	/// </summary>
	public void Click_NoVideo(int id)
	{
		bool maxReach = false;
		switch (id)
		{
			case 0:
				break;
			case 1:
				if (nbShieldUsed >= maxShield)
				{
					maxReach = true;
				}
				break;
			case 2:
				if (nbProtectBallUsed >= maxProtectBall)
				{
					maxReach = true;
				}
				break;
			case 3:
				if (nbDoubleRewardsUsed >= maxDoubleRewards)
				{
					maxReach = true;
				}
				break;
		}

		if (maxReach)
		{
			Menu.I.topUI.helpButton.ClickHelp(TextManager.translate["res_daily_aleradypicked"]);
		}
		else
		{
			Menu.I.topUI.helpButton.ClickHelp(TextManager.translate["res_UnityAds_novideoavaible"]);
		}
	}

	public void AddActiveWeapon()
	{
		// Free stock is consumed before coins; the stock is decremented before AddItem so its
		// label shows the remaining amount.
		if (haveFreeConso(0))
		{
			PluginScript.Instance.track("AddActiveWeapon/" + CommonAnalytics.GetLevelTrack(LevelSelector.LevelInfo) + "/Free");

			Data.I.pref_consommables[0]--;
			AddItem(0);
		}
		else
		{
			// Same clamped lookup as UpdateStates, so the charge matches the displayed price.
			int price = activePrice[nbActiveUsed >= maxActive ? maxActive - 1 : nbActiveUsed];

			if (Data.I.pref_coins.val >= price)
			{
				PluginScript.Instance.track("AddActiveWeapon/" + CommonAnalytics.GetLevelTrack(LevelSelector.LevelInfo) + "/Coins");

				Data.I.pref_coins.val -= price;
				AddItem(0);
			}
			else
			{
				Click_NotEnoughCrystals(0);
			}
		}

		// Runs on every path, including the not-enough branch, so the slot-0 display always
		// reflects the new balance and count.
		UpdateFirstBtn();
	}

	public void AddShield()
	{
		// Free stock first; otherwise a rewarded video is requested. The Video tracking event is
		// sent whether or not a video was ready.
		if (haveFreeConso(1))
		{
			PluginScript.Instance.track("AddShield/" + CommonAnalytics.GetLevelTrack(LevelSelector.LevelInfo) + "/Free");

			Data.I.pref_consommables[1]--;
			AddItem(1);
		}
		else
		{
			if (VideoReward.Instance.IsReady())
			{
				// The shield is granted only in the callback and only when the video reports
				// Finished.
				VideoReward.Instance.Show(CB_VideoAddShield);
			}
			else
			{
				Click_NoVideo(1);
			}
			PluginScript.Instance.track("AddShield/" + CommonAnalytics.GetLevelTrack(LevelSelector.LevelInfo) + "/Video");
		}
	}

	/// <summary>
	/// Skipped and Failed grant nothing and show the no-video message, which becomes the cap
	/// message if the shield count is at its max.
	/// </summary>
	public void CB_VideoAddShield(ShowResult result)
	{
		switch (result)
		{
			case ShowResult.Skipped:
				Click_NoVideo(1);
				CommonAnalytics.TrackUnityAdsSkipped("AddShield");
				break;
			case ShowResult.Failed:
				Click_NoVideo(1);
				CommonAnalytics.TrackUnityAdsFailed("AddShield");
				break;
			case ShowResult.Finished:
				CommonAnalytics.TrackUnityAdsReward("AddShield");
				AddItem(1);
				break;
		}
	}

	/// <summary>
	/// Same flow as AddShield for slot 2, with the RotatingShield tracking names.
	/// </summary>
	public void AddProtectBall()
	{
		if (haveFreeConso(2))
		{
			PluginScript.Instance.track("AddRotatingShield/" + CommonAnalytics.GetLevelTrack(LevelSelector.LevelInfo) + "/Free");

			Data.I.pref_consommables[2]--;
			AddItem(2);
		}
		else
		{
			if (VideoReward.Instance.IsReady())
			{
				VideoReward.Instance.Show(CB_VideoAddProtectBall);
			}
			else
			{
				Click_NoVideo(2);
			}
			PluginScript.Instance.track("AddRotatingShield/" + CommonAnalytics.GetLevelTrack(LevelSelector.LevelInfo) + "/Video");
		}
	}

	/// <summary>
	/// Grants slot 2 only on Finished; other results show the slot 2 message.
	/// </summary>
	public void CB_VideoAddProtectBall(ShowResult result)
	{
		switch (result)
		{
			case ShowResult.Skipped:
				Click_NoVideo(2);
				CommonAnalytics.TrackUnityAdsSkipped("AddRotatingShield");
				break;
			case ShowResult.Failed:
				Click_NoVideo(2);
				CommonAnalytics.TrackUnityAdsFailed("AddRotatingShield");
				break;
			case ShowResult.Finished:
				CommonAnalytics.TrackUnityAdsReward("AddRotatingShield");
				AddItem(2);
				break;
		}
	}

	/// <summary>
	/// Same flow as AddShield for slot 3.
	/// </summary>
	public void AddDoubleRewards()
	{
		if (haveFreeConso(3))
		{
			PluginScript.Instance.track("AddDoubleRewards/" + CommonAnalytics.GetLevelTrack(LevelSelector.LevelInfo) + "/Free");

			Data.I.pref_consommables[3]--;
			AddItem(3);
		}
		else
		{
			if (VideoReward.Instance.IsReady())
			{
				VideoReward.Instance.Show(CB_VideoAddDoubleRewards);
			}
			else
			{
				Click_NoVideo(3);
			}
			PluginScript.Instance.track("AddDoubleRewards/" + CommonAnalytics.GetLevelTrack(LevelSelector.LevelInfo) + "/Video");
		}
	}

	/// <summary>
	/// Grants double rewards only on Finished; other results show the slot 3 message.
	/// </summary>
	public void CB_VideoAddDoubleRewards(ShowResult result)
	{
		switch (result)
		{
			case ShowResult.Skipped:
				Click_NoVideo(3);
				CommonAnalytics.TrackUnityAdsSkipped("AddDoubleRewards");
				break;
			case ShowResult.Failed:
				Click_NoVideo(3);
				CommonAnalytics.TrackUnityAdsFailed("AddDoubleRewards");
				break;
			case ShowResult.Finished:
				CommonAnalytics.TrackUnityAdsReward("AddDoubleRewards");
				AddItem(3);
				break;
		}
	}

	/// <summary>
	/// Shared by every grant path after payment: it counts the use for quests, bumps the slot's
	/// counter, redraws that slot and applies the gameplay effect, then shows the badge.
	/// </summary>
	private void AddItem(int id)
	{
		Data.I.pref_quests_help_item[id]++;
		if (haveFreeConso(id))
		{
			txt_free[id].text = TextManager.translate["res_free2"] + " [" + Data.I.pref_consommables[id] + "]";
		}

		switch (id)
		{
			case 0:
				nbActiveUsed++;

				advBtns[id].interactable = nbActiveUsed < maxActive;
				txt_nbActivates[id].text = nbActiveUsed.ToString();
				if (!haveFreeConso(id))
				{
					// Shows the price of the next purchase. Example: after the first buy
					// nbActiveUsed is 1, so the label reads 3000; from 3 on it stays at 6000.
					txt_free[id].text = activePrice[nbActiveUsed >= maxActive ? maxActive - 1 : nbActiveUsed].ToString();
					txt_free[id].rectTransform.anchorMax = new Vector2(0.5f, 1);
					txt_free[id].alignment = TextAnchor.MiddleRight;
					txt_free[id].rectTransform.offsetMax = new Vector2(0, txt_free[id].rectTransform.offsetMax.y);
				}
				else
				{
					txt_free[id].rectTransform.anchorMax = new Vector2(1, 1);
					txt_free[id].alignment = TextAnchor.MiddleCenter;
					txt_free[id].rectTransform.offsetMax = new Vector2(0, txt_free[id].rectTransform.offsetMax.y);
				}
				// The active item adds one ammo to the current weapon rather than showing an entry
				// in items.
				GlobalWeapons.I.current.AddAmmo(1);
				break;

			case 1:
				nbShieldUsed++;

				advBtns[id].interactable = nbShieldUsed < maxShield;
				txt_nbActivates[id].text = nbShieldUsed.ToString();
				if (haveFreeConso(id))
				{
					txt_free[id].text = TextManager.translate["res_free2"] + " [" + Data.I.pref_consommables[id] + "]";
					txt_free[id].gameObject.SetActive(true);
					go_video[id].gameObject.SetActive(false);
				}
				else
				{
					go_video[id].gameObject.SetActive(true);
					txt_free[id].gameObject.SetActive(false);
				}

				// The shield is shown by activating items[1], which Reset hides again.
				items[id].SetActive(true);
				break;

			case 2:
				nbProtectBallUsed++;

				advBtns[id].interactable = nbProtectBallUsed < maxProtectBall;
				txt_nbActivates[id].text = nbProtectBallUsed.ToString();
				if (haveFreeConso(id))
				{
					txt_free[id].text = TextManager.translate["res_free2"] + " [" + Data.I.pref_consommables[id] + "]";
					txt_free[id].gameObject.SetActive(true);
					go_video[id].gameObject.SetActive(false);
				}
				else
				{
					go_video[id].gameObject.SetActive(true);
					txt_free[id].gameObject.SetActive(false);
				}
				// The rotating shield is started on the weapons object, not through items.
				GlobalWeapons.I.BallShield.StartShield();
				break;

			case 3:
				nbDoubleRewardsUsed++;

				advBtns[id].interactable = nbDoubleRewardsUsed < maxDoubleRewards;
				txt_nbActivates[id].text = nbDoubleRewardsUsed.ToString();
				if (haveFreeConso(id))
				{
					txt_free[id].text = TextManager.translate["res_free2"] + " [" + Data.I.pref_consommables[id] + "]";
					txt_free[id].gameObject.SetActive(true);
					go_video[id].gameObject.SetActive(false);
				}
				else
				{
					go_video[id].gameObject.SetActive(true);
					txt_free[id].gameObject.SetActive(false);
				}
				// Stays enabled until Reset turns it off.
				GlobalWeapons.I.DoubleRewardsEnabled = true;
				break;

			default:
				break;
		}

		if (!go_pastille[id].activeSelf)
		{
			go_pastille[id].SetActive(true);
		}
	}
}
