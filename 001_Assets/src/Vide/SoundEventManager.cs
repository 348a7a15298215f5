/*
 * Plays sound events described by AudioClipConfig objects, looked up by a RefAudioClip's username
 * through a dictionary built from clips. AudioSources come from a stack-based pool. When the pool
 * is empty, new sources are added as components to this GameObject, and the callback wrappers push
 * sources back when a sound ends. Configs registered with Add are stepped every LateUpdate until
 * Step returns false. A single instance is reached through I, and Awake destroys any second
 * manager's GameObject.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class SoundEventManager : MonoBehaviour {
	AudioClipConfig[] toUpdate;
	int toUpdateCount = 0;
	public ScriptFieldPlayerPreferenceFloat defaultPreferenceVolumeScaler;
	public List<AudioClipConfig> clips;

	public List<string> loadPath ;

	public void Add(AudioClipConfig cfg) {
		if(toUpdate == null) {
			toUpdate = new AudioClipConfig[1024];
		}
		// The array has 1024 slots, and toUpdateCount is the next free one.
		toUpdate[toUpdateCount++] = cfg;
	}
	void LateUpdate() {
		// Walking backwards lets a finished entry be replaced by the last one. That entry sat at a
		// higher index, so it was already stepped this frame and is not stepped twice.
		for(int i=toUpdateCount-1; i>=0; --i) {
			if(!toUpdate[i].Step()) {
				toUpdate[i] = toUpdate[--toUpdateCount];
			}
		}
	}

	
	public void Play(AudioSource audiosource, AudioClipConfig cfg, Action onFinish, float delay = 0, float startTime = 0, bool freeaudiosource = false, bool freeconfig = false) {
		cfg.Play(audiosource, onFinish, delay, startTime, freeaudiosource, freeconfig);
	}


	public void freeAudio(AudioSource a) {
	    pipeAudio.Push(a);
	}

	protected Stack<AudioSource> pipeAudio;
	/// <summary>
	/// Reuses a freed source when the stack has one, otherwise adds a fresh AudioSource component.
	/// </summary>
	protected AudioSource getAudioSource() {
		if (pipeAudio == null) {
						pipeAudio = new Stack<AudioSource>();}
		if(pipeAudio.Count == 0) {
			return gameObject.AddComponent<AudioSource>();
		} else {
			return pipeAudio.Pop();
		}
	}

	readonly Action nullaction = () => {};
	
	/// <summary>
	/// Wraps onFinish so the source goes back to the pool right after the caller's callback runs.
	/// </summary>
	protected Action onFinishFreeAudio(AudioSource a, Action onFinish) {
		return () => {
			onFinish ();
			freeAudio(a);
		};

	}

	public void Play(AudioClipConfig cfg, Action onFinish, float delay = 0, float startTime = 0) {
		if(cfg == null) return;
		// A config with its own source uses it; otherwise a pooled source is taken.
		AudioSource s = cfg.source == null ? getAudioSource() : cfg.source;
		Play(s, cfg, onFinish, delay, startTime, true, false);
	}
	
	public void Play(RefAudioClip refaudio, Action onFinish, float delay = 0) {
		Play(findcfg(refaudio), onFinish, delay, 0);
	}

	public bool Exists(RefAudioClip r)
	{
		return findcfg(r) != null;
	}

	public void Play(RefAudioClip refaudio, float delay = 0) {
		Play(refaudio, nullaction, delay);
	}
	
	public void Play(AudioClipConfig cfg, float delay = 0) {
		Play( cfg, nullaction, delay );
	}
	
	/// <summary>
	/// Plays the object returned by cfg.dup() on a freshly taken source with both free flags set,
	/// and returns that object so the caller can stop it later.
	/// </summary>
	public AudioClipConfig PlayMulti(AudioClipConfig cfg, Action onFinish, float delay = 0) {
		AudioSource s = getAudioSource();
		cfg = cfg.dup();
		Play(s, cfg, onFinish, delay, 0, true, true);
		return cfg;
	}
	public AudioClipConfig PlayMulti(RefAudioClip refaudio, Action onFinish, float delay = 0) {
		return PlayMulti( findcfg(refaudio), onFinish, delay);
	}
	
	public AudioClipConfig PlayMulti(RefAudioClip refaudio, float delay = 0) {
		return PlayMulti(refaudio, nullaction, delay);
	}

	public bool PlayLocked(RefAudioClip refaudio, float delay = 0, Action onFinish = null) {
		if (onFinish == null) {onFinish = nullaction;}
		AudioClipConfig cfg = findcfg (refaudio);
		// Throttle: with Time.time 10, delay 0 and lockedTime 0.5, the sound plays and the limit
		// becomes 10.5. Further calls return false until their start time passes 10.5.
		if (cfg.dontPlayLockedBefore < Time.time + delay) {
			cfg.dontPlayLockedBefore = Time.time + delay + cfg.lockedTime;
			this.PlayMulti(cfg, onFinish, delay);
			return true;
		} else {
			return false;
		}
	}

	public void PlayLoop(AudioClipConfig cfg, Action onFinish, float delay = 0, float starttime = 0) {
		AudioSource s = cfg.source == null ? getAudioSource() : cfg.source;
		 
		cfg.PlayLoop(s, onFinishFreeAudio(s, onFinish) , delay, starttime);
	}
	
	public void PlayLoop(AudioClipConfig cfg, float delay = 0, float starttime = 0) {
		AudioSource s = cfg.source == null ? getAudioSource() : cfg.source;
		
		cfg.PlayLoop(s, onFinishFreeAudio(s, nullaction) , delay, starttime);
	}
	
	public void PlayLoop(RefAudioClip refaudio, float delay = 0, float startTime = 0) {
		this.PlayLoop(findcfg(refaudio), nullaction , delay, startTime);
	}
	
	public void StopLoop(RefAudioClip refaudio, float timeFadeout = -1) {
		// -1 means no fade time was given and selects the parameterless StopLoop.
		if(timeFadeout == -1) {
			findcfg(refaudio).StopLoop();
		} else {
			findcfg(refaudio).StopLoop( timeFadeout );
		}
	}

	public void StopLoop(AudioClipConfig a, float timeFadeout = -1) {
		if(timeFadeout == -1) {
			a.StopLoop();
		} else {
			a.StopLoop( timeFadeout );
		}
	}

	public void StopLoopNow(RefAudioClip refaudio) {
		findcfg(refaudio).StopLoop(1);
	}
	
	public void StopLoopNow(RefAudioClip refaudio, float fade) {
		findcfg(refaudio).StopLoop( fade );
	}
	
	public void StopLoopNow(AudioClipConfig a, float delay = 1) {
		a.StopLoop (delay);
	}

	public Dictionary< string, AudioClipConfig > clips_by_name;
	public AudioClipConfig findcfg(RefAudioClip r) {
		// The table is rebuilt when it is missing or its size differs from clips, so configs added
		// to clips are picked up on the next lookup. Duplicate usernames are logged and the first
		// one is kept.
		if( clips_by_name == null || clips_by_name.Count != clips.Count) {
			clips_by_name = new Dictionary<string, AudioClipConfig>();
			foreach(AudioClipConfig cfg in clips) {
				if(clips_by_name.ContainsKey(cfg.username)) {
					Debug.LogError("THE SOUND EVENT MANAGER ALREADY CONTAINS THIS KEY : "+cfg.username);
				} else {
					clips_by_name.Add(cfg.username, cfg);
				}
			}
		}
		// An unknown name logs an error and yields null; the Play overloads taking a RefAudioClip
		// then stop at the null check in Play(cfg, onFinish).
		if(! clips_by_name.ContainsKey(r.username)) {
			Debug.LogError("MISSING SOUND "+r.username);
			return null ;
		}
		return clips_by_name[r.username];
	}

	public void Preload(RefAudioClip clip) {
		AudioClipConfig cfg = findcfg (clip);
		// Stores the value of Clip in clip ahead of playback, so later plays find it already set.
		cfg.clip = cfg.Clip;
	}

	public static SoundEventManager I_;
	public static SoundEventManager I { 
		get {
			if( I_ == null ) {
				I_ = FindObjectOfType<SoundEventManager>();
			}
			return I_;
		}
	}
 
	public void Awake() {
		// A second manager destroys its whole GameObject. DontDestroyOnLoad is only called on a
		// root object, since Unity keeps only root objects across loads.
		if (I_ != null && I_ != this) {
										Destroy (this.gameObject);
										return;
								} else {
										I_ = this;
										if (transform.parent == null) {
												DontDestroyOnLoad (this);
										}
								}
	}
}
