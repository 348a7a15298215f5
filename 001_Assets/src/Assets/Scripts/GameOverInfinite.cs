/*
 * Collects what the player picks up during an infinite-mode run and shows it on the game over
 * screen. InitRewards records the starting stage and empties the list. Each AddItem gives the
 * pickup to the player's data at once and merges it into _items by type and id, summing amounts.
 * Display reads the last stage reached, rebuilds one reward row per entry and opens the panel,
 * while Hide closes it again.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameOverInfinite : MonoBehaviour
{
    [Header("In game")]
    public InGame_MessageNotif notifReward;

    [Header("Screen")]
    [SerializeField] private Pan _pan = null;
    [SerializeField] private Text _txt_stage = null;
    [SerializeField] private Text _txt_stagesCleared = null;
    [SerializeField] private Transform _rewardsContent = null;
    [SerializeField] private IM_RewardItem _prefab_rewardItem = null;
    [SerializeField] private float _rewardItemSize = 100;
    [SerializeField] private GameObject _noReward = null;
    [Tooltip("How many stock consumables a random one is drawn from.")]
    [SerializeField] private int _randomConsoCount = 3;

    private int _startStage;
    /// <summary>
    /// Holds one entry per type and id pair, with amounts summed across pickups.
    /// </summary>
    private List<RouletteShop.ItemConfig> _items = new List<RouletteShop.ItemConfig>();
    private List<IM_RewardItem> _rows = new List<IM_RewardItem>();

    public bool isOnScreen
    {
        get { return _pan != null && _pan.gameObject.activeInHierarchy; }
    }

    /// <summary>
    /// A run starts at stage (0-based): what it collects is counted from there.
    /// </summary>
    public void InitRewards(int stage)
    {
        _startStage = stage;
        Clear();
    }

    public void Clear()
    {
        _items.Clear();
    }

    /// <summary>
    /// A collectible picked up in game: it is given to the player at once, shown in the in-game notification and
    /// counted for the game over screen. A random consumable is drawn here.
    /// </summary>
    public void AddItem(RouletteShop.ItemType type, int qty, int id, int level)
    {
        // Zero or negative quantities are dropped entirely: nothing is given, counted or notified.
        if (qty <= 0)
            return;

        // The draw happens before Give, so the player receives the same consumable the list and
        // notification show.
        if (type == RouletteShop.ItemType.RandomConso)
        {
            type = RouletteShop.ItemType.Consommable;
            id = Random.Range(0, _randomConsoCount);
        }

        Give(type, qty, id, level);
        // Give has already used the real id; only afterwards are currencies set to id 0 so every
        // pickup lands in one row, e.g. coins of 10 and 25 give a single row of 35.
        if (type == RouletteShop.ItemType.Coins || type == RouletteShop.ItemType.Crystals || type == RouletteShop.ItemType.Token)
            id = 0;  // they come with no id: their icon is the first one

        RouletteShop.ItemConfig item = _items.Find(x => x.itemType == type && x.itemID == id);
        if (item == null)
        {
            item = new RouletteShop.ItemConfig();
            item.itemType = type;
            item.itemID = id;
            // The level comes from the first pickup of a type and id; later pickups with another
            // level only add to its amount.
            item.itemLevel = level;
            _items.Add(item);
        }
        item.itemAmount += qty;

        if (notifReward)
            notifReward.AddNotif(type, qty, id);
    }

    static void Give(RouletteShop.ItemType type, int qty, int id, int level)
    {
        // Types without a case here, such as Exp being absent from ItemName, still differ:
        // anything unlisted is not given but AddItem still counts and shows it.
        switch (type)
        {
            case RouletteShop.ItemType.Coins:
                Data.I.pref_coins.val += qty;
                break;
            case RouletteShop.ItemType.Crystals:
                Data.I.pref_crystals.val += qty;
                break;
            case RouletteShop.ItemType.Ship:
                Data.AddWeapon(Data.WeaponType.Ship, id, qty, level);
                break;
            case RouletteShop.ItemType.ActivWeapon:
                Data.AddWeapon(Data.WeaponType.Actif, id, qty, level);
                break;
            case RouletteShop.ItemType.PassivWeapon:
                Data.AddWeapon(Data.WeaponType.Passif, id, qty, level);
                break;
            case RouletteShop.ItemType.Token:
                Data.I.pref_nbFreeShop.val += qty;
                break;
            case RouletteShop.ItemType.Consommable:
                Data.AddConsommable(id, qty);
                break;
            case RouletteShop.ItemType.Exp:
                Data.I.pref_playerExp.val += qty;
                break;
            case RouletteShop.ItemType.Avatar:
                Data.AddAvatar(id);
                break;
        }
    }

    /// <summary>
    /// The game over screen of the infinite mode: the stage reached and what the run collected.
    /// </summary>
    public void Display()
    {
        // The stage is 0-based: with a start stage of 4 and a last stage of 9, the title shows 10
        // and stages cleared shows 5, clamped so it never goes below 0.
        int stage = Data.I.pref_lastStage.val;
        if (_txt_stage)
            _txt_stage.text = TextManager.translate["stage_title"].Replace("%1s", (stage + 1).ToString());
        if (_txt_stagesCleared)
            _txt_stagesCleared.text = Mathf.Max(0, stage - _startStage).ToString();

        // Rows from an earlier Display are destroyed first, so showing the screen twice does not
        // duplicate them.
        for (int i = 0; i < _rows.Count; i++)
        {
            if (_rows[i])
                Destroy(_rows[i].gameObject);
        }
        _rows.Clear();

        if (_prefab_rewardItem && _rewardsContent)
        {
            for (int i = 0; i < _items.Count; i++)
            {
                IM_RewardItem row = Instantiate(_prefab_rewardItem, _rewardsContent);
                // Each row is activated explicitly, so it shows even if the prefab is saved
                // inactive.
                row.gameObject.SetActive(true);
                row.UpdateState(_items[i], _rewardItemSize, ItemName(_items[i]));
                _rows.Add(row);
            }
        }
        if (_noReward)
            _noReward.SetActive(_items.Count == 0);

        if (_pan)
            _pan.gameObject.SetActive(true);
    }

    public void Hide()
    {
        if (_pan)
            _pan.gameObject.SetActive(false);
    }

    static string ItemName(RouletteShop.ItemConfig item)
    {
        // Exp, Avatar and any other unlisted type fall through to an empty name.
        switch (item.itemType)
        {
            case RouletteShop.ItemType.Ship:
                return Data.GetShipName(item.itemID);
            case RouletteShop.ItemType.ActivWeapon:
                return Data.GetActifName(item.itemID);
            case RouletteShop.ItemType.PassivWeapon:
                return Data.GetCardName(Data.WeaponType.Passif, item.itemID);
            case RouletteShop.ItemType.Coins:
                return TextManager.translate["res_coins"];
            case RouletteShop.ItemType.Crystals:
                return TextManager.translate["res_crystals"];
            case RouletteShop.ItemType.Token:
                return TextManager.translate["res_token"];
            case RouletteShop.ItemType.Consommable:
                // Consumable id 0 and 1 have their own names, and every other id is named as the
                // rotating shield.
                return item.itemID == 0 ? TextManager.translate["res_more_active"]
                    : item.itemID == 1 ? TextManager.translate["res_shield"]
                    : TextManager.translate["res_rotating_shield"];
        }
        return string.Empty;
    }
}
