/*
 * Runs the player ships as one shared roster. Each Player joins the static players list in Awake,
 * and the static Current names the ship being flown. The dead, garage and demo setters show or
 * hide the model and call fixCallbacks, which hooks OnTick onto the normal or demo music tick;
 * leaving the garage makes a ship Current. On each tick the ship fires its BulletShotData weapon,
 * or during rage the weapons of every eligible ship, unless it carries a custom weapon prefab
 * instead. Destroyed starts the death sequence, WaitEndExplosion then brings in the next living
 * ship or ends the game, and Bonus applies collected items.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using UnityEngine.Events;
using System;


public partial class Player : MonoBehaviour, FXShooter
{

    /// <summary>
    /// Hitbox radius in normalized bullet space; in this code it only sizes the gizmo.
    /// </summary>
    public static float HitboxSize = 0.0055f;

    private PlayerHitBox pHitbox_;


    /// <summary>
    /// Static, so it covers whichever ship is flying. It is set during the death and level-end
    /// sequences.
    /// </summary>
    public static bool invulnerable = false;

    EmitShootFX FXShooter.shootFX { get { return shootFX; } }

    /// <summary>
    /// Ship rect size as a fraction of the screen, times GameLib scale: a 100 by 100 rect on a 1000
    /// by 2000 screen at scale 1 gives 0.1, 0.05. CircleShoot divides spawn offsets by this to
    /// place per-bullet particles.
    /// </summary>
    Vector2 FXShooter.rect
    {
        get
        {
            float scale = GameLib.I.scale;

            return new Vector2(rect.sizeDelta.x / Screen.width * scale, rect.sizeDelta.y / Screen.height * scale);
        }
    }
    Particule FXShooter.particule_FX
    {
        get
        {
            return ConfigIngame.I.particules_shoot;
        }
    }

    /*********************** PRELOADS *************** */

    public static void Preload()
    {
        // Preloads the fire sound of each registered ship's weapon; players must already be filled
        // by Awake.
        for (int i = 0; i < players.Count; i++)
        {
            int n = players[i].currentWeaponID;
            SoundEventManager.I.Preload(GameLib.I.l_weapons[n].sound);
        }
    }

    /*********************************************** data part ******************************* */
    public Vector2 center01
    {
        get { return bullets01.to01Position(transform.localPosition); }
    }

    public PlayerHitBox pHitbox
    {
        get
        {
            if (pHitbox_ == null)
            {
                // Cached after the first lookup; the search includes inactive children.
                pHitbox_ = GetComponentInChildren<PlayerHitBox>(true);
            }

            return pHitbox_;
        }
    }

    public Bullets bullets01
    {
        get
        {
            return ConfigIngame.I.bonusMover.bullets;
        }
    }
    public PapierAMusique papierAMusique
    {
        get { return PapierAMusique.I(PapierAMusique.Mode.Normal); }
    }

    public static float timeDeath = 0;
    static Vector3 exPlayerPosition = Vector3.zero;
    static Player Current__ = null;
    /// <summary>
    /// The ship being flown. The shot, hitbox and laser-impact particles are moved under it.
    /// </summary>
    public static Player Current
    {
        get { return Current__; }

        set
        {

            // Stored first because the lines below read Current__; value must not be null.
            Current__ = value;

            ConfigIngame.I.particules_shoot.transform.SetParent(Player.Current__.transform);
            ConfigIngame.I.particules_shoot.transform.localScale = Vector3.one;
            ConfigIngame.I.particules_shoot.Reset();
            RectTransform r1 = ConfigIngame.I.particules_shoot.GetComponent<RectTransform>();
            // Zero offsets make each particle rect fill its new parent.
            r1.offsetMin = r1.offsetMax = Vector3.zero;

            ConfigIngame.I.particules_hitbox.transform.SetParent(Player.Current__.transform);
            ConfigIngame.I.particules_hitbox.transform.localScale = Vector3.one;
            r1 = ConfigIngame.I.particules_hitbox.GetComponent<RectTransform>();
            ConfigIngame.I.particules_hitbox.Reset();
            r1.offsetMin = r1.offsetMax = Vector3.zero;

            ConfigIngame.I.particules_impactLaser.transform.SetParent(Player.Current__.transform);
            ConfigIngame.I.particules_impactLaser.transform.localScale = Vector3.one;
            r1 = ConfigIngame.I.particules_impactLaser.GetComponent<RectTransform>();
            ConfigIngame.I.particules_impactLaser.Reset();
            r1.offsetMin = r1.offsetMax = Vector3.zero;
        }
    }

    void OnDestroy()
    {
        // Destroying any ship clears both statics for all ships; the next Awake builds a new list.
        Current__ = null;
        players = null;
    }

    public static List<Player> players = null;
    public int indice;
    public RectTransform rect;
    public Image modelSprite;

    /// <summary>
    /// Returns the next living ship after Current, wrapping round and checking Current last: with
    /// three ships and Current at 1, the order is 2, 0, 1. If Current is not listed, IndexOf gives
    /// -1 and the search starts at 0. Returns null when all ships are dead or the list is empty.
    /// </summary>
    public static Player next
    {
        get
        {
            if (players == null)
            {
                players = new List<Player>();
            }
            int indice = players.IndexOf(Current) + 1;
            for (int i = indice; i < indice + players.Count; i++)
            {
                if (!players[i % players.Count].dead)
                {
                    return players[i % players.Count];
                }
            }

            return null;
        }
    }

    public GameObject model { get { return gameObject; } }

    /// <summary>
    /// Plays the switch sound even when no other ship is alive; the switch itself goes through
    /// Menu.I.unGarage with the chosen ship's indice.
    /// </summary>
    public void NextPlayer()
    {
        SoundLibrary.instance.PlayInGameSound("SwitchShip");

        Player p = next;
        if (p != null)
        {
            Menu.I.unGarage(p.indice, true);
            GlobalWeapons.I.OnPlayerSwitch();
        }

    }


    /// <summary>
    /// The guards run in order: god mode, invulnerable hitbox or level end, already dead, then the
    /// shield. The shield absorbs the hit and is broken only if it is active. Past these guards the
    /// ship dies.
    /// </summary>
    public void Destroyed()
    {
        if (GodMode.Enabled)
        {
            return;
        }
        if (pHitbox.invulnerable || ConfigIngame.levelEnded) { return; }

        if (dead) return;

        if (GlobalWeapons.I.BonusShield.protecting)
        {
            if (GlobalWeapons.I.BonusShield.active)
                GlobalWeapons.I.BonusShield.OnBreak();
            return;
        }

        // bonus rage ...
        if (RageMode.instance != null)
        {
            RageMode.instance.OnDeath();
        }

        SoundLibrary.instance.PlayInGameSound("PlayerExplosion");




        model.SetActive(false);
        // Setting dead also puts the ship in the garage, so fixCallbacks disables its controllers,
        // hitbox and weapon container, and OnTick returns early.
        dead = true;

        powerUpLevel = 0;
        GlobalWeapons.I.OnPlayerDeath();
        Score.I.ResetMultiplicator();
        Vector2 position01 = bullets01.to01Position(transform.localPosition);

        // A custom weapon prefab is destroyed on death; the Life bonus rebuilds it.
        if (currentCustomWeapon != null)
        {
            currentCustomWeapon.DestroyThis();
            currentCustomWeapon = null;
        }

        extendedWeaponsContainer.SetActive(false);

        // hb is changed in place, so groups after 6 also get the desaturated tint. Group 7 keeps
        // its own colours, and group 6 gets a quarter of the saturation, e.g. 0.8 becomes 0.2.
        // Each particle point keeps its alpha.
        Color hb = hitBox;
        for (int i = 0; i < ConfigIngame.I.player_explosion.emitersGRP.Length; i++)
        {
            if (i == 7)
            {
                continue;
            }
            if (i == 6)
            {
                float h; float s; float v;

                UnityEngine.Color.RGBToHSV(hb, out h, out s, out v);

                s = s / 4;
                hb = UnityEngine.Color.HSVToRGB(h, s, v);
            }
            for (int j = 0; j < ConfigIngame.I.player_explosion.emitersGRP[i].parts.Length; j++)
            {
                EmitParticles.ParticulePart pp = ConfigIngame.I.player_explosion.emitersGRP[i].parts[j];
                pp.pt1.color = new Color(hb.r, hb.g, hb.b, pp.pt1.color.a);
                pp.pt2.color = new Color(hb.r, hb.g, hb.b, pp.pt2.color.a);
                pp.pt3.color = new Color(hb.r, hb.g, hb.b, pp.pt3.color.a);
            }
        }
        ConfigIngame.I.player_explosion.Emit(ConfigIngame.I.particules_playerExplosion, position01);

        // The life is charged to Current's indice. With one life or fewer left, the switch buttons
        // are disabled.
        PlayerLifes.I.OnKill(Current.indice);
        if (PlayerLifes.GetLifes() <= 1)
        {
            PlayerLifes.I.btnSwitch.EnableAll(false);
        }
        PlayerStats.stats.death++;

        // Slows the four music clocks, modes 0 to 3; WaitEndExplosion restores them.
        for (int i = 0; i < 4; i++)
        {
            PapierAMusique.I((PapierAMusique.Mode)i).SlowDeath();
        }

        // Started on ConfigIngame because coroutines owned by this ship stop when its GameObject
        // is deactivated, as model was above.
        Coroutine c = ConfigIngame.I.StartCoroutine(WaitEndExplosion(ConfigIngame.I.player_explosion.speed));
        PapierAMusique.Link(c, ConfigIngame.I);

    }

    /// <summary>
    /// Splits the explosion time: after a quarter of it the music returns to normal, and after the
    /// rest the game unpauses and the next ship comes in. With delay 2 the waits are 0.5 s and 1.5
    /// s.
    /// </summary>
    IEnumerator WaitEndExplosion(float delay)
    {
        newShip = true;
        invulnerable = true;
        GlobalWeapons.I.ClearEnnemyBullets(delay);

        yield return new WaitForSeconds(delay / 4);
        for (int i = 0; i < 4; i++)
        {
            PapierAMusique.I((PapierAMusique.Mode)i).BackToNormal();
        }
        yield return new WaitForSeconds(delay * 3 / 4.0f);

        PapierAMusique.Paused = false;

        invulnerable = false;
        Player nextp = next;
        if (nextp == null)
        {
            Menu.I.GameOver();
        }
        else
        {
            // Un-garaging makes nextp Current through the garage setter, so the lines below move
            // the new ship: it starts at 0.5, -0.2 in normalized space, and Update lifts it while
            // the clock stays paused.
            nextp.garage = false;
            timeDeath = papierAMusique.time;
            Current.transform.localPosition = bullets01.toLocalPosition(new Vector2(0.5f, -0.2f));
            PapierAMusique.Paused = true;
            SoundLibrary.instance.PlayInGameSound("ShipArriving");
            GlobalWeapons.I.OnNewPlayer();



        }
    }

    /// <summary>
    /// Brings Current back and marks every other ship dead and garaged, so afterwards only Current
    /// can fly; each ship's hitbox colour is refreshed.
    /// </summary>
    public void Revive(int weaponIndex)
    {
        invulnerable = false;
        timeDeath = papierAMusique.time;
        GlobalWeapons.I.ClearEnnemyBullets(0.5f);
        int ind = 0;
        for (int i = 0; i < players.Count; i++)
        {
            if (players[i] == Player.Current)
            {
                ind = i;
                players[i].model.SetActive(true);
                players[i].dead = false;
                players[i].garage = false;
                players[i].transform.localPosition = bullets01.toLocalPosition(new Vector2(0.5f, -0.2f));
                players[i].model.transform.localRotation = Quaternion.identity;
                players[i].powerUpLevel = 0;
                ConfigIngame.I.particules_hitbox.removeAll();
            }
            else
            {
                players[i].dead = true;
                players[i].garage = true;
            }
            players[i].SetHitboxColor();
        }
        PlayerLifes.I.AddLife(ind);
        SoundLibrary.instance.PlayInGameSound("ShipArriving");
        GlobalWeapons.I.OnNewPlayer();
    }

    void Awake()
    {
        if (players == null)
        {
            players = new List<Player>();
        }
        // Registers every ship, so statics such as Dead, next and Preload see it.
        players.Add(this);
        SetShipWeapon();
    }

    /// <summary>
    /// Loads the saved weapon for ship slot 0, 1 or 2 from the current config; any other indice
    /// keeps the serialized currentWeapon. An existing custom weapon is destroyed first, so
    /// SetShipWeapon creates a fresh one.
    /// </summary>
    void SetShipWeapon()
    {
        if (indice == 0)
        {
            currentWeapon = Data.I.pref_configMain1[Data.I.pref_currentConfig.val];
        }
        else if (indice == 1)
        {
            currentWeapon = Data.I.pref_configMain2[Data.I.pref_currentConfig.val];
        }
        else if (indice == 2)
        {
            currentWeapon = Data.I.pref_configMain3[Data.I.pref_currentConfig.val];
        }

        if (currentCustomWeapon != null)
        {
            currentCustomWeapon.DestroyThis();
            currentCustomWeapon = null;
        }
        SetShipWeapon(currentWeapon);
    }

    /// <summary>
    /// A weapon with no bullet tiers is a custom prefab, instantiated at the owned tier only when
    /// none exists yet. currentWeapon then becomes -1, so curWeapon is null and OnTick fires no
    /// bullets. Otherwise the ship fires bullets and the custom reference is dropped.
    /// </summary>
    public void SetShipWeapon(int weapon)
    {
        currentWeaponID = weapon;
        if (GameLib.I.l_weapons[weapon].tiers.Count == 0)
        {
            if (currentCustomWeapon == null)
            {
                GameObject cw = Instantiate(GameLib.I.l_weapons[weapon].tiersLaser[Data.GetItemTiers(Data.WeaponType.Ship, weapon)], Vector3.zero, Quaternion.identity);
                currentCustomWeapon = cw.GetComponent<ICustomWeapon>();
                currentCustomWeapon.InitInGamePosition(extendedWeaponsContainer.transform);
                cw.SetActive(true);
            }
            modelSprite.sprite = Data.I.Lib.GetShip(weapon);
            currentWeapon = -1;
        }
        else
        {
            currentWeapon = weapon;
            modelSprite.sprite = Data.I.Lib.GetShip(weapon);
            currentCustomWeapon = null;
        }
    }

    public int powerUpLevel { get; private set; }

    public void Reset()
    {
        powerUpLevel = 0;
        SetShipWeapon();
        SetHitboxColor();
        dead = false;
        timeDeath = 0;
        Vector2 position = bullets01.toLocalPosition(new Vector2(0.5f, -0.2f));
        Vector3 pos = (Vector3)position;
        transform.localPosition = pos;
        exPlayerPosition = pos;


    }

    /// <summary>
    /// The hitbox colour follows the weapon's bullet sprite at the current power level. When the
    /// first item does no damage, the loops look for a damaging one; the break leaves only the
    /// inner loop, so with several sequences the result is the first damaging item of the last
    /// sequence that has one. Custom weapons supply their own colour, else the colour is white.
    /// </summary>
    private void SetHitboxColor()
    {
        IBulletWeaponScriptable bws = null;
        if (currentWeapon >= 0)
        {
            bws = (IBulletWeaponScriptable)curWeapon.seqs[0].getItem(0);
            if (bws.damage == 0) // les bonus ne font pas de dégats. exception du powerLevel !
            {
                for (int i = 0; i < curWeapon.seqs.Count; i++)
                {
                    for (int j = 0; j < curWeapon.seqs[i].ItemsLength; j++)
                    {
                        if (((IBulletWeaponScriptable)curWeapon.seqs[i].getItem(j)).damage > 0)
                        {
                            bws = (IBulletWeaponScriptable)curWeapon.seqs[i].getItem(j);
                            break;
                        }
                    }
                }
            }
        }
        hitBox = currentWeapon >= 0 ? ConfigIngame.I.Get_LazyBulletSprite(bws).color[powerUpLevel] :
                                        currentCustomWeapon != null ? currentCustomWeapon.GetColor(powerUpLevel) : Color.white;
    }

    private void LevelUp()
    {
        // Clamped below maxBonusLevel: with a maximum of 4, levels go 0, 1, 2, 3, 3.
        powerUpLevel = Mathf.Min(powerUpLevel + 1, ConfigIngame.I.maxBonusLevel - 1);
        PlayerStats.stats.powerup = powerUpLevel;
        SetHitboxColor();
    }

    public void Bonus(IBonusItem bonus, Vector2 center)
    {
        Particule p = ConfigIngame.I.particules_impact;
        switch (bonus.type)
        {
            case BonusItem.BonusType.ActiveGard:
                ConfigIngame.I.particule_bonus.Emit(p, center);
                PlayerStats.stats.CollectActive(bonus.param_i, bonus.param_j);
                break;
            case BonusItem.BonusType.Gold:
                SoundLibrary.instance.PlayInGameSound("Coins");
                ConfigIngame.I.particule_bonus_gold.Emit(p, center);
                PlayerStats.stats.CollectGold(bonus.param_i);
                break;
            case BonusItem.BonusType.Crystal:
                SoundLibrary.instance.PlayInGameSound("Crystals");
                ConfigIngame.I.particule_bonus_cristal.Emit(p, center);
                PlayerStats.stats.CollectCrystal(bonus.param_i);
                break;
            case BonusItem.BonusType.WeaponCard:
                SoundLibrary.instance.PlayInGameSound("Card");
                ConfigIngame.I.particule_bonus.Emit(p, center);
                PlayerStats.stats.CollectWeapon(bonus.param_i, bonus.param_j);
                break;
            case BonusItem.BonusType.Token:
                SoundLibrary.instance.PlayInGameSound("Card");
                ConfigIngame.I.particule_bonus.Emit(p, center);
                PlayerStats.stats.CollectToken(bonus.param_i);
                break;
            case BonusItem.BonusType.RandomConso:
                ConfigIngame.I.particule_bonus.Emit(p, center);
                PlayerStats.stats.CollectRandomConso(bonus.param_i);
                break;
            case BonusItem.BonusType.PowerUp:
                Score.I.ShowTextEvent(Score.TextType.PowerUp);
                LevelUp();
                break;
            case BonusItem.BonusType.Molotov:
                GlobalWeapons.I.MolotovItem.AddAmmo(1);
                break;
            case BonusItem.BonusType.MegaBomb:
                GlobalWeapons.I.MegaBombItem.AddAmmo(1);
                break;
            case BonusItem.BonusType.Bomb:
                GlobalWeapons.I.BombItem.AddAmmo(1);
                break;
            case BonusItem.BonusType.Emp:
                GlobalWeapons.I.EMPItem.AddAmmo(1);
                break;
            case BonusItem.BonusType.MonoLaser:
                GlobalWeapons.I.MonoLaserItem.AddAmmo(1);
                break;
            case BonusItem.BonusType.BulletRain:
                GlobalWeapons.I.BulletRainItem.AddAmmo(1);
                break;
            case BonusItem.BonusType.TurtleSpike:
                GlobalWeapons.I.TurtleSpikeItem.AddAmmo(1);
                break;
            case BonusItem.BonusType.MissileBomb:
                GlobalWeapons.I.BombMissileItem.AddAmmo(1);
                break;
            case BonusItem.BonusType.FragmentationItem:
                GlobalWeapons.I.FragmentationItem.AddAmmo(1);
                break;
            case BonusItem.BonusType.TurtleTargetItem:
                GlobalWeapons.I.TurtleTargetItem.AddAmmo(1);
                break;
            case BonusItem.BonusType.RagBar:
                break;
            case BonusItem.BonusType.Gift:
                PlayerStats.stats.collected_gift++;
                break;
            case BonusItem.BonusType.Plus:
            case BonusItem.BonusType.CurrentActif:
                SoundLibrary.instance.PlayInGameSound("Ammo");
                ConfigIngame.I.particule_bonus.Emit(p, center);
                GlobalWeapons.I.current.AddAmmo(1);
                GameOverManager.instance._gameOverInfinite.notifReward.AddNotif(RouletteShop.ItemType.Consommable, 1, 3);
                break;
            case BonusItem.BonusType.shield:
                ConfigIngame.I.particule_bonus_shield.Emit(p, center);
                GlobalWeapons.I.BonusShield.Init();
                GameOverManager.instance._gameOverInfinite.notifReward.AddNotif(RouletteShop.ItemType.Consommable, 1, 4);
                break;
            case BonusItem.BonusType.Life:
                SoundLibrary.instance.PlayInGameSound("Life");
                ConfigIngame.I.particule_bonus_life.Emit(p, center);
                // Dead must not be null here; FilterBonus drops Life items while no ship is dead.
                // Clearing dead leaves the garage state untouched, so the revived ship waits to be
                // switched to.
                Player d = Dead;
                d.dead = false;
                PlayerLifes.I.AddLife(d.indice);
                GameOverManager.instance._gameOverInfinite.notifReward.AddNotif(RouletteShop.ItemType.Consommable, 1, 5);
                // The custom weapon was destroyed on death, so it is rebuilt here.
                if (GameLib.I.l_weapons[d.currentWeaponID].tiers.Count == 0 && d.currentCustomWeapon == null)
                {
                    d.SetShipWeapon(d.currentWeaponID);
                }

                break;

        }

    }

    /// <summary>
    /// Removes Life items when no ship is dead and shield items while the shield protects, keeping
    /// bonusRand aligned with them. It then scales each weight by 1/(kept count − i): three kept
    /// weights of 1 become 1/3, 1/2 and 1.
    /// </summary>
    public static void FilterBonus(EnnemyWaveFlat ewf)
    {

        List<IBonusItem> bonus = new List<IBonusItem>();
        List<float> randb = new List<float>();
        for (int i = 0; i < ewf.bonuses.Length; i++)
        {
            if ((Dead == null && ewf.bonuses[i].type == BonusItem.BonusType.Life) ||
                (GlobalWeapons.I.BonusShield.protecting && ewf.bonuses[i].type == BonusItem.BonusType.shield))
            {
                continue;
            }
            bonus.Add(ewf.bonuses[i]);
            randb.Add(ewf.bonusRand[i]);
        }
        for (int i = 0; i < bonus.Count; i++)
        {
            randb[i] *= 1 / (float)(bonus.Count - i);
        }
        ewf.bonusRand = randb.ToArray();
        ewf.bonuses = bonus.ToArray();

    }
    /// <summary>
    /// Applies the same filter to a plain item array, without weights.
    /// </summary>
    public static IBonusItem[] FilterBonus(IBonusItem[] bonuses)
    {

        List<IBonusItem> bonusList = new List<IBonusItem>(bonuses);
        if (Dead == null)
        {
            bonusList = bonusList.FindAll(x => (x.type != BonusItem.BonusType.Life));

        }
        if (GlobalWeapons.I.BonusShield.protecting)
        {
            bonusList = bonusList.FindAll(x => (x.type != BonusItem.BonusType.shield));
        }
        return bonusList.ToArray();
    }
    /// <summary>
    /// Weights are 1/(n−i): for four items, 0.25, 0.33, 0.5 and 1.
    /// </summary>
    public static float[] FilterBonusRand(IBonusItem[] bonuses)
    {
        float[] ret = new float[bonuses.Length];
        for (int i = 0; i < bonuses.Length; i++)
        {
            ret[i] = 1 / (float)(bonuses.Length - i);
        }
        return ret;
    }

    /// <summary>
    /// First dead ship in list order, or null.
    /// </summary>
    public static Player Dead
    {
        get { return players.Find(x => x.dead); }
    }


    /// <summary>
    /// Unsubscribes from both clocks first, so repeated calls never double-subscribe, then hooks
    /// either the demo or the normal callback. Input and hitbox run only on a ship outside demo and
    /// garage; at least one PlayerHitBox child must exist.
    /// </summary>
    void fixCallbacks()
    {
        papierAMusique.tickCallbacks_demo -= OnTick;
        papierAMusique.tickCallbacks -= OnTick;
        if (demo)
        {
            papierAMusique.tickCallbacks_demo += OnTick;
        }
        else
        {
            papierAMusique.tickCallbacks += OnTick;
        }

        foreach (var t in playerControllers)
        {
            t.enabled = !demo && !garage;
        }
        pmd.enabled = !demo && !garage;
        extendedWeaponsContainer.SetActive(!garage);
        hitboxes[0].gameObject.SetActive(!demo && !garage);


    }

    void OnEnable()
    {
        // Enabling clears dead without touching garage.
        dead = false;
        fixCallbacks();
    }

    void OnDisable()
    {
        if (papierAMusique)
        {
            papierAMusique.tickCallbacks_demo -= OnTick;
            papierAMusique.tickCallbacks -= OnTick;
        }
    }

    /// <summary>
    /// Null for custom weapons; otherwise the tier of this weapon that the player owns.
    /// </summary>
    public BulletShotData curWeapon
    {
        get
        {
            if (currentWeapon < 0)
            {
                return null;
            }
            return GameLib.I.l_weapons[currentWeapon].tiers[Data.GetItemTiers(Data.WeaponType.Ship, currentWeapon)];

        }
    }

    public int weaponsCount
    {
        get
        {
            return GameLib.I.l_weapons.Count;
        }
    }

    public int WeaponLevel { get; private set; }
    int _currentWeaponID = 0;
    /// <summary>
    /// Setting the ID also refreshes WeaponLevel from saved data.
    /// </summary>
    public int currentWeaponID
    {
        get { return _currentWeaponID; }
        set
        {
            _currentWeaponID = value;
            WeaponLevel = Data.GetItemLevel(Data.WeaponType.Ship, currentWeaponID);

        }
    }

    /// <summary>
    /// Index into GameLib's weapon list for bullet weapons, or -1 while a custom weapon is used.
    /// </summary>
    public int currentWeapon;
    /// <summary>
    /// Binds BulletShotData0 to BulletWeaponMultiSeq; curWeapon returns this type.
    /// </summary>
    [System.Serializable]
    public class BulletShotData : BulletShotData0<BulletWeaponMultiSeq>
    {
        /// <summary>
        /// Picks the damaging item the same way SetHitboxColor does. It uses the level selector's
        /// sprite lookup when one exists, else the in-game config; bonusLevel must index the colour
        /// array.
        /// </summary>
        public Color FindColor(int bonusLevel)
        {
            IBulletWeaponScriptable bws = (IBulletWeaponScriptable)seqs[0].getItem(0);
            if (bws.damage == 0) // les bonus ne font pas de dégats. exception du powerLevel !
            {
                for (int i = 0; i < seqs.Count; i++)
                {
                    for (int j = 0; j < seqs[i].ItemsLength; j++)
                    {
                        if (((IBulletWeaponScriptable)seqs[i].getItem(j)).damage > 0)
                        {
                            bws = (IBulletWeaponScriptable)seqs[i].getItem(j);
                            break;
                        }
                    }
                }
            }
            int spriteindice = bws.bulletsIndex;
            BulletSprite bs;
            if (ConfigLevelSelector.I != null)
                bs = ConfigLevelSelector.I.Get_LazyBulletSprite(bws);
            else
                bs = ConfigIngame.I.Get_LazyBulletSprite(bws);
            return bs.color[bonusLevel];



        }
    }

    GameObject[] lazers_;

    public GameObject extendedWeaponsContainer;
    public ICustomWeapon currentCustomWeapon;
    /// <summary>
    /// Children of extendedWeaponsContainer are collected once; children added later are not
    /// listed.
    /// </summary>
    public GameObject[] lazers
    {
        get
        {
            if (lazers_ == null)
            {
                List<GameObject> lazers__ = new List<GameObject>();

                for (int i = 0; i < extendedWeaponsContainer.transform.childCount; i++)
                {

                    lazers__.Add(extendedWeaponsContainer.transform.GetChild(i).gameObject);
                }
                lazers_ = lazers__.ToArray();
            }
            return lazers_;
        }
    }
    /// <summary>
    /// Index of the first active laser child, or -1 if none is active.
    /// </summary>
    int laserActif
    {
        get
        {
            return System.Array.FindIndex(lazers, (l) => l.activeSelf);

        }
    }

    /// <summary>
    /// Builds a new snapshot of the laser states on every read.
    /// </summary>
    List<bool> exlazerState
    {
        get
        {

            return new List<GameObject>(lazers).ConvertAll<bool>(x => x.activeSelf);
        }
    }

    List<PlayerHitBox> hitboxes__;
    /// <summary>
    /// Cached on first use; inactive children are not included, unlike in playerControllers.
    /// </summary>
    public List<PlayerHitBox> hitboxes
    {
        get
        {
            if (hitboxes__ == null)
            {
                hitboxes__ = new List<PlayerHitBox>(GetComponentsInChildren<PlayerHitBox>());
            }
            return hitboxes__;
        }
    }
    List<MonoBehaviour> playerControllers_;
    List<MonoBehaviour> playerControllers
    {
        get
        {
            if (playerControllers_ == null)
            {
                playerControllers_ = new List<MonoBehaviour>();
                playerControllers_.AddRange(GetComponentsInChildren<PlayerMoverDigit>(true));
                playerControllers_.AddRange(GetComponentsInChildren<PlayerHitBox>(true));
            }
            return playerControllers_;
        }
    }

    // model properties

    [HideInInspector]
    bool dead_ = true;
    /// <summary>
    /// Setting true forces garage; setting false leaves garage unchanged.
    /// </summary>
    public bool dead
    {
        get { return dead_; }
        set
        {
            dead_ = value;
            if (dead)
            {
                garage = true;
            }
        }
    }

    public PlayerMoverDigit pmd;
    bool garage_ = false;
    /// <summary>
    /// Entering the garage saves the position into a static that all ships share. Leaving it
    /// outside demo takes over movement from the old Current, becomes Current and moves to that
    /// saved spot, so the new ship appears where the previous one was parked.
    /// </summary>
    public bool garage
    {
        get { return garage_; }

        set
        {
            if (value && !garage_)
            {
                exPlayerPosition = transform.localPosition;
            }
            if (value != garage_ && !demo)
            {
                model.SetActive(!value);
            }
            garage_ = value;
            fixCallbacks();
            if (!value && !demo)
            {
                if (Current) pmd.SwapFrom(Current.pmd);
                Current = this;
                transform.localPosition = exPlayerPosition;
            }
            fixCallbacks();

        }
    }

    public bool demo_ = false;
    public GameObject garageG;
    /// <summary>
    /// Demo ships always show their model. Leaving demo restores visibility from the garage state
    /// and resets the scale.
    /// </summary>
    public bool demo
    {
        get { return demo_; }

        set
        {
            demo_ = value;
            fixCallbacks();
            if (value)
            {
                if (!model.activeSelf) model.SetActive(true);
            }
            else
            {
                if (model.activeSelf)
                {
                    model.SetActive(!garage_);
                    transform.localScale = Vector3.one;
                }
            }
        }
    }


    float speed
    {
        get
        {
            return Time.deltaTime * 300f;
        }
    }

    public List<ICustomWeapon> customWeaponsOnRage = new List<ICustomWeapon>();

    /// <summary>
    /// Shows on this ship the union of every ship's laser states, slot by slot: A [on, off, off]
    /// and B [off, off, on] make A show [on, off, on]. The returned action restores this ship's own
    /// earlier states. Every ship needs at least as many laser children as players[0].
    /// </summary>
    public Action OnRagOn()
    {
        var meCurrentLaz = exlazerState;

        var otherLaz = players.ConvertAll(p => p.exlazerState);
        var agreaillle = new List<bool>();

        for (int i = 0; i < otherLaz[0].Count; i++)
        {
            agreaillle.Add(false);
            for (int j = 0; j < otherLaz.Count; j++)
            {
                agreaillle[i] = agreaillle[i] || otherLaz[j][i];
            }
        }

        for (int i = 0; i < agreaillle.Count; i++)
        {
            lazers[i].SetActive(agreaillle[i]);
        }

        return () => { OnRagOff(meCurrentLaz); };
    }

    public void OnRagOff(List<bool> exlazerStates)
    {
        for (int i = 0; i < exlazerStates.Count; i++)
        {
            lazers[i].SetActive(exlazerStates[i]);
        }
    }


    void OnTick(float lastTickTime)
    {
        if (garage || dead || ConfigIngame.I.please_dont_shot || papierAMusique.paused)
        {
            return;
        }
        if (!CanShoot)
        {
            return;
        }
        // During rage each ship that is alive, or every ship when useDeadShip is set, fires its
        // bullet weapon from this ship's position at its own power level, each keeping its own
        // track timing.
        if (RageMode.instance != null && RageMode.instance.rageOn)
         {
             
             foreach(Player p in players)
             {
                 if(!p.dead    ||   RageMode.instance.useDeadShip)
                 {


                     if (p.currentWeapon >= 0)
                     {
                         p.curWeapon.Tick(transform, ConfigIngame.I.playersBulletSpawnConfig, p.powerUpLevel, this);
                     }
                 }
             }
         }
        else
        {
            if (currentWeapon >= 0)
            {
                curWeapon.Tick(transform, ConfigIngame.I.playersBulletSpawnConfig, powerUpLevel, this);
            }
        }
    }

    /// <summary>
    /// Mounts copies of the other eligible ships' custom weapons on this ship; StopRage destroys
    /// them.
    /// </summary>
    public void StartRage()
    {
        for (int i = 0; i < players.Count; i++)
        {
            if (players[i] != this)
            {

                if(!players[i].dead || RageMode.instance.useDeadShip)
                TryToFireWithCustomWeaponOnRage(players[i]);

            }
        }
    }

    public void StopRage()
    {
        
        StopFireWithCustomWeapons();
    }

     void TryToFireWithCustomWeaponOnRage(Player otherPlayer)
    {
        if (otherPlayer.currentCustomWeapon != null)
        {
            int currentWeaponID = otherPlayer.currentWeaponID;
            GameObject cw = Instantiate(GameLib.I.l_weapons[currentWeaponID].tiersLaser[Data.GetItemTiers(Data.WeaponType.Ship, currentWeaponID)], Vector3.zero, Quaternion.identity);
            ICustomWeapon ccw = cw.GetComponent<ICustomWeapon>();
            ccw.InitInGamePosition(extendedWeaponsContainer.transform);
            cw.SetActive(true);

            customWeaponsOnRage.Add(ccw);
        }
    }

    void StopFireWithCustomWeapons()
    {
        for(int i = 0; i < customWeaponsOnRage.Count; i++)
        {
            customWeaponsOnRage[i].DestroyThis();
        }
        customWeaponsOnRage.Clear();
    }

    private UnityEngine.Color __hitbox = Color.green;

    public static bool newShip = false;

    public bool CanShoot
    {
        get
        {
            return !papierAMusique.paused && !ConfigIngame.levelEnded && !GlobalWeapons.I.overrideWeapon;
        }
    }

    /// <summary>
    /// Priority order: the rage colour during rage or its animation, then the override weapon
    /// colour, then the stored colour.
    /// </summary>
    public Color hitBox
    {
        get
        {
            if (RageMode.instance != null && (RageMode.instance.inAnimation ||  RageMode.instance.rageOn ))
            {


                if (RageMode.instance.recolorBullets)
                {
                    return RageMode.instance.bulletColor;
                }
            }
            if (GlobalWeapons.I != null && GlobalWeapons.I.overrideWeapon)
            {
                return GlobalWeapons.I.overrideColor;
            }
            return __hitbox;
        }
        set
        {

            __hitbox = value;
        }
    }





    [Header("FX")]
    public EmitShootFX shootFX;
    public EmitShootFX hitboxFX;

    void Update()
    {
        if (garage && !demo)
        {
            // Parked ships follow the garage slot marker.
            transform.localPosition = transform.parent.InverseTransformPoint(garageG.transform.position);
        }
        if (Current == this)
        {
            // Before the start timer allows play and outside its animation, or while a new ship
            // arrives with the clock paused, Current covers 2·deltaTime of the remaining distance
            // toward 0.5, 0.35 each frame, about 3% a frame at 60 fps, slowing as it gets close.
            if (!Menu.I.timerBeforeStart.canPlay && !Menu.I.timerBeforeStart.inAnim || (newShip && papierAMusique.paused))
            {
                Vector2 start = transform.localPosition;
                Vector2 end = bullets01.toLocalPosition(new Vector2(0.5f, 0.35f));
                transform.localPosition = (Vector3)Vector2.Lerp(start, end, 2 * Time.deltaTime);
            }
        }
        // Checked every frame, so the pre-good-job start is called on each frame while the
        // condition holds.
        if (Current == this && !dead && ConfigIngame.levelEnded && !newShip && !Score.I.go_txtEvent.activeSelf && !Score.I.go_SOS.activeSelf)
        {
            invulnerable = true;
            Menu.I.pre_goodJob.Start_PreGoodJob(transform);


        }
        // Keeps the hitbox particle alive by emitting a new one whenever none are left.
        if (Current != null && Current == this && !demo && !garage && ConfigIngame.I.particules_hitbox.count == 0)
        {

            hitboxFX.Emit(
                ConfigIngame.I.particules_hitbox, new Vector2(0.5f, 0.5f), 1000f * 0.0075f, hitBox, 1);
        }



    }

    /// <summary>
    /// Point i of n on the unit circle: i 3 and n 12 give angle PI/2, so (0, 1).
    /// </summary>
    Vector2 angular(int i, int n)
    {
        float angle = 2 * Mathf.PI * i / n;
        return new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));
    }

    /// <summary>
    /// Draws a 12-sided outline of hitbox radius around the ship in normalized space.
    /// </summary>
    void OnDrawGizmos()
    {
        Vector2 center01 = bullets01.to01Position(transform.localPosition);
        int nLine = 12;
        for (int i = 0; i < nLine; i++)
        {
            bullets01.DrawGizmosLine(center01, angular(i, nLine) * HitboxSize, angular(i + 1, nLine) * HitboxSize);
        }

    }



}
