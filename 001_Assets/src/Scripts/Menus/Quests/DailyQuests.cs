/*
 * Draws a fresh set of daily quests at most every 12 hours. Awake and LateUpdate check the time
 * since lastReset and call Reset once it exceeds ResetMinPeriod; ForceReset does it on demand.
 * Reset fills available_quests with a weighted draw that never repeats a quest, sets the coin
 * reward multiplier from level progress, and raises HasBeenReset so views can rebuild. ItemAddon
 * supplies each quest's weight, eligibility and title text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[ExecuteInEditMode]
public class DailyQuests : QuestsEngine<DailyQuests.ItemAddon> {
    public event Action HasBeenReset = () => { };
    public int NumberAvailable = 5;

    public ScriptFieldPlayerPreferenceArrayInt available_quests;

    public ScriptFieldPlayerPreferenceDateTime lastReset;
    public const int ResetMinPeriod = 720;//in minutes: 12H

    public override void Awake()
    {
        // The awaked guard makes extra calls, such as the one from
        // DailyQuestsGraphicalSpawn.Start, return at once.
        if (awaked) return;

        base.Awake();
        CheckReset();
    }
    void CheckReset()
    {
        if ((DateTime.Now - lastReset.f.val).TotalMinutes > ResetMinPeriod)
        {
            Reset();
        }
    }
    public override void LateUpdate()
    {
        base.LateUpdate();
        CheckReset();
    }

    public void ForceReset()
    {
        PluginScript.Instance.track("DailyQuests/Reset");
        Reset();
    }
    void Reset()
    {
        for (int i = 0; i < Data.nbActifs; i++)
        {
            Data.I.pref_quests_activeWeaponsKind_forDaily[i] = 0;
        }
        Debug.Log("Reset Quests " + lastReset.f.val);
        // Stamped before drawing, so the next automatic reset is measured from now.
        lastReset.f.val = DateTime.Now;
        List<int> propa = new List<int>();
        // Weighted pool: each available quest index appears probabilité times, e.g. weights 10, 5
        // and 1 give 16 entries, so the first quest has a 10/16 chance to come first.
        for (int i = 0; i < items.Count; i++)
        {
            if (items[i].available)
            {
                for (int j = 0; j < items[i].probabilité; j++)
                {

                    propa.Add(i);
                }
            }
        }
        
        var lvl_unlocked = Data.I.ComputeLastLevelUnlocked();
        // Starts at 1 and rises by 0.5 for every levelsPerWorld levels unlocked.
        Data.I.pref_reward_coins_multiplier.val = 1f+ lvl_unlocked / Data.levelsPerWorld * 0.5f;

        propa.shuffle();
        // After the shuffle, propa[0] is the weighted pick. The loop stops once the pool is empty,
        // so fewer than NumberAvailable slots may be written.
        for (int i = 0; i < NumberAvailable && propa.Count > 0; i++)
        {
            

            
            int j = propa[0];
            available_quests.f[i] = j;
            var itm = items[j];
            
            // Integer Random.Range excludes the maximum, so rang is 0 to maxRange - 1 (0, 1 or 2
            // for the default 3).
            itm.rang = itm.OneShot ? 0 : UnityEngine.Random.Range(0, itm.maxRange);
            itm.ResetForDaily();
            // Removing every copy of the pick, plus any quest sharing its item and type, its
            // minLevel or its minDifficulty, keeps these distinct across the day's quests.
            propa.RemoveAll(x => x == j);

            if (itm.itemID != -1)
            {
                propa.RemoveAll(x => items[x].itemID == itm.itemID && items[x].ty == itm.ty);
            }
            if (itm.minLevel != -1)
            {
                propa.RemoveAll(x => items[x].minLevel == itm.minLevel);
            }
            if (itm.minDifficulty != -1)
            {
                propa.RemoveAll(x => items[x].minDifficulty == itm.minDifficulty);
            }
        }
        HasBeenReset();
    }
    [Serializable]
    new public class ItemAddon : Quests.ItemAddon
    {
        public Data.WeaponType ty;

        public bool forallLevel;
        public bool forallactive;
        public bool forallWeapons;
        public bool forall_setIndice1;

        public int minLevel = -1;
        public int minDifficulty = -1;

        public int maxRange = 3;

        public int itemID = -1;

        /// <summary>
        /// forallactive wins over forallLevel: weight 5, then 1, else 10.
        /// </summary>
        public int probabilité
        {
            get
            {
                return forallactive ? 5 : forallLevel ? 1 : 10;
            }
        }

        /// <summary>
        /// Returns null when the quest names no item; otherwise Actif maps to an active weapon,
        /// Passif to a passive one, and any other type to a ship.
        /// </summary>
        public override RouletteShop.ItemConfig itemConfig
        {
            get
            {
                if (itemID == -1)
                {
                    return null;
                }
                return new RouletteShop.ItemConfig()
                {
                    itemID = itemID,
                    itemType = ty == Data.WeaponType.Actif ? RouletteShop.ItemType.ActivWeapon : ty == Data.WeaponType.Passif ? RouletteShop.ItemType.PassivWeapon : RouletteShop.ItemType.Ship,
                    itemRarity = Data.getRarity(ty, itemID)
                };
            }
        }

        public override string title(int expected)
        {
            string complement = this.complement;
            // When "%2$d" is present and complement is an integer, it is read as a one-based index
            // over all levels and shown as planet name plus level within that world; with
            // levelsPerWorld = 10, "23" becomes world 2, level 3.
            if (descr.str.Contains("%2$d"))
            {
                Debug.Log("levelName = " + complement);
                int temp = -1;
                if (Int32.TryParse(this.complement, out temp))
                {
                    temp--; //attention ce n'est pas le même index sur les niveaux
                    int world = temp / Data.levelsPerWorld;
                    int level = temp % Data.levelsPerWorld;

                    complement = $"{Data.I.Lib.GetPlanetName(world)} {level + 1}";
                }

            }
            var s = descr.str.Replace("%1$d", expected.ToString()).Replace("%2$d", complement);

            string weaponstr = "{Weapon}";

            if (s.Contains(weaponstr))
            {
                // Any type other than Actif takes the ship name for pref.indice1.
                string name= ty == Data.WeaponType.Actif ? Data.GetActifName(pref.indice1) : Data.GetShipName(pref.indice1);
                s = s.Replace(weaponstr, name);
            }
            return s;
        }
        public bool available {
            get {
                // Holds when either minDifficulty or minLevel is -1; mission completion is looked
                // up only when both are set.
                bool lvlunlocked = minDifficulty == -1 || minLevel == -1 || Data.I.pref_missionsDone[minDifficulty, minLevel, 0];

                bool weaponactive = itemID == -1 || Data.GetItemTiers(ty, itemID) >= 0;
                return lvlunlocked && weaponactive;
            }
        }
    }
}
