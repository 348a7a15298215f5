/*
 * Fills and shows a pack reward popup that has a fixed set of ShopItem slots. Show_Popup starts
 * from ShopItems, and the public Init_PopupContent starts from raw configs and recomputes their
 * rarity. Each one sorts its configs and passes them to the private Init_PopupContent. That method
 * fills slots in sorted order and hides any slots left over. The arrays items, disableParent,
 * parents and linkedObject are matched by slot index. ReUpdateItems later refreshes the slots that
 * are visible.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class PopupPackReward : MonoBehaviour {
    [Header("Popup Param")]
    public GameObject pan_PackGift;
    public ShopItem[] items;
    /// <summary>
    /// When disableParent[i] is set and parents[i] exists, slot i is shown or hidden through that
    /// parent instead of its own object. The length checks below let these arrays be shorter than
    /// items.
    /// </summary>
    public bool[] disableParent = new bool[6];
    public GameObject[] parents = new GameObject[6];

    public GameObject[] linkedObject = new GameObject[6];
    public Animations anims;
    public int doorID;
    public UnityEngine.UI.RawImage backgroundPack;
    public UnityEngine.UI.Image img_packName;
    public UnityEngine.UI.Text txt_packName;
    public RefAudioClip sfx_paf;
    public RefAudioClip sfx_openDoors;
    public RectTransform halo;
    [SerializeField]
    private string path_bg;
    void Awake() {
        backgroundPack.texture = ResLoader.I.Get<Texture>(path_bg);
    }

    public void Show_Popup(ShopItem[] shopItems, Color bgColor, Sprite spr_name, string str_name, int baseLevel, int baseUpgrade) {
        List<RouletteShop.ItemConfig> configs = new List<RouletteShop.ItemConfig>();

        backgroundPack.color = bgColor;
        if (spr_name != null) {
            img_packName.sprite = spr_name;
        }
        img_packName.enabled = spr_name != null;
        if (!string.IsNullOrEmpty(str_name)) {
            txt_packName.text = str_name;
        }
        txt_packName.enabled = !string.IsNullOrEmpty(str_name);
        for (int i = 0; i < shopItems.Length; i++) {
            configs.Add(shopItems[i].itemConfig);
        }
        // Bool keys sort false before true, so avatars go last. The others follow by descending
        // rarity. Among equal rarity, ships come first, then active weapons, then passive weapons.
        configs = configs.OrderBy(p => p.itemType == RouletteShop.ItemType.Avatar)
          .ThenByDescending(p=>p.itemRarity)
          .ThenByDescending(p => p.itemType == RouletteShop.ItemType.Ship)
          .ThenByDescending(p => p.itemType == RouletteShop.ItemType.ActivWeapon)
                .ThenByDescending(p => p.itemType == RouletteShop.ItemType.PassivWeapon)
          .ToList();
        Init_PopupContent(configs, baseLevel, baseUpgrade);
        pan_PackGift.SetActive(true);
    }

    public void Hide_Popup() {
        // Returns early and leaves the panel open while the entry at doorID has a non-null c.
        if (anims.anims[doorID].c != null) {
            return;
        }
        pan_PackGift.SetActive(false);
    }

    public void Init_PopupContent(List<RouletteShop.ItemConfig> items, Color bgColor, Sprite spr_name, string str_name) {
        backgroundPack.color = bgColor;
        if (spr_name != null) {
            img_packName.sprite = spr_name;
        }
        // If slot 5 is toggled through its parent, that parent is shown only when a name sprite is
        // given.
        if (5 < disableParent.Length && disableParent[5] && 5 < parents.Length && parents[5] != null) {
            parents[5].SetActive(spr_name != null);
        }
        if (!string.IsNullOrEmpty(str_name)) {
            txt_packName.text = str_name;
        }
        txt_packName.enabled = !string.IsNullOrEmpty(str_name);
        // Writes itemRarity into each config the caller passed, since list elements are modified
        // in place here. In this method, items is the list parameter, not the slot array field.
        for (int i = 0; i < items.Count; i++) {
            items[i].itemRarity = Data.getRarity(items[i].itemType, items[i].itemID, items[i].itemAmount);
        }
        // The resulting order is: other types by descending rarity (ships, then active weapons,
        // then passive weapons on ties), then Crystals, Token, Avatar, Consommable, and Coins
        // last. The rarity key also orders items within each of those groups.
        items = items.OrderBy(p => p.itemType == RouletteShop.ItemType.Coins)
            .ThenBy(p => p.itemType == RouletteShop.ItemType.Consommable)
            .ThenBy(p => p.itemType == RouletteShop.ItemType.Avatar)
            .ThenBy(p => p.itemType == RouletteShop.ItemType.Token)
            .ThenBy(p => p.itemType == RouletteShop.ItemType.Crystals)
            .ThenByDescending(p=>p.itemRarity)
            .ThenByDescending(p => p.itemType == RouletteShop.ItemType.Ship)
            .ThenByDescending(p => p.itemType == RouletteShop.ItemType.ActivWeapon)
                .ThenByDescending(p => p.itemType == RouletteShop.ItemType.PassivWeapon)
            .ToList();
        // Base level and upgrade keep their -1 defaults.
        Init_PopupContent(items);
    }

    /// <summary>
    /// The pair checks at the end index items up to 4, so at least five slots are required.
    /// </summary>
    private void Init_PopupContent(List<RouletteShop.ItemConfig> configs, int baseLevel = -1, int baseUpgrade = -1) {
        // The first pass shows every slot, so slots hidden by an earlier call with more configs
        // become visible again.
        for (int i = 0; i < items.Length; i++) {
            if (i < disableParent.Length && disableParent[i] && i < parents.Length && parents[i] != null) {
                parents[i].SetActive(true);
            } else {
                items[i].gameObject.SetActive(true);
            }
            if (i < linkedObject.Length && linkedObject[i] != null) {
                linkedObject[i].SetActive(true);
            }
        }

        // Slot i receives configs[i], and slots past the config count are hidden. For example, 3
        // configs with 6 slots fill slots 0 to 2 and hide slots 3 to 5.
        for (int i = 0; i < items.Length; i++) {
            if (i < configs.Count) {
                items[i].UpdateState(configs[i], false, baseLevel, baseUpgrade);
            } else {
                if (i < disableParent.Length && disableParent[i] && i < parents.Length && parents[i] != null) {
                    parents[i].SetActive(false);
                } else {
                    items[i].gameObject.SetActive(false);
                }
                if (i < linkedObject.Length && linkedObject[i] != null) {
                    linkedObject[i].SetActive(false);
                }
            }
        }
        // Hides the shared parent of slots 1 and 2, and of slots 3 and 4, once both slots in the
        // pair are inactive. activeSelf reads each item's own object, not its parent.
        if (!items[1].gameObject.activeSelf && !items[2].gameObject.activeSelf) if (1 < parents.Length && parents[1] != null) parents[1].SetActive(false);
        if (!items[3].gameObject.activeSelf && !items[4].gameObject.activeSelf) if (3 < parents.Length && parents[3] != null) parents[3].SetActive(false);
    }
    

    public void ReUpdateItems() {
        for (int i = 0; i < items.Length; i++) {
            // Only slots active in the hierarchy are refreshed, using their current config and -1
            // levels.
            if (items[i].gameObject.activeInHierarchy) {
                items[i].UpdateState(items[i].itemConfig, false, -1, -1);
            }
        }
    }

    public void PlaySFX_PAF() {
        // Plays with no delay.
        SoundEventManager.I.PlayMulti(sfx_paf, 0f);
    }
    public void PlaySFX_OpenDoors(float delay = 0) {
        SoundEventManager.I.PlayMulti(sfx_openDoors, delay);
    }
}
