using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;

/// <summary>
/// Fills a card gauge ("count/required") from its old count to its new one, then shows the saved state.
/// </summary>
public class GaugeAnim : MonoBehaviour
{
    public float duration = 0.75f;
    public AnimationCurve curve = AnimationCurve.EaseInOut(0, 0, 1, 1);
    public RefAudioClip sfx_gauge;

    public bool inAnim { get; private set; }

    IEnumerator anim;
    Slider gauge;
    Text txt_gauge;
    Data.WeaponType type;
    int id;

    /// <summary>
    /// Animates the gauge of the card (type, id) for amount new cards.
    /// With addAmount, current is the count before the gain; without, current already holds the gain.
    /// </summary>
    public void IncrementGauge(Slider gauge, Text txt_gauge, Data.WeaponType type, int id, int current, int amount, bool addAmount, float delay = 0, Action finishCallback = null)
    {
        StopAnim();
        this.gauge = gauge;
        this.txt_gauge = txt_gauge;
        this.type = type;
        this.id = id;
        int from = addAmount ? current : current - amount;
        Show(GetTiers(), from, Data.NbCardsRequired(type, id));
        inAnim = true;
        StartCoroutine(anim = Animate(from, from + amount, delay, finishCallback));
    }

    /// <summary>Ends the animation at once, on the saved state.</summary>
    public void StopAnim()
    {
        if (anim != null)
        {
            StopCoroutine(anim);
            anim = null;
        }
        if (inAnim)
            ShowSaved();
        inAnim = false;
    }

    int GetTiers()
    {
        return Data.GetItemTiers(type, id);
    }

    IEnumerator Animate(int from, int to, float delay, Action finishCallback)
    {
        if (delay > 0)
            yield return new WaitForSeconds(delay);
        if (sfx_gauge != null && !string.IsNullOrEmpty(sfx_gauge.username))
            SoundEventManager.I.PlayMulti(sfx_gauge, 0);
        int tiers = GetTiers();
        int required = Data.NbCardsRequired(type, id);
        float lerp = 0;
        while (lerp < 1)
        {
            lerp += Time.deltaTime / Mathf.Max(duration, 0.0001f);
            float k = curve.Evaluate(Mathf.Clamp01(lerp));
            Show(tiers, Mathf.RoundToInt(Mathf.Lerp(from, to, k)), required);
            yield return null;
        }
        ShowSaved();
        anim = null;
        inAnim = false;
        if (finishCallback != null)
            finishCallback();
    }

    void ShowSaved()
    {
        Show(GetTiers(), Data.I.pref_nb(type)[id], Data.NbCardsRequired(type, id));
    }

    void Show(int tiers, int nb, int required)
    {
        nb = Mathf.Max(0, nb);
        bool full = tiers >= Data.maxTransfoItem || nb >= required;
        if (txt_gauge != null)
            txt_gauge.text = full ? "MAX" : nb + "/" + required;
        if (gauge != null)
            gauge.value = full ? 1 : (float)nb / required;
    }
}
