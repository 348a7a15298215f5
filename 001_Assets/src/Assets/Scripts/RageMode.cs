/*
 * AddDamage fills a gauge up to damageToFill. A full gauge starts a delay of animationTime, after
 * which Update turns rage on for rageTime on the mode's PapierAMusique clock, with Time.time used
 * when there is none. The current Player gets StartRage and StopRage. value feeds the bar: the
 * fill ratio before rage, the time left during it. Clear, on death or deactivation, resets
 * everything.
 */
using UnityEngine;
using System;

public class RageMode : MonoBehaviour
{
    public static RageMode instance;

    [Header("Rules")]
    // damage to give to the ennemies to fill the bar
    public int damageToFill = 20000;
    // seconds of rage, on the clock
    public float rageTime = 5f;
    // seconds between the bar being full and the rage
    public float animationTime = 0.5f;
    public PapierAMusique.Mode mode = PapierAMusique.Mode.Normal;
    // in rage, the dead ships fire too
    public bool useDeadShip = false;
    public bool recolorBullets = true;
    public Color bulletColor = new Color(1f, 0.2f, 0.1f, 1f);

    [Header("Linking")]
    public RageBar bar;

    // the rage mode is on in this game (the debug button switches it)
    public bool DEBUG_isActivate = true;

    [NonSerialized]
    public bool rageOn;
    [NonSerialized]
    public bool inAnimation;

    /// <summary>
    /// Damage gathered so far, capped at damageToFill.
    /// </summary>
    int damage;
    /// <summary>
    /// Clock time when the current step, delay or rage, began; both timers count from it.
    /// </summary>
    float stepStart;
    /// <summary>
    /// Kept so StopRage reaches the player rage was started on, even if Player.Current changes.
    /// </summary>
    Player ragePlayer;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        if (DEBUG_isActivate)
            Activate();
        else
            Desactivate();
    }

    void OnDestroy()
    {
        if (instance == this)
            instance = null;
    }

    PapierAMusique clock
    {
        get { return PapierAMusique.I(mode); }
    }

    float time
    {
        get
        {
            var c = clock;
            return c ? c.time : Time.time;
        }
    }

    public float value
    {
        get
        {
            if (rageOn)
                return 1f - Mathf.Clamp01((time - stepStart) / rageTime);
            // 5000 of 20000 gives 0.25; a damageToFill of 0 or less reads as empty.
            return damageToFill <= 0 ? 0f : Mathf.Clamp01((float)damage / damageToFill);
        }
    }

    public void Activate()
    {
        DEBUG_isActivate = true;
        if (bar != null)
            bar.Activate();
        Actualize();
    }

    public void Desactivate()
    {
        Clear();
        DEBUG_isActivate = false;
        if (bar != null)
            bar.Desactivate();
    }

    public void AddDamage(int dmg)
    {
        // No filling while off, during rage or during the delay before it.
        if (!DEBUG_isActivate || rageOn || inAnimation || dmg <= 0)
            return;

        // The overflow of the hit that fills the bar is lost.
        damage = Mathf.Min(damage + dmg, damageToFill);
        if (damage >= damageToFill)
        {
            inAnimation = true;
            // Rage does not start here; Update starts it once animationTime has passed.
            stepStart = time;
            if (Score.I != null)
                Score.I.ShowTextEvent(Score.TextType.Rage, -1);
        }
        Actualize();
    }

    public void OnDeath()
    {
        Clear();
    }

    void Clear()
    {
        if (rageOn)
            StopRage();
        inAnimation = false;
        damage = 0;
        Actualize();
    }

    void StartRage()
    {
        inAnimation = false;
        rageOn = true;
        stepStart = time;
        ragePlayer = Player.Current;
        if (ragePlayer)
            ragePlayer.StartRage();
    }

    void StopRage()
    {
        rageOn = false;
        damage = 0;
        if (ragePlayer)
            ragePlayer.StopRage();
        ragePlayer = null;
    }

    void Update()
    {
        // StartRage resets stepStart, so the rage time counts from the end of the delay.
        if (inAnimation && time - stepStart >= animationTime)
            StartRage();
        else if (rageOn && time - stepStart >= rageTime)
            StopRage();
        Actualize();
    }

    void Actualize()
    {
        // Desactivate runs Clear while still active, so the bar gets the emptied value before it
        // is turned off.
        if (bar != null && DEBUG_isActivate)
            bar.Actualize(value, rageOn);
    }
}
