using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// An in-app pack of the shop: its lots (weapons, avatars) shown by their cards, its title, and how many times it was bought.
/// </summary>
public class ExclusivePack : MonoBehaviour
{
    [Serializable]
    public class Lot
    {
        public RouletteShop.ItemType itemType;
        public int itemID;
        public ShopItem linkedItem;
    }

    public ScriptFieldPlayerPreference packBuyed;
    public Lot[] all_lots = new Lot[0];
    public Image img_title;
    public Text txt_title;
    [Tooltip("Level and tier the weapons of the pack are shown with.")]
    public int WeaponsLevel = 5;
    public int WeaponsUpgrade = -1;
    public GameObject go_obtained;

    void OnEnable()
    {
        UpdateState();
    }

    /// <summary>Shows the lots on their cards, and whether the pack is already obtained.</summary>
    public void UpdateState()
    {
        for (int i = 0; i < all_lots.Length; i++)
        {
            var lot = all_lots[i];
            if (lot.linkedItem == null)
                continue;
            var config = new RouletteShop.ItemConfig { itemType = lot.itemType, itemID = lot.itemID, itemAmount = 1 };
            lot.linkedItem.UpdateState(config, false, WeaponsLevel, WeaponsUpgrade);
        }
        if (go_obtained != null)
            go_obtained.SetActive(PackAlreadyObtained());
    }

    /// <summary>True when the player owns every weapon and avatar of the pack.</summary>
    public bool PackAlreadyObtained()
    {
        for (int i = 0; i < all_lots.Length; i++)
        {
            var lot = all_lots[i];
            switch (lot.itemType)
            {
                case RouletteShop.ItemType.Ship:
                    if (Data.GetItemTiers(Data.WeaponType.Ship, lot.itemID) < 0)
                        return false;
                    break;
                case RouletteShop.ItemType.ActivWeapon:
                    if (Data.GetItemTiers(Data.WeaponType.Actif, lot.itemID) < 0)
                        return false;
                    break;
                case RouletteShop.ItemType.PassivWeapon:
                    if (Data.GetItemTiers(Data.WeaponType.Passif, lot.itemID) < 0)
                        return false;
                    break;
                case RouletteShop.ItemType.Avatar:
                    if (Data.I.pref_avatars[lot.itemID] < 1)
                        return false;
                    break;
            }
        }
        return true;
    }
}
