/*
 * Runs a daily gift board built from the GiftItem children of this object. A reset pass orders
 * them by sibling position, decides which ones are enabled, numbers the enabled ones and
 * initialises each. Claim state lives in Data preferences: last claimed day, last pick index and
 * per-slot enabled flags. Changes to the first two refresh the claim buttons. On enable and on
 * resuming from pause the reset runs at once, then is scheduled through PluginScript for just
 * after midnight and every 24 hours after.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DailyGifts : MonoBehaviour {

    public GameObject prefab_giftsItem;
	public int nbr_continuous = 9;
	public int nCols = 3;

	/// <summary>
	/// Rows for the grid, rounded up: 9 gifts over 3 columns gives 3, and 10 would give 4.
	/// </summary>
	public int nRows { get {return Mathf.CeilToInt((float)nbr_continuous/(float)nCols);} }

    public DateTime startDate = new DateTime(2018, 1, 1);

    private List<GiftItem> giftsList;

	private void sort(List<GiftItem> giftsList) {
		giftsList.Sort(delegate(GiftItem a, GiftItem b) {
				return a.transform.GetSiblingIndex() - b.transform.GetSiblingIndex();
		});
	}

	public int Today
	{
		get
		{
            // Whole days since startDate in local time, truncated.
            return (int)(DateTime.Now-startDate).TotalDays;
		}
	}
    public int Tomorrow
    {
        get
        {
            DateTime nextDate = DateTime.Today.AddDays(1);
            // Seconds until the next local midnight plus a 2 s margin, so the reset lands after
            // the day changes; at 23:00 this gives 3602.
            return (int)(nextDate - DateTime.Now).TotalSeconds + 2;
        }
    }

    public GameObject claimButton;
    public GameObject noClaimButton;

	public int period {get {return 60 *60* 24;}}

    PluginScript.Task task;
	/// <summary>
	/// A new cycle starts when a day was skipped (two or more days since the last claim) or when
	/// the last slot (nbr_continuous - 1) was claimed on an earlier day. For example, last claim on
	/// day 10 and today 12 resets.
	/// </summary>
	public bool have_to_reset { get { return Today - Data.I.pref_last_day.val >= 2 || (Data.I.pref_last_pick.val >= nbr_continuous - 1 && Today > Data.I.pref_last_day.val); } }

    void OnDisable()
    {
        if(Data.I)
        {
            Data.I.pref_last_pick.onchange -= fixClaim;
            Data.I.pref_last_day.onchange -= fixClaim;
        }
        if(task != null && PluginScript.Instance)
        {
           PluginScript.Instance.CancelInvoke(task);
       }
    }

    /// <summary>
    /// The argument is ignored; the buttons only reflect whether some gift is in the Current state.
    /// </summary>
    public void fixClaim(int i)
    {
        bool dataHavePick =  CurrentItem != null;
        claimButton.SetActive(dataHavePick);
        noClaimButton.SetActive(!dataHavePick);
    }

	void OnEnable()
    {
        Data.I.pref_last_pick.onchange += fixClaim;
        Data.I.pref_last_day.onchange += fixClaim;
        ResetReset();
    }
    void OnApplicationPause(bool pause)
    {
        if(!pause)
            ResetReset();
    }

    void ResetReset()
    {
		Reset();
        // Cancels the earlier schedule so resuming from pause does not stack repeating resets.
        if(task != null)
        {
            PluginScript.Instance.CancelInvoke(task);
        }
		int waitTime = Tomorrow;
		task = PluginScript.Instance.InvokeRepeating(Reset, waitTime, period);
    }

	void Reset() {
        // Includes inactive children; sorting by sibling index makes pref_indice follow scene
        // order, which the per-slot preferences depend on.
        giftsList = new List<GiftItem>(gameObject.GetComponentsInChildren<GiftItem>(true));
		sort(giftsList);
        for(int i = 0; i < giftsList.Count; ++i)
        {
            giftsList[i].pref_indice = i;
            giftsList[i].dg = this;
        }
		if(have_to_reset)
		{
            // Shuffling chooses which nbr_continuous gifts are enabled this cycle; needs at least
            // that many children.
            Utils.shuffle(giftsList);
            for(int i = 0; i < nbr_continuous; ++i)
            {
                GiftItem g = giftsList[i];
                bool type = true;
                Data.I.pref_daily_enabled[giftsList[i].pref_indice] = type;
                g.picked = type;
            }
            for(int i = nbr_continuous; i< giftsList.Count; ++i)
            {
                GiftItem g =  giftsList[i];
                bool  type = false;
                Data.I.pref_daily_enabled[giftsList[i].pref_indice] = type;
                g.picked = type;
            }
            sort(giftsList);
            // Yesterday as last day keeps have_to_reset false today while leaving today's pick
            // claimable; -1 means nothing claimed this cycle.
            Data.I.pref_last_day.val = Today-1;
            Data.I.pref_last_pick.val = -1;
		}
		else
		{
			for(int i = 0; i < giftsList.Count; ++i)
			{
				// Sorted position equals pref_indice after the renumbering above, so flags map
				// back to the same slots.
				giftsList[i].picked = Data.I.pref_daily_enabled[i];
			}
		}
        // pickIndice counts only enabled gifts, so claim numbers and analytics day labels skip
        // disabled slots.
        List<GiftItem> tmp = giftsList.FindAll(x => x.picked);
        for(int i = 0; i < tmp.Count; ++i)
        {
            tmp[i].pickIndice = i;
        }
		for(int i = 0; i < giftsList.Count; ++i)
		{
			giftsList[i].init();
		}

        fixClaim(0);
	}

    public GiftItem CurrentItem
    {
        get
        {
            // Null when no gift is Current; needs Reset to have built giftsList first.
            return  giftsList.Find(x => x.giftState == GiftItem.GiftType.Current);
        }
    }

    public void Click_ClaimGift()
    {
        GiftItem currentItem = CurrentItem;
        Debug.Log("currentItem = " + currentItem);
        if(currentItem == null) return;
        // These two values feed have_to_reset on later resets.
        Data.I.pref_last_day.val = Today;
        Data.I.pref_last_pick.val = currentItem.pickIndice;
        RouletteShop.ItemType g = currentItem.itemConfig.itemType;
        int itemID = currentItem.itemConfig.itemID;
        int amount = currentItem.itemConfig.itemAmount;
        MainMenu.I.giftsParam.DisplayAndGive(g,itemID,amount);
        // Label uses the 1-based pick padded to two digits, e.g. pickIndice 4 gives Day-05.
        PluginScript.Instance.track("DailyGift/Claim/Day-" + (currentItem.pickIndice+1).ToString("D2"));
    }

}
