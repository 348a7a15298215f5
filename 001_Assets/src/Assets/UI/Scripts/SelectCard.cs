/*
 * Fills one weapon card from the saved data. UpdateState resolves the tier and level, which
 * default to the saved ones, and sets the background, icon, name and level badge. It then sets up
 * the gauge, the "used" marks and the lock icon, in that order, because those steps read the
 * fields UpdateState has just set. For ship preview cards it builds a preview of the weapon:
 * either bullet sequences in the animated or static icon, or an instantiated custom weapon under
 * the laser holder. The preview is cached by type, id and tier so that repeated updates do not
 * rebuild it.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A weapon card (ship, active or passive weapon): rarity, name, level, card gauge, "used" marks,
/// and for the ships a preview of the weapon, animated (isPrevisu) or frozen (isStaticPrevisu).
/// </summary>
public class SelectCard : MonoBehaviour
{
    [Header("State")]
    public bool isPrevisu;
    public bool isStaticPrevisu;
    public bool isSimpleCard;
    public bool showNextTransfo;
    public bool forceMyWidth;
    public Data.WeaponType weaponType;
    public int itemID = -1;
    [HideInInspector]
    public SelectCard swapWithMe;

    [Header("Card")]
    public Image img_background;
    public Image img_icon;
    public Text txt_name;
    public Image pastilleLevel;
    public Text txt_level;
    public GameObject gauge;
    public Slider sld_gauge;
    public Text txt_gauge;
    public GameObject icn_canEvolve;
    public GameObject icn_locked;
    public GameObject icn_used_actifs;
    public GameObject icn_used_ship;
    public AdvancedButton advBtn;

    [Header("Preview")]
    public WeaponIcon weaponIcon;
    public WeaponStaticIcon weaponStaticIcon;
    public CardLaserHolder laserHolder;
    public int staticTimePreview = 96;
    public int staticStepPreview = 4;
    public float offsetRatioPreview = 0f;

    /// <summary>
    /// A tier of -1 or below means the card is not owned (see owned).
    /// </summary>
    public int tiers { get; private set; }
    public int level { get; private set; }

    /// <summary>
    /// Key of the preview built last; UpdatePreview compares against it to skip rebuilding the same
    /// ship at the same tier.
    /// </summary>
    Data.WeaponType previewType;
    int previewID = -1;
    int previewTier = -1;
    bool laserLoaded;

    RectTransform rt_;
    RectTransform rt
    {
        get
        {
            if (!rt_)
                rt_ = GetComponent<RectTransform>();
            return rt_;
        }
    }

    public bool owned { get { return tiers >= 0; } }

    void LateUpdate()
    {
        // Refits the static preview every frame after layout has run, so it follows changes in the
        // card size.
        if (forceMyWidth)
            forceWidth();
    }

    /// <summary>Fits the static preview to w (to the card width when w is negative).</summary>
    public void forceWidth(float w = -1)
    {
        // A negative w means "use the card's own width". Without a RectTransform nothing is
        // resized.
        if (w < 0)
        {
            if (!rt)
                return;
            w = rt.rect.size.x;
        }
        if (weaponStaticIcon != null && weaponStaticIcon.gameObject.activeSelf)
            weaponStaticIcon.forceWidth(w);
    }

    /// <summary>Shows the card (type, id); level and upgrade (the tier) default to the saved ones.</summary>
    public void UpdateState(Data.WeaponType type, int id, int level = -1, int upgrade = -1)
    {
        weaponType = type;
        itemID = id;
        // An explicit upgrade overrides the saved tier. The level is read from the save only for
        // owned cards; unowned cards show 0.
        tiers = upgrade >= 0 ? upgrade : Data.GetItemTiers(type, id);
        this.level = level >= 0 ? level : (tiers >= 0 ? Data.GetItemLevel(type, id) : 0);
        // Example: saved tier 2 with showNextTransfo shows tier 3, capped at Data.maxTransfoItem.
        // An unowned card (tier -1) shows tier 0.
        int shownTier = Mathf.Clamp(showNextTransfo ? tiers + 1 : tiers, 0, Data.maxTransfoItem);

        var lib = Data.I.Lib;
        int rarity = Data.getRarity(type, id);
        if (img_background != null)
        {
            // The background sprite is replaced only when the converted index exists in
            // card_background; otherwise it keeps its previous sprite, and only the rarity tint
            // changes.
            int bg = (int)RouletteShop.Convert(type);
            if (lib.card_background != null && bg < lib.card_background.Length)
                img_background.sprite = lib.GetCardBG(bg);
            img_background.color = lib.GetRarityColor(rarity, SpritesLib.ColorFor.Card);
        }
        if (img_icon != null)
        {
            switch (type)
            {
                case Data.WeaponType.Ship:
                    img_icon.sprite = lib.GetShip(id);
                    break;
                case Data.WeaponType.Actif:
                    // The tier shown for an active weapon is capped at the last transfo that
                    // weapon defines.
                    img_icon.sprite = lib.GetActif(id, Mathf.Min(shownTier, lib.activWeapons[id].transfo.Length - 1));
                    break;
                case Data.WeaponType.Passif:
                    img_icon.sprite = lib.GetPassif(id);
                    break;
            }
        }
        if (txt_name != null)
            txt_name.text = Data.GetCardName(type, id);

        if (pastilleLevel != null)
            pastilleLevel.gameObject.SetActive(!isSimpleCard && owned && this.level > 0);
        if (txt_level != null)
            txt_level.text = this.level.ToString();

        // Must run after tiers, level, weaponType and itemID are assigned, since these three steps
        // read them.
        UpdateGauge();
        UpdateUsed();
        if (icn_locked != null)
            icn_locked.SetActive(!isSimpleCard && !owned);

        UpdatePreview(type, id, shownTier);
    }

    /// <summary>The gauge of the cards owned toward the next tier ("MAX" when it can evolve or is at the last tier).</summary>
    void UpdateGauge()
    {
        bool show = !isSimpleCard && owned;
        if (gauge != null)
            gauge.SetActive(show);
        bool canEvolve = false;
        if (show)
        {
            // Number of copies of this card the player owns, read from the saved per-item counts.
            int nb = Data.I.pref_nb(weaponType)[itemID];
            int required = Data.NbCardsRequired(weaponType, itemID);
            bool last = tiers >= Data.maxTransfoItem;
            // Example: 7 owned out of 10 required shows "7/10" with the slider at 0.7. With 12
            // owned the card can evolve, shows "MAX" and a full slider. At the last tier it shows
            // "MAX" whatever the count.
            canEvolve = !last && nb >= required;
            if (txt_gauge != null)
                txt_gauge.text = last || canEvolve ? "MAX" : nb + "/" + required;
            if (sld_gauge != null)
                sld_gauge.value = last || canEvolve ? 1 : (float)nb / required;
        }
        if (icn_canEvolve != null)
            icn_canEvolve.SetActive(canEvolve);
    }

    /// <summary>Marks the cards of the current config (only on the cards to choose from).</summary>
    void UpdateUsed()
    {
        bool used = false;
        // Only owned cards offered for choice are marked; simple cards and preview cards never
        // are.
        if (!isSimpleCard && !isPrevisu && owned)
        {
            int cfg = Data.I.pref_currentConfig.val;
            switch (weaponType)
            {
                case Data.WeaponType.Ship:
                    // A ship counts as used when it sits in any of the three main slots of the
                    // current config.
                    used = Data.I.pref_configMain1[cfg] == itemID || Data.I.pref_configMain2[cfg] == itemID || Data.I.pref_configMain3[cfg] == itemID;
                    break;
                case Data.WeaponType.Actif:
                    used = Data.I.pref_configActif[cfg] == itemID;
                    break;
                case Data.WeaponType.Passif:
                    used = Data.I.pref_configPassif[cfg] == itemID;
                    break;
            }
        }
        if (icn_used_ship != null)
            icn_used_ship.SetActive(used && weaponType == Data.WeaponType.Ship);
        if (icn_used_actifs != null)
            icn_used_actifs.SetActive(used && weaponType != Data.WeaponType.Ship);
    }

    /// <summary>Plays the ship's weapon: its bullet sequences in a weapon icon, or its custom weapon (laser…) in the laser holder.</summary>
    void UpdatePreview(Data.WeaponType type, int id, int tier)
    {
        // Only ship cards flagged as a preview get one; every other card just has its preview
        // objects hidden.
        bool ship = type == Data.WeaponType.Ship && (isPrevisu || isStaticPrevisu);
        if (ship && previewType == type && previewID == id && previewTier == tier)
            return;
        previewType = type;
        // Non-ship cards store -1, so the next ship update never matches the cache and always
        // rebuilds.
        previewID = ship ? id : -1;
        previewTier = tier;

        // Any custom weapon instantiated earlier is cleared before a new preview is built.
        if (laserHolder != null && laserLoaded)
        {
            laserHolder.Clear();
            laserLoaded = false;
        }
        // The animated icon is used for isPrevisu, otherwise the static one.
        WeaponIconBase icon = isPrevisu ? (WeaponIconBase)weaponIcon : weaponStaticIcon;
        if (weaponIcon != null)
            weaponIcon.gameObject.SetActive(false);
        if (weaponStaticIcon != null)
            weaponStaticIcon.gameObject.SetActive(false);
        if (laserHolder != null)
            laserHolder.gameObject.SetActive(false);
        if (!ship)
            return;

        var weapon = GameLib.I.l_weapons[id];
        if (weapon.tiers.Count > 0)
        {
            // The tier is capped at the last bullet tier the weapon defines.
            InitIcon(icon, weapon.tiers[Mathf.Min(tier, weapon.tiers.Count - 1)], tier, staticTimePreview, staticStepPreview, offsetRatioPreview);
        }
        else if (laserHolder != null && weapon.tiersLaser != null && weapon.tiersLaser.Length > 0)
        {
            laserHolder.sc = this;
            laserHolder.gameObject.SetActive(true);
            // Spawned under the holder and reset to the local origin at unit scale, so it ignores
            // the prefab's transform.
            var go = Instantiate(weapon.tiersLaser[Mathf.Min(tier, weapon.tiersLaser.Length - 1)], laserHolder.transform);
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = Vector3.zero;
            go.SetActive(true);
            laserHolder.Reset();
            laserLoaded = true;
            var cw = go.GetComponent<ICustomWeapon>();
            // A custom weapon can also supply bullets to show in the icon; without it, Void is not
            // valid and no icon is shown.
            var info = cw != null ? cw.GetOptionnalBullets() : BulletShotPreviewInfo.Void;
            if (info.isValid)
                InitIcon(icon, info.bsd, tier, info.staticTimePreview, info.staticStepPreview, info.offsetRatioPreview);
        }
    }

    void InitIcon(WeaponIconBase icon, Player.BulletShotData bsd, int tier, int timePreview, int stepPreview, float offsetRatio)
    {
        if (icon == null)
            return;
        icon.gameObject.SetActive(true);
        // The static icon is fitted to the card width before Init; without a RectTransform it
        // keeps its own width.
        if (icon == weaponStaticIcon)
            weaponStaticIcon.forceWidth(rt ? rt.rect.size.x : weaponStaticIcon.width);
        icon.Init(bsd, tier, timePreview, stepPreview, offsetRatio);
    }
}
