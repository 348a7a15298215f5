/*
 * Describes one playable sound and runs its playback as a state machine. Play or PlayLoop bind it
 * to an AudioSource and register it once with SoundEventManager. Each Step call then advances
 * waiting, playing, looping or fading out, and returns false once the sound has ended. Volume
 * follows an envelope over the fraction of the clip played, scaled by globalMulVolume and an
 * optional volume preference. dup copies a config into a pooled instance and Collect returns it,
 * which endPlay does when freeconfig was passed.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

[Serializable]
public class AudioClipConfig
{
    public ScriptFieldPlayerPreferenceFloat preferenceVolumeScaler;

    /*
     * une loop a un début un milieu et une fin. Le début se joue au début de la musique. Le milieu se repète en boucle jusqu'à ce qu'on demande d'arreter la musique. La fin et l'arret du déclanchent au demarrage de l'arret
     * loopClip.clipFinal.loopStart is start moment
     * loopClip.clipFinal.loopEnd is stop moment
     * loopClip.clipEnd.fadeOutTime determine length of fade out
     * point de repetition laissé à 0 mais il faut regarder si stop est pus qu'une durée et dans ce cas on jouerait [clipFinal]*1 + [clipEnd] + 1-fadeout
     */

    public UnityEngine.AudioClip clip;

    /// <summary>
    /// In play mode the clip is loaded once through ResLoader's cache and kept in clip. In the
    /// editor a missing clip is loaded straight from Resources on every read and is not stored.
    /// </summary>
    public UnityEngine.AudioClip Clip
    {
        get
        {
            if (Application.isPlaying)
            {
                if (!clip)
                    clip = ResLoader.I.Get<AudioClip>(clipRes);

                return clip;
            }
            else if (clip)
                return clip;
            return Resources.Load<AudioClip>(clipRes.res);
        }
        set
        {
            clip = value;
        }
    }

    public ResRef clipRes;
    public string username;
    public float fadeInTime;

    public float minRandomPitchAmplitude;
    public float maxRandomPitchAmplitude;
    public float forcePitch;
    public float currentPitch;

    //random pitch garde le son à la meme hauteur, juste on joue celle ci plus haute ou plus grave à chaque fois
    //no pitch joue le son tel quel
    //forcepitch joue le son à une hauteur predefinie
    public enum PitchMode { NoPitch, ForcePitch, RandPitch}
    public PitchMode pitchMode;

    public float globalMulVolume = 1.0f;

    public float fadeOutTime = 1.0f;

    /// <summary>
    /// Playback duration in seconds after pitch: a 2 s clip at forcePitch 2 lasts 1 s. RandPitch
    /// uses currentPitch, which preplayPitch sets before each play.
    /// </summary>
    public float length{
    get
    {
        if (!Clip)
            return 0;
        var l = Clip.length;
        if (pitchMode == PitchMode.ForcePitch)
            return l / forcePitch;
        else if (pitchMode == PitchMode.NoPitch)
            return l;
        else
            return l / currentPitch;
    }
    }

    //provoque parfois des bruits de click non naturel, en plus de ne pas fonctionner en mode pitched
    public float volume(float percent, float fadeInTime, float fadeOutTime)
    {
        // fadeInTime and fadeOutTime are fractions of length, not seconds, and an unbound
        // preference scales by 1. With both scales at 1: fadeIn 0.1 at percent 0.05 gives 0.5, and
        // fadeOut 0.8 at percent 0.9 gives 1 - 0.1/0.2 = 0.5. The default fadeOutTime of 1 means
        // no fade-out before the end.
        float prefval = preferenceVolumeScaler.f == null ? 1 : preferenceVolumeScaler.f.val;
        if (percent < fadeInTime)
            return globalMulVolume * percent / fadeInTime * prefval;

        if (percent > fadeOutTime)
            return globalMulVolume * (1 - ((percent - fadeOutTime) / (1 - fadeOutTime))) * prefval;

        return globalMulVolume * prefval;
    }

    public float volume(float percent)
    {
        return volume(percent, fadeInTime, fadeOutTime);
    }

    /* launch by pause event. */
    public void clean()
    {
        // Clears runtime state without stopping the AudioSource or changing state. Since isPlaying
        // becomes false, the next Play registers with the manager again.
        source = null;
        isPlaying_ = false;
        playPercent_ = 0;
    }

    public float lockedTime = 0.05f;
    //score calculation: next added pushForward f if push < lockedTime push = lockedTime + f else push += f. 
    public float dontPlayLockedBefore = float.MinValue;

	public float time
	{
		get
		{
			if (Application.isPlaying)
				return Time.time;
			else
			{
				var t = System.DateTime.Now.TimeOfDay;
				return (float)t.TotalSeconds;
			}
		}
	}

    float playPercent_;
    public float playPercent
    {
        get
        {
            return playPercent_;
        }
    }

    public float playedTime{
    get{
        if (source == null)
            Debug.LogError("trying to access " + username + ".playedTime but the sound is not playing");
        return source == null ? 0: source.time;
    }
    }

    bool isPlaying_;
    public bool isPlaying { get { return isPlaying_; } }

    public AudioSource source { get; private set; }//audio source qui comprend une position et ignoreListenererVolume et peut etre dans le mvt d'un objet. 

    static Stack<AudioClipConfig> trash = new Stack<AudioClipConfig>();
    /// <summary>
    /// Reuses a pooled instance when one is available. Init copies the settings, but not runtime
    /// state such as source, state or isPlaying.
    /// </summary>
    public AudioClipConfig dup()
    {
        var a = trash.Count == 0 ? new AudioClipConfig() : trash.Pop();
        a.Init(this);
        return a;
    }

    public AudioClipConfig Init(AudioClipConfig c)
    {
        pitchMode = c.pitchMode;
        globalMulVolume = c.globalMulVolume;
        fadeInTime = c.fadeInTime;
        fadeOutTime = c.fadeOutTime;
        minRandomPitchAmplitude = c.minRandomPitchAmplitude;
        maxRandomPitchAmplitude = c.maxRandomPitchAmplitude;
        forcePitch = c.forcePitch;
        currentPitch = c.currentPitch;
        clip = c.clip;
        clipRes = c.clipRes;
        username = c.username;
        preferenceVolumeScaler = c.preferenceVolumeScaler;
        lockedTime = c.lockedTime;
        dontPlayLockedBefore = c.dontPlayLockedBefore;
        return this;
    }

    public void Collect()
    {
        trash.Push(this);
    }

    //on choisit de jouer avec plus aigue ou plus grave
    void preplayPitch()
    {
        if (pitchMode == PitchMode.RandPitch) {
            // Float Random.Range includes both bounds, so min -0.2 and max 0.2 give a pitch
            // between 0.8 and 1.2.
            currentPitch = 1 + UnityEngine.Random.Range(minRandomPitchAmplitude, maxRandomPitchAmplitude);
            source.pitch = currentPitch;
        } else if (pitchMode == PitchMode.ForcePitch) {
            source.pitch = forcePitch;
        } else if (pitchMode == PitchMode.NoPitch) {
            source.pitch = 1.0f;
        }
    }

    Action onFinish;

    public void PlayLoop(AudioSource audiosource, Action onFinish, float delay = 0, float startTime = 0)
    {
        this.delay = delay;
        this.startTime = startTime;

        // Unlike Play, a loop never frees its AudioSource or returns its config to the pool when
        // it ends.
        freeaudio = false;
        freeconfig = false;
        this.onFinish = onFinish;

        source = audiosource;
        audiosource.loop = true;
        audiosource.clip = Clip;

        fadeOutTimeOverrided = fadeOutTime;

        preplayPitch();

        // startWait is backdated by startTime, so startTime counts toward the delay: delay 1 with
        // startTime 0.3 starts playback 0.7 s later.
        startWait = time - startTime;
        playPercent_ = 0;
        state = State.WaitStartPlayLoop;

        // Registers with the manager only once; replaying while already playing just resets this
        // instance's state.
        if (!isPlaying_)
        {
            isPlaying_ = true;
            SoundEventManager.I.Add(this);
        }
    }

    /// <summary>
    /// onFinish must not be null, since endPlay calls it without a check.
    /// </summary>
    public void Play(AudioSource audiosource, Action onFinish, float delay = 0, float startTime = 0, bool freeaudio = false, bool freeconfig = false)
    {
        this.source = audiosource;
        this.delay = delay;
        this.startTime = startTime;
        this.freeaudio = freeaudio;
        this.freeconfig = freeconfig;
        this.onFinish = onFinish;
        
        audiosource.clip = Clip;
        audiosource.loop = false;

        fadeOutTimeOverrided = fadeOutTime;

        preplayPitch();

        startWait = time - startTime;
        playPercent_ = 0;
        state = State.WaitStart;

        if (!isPlaying_)
        {
            isPlaying_ = true;
            SoundEventManager.I.Add(this);
        }
    }

    void setstartforstop(float fadeOutTime)
    {
        // If stopped during fade-in, start is backdated so the fade-out begins at the current
        // volume. Example: fadeInTime 0.2, playPercent 0.1 (volume 0.5) and fade-out 0.8. Step
        // then computes percent 0.9, which is volume 0.5 again, and the sound ends after 0.1 of
        // length.
        fadeOutTimeOverrided = fadeOutTime;
        if (playPercent_ < fadeInTime)
            start = time - (1f - fadeOutTimeOverrided) * length * (1f - playPercent_ / fadeInTime);
        else
            start = time;
    }

    public void Stop()
    {
        setstartforstop(fadeOutTime);
        state = State.Stopped;
    }

    public void StopLoop(float fadeOutTime)
    {
        setstartforstop(fadeOutTime);
        state = State.StopLoop;
    }

    public void StopLoop()
    {
        StopLoop(fadeOutTime);
    }

    // return continue 
    public bool Step()
    {
        switch (state) {
            case State.WaitStart:
                if (time - startWait >= delay) {
                    start = time;
                    // startTime 1.5 with delay 1 starts playback at once, 0.5 s into the clip; a
                    // startTime below the delay starts from 0.
                    source.time = Mathf.Max(0, startTime - delay);
                    source.volume = volume(0);
                    source.Play();
                    state = State.Play;
                }
                return true;
            case State.WaitStartPlayLoop:
                if (time-startWait >= delay) {
                    // start is backdated by startTime so that playPercent counts from the clip's
                    // beginning.
                    start = time - startTime;
                    source.time = startTime;
                    source.volume = volume(0);
                    source.Play();
                    state = State.InLoop;
                }
                return true;
            case State.InLoop:
                playPercent_ = (time - start) / length;
                // Clamping at fadeOutTime keeps a loop from fading out on its own. playPercent
                // keeps growing past 1, so only the first pass fades in.
                source.volume = volume(Mathf.Min(playPercent_, fadeOutTime));
                return true;
            case State.StopLoop:
                // Maps elapsed stop time onto the fade-out range: 0 s gives fadeOutTimeOverrided,
                // and (1 - fadeOutTimeOverrided) * length seconds gives 1.
                playPercent_ = (time - start) / ((1 - fadeOutTimeOverrided) * length);
                playPercent_ = fadeOutTimeOverrided + (1f - fadeOutTimeOverrided) * playPercent_;
                source.volume = volume(playPercent_, fadeInTime, fadeOutTimeOverrided);
                if (time - start > (1-fadeOutTimeOverrided)*length)
                {
                    endPlay();
                    return false;
                }
                return true;
            case State.Play:
                playPercent_ = (time - start) / length;
                source.volume = volume(playPercent_);
                if (playPercent > 1f) {
                    endPlay();
                    return false;
                }
                return true;
            case State.Stopped:
                // A fade-out fraction of 1 or more means no fade: this step keeps full volume and
                // the end check below passes at once.
                if (fadeOutTimeOverrided >= 1.0f)
                    playPercent_ = 1f;
                else
                {
                    playPercent_ = (time - start) / ((1-fadeOutTimeOverrided) * length);
                    playPercent_ = fadeOutTimeOverrided + (1f - fadeOutTimeOverrided) * playPercent_;
                }
                source.volume = volume(playPercent_, fadeInTime, fadeOutTimeOverrided);
                if ((time - start) >= (1f - fadeOutTimeOverrided) * length) {
                    endPlay();
                    return false;
                }
                return true;
        }
        return false;
    }

    void endPlay()
    {
        // With freeconfig set, this instance returns to the pool before onFinish runs, so a dup
        // call can already hand it out again.
        source.Stop();
        isPlaying_ = false;
        //l'audioSource doit etre supprimée
        if (freeaudio)
            SoundEventManager.I.freeAudio(source);
        if (freeconfig)
            Collect();
        source = null;

        onFinish();
    }

    private float delay;
    private float startTime;
    private float startWait;
    private float start;

    private bool freeaudio;
    private bool freeconfig;

    /// <summary>
    /// One-shot sounds go WaitStart, Play, Stopped; loops go WaitStartPlayLoop, InLoop, StopLoop.
    /// Stop and StopLoop set their state from any state.
    /// </summary>
    enum State { WaitStart, Play, Stopped, WaitStartPlayLoop, InLoop, StopLoop }

    private State state = State.WaitStart;

    private float fadeOutTimeOverrided;
}

[Serializable]
public class RefAudioClip
{
    public string username;
}
