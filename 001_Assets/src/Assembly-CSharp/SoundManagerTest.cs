/*
 * Test behaviour that looks up the audio configuration for one clip reference and plays it once or
 * in a loop through the SoundEventManager singleton. Stop and StopLoop act on the configuration
 * stored by the last Play or PlayLoop, so one of those must run first.
 */
using UnityEngine;

public class SoundManagerTest : MonoBehaviour {
    public RefAudioClip ODIO;
    /// <summary>
    /// Holds the configuration found by the last Play or PlayLoop.
    /// </summary>
    AudioClipConfig acc;

	// Use this for initialization
	void Awake () {
        // Keeps the player updating while its window lacks focus.
        Application.runInBackground = true;
	}
	
    public void Play() {
        acc = SoundEventManager.I.findcfg(ODIO);
        SoundEventManager.I.Play(acc, 0.0f);
    }

    public void Stop() {
        acc.Stop();
    }

    public void PlayLoop() {
        acc = SoundEventManager.I.findcfg(ODIO);
        SoundEventManager.I.PlayLoop(acc, 0.0f, 0.0f);
    }

    public void StopLoop() {
        acc.StopLoop();
    }
}
