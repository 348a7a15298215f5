/*
 * Base for active weapon items: it holds ammo and the linked button, card and reload widget. A
 * click goes through OnClicked to Action, which spends one ammo, counts usage in stats and quest
 * data, and calls the subclass hook OnAction with the item's stored level and tier. Reload then
 * starts the cooldown or locks the button once ammo is gone. The other virtual hooks let
 * subclasses react to explosions, player death, switches and preloading.
 */
using UnityEngine;

using System;
using UnityEngine.Events;
using UnityEngine.UI;

using Random = UnityEngine.Random;


[Serializable]
public class WeaponItem {
    [SerializeField, Header("Game Infos")] protected BonusItem.BonusType _type;

    [SerializeField] int _index;

    [SerializeField] protected float _range;
    [SerializeField] protected AnimationCurve _progress;

    [SerializeField] protected EmitParticles _particles;

    [SerializeField] protected PapierAMusique.Mode _mode;

    int _ammo;

    [SerializeField] protected float _particleScale = 1f;
    [SerializeField] protected float _collisionTimeScale = 1f;
    [SerializeField] protected float _particuleTimeScale = 1f;

    [SerializeField] protected float _reloadTime = 0.5f;

    /// <summary>
    /// Every assignment also refreshes the counter text and shows the button only when this index
    /// is the active item of the current config, then refreshes the in-game buttons. So even
    /// decrements have UI side effects.
    /// </summary>
    public int ammo { get => _ammo; set {
        _ammo = value;
        _text.text = value.ToString();
        _button.gameObject.SetActive(Data.I.pref_configActif[Data.I.pref_currentConfig.val] == _index);
        
        ConfigIngame.I.UpdateInGameBtn();
    }}
    public BonusItem.BonusType type { get => _type; }
    public int index { get => _index; }
    public bool active { get => _button.gameObject.activeSelf; }
    public PapierAMusique.Mode mode { get => _mode; }
    public virtual Color hitboxColor { get => Color.white; }
    public int level { get => Data.GetItemLevel(Data.WeaponType.Actif, _index); }


    [SerializeField, Header("Linking")] AdvancedButton _button;
    [SerializeField] ReloadingButton _reloading;
    [SerializeField] Image _buttonIcon;
    [SerializeField] Image _backgroundCard, _bordsCard;
    [SerializeField] Text _text;

    public void Init(int startingAmmo) {
        ammo = startingAmmo;

        // Clears old listeners first so repeated Init calls do not stack click handlers.
        _button.onClick.RemoveAllListeners();
        _button.onClick.AddListener(() => OnClicked());

        // Rarity indexes both colour tables for the card background and border.
        int rarity = Data.GetActifRarity(_index); 
        _backgroundCard.color = Data.I.Lib.rarityBGColor[rarity];
        _bordsCard.color = Data.I.Lib.rarityColor[rarity];

        _reloading.Stop();
    }

    public void SetButtonIcon() {
        // A negative tier means the item is not owned, so the button is hidden instead of given an
        // icon.
        if (Data.GetItemTiers(Data.WeaponType.Actif, _index) < 0)
            _button.gameObject.SetActive(false);
        else _buttonIcon.sprite = Data.I.Lib.activWeapons[_index].transfo[Data.GetItemTiers(Data.WeaponType.Actif, _index)];

        _reloading.UnlockReloading();
    }

    public void OnClicked() {
        // Clicks do nothing without ammo or when the button is hidden anywhere up its hierarchy.
        if (ammo <= 0 || !_button.gameObject.activeInHierarchy) return;

        Action();
    }

    void Action() {
        ammo--;

        PlayerStats.stats.activeWeaponsUsed++;
        PlayerStats.stats.activeWeaponsUsedKind[_index]++;
        Data.I.pref_quests_activeWeaponsKind[_index]++;
        Data.I.pref_quests_activeWeaponsKind_forDaily[_index]++;

        int tier = Data.GetItemTiers(Data.WeaponType.Actif, _index);
        int level = Data.GetItemLevel(Data.WeaponType.Actif, _index);
        OnAction(level, tier);

        Reload();
    }
    void Reload() {
        // With ammo left, the cooldown runs for _reloadTime on this item's music clock; at zero
        // the button is locked.
        if (ammo > 0) _reloading.StartReloading(_reloadTime, _mode);
        else _reloading.LockReloading(false);
    }

    public void AddAmmo(int count = 1) {
        ammo += count;
        _reloading.UnlockReloading();
    }
    public void CustomReload(float time, PapierAMusique.Mode mode) {
        _reloading.StartReloading(time, mode);
    }


    protected virtual void OnAction(int level, int tier) {}
    public virtual void OnBulletExplode(Vector2 position, float angular) {}
    public virtual void OnPlayerDeath() {
        _reloading.LockReloading(true);
    }
    public virtual void OnQuit() {
    }
    public virtual void OnPlayerSwitch() {
    }
    public virtual void OnNewPlayer() {
        // The button is unlocked for a new player only when ammo remains.
        if(ammo > 0)
            _reloading.UnlockReloading();
    }
    public virtual void OnWeaponHit() {}
    public virtual void Preload() {
        if (_particles != null)
            _particles.Preload(ConfigIngame.I.particules);
    }
}
