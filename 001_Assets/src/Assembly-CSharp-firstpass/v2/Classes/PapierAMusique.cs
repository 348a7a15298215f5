/*
 * Runs a separate musical clock for each Mode. Each clock advances its own time by Unity's frame
 * time times a rate that eases smoothly between values, and fires tickCallbacks every twelfth of a
 * beat. I(mode) lazily creates one component per mode on the PapierAMusiqueFactory object, and the
 * static members fan out over the modes through I. Pausing, freezing and rhythm changes all work
 * by replacing the private Timer, which carries the current time forward. A second tick stream,
 * tickCallbacks_demo, follows unscaled Time.time instead.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class PapierAMusique : MonoBehaviour
{
    /// <summary>
    /// TimeUnit values are tick counts with twelve per Noire, matching timeTick's split of a beat
    /// into 12. Mode values double as indices into I_.
    /// </summary>
    public enum TimeUnit { NoTime, QuadrupleTierce = 1, DoubleTierce = 2, DoubleCroche = 3, Tierce = 4, Croche = 6, Noire = 12, Blanche = 24, TripleNoire = 36, DoubleBlanche = 48 }
    public enum Mode { Freezable = 0, Normal = 1, BG = 2, Demo = 3 }
    private const int NB_INSTANCES = 4;
    [SerializeField]
    private Mode mode;

    public override string ToString()
    {
        return "PapierAMusique.I(" + mode + ", " + timer + ")";
    }


    private static GameObject dad;
    private static PapierAMusique[] I_;
    /// <summary>
    /// Returns null outside play mode or when no object named PapierAMusiqueFactory exists;
    /// otherwise the instance for m is created once and cached. AddComponent can already run Awake
    /// and OnEnable (and so Init) while mode still holds its default, Freezable. That is why mode
    /// is set and Init is called again afterwards.
    /// </summary>
    public static PapierAMusique I(Mode m)
    {
        if (!Application.isPlaying)
        {
            return null;
        }
        if (I_ == null)
        {
            I_ = new PapierAMusique[4];
        }
        int k = (int)m;

        if (I_[k] == null)
        {
            if (!dad)
            {
                dad = GameObject.Find("PapierAMusiqueFactory");
            }
            if (dad)
            {
                I_[k] = dad.AddComponent<PapierAMusique>();
                I_[k].mode = m;
                I_[k].Init();
            }
        }

        return I_[k];

    }

    public static bool Paused
    {
        set
        {
            for (int i = 0; i < NB_INSTANCES; i++)
            {
                I((Mode)i).paused = value;
            }
        }
    }

    private static bool _truePause = false;
    public static bool truePause
    {
        get { return _truePause; }
        set
        {
            // Repeated values are ignored. Turning it on switches the non-Demo clocks at once to
            // rate 0, with no easing.
            if (_truePause == value)
            {
                return;
            }
            _truePause = value;
            for (int i = 0; i < NB_INSTANCES; i++)
            {
                if (i == (int)Mode.Demo)
                {
                    continue;
                }
                PapierAMusique p = I((Mode)i);
                if (value)
                {
                    p.timer = new Timer(p.timer.t, 0);
                }
                else
                {
                    // Setting paused may already swap the timer, but the next line replaces it
                    // anyway. The result eases from the previous target of 0 toward
                    // pausedTimeScale.
                    p.paused = true;
                    p.timer = new Timer(p, p.timer, pausedTimeScale);
                }
            }

        }
    }



    private struct LinkedCoroutine
    {
        public Coroutine c; public MonoBehaviour s;
        public LinkedCoroutine(Coroutine c_, MonoBehaviour s_) { c = c_; s = s_; }
    }

    /// <summary>
    /// Coroutines registered here with their owner are stopped by Reset. Reset skips owners that no
    /// longer exist, then empties the list.
    /// </summary>
    private static List<LinkedCoroutine> _linked = new List<LinkedCoroutine>();
    public static void Link(Coroutine c, MonoBehaviour s)
    {
        _linked.Add(new LinkedCoroutine(c, s));
    }




    /// <summary>
    /// Rate used while paused: the clock keeps crawling at one twentieth speed instead of stopping.
    /// </summary>
    public static float pausedTimeScale = 0.05f;

    public static void InitAll()
    {
        for (int i = 0; i < NB_INSTANCES; i++)
        {
            I((Mode)i).Init();
        }
    }

    public static void Reset()
    {

        for (int i = 0; i < _linked.Count; i++)
        {
            if (_linked[i].s != null)
            {
                _linked[i].s.StopCoroutine(_linked[i].c);
            }
        }
        _linked.Clear();
    }

    public static void ResetTimeScales()
    {
        for (int i = 0; i < NB_INSTANCES; i++)
        {
            I((Mode)i).resetTimeScales();
        }
    }



    /// <summary>
    /// Holds a clock position t and eases its rate from tfrom to tend around time start, along a
    /// logistic curve of steepness a. The two-value constructor gives a constant rate. The other
    /// constructors continue an earlier timer and pick start so the rate does not jump.
    /// </summary>
    private class Timer
    {
        public float t;
        private float tfrom, tend, start;
        private float a = 3.6f;
        public float maxTimeTtrans = 0.15f;
        public Timer(float t, float timeScale)
        {
            tend = timeScale;
            tfrom = timeScale;
            this.t = t;
        }

        public Timer(PapierAMusique pap, Timer exTimer, float timeScale)
        {
            // The old target becomes the new starting rate. start is searched within 0.15 of the
            // current time, so the new curve begins at the rate the old timer had at this moment.
            tfrom = exTimer.tend;
            tend = timeScale;
            t = exTimer.t;
            findStart(exTimer.timeScale, t - maxTimeTtrans, t + maxTimeTtrans);
        }

        public Timer(PapierAMusique pap, Timer exTimer, float timeScale, float a)
        {
            this.a = a;
            tfrom = exTimer.tend;
            tend = timeScale;
            t = exTimer.t;
            findStart(exTimer.timeScale, t - maxTimeTtrans, t + maxTimeTtrans);
        }

        private float cmpTimeScale(float start)
        {
            // At t == start both weights are 1/2, so easing from 1 to 0.05 gives 0.525. One unit
            // of t after start, with a = 3.6, the weights are about 0.027 and 0.973, giving
            // roughly 0.075.
            return tfrom / (1 + Mathf.Exp(a * (t - start)))
                 + tend / (1 + Mathf.Exp(-a * (t - start)));
        }
        public float timeScale
        {
            get { return cmpTimeScale(start); }
        }

        public override string ToString()
        {
            return "timer(" + tfrom + ", " + tend + ", " + start + ")";
        }

        public void Update()
        {
            float ts = timeScale;
            // A rate of 0 stops the clock; a rate of 0.05 moves it at one twentieth of real speed.
            t += Time.deltaTime * ts;
        }

        /// <summary>
        /// Bisects on start so that cmpTimeScale(start) equals targetTimeScale, with at most 10
        /// halvings. The 0.3-wide bracket only shrinks to about 0.0003, so the count limit ends the
        /// loop before the 0.0001 tolerance does. The parameter a here is a bracket end and shadows
        /// the steepness field.
        /// </summary>
        private void findStart(float targetTimeScale, float a, float b)
        {
            //dicho
            for (int c = 0; Mathf.Abs(b - a) > 0.0001f && c < 10; c++)
            {
                float m = (a + b) / 2;
                float f0a = cmpTimeScale(a) - targetTimeScale;
                float f0b = cmpTimeScale(b) - targetTimeScale;
                float f0m = cmpTimeScale(m) - targetTimeScale;
                if (f0a == 0)
                {
                    b = a;
                }
                else if (f0b == 0)
                {
                    a = b;
                }
                else if (Mathf.Sign(f0a) != Mathf.Sign(f0b))
                {
                    if (Mathf.Sign(f0a) != Mathf.Sign(f0m)) { b = m; }
                    else { a = m; }
                }
                else
                {
                    // Both ends miss on the same side when the target is out of reach. For
                    // example, easing 1 to 0.05 from an old rate of 1 only reaches about 0.65
                    // within the bracket. The search then narrows toward the end with the smaller
                    // error.
                    if (Mathf.Abs(f0a) < Mathf.Abs(f0b)) { b = m; }
                    else { a = m; }
                }
            }
            start = (a + b) / 2;
        }
    }


    private Timer timer;
    public event Action<float> tickCallbacks = (float f) => { };
    public float bpm = 100;
    public event Action<float> tickCallbacks_demo = (float f) => { };


    /// <summary>
    /// Clock time at which Freeze was called; -1 means no freeze is active.
    /// </summary>
    private float FrozeStart;

    /// <summary>
    /// Starts true, so the first Init's paused = true returns early before any timer exists.
    /// </summary>
    private bool paused_ = true;

    private bool _locked = false;

    public event Action<bool> SetPause = (bool p) => { };
    private ParticleSystem[] ps;
    private int indice_ps = 0;

    private float lastBattement_demo;

    private void OnEnable()
    {
        Init();
    }

    private void Awake()
    {
        SetPause += ManagePS;

        lastBattement_demo = Time.time;
    }
    public float timeScale
    {
        get { return timer.timeScale; }
    }


    private float lastBattement = 0;
    // Update is called once per frame
    void Update()
    {
        timer.Update();
        if (FrozeStart > 0 && !freezed)
        {
            // The freeze window has ended, so the clock eases back to the paused rate or to full
            // speed.
            timer = new Timer(this, timer, paused ? pausedTimeScale : 1);
            FrozeStart = -1;
        }

        float tt = timeTick;
        int nb = 0;
        // Fires one callback per whole tick elapsed, so a long frame or a high rate produces
        // several in a row. lastBattement moves in exact tick steps, so no remainder is lost.
        // Example: bpm 100 gives a tick of 0.05; 0.12 of clock time fires two callbacks and leaves
        // 0.02 pending.
        while (timer.t - lastBattement > tt)
        {
            nb++;
            lastBattement += tt;
            tickCallbacks(lastBattement);

        }

        nb = 0;
        // Demo ticks use real time and ignore this clock's rate and pauses, but share the same
        // tick length.
        while (Time.time - lastBattement_demo > tt)
        {
            nb++;
            lastBattement_demo += tt;
            tickCallbacks_demo(lastBattement_demo);

        }


    }



    public void Freeze()
    {
        // Eases toward GameLib.I.freezeFactor and records when the freeze began.
        timer = new Timer(this, timer, GameLib.I.freezeFactor);
        FrozeStart = timer.t;
    }

    public bool freezed
    {
        get
        {
            // Only the Freezable clock can be frozen. The window is measured in clock time and
            // scaled by freezeFactor, so it spans about FrozeTime real seconds once the rate has
            // settled.
            return mode == Mode.Freezable && FrozeStart > 0 && FrozeStart + GameLib.I.FrozeTime * GameLib.I.freezeFactor > timer.t;
        }
    }

    public float time
    {
        get
        {
            return timer.t;
        }
    }

    public float deltaTime
    {
        get { return timer.timeScale * Time.deltaTime; }
    }
    public bool paused
    {
        get { return paused_; }
        set
        {
            if (value == paused_)
            {
                return;
            }
            paused_ = value;
            // The new value is stored first. When locked, the timer, the pause panel and SetPause
            // are all left untouched.
            if (_locked)
            {
                return;
            }
            if (!paused_)
            {
                // The Freezable clock refuses to unpause until Menu.I.timerBeforeStart.canPlay
                // allows it, reverting without firing SetPause.
                if (mode == Mode.Freezable && !Menu.I.timerBeforeStart.canPlay)
                {
                    paused_ = true;
                    return;
                }
                timer = new Timer(this, timer, freezed ? GameLib.I.freezeFactor : 1);
                Menu.I.pan_Pause.SetActive(false);
            }
            else
            {
                timer = new Timer(this, timer, pausedTimeScale);
                Menu.I.pan_Pause.SetActive(true);
            }
            SetPause(value);
        }
    }

    public float timeTick
    {
        // 60 / bpm is one beat in seconds, split into 12 ticks; bpm 100 gives 0.05. While frozen,
        // the tick is divided by freezeFactor.
        get { return 60 / bpm / 12 / (freezed ? GameLib.I.freezeFactor : 1); }
    }

    public void Init()
    {
        lastBattement = 0;
        paused = true;
        // The Freezable clock starts stopped at rate 0, the others at full rate, and both begin at
        // time 0.
        if (mode == Mode.Freezable)
        {
            timer = new Timer(0, 0);
        }
        else
        {
            timer = new Timer(0, 1);
        }

        FrozeStart = -1;




    }

    public void SlowDeath()
    {
        // This method and the next two change the rate instantly, with no easing, and keep the
        // current time.
        timer = new Timer(timer.t, pausedTimeScale);
    }

    public void ChangeRythm(float targetTimeScale)
    {
        timer = new Timer(timer.t, targetTimeScale);
    }
    public void BackToNormal()
    {
        timer = new Timer(timer.t, 1);
    }


    public void resetTimeScales()
    {
        // Pausing may start an ease toward pausedTimeScale, but the constant-rate timer set below
        // replaces it.
        paused = true;
        if (mode == Mode.Freezable)
        {
            timer = new Timer(timer.t, 0);
        }
        else
        {
            timer = new Timer(timer.t, 1);
        }
    }

    public void timePS(ParticleSystem p)
    {
        if (ps == null)
        {
            // A 1000-slot registry. Every call appends, even for a system already registered;
            // ManagePS later compacts out destroyed systems.
            ps = new ParticleSystem[1000];
        }
        if (paused && !p.isPaused)
        {
            p.Pause();
        }
        else if (!paused && p.isPaused)
        {
            p.Play();
        }
        ps[indice_ps++] = p;
    }

    private void ManagePS(bool paused)
    {
        // Walks backward, so a destroyed entry can be overwritten by the last registered system,
        // which has already been visited.
        for (int i = indice_ps - 1; i >= 0; i--)
        {
            ParticleSystem p = ps[i];
            if (p)
            {
                if (paused && p.isPlaying)
                {
                    p.Pause();
                }
                else if (!paused && p.isPaused)
                {
                    p.Play();
                }
            }
            else
            {
                indice_ps--;
                ps[i] = ps[indice_ps];
            }

        }
    }


    public static string tick2String(int noiressur12)
    {
        // A measure is 48 ticks, four beats of 12. For example, 100 gives measure 2, beat 0, tick
        // 4, so "2:0/4", while 96 gives "2:0".
        int mesure = noiressur12 / (2 * 24);
        int temps = (noiressur12 / 12) % 4;
        int tic = noiressur12 % 12;
        string res = mesure + ":" + temps;
        return tic == 0 ? res : res + "/" + tic;

    }
}
