/*
 * Shows progress through one stage of the infinite mode as an image fill. It is timed on the
 * PapierAMusique clock of mode, not on Unity time. Restart records the start and the stage
 * duration, and Actualize returns and shows the fraction done.
 */
using UnityEngine;
using UnityEngine.UI;

public class InfiniteProgressionBar : MonoBehaviour
{
    public static InfiniteProgressionBar instance;

    public PapierAMusique.Mode mode = PapierAMusique.Mode.Normal;
    [Header("Stage duration (seconds on the clock)")]
    public float baseDuration = 30f;
    public float durationPerStage = 1f;
    public float maxDuration = 60f;

    [Header("Linking")]
    public Image fill;
    public Text txt_stage;

    int stage;
    float start;
    float duration;

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        if (instance == this)
            instance = null;
    }

    float time
    {
        get { return PapierAMusique.I(mode).time; }
    }

    public void Restart(int stage)
    {
        this.stage = stage;
        start = time;
        // From stage 2 on, the duration grows by durationPerStage, capped at maxDuration. With the
        // defaults, stage 1 lasts 30 s, stage 11 lasts 40 s, and stage 31 or later lasts 60 s.
        duration = Mathf.Min(maxDuration, baseDuration + durationPerStage * Mathf.Max(0, stage - 1));
        if (txt_stage != null)
            txt_stage.text = stage.ToString();
        Show(0);
    }

    // the part of the stage done: exactly 1 once the stage is over
    public float Actualize()
    {
        float p = duration <= 0 ? 1f : Mathf.Clamp01((time - start) / duration);
        Show(p);
        return p;
    }

    void Show(float p)
    {
        if (fill != null)
            fill.fillAmount = p;
    }
}
