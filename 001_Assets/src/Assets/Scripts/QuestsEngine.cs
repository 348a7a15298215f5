/*
 * Quest engine: each item tracks a progress source against increasing thresholds, with its rank,
 * daily base and daily cap stored in the engine's preference arrays at the item's index. Awake
 * links items to the engine and subscribes them once; value or rank changes only mark items dirty
 * and pending, and LateUpdate then raises OnChanged with the number of claimable levels.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public abstract class QuestsEngineBase : MonoBehaviour 
{
    public bool daily;
    public ScriptFieldPlayerPreferenceArrayInt achievment_Rang;
    public ScriptFieldPlayerPreferenceArrayInt base_value;
    public ScriptFieldPlayerPreferenceArrayInt maxrang;
}
[Serializable] 
public class QuestsEngineItem
{
    public string name = "debug_name";
    public InfiniteList values;
    public InfiniteList recompenses;
    public SelectIntObservable recompense_target;
    public SelectIntObservable pref;
    [NonSerialized]
    public int indice;
    [NonSerialized]
    public QuestsEngineBase quests;

    /// <summary>
    /// countPastille is recomputed only while this is set.
    /// </summary>
    private bool dirty = true;
    private int countPastille_;
    [NonSerialized]
    public bool toRefresh;

    public event Action<int> OnChanged = delegate { };

    public int GetReward()
    {
        // A done item reports the reward of its last claimed level.
        var ret = done ? recompenses[rang - 1] : recompenses[rang];
        var recomp = (QuestsRecompenses.Recompense)recompense_target.pp_arrayInt.f;
        // Only coin rewards get the multiplier, e.g. 100 coins at multiplier 2 give 200.
        var mul = recomp._ty == RouletteShop.ItemType.Coins ? Data.I.pref_reward_coins_multiplier.val : 1;
        return (int)(ret * mul);
    }
    public bool OneShot { get { return values.incr == 0; } }
    public void CheatCode()
    {
    }
    public bool done
    {
        get { return rang >= maxrang; }
    }
    public int maxrang {
        get {return OneShot ? 1 : (quests.daily ? quests.maxrang.f[indice] : 1000000); }
    }

    public void ResetForDaily()
    {
        var rang = this.rang;
        // The daily cap becomes the current rank plus one, allowing one more level, and the base
        // snapshot makes daily progress count from zero.
        quests.maxrang.f[indice] = rang + 1;
        var old = rang == 0 ? 0 : values[rang - 1];
        dirty = true;
        quests.base_value.f[indice] = pref.value;
        dirty = true;
        ExCountPastille = countPastille;
    }

    public int prefvalue
    {
        get {
            // Daily items count progress since the last reset, e.g. pref 120 with base 100 gives
            // 20.
            return quests.daily ? pref.value - quests.base_value.f[indice] : pref.value;
        }
    }
    public int rang
    {
        get
        {
            return quests.achievment_Rang.f[indice];
        }
        set
        {
            quests.achievment_Rang.f[indice] = value;
            dirty = true;
            NewVal(0);
            toRefresh = true;
            dirty = true;
        }
    }
    public int countPastille
    {
        get
        {
            if (dirty)
            {
                int maxRang = maxrang;
                // Counts thresholds passed from the current rank up to the cap: values [10,25,50],
                // rank 0, progress 30 gives 2.
                int nbMonte = 0;
                // attention quad au passage au maxlevel
                for (int lprefvalue = prefvalue, lsrang = rang; lprefvalue>=values[lsrang+nbMonte] && lsrang+nbMonte<maxRang; ++nbMonte)
                {
                }
                countPastille_ = nbMonte;
                dirty = false;
            }
            return countPastille_;
        }
    }
    private int ExCountPastille;
    public bool pastille
    {
        get { return prefvalue >= values[rang] && rang < maxrang; }
    }
    public void Register()
    {
        // Needs quests and indice set first, as Awake does.
        ExCountPastille=countPastille;
        pref.AddOnChange(NewVal);
        quests.achievment_Rang.f.addOnChange(() => dirty = true);
    }

    private void NewVal(int v)
    {
        dirty = true;
        // Recomputes now, but the notification waits for LateUpdate through toRefresh.
        var count = countPastille;
        ExCountPastille = count;
        toRefresh = true;
    }
    // maj countPastille mis a jour maisdoit etre appelé après OnChange si update
    public void CallOnChanged()
    {
        toRefresh = false;
        OnChanged(ExCountPastille);
    }
}

public class QuestsEngine<T> : QuestsEngineBase where T : QuestsEngineItem
{
    public List<T> items;
    protected bool awaked = false;
    public virtual void Awake()
    {
        // The guard lets the spawner call Awake early without registering twice when Unity calls
        // it too.
        if (awaked) return;
        awaked = true;
        for (int i = 0; i < items.Count; i++)
        {
            items[i].indice = i;
            items[i].quests = this;
            items[i].Register();
        }
    }
    public virtual void LateUpdate()
    {
        var nbRefreshed = 0;
        // At most one OnChanged per item per frame, however many changes came in.
        for (int i = 0; i < items.Count; i++ ) if (items[i].toRefresh) { items[i].CallOnChanged(); nbRefreshed++; }
        
    }
    public bool pastille
    {
        get
        {
            return items == null ? false : items.Exists(i => i.pastille);
        }
    }

}
