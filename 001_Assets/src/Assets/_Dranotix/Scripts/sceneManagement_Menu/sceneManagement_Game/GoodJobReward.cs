/*
 * Grants an end-of-level reward of coins, XP and crystals to the saved totals and counts each
 * amount up on screen. SetVisible adds the amounts at once, then runs a coroutine that redraws the
 * "+N" texts along the curve after a delay. Stopping early, or disabling the object, jumps the
 * texts to their final values.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class GoodJobReward : MonoBehaviour
{
    [Header("Rows")]
    public GameObject go_coins;
    public GameObject go_xp;
    public GameObject go_crystals;

    [Header("Texts")]
    public Text txt_coins;
    public Text txt_xp;
    public Text txt_crystals;

    [Header("Anim")]
    public float defaultDelay = 0.5f;
    public float defaultDuration = 1f;
    public AnimationCurve curve = AnimationCurve.EaseInOut(0, 0, 1, 1);

    private int _coins, _xp, _crystals;
    private IEnumerator _anim;

    private static GoodJobReward _instance;
    public static GoodJobReward instance
    {
        get
        {
            if (_instance == null)
                _instance = FindObjectOfType<GoodJobReward>();
            return _instance;
        }
    }

    void Awake()
    {
        _instance = this;
    }

    void OnDestroy()
    {
        if (_instance == this)
            _instance = null;
    }

    public void SetVisible(int coins, int xp, int crystals)
    {
        SetVisible(coins, xp, crystals, defaultDelay, defaultDuration);
    }

    /// <summary>
    /// Gives the coins, XP and crystals to the player and counts them up on screen after delay, over duration.
    /// </summary>
    public void SetVisible(int coins, int xp, int crystals, float delay, float duration)
    {
        // A count still running from a previous call snaps to its final values before the new
        // amounts replace them.
        StopAllAnims();

        _coins = coins;
        _xp = xp;
        _crystals = crystals;

        // The reward is saved here, not when the count ends, so each call adds again even if no
        // animation plays.
        if (coins != 0)
            Data.I.pref_coins.val += coins;
        if (xp != 0)
            Data.I.pref_playerExp.val += xp;
        if (crystals != 0)
            Data.I.pref_crystals.val += crystals;

        gameObject.SetActive(true);
        // Each row appears only for a positive amount.
        if (go_coins) go_coins.SetActive(coins > 0);
        if (go_xp) go_xp.SetActive(xp > 0);
        if (go_crystals) go_crystals.SetActive(crystals > 0);

        Display(0);
        // Coroutines cannot start on an inactive object. If the object is still inactive after
        // SetActive (for example, under an inactive parent), the final values are shown at once.
        if (isActiveAndEnabled)
            StartCoroutine(_anim = Anim(delay, duration));
        else
            Display(1);
    }

    public void StopAllAnims()
    {
        if (_anim != null)
        {
            StopCoroutine(_anim);
            _anim = null;
            Display(1);
        }
    }

    void OnDisable()
    {
        // Disabling in the middle of a count leaves the final amounts displayed.
        StopAllAnims();
    }

    void Display(float t)
    {
        if (txt_coins) txt_coins.text = "+" + Mathf.RoundToInt(_coins * t);
        if (txt_xp) txt_xp.text = "+" + Mathf.RoundToInt(_xp * t);
        if (txt_crystals) txt_crystals.text = "+" + Mathf.RoundToInt(_crystals * t);
    }

    IEnumerator Anim(float delay, float duration)
    {
        if (delay > 0)
            yield return new WaitForSeconds(delay);

        float lerp = 0;
        while (lerp < 1)
        {
            // A zero or negative duration finishes in a single step. At 60 fps a duration of 1
            // takes about 60 frames.
            lerp += duration > 0 ? Time.deltaTime / duration : 1;
            Display(curve.Evaluate(Mathf.Clamp01(lerp)));
            yield return null;
        }
        Display(1);
        _anim = null;
    }
}
