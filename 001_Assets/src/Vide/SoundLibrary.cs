/*
 * Plays the game's sounds and music by resolving each RefAudioClip to an AudioClipConfig through
 * SoundEventManager.I, then asking that manager to play it locked, multi, looped or preloaded.
 * Every play goes through Find, so an unset reference or an absent manager makes the call do
 * nothing. One music loop is tracked in musicTrack, and inGameTrack records whether it was started
 * for a level, so PauseInGameMusic stops only those. The beginning ambiance loops apart from it:
 * ambianceOn tracks it and PauseSlowMusic stops it. The first instance to wake claims the static
 * instance, and later copies destroy their GameObject.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The game's named sounds and musics, played through the SoundEventManager.
/// One music track plays at a time (menus, planet, boss, good job); the beginning ambiance loops apart while the game waits slowed.
/// </summary>
public class SoundLibrary : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake and cleared by that object's OnDestroy; callers reach the library
    /// through it.
    /// </summary>
    public static SoundLibrary instance;

    /// <summary>
    /// An entry of inGameSounds, looked up by name through Named; the bulk Preload loads it only
    /// when preloadInGame is set.
    /// </summary>
    [Serializable]
    public class NamedSound
    {
        public string name;
        public RefAudioClip sound;
        public bool preloadInGame = true;
    }

    [Header("Musics")]
    public RefAudioClip music_mainMenus;
    public RefAudioClip music_planetSelector;
    /// <summary>
    /// PlanetMusic clamps its index into this array, so a world past the end plays the last track;
    /// ChangePlanetMusic_InfiniteMode steps through it in a cycle.
    /// </summary>
    [Tooltip("One per world; the infinite mode goes through them, one per boss.")]
    public RefAudioClip[] music_planets;
    public RefAudioClip music_boss;
    public RefAudioClip music_goodJob;

    [Header("Jingles and ambiances")]
    public RefAudioClip beginningAmbiance;
    public RefAudioClip readyGo;
    public RefAudioClip goodJobJingle;

    [Header("In game")]
    public List<NamedSound> inGameSounds = new List<NamedSound>();
    /// <summary>
    /// PlayLocked casts the enum to an index; At gives null for an index outside the array, and the
    /// play is then skipped.
    /// </summary>
    [Tooltip("Indexed by ESoundName.")]
    public RefAudioClip[] lockedSounds;
    [Tooltip("Indexed by EnnemyParam.EnnemyType.")]
    public RefAudioClip[] screams;

    [Header("SOS")]
    public RefAudioClip sosRescueCatching;
    public RefAudioClip[] sosRescueCatched;
    public RefAudioClip sosRescuePastilleOK;
    public RefAudioClip sosRescueFailed;

    /// <summary>
    /// The loop last started by PlayMusic, or null after StopMusic; it is compared by reference to
    /// tell whether a request names the track already playing.
    /// </summary>
    AudioClipConfig musicTrack;
    bool inGameTrack;
    bool ambianceOn;
    /// <summary>
    /// Index into music_planets of the infinite mode's current track, advanced modulo the array
    /// length.
    /// </summary>
    int infiniteMusic;
    /// <summary>
    /// Name lookup over inGameSounds, built lazily by Named.
    /// </summary>
    Dictionary<string, RefAudioClip> byName;

    void Awake()
    {
        // A second library destroys its whole GameObject, so the first instance stays the only one
        // reachable.
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        // DontDestroyOnLoad applies only to root objects, so a library nested under a parent is
        // not kept across scene loads.
        if (transform.parent == null)
            DontDestroyOnLoad(this);
    }

    void OnDestroy()
    {
        // Cleared only by the owner, so a destroyed duplicate does not wipe the live instance.
        if (instance == this)
            instance = null;
    }

    #region Tools
    static bool IsSet(RefAudioClip r)
    {
        // A reference counts as set only when it has a non-empty username; anything else is
        // treated as no sound.
        return r != null && !string.IsNullOrEmpty(r.username);
    }

    static AudioClipConfig Find(RefAudioClip r)
    {
        if (!IsSet(r) || !SoundEventManager.I)
            return null;
        return SoundEventManager.I.findcfg(r);
    }

    RefAudioClip Named(string soundName)
    {
        // Built on first use and rebuilt whenever the list size differs from the dictionary's; the
        // indexer overwrites, so with a repeated name the later entry wins.
        if (byName == null || byName.Count != inGameSounds.Count)
        {
            byName = new Dictionary<string, RefAudioClip>();
            foreach (var s in inGameSounds)
                byName[s.name] = s.sound;
        }
        RefAudioClip r;
        // An unknown name logs an error and returns null, which the play and preload helpers then
        // skip through Find.
        if (!byName.TryGetValue(soundName, out r))
        {
            Debug.LogError("SoundLibrary: no sound named " + soundName);
            return null;
        }
        return r;
    }

    static RefAudioClip At(RefAudioClip[] a, int i)
    {
        // A null array or an index out of range yields null instead of throwing.
        return a != null && i >= 0 && i < a.Length ? a[i] : null;
    }

    static void PlayLockedRef(RefAudioClip r, float delay = 0)
    {
        if (Find(r) != null)
            SoundEventManager.I.PlayLocked(r, delay);
    }

    static void PlayMultiRef(RefAudioClip r, float delay = 0)
    {
        if (Find(r) != null)
            SoundEventManager.I.PlayMulti(r, delay);
    }

    static void PreloadRef(RefAudioClip r)
    {
        if (Find(r) != null)
            SoundEventManager.I.Preload(r);
    }

    static void StopLoop(AudioClipConfig cfg)
    {
        // Stops only a loop that is playing; a null config, as before the first track, is ignored.
        if (cfg != null && cfg.isPlaying)
            SoundEventManager.I.StopLoop(cfg);
    }

    /// <summary>Makes r the music track; with restart false, a track already playing goes on.</summary>
    void PlayMusic(RefAudioClip r, bool inGame, bool restart)
    {
        // Example: RestartWithMainMenusMusic called twice finds the same config still playing with
        // restart false and returns, so the menu music is not restarted.
        var cfg = Find(r);
        if (cfg == null)
            return;
        if (cfg == musicTrack && !restart && cfg.isPlaying)
            return;
        // Switching to another track stops the old loop first; the same track with restart true is
        // played again without a stop.
        if (cfg != musicTrack)
            StopLoop(musicTrack);
        musicTrack = cfg;
        inGameTrack = inGame;
        SoundEventManager.I.PlayLoop(cfg, 0, 0);
    }

    void StopMusic()
    {
        StopLoop(musicTrack);
        musicTrack = null;
        inGameTrack = false;
    }

    RefAudioClip PlanetMusic(int planet)
    {
        // Example: with 4 tracks, planet 6 clamps to index 3 and -1 to 0; a null or empty array
        // gives null, which PlayMusic ignores.
        if (music_planets == null || music_planets.Length == 0)
            return null;
        return music_planets[Mathf.Clamp(planet, 0, music_planets.Length - 1)];
    }
    #endregion

    #region In game sounds
    public void PlayInGameSound(string soundName, float delay = 0, bool locked = true)
    {
        var r = Named(soundName);
        if (locked)
            PlayLockedRef(r, delay);
        else
            PlayMultiRef(r, delay);
    }

    public void PlayLocked(ESoundName soundName)
    {
        PlayLockedRef(At(lockedSounds, (int)soundName));
    }

    public void PlayScream(EnnemyParam.EnnemyType type)
    {
        PlayLockedRef(At(screams, (int)type));
    }

    public void PlayWarningBoss(RefAudioClip sound)
    {
        // The music stops before the warning is played.
        StopMusic();
        PlayLockedRef(sound);
    }

    public void PlayReadyGo()
    {
        // The ambiance stops before the countdown jingle.
        PauseSlowMusic();
        PlayMultiRef(readyGo);
    }

    public void PlayBeginningAmbiance()
    {
        var cfg = Find(beginningAmbiance);
        // The loop is not started again while it is flagged on and still playing; ambianceOn then
        // follows whether the clip was found at all.
        if (cfg != null && !(ambianceOn && cfg.isPlaying))
            SoundEventManager.I.PlayLoop(cfg, 0, 0);
        ambianceOn = cfg != null;
    }

    public void PlayGoodJobJingle()
    {
        // The music stops so that the jingle plays alone.
        StopMusic();
        PlayMultiRef(goodJobJingle);
    }
    #endregion

    #region Preload
    /// <summary>Loads the clips of the in-game sounds before the level starts.</summary>
    public void Preload()
    {
        foreach (var s in inGameSounds)
            if (s.preloadInGame)
                PreloadRef(s.sound);
        if (lockedSounds != null)
            foreach (var r in lockedSounds)
                PreloadRef(r);
        PreloadRef(beginningAmbiance);
        PreloadRef(readyGo);
    }

    public void Preload(string soundName)
    {
        PreloadRef(Named(soundName));
    }

    public void PreloadScream(EnnemyParam.EnnemyType type)
    {
        PreloadRef(At(screams, (int)type));
    }

    public void PreloadBossMusic()
    {
        PreloadRef(music_boss);
    }
    #endregion

    #region Musics
    public void PlayBossMusic()
    {
        PlayMusic(music_boss, true, true);
    }

    public void PlayGoodJobMusic()
    {
        PlayMusic(music_goodJob, false, true);
    }

    public void PauseMusicTrack()
    {
        StopMusic();
    }

    public void PauseSlowMusic()
    {
        // Only an ambiance this library flagged as started is stopped.
        if (ambianceOn)
            StopLoop(Find(beginningAmbiance));
        ambianceOn = false;
    }

    public void PauseInGameMusic()
    {
        // Tracks started with inGame false, such as the menu ones, keep playing.
        if (inGameTrack)
            StopMusic();
    }

    public void RestartPlanetMusic()
    {
        PauseSlowMusic();
        // Infinite mode replays the track it last rotated to; every other mode plays the track of
        // the last chosen world.
        int planet = Data.I.pref_lastMode.val == IngameMode.Infinite ? infiniteMusic : Data.I.pref_lastWorld.val;
        PlayMusic(PlanetMusic(planet), true, true);
    }

    public void ChangePlanetMusic_InfiniteMode()
    {
        if (music_planets == null || music_planets.Length == 0)
            return;
        // Example: with 4 tracks, index 3 wraps to 0.
        infiniteMusic = (infiniteMusic + 1) % music_planets.Length;
        PlayMusic(PlanetMusic(infiniteMusic), true, true);
    }

    public void RestartWithMainMenusMusic()
    {
        // restart false keeps the menu music going when it is already playing.
        PlayMusic(music_mainMenus, false, false);
    }

    public void RestartWithPlanetSelectorMusic()
    {
        PlayMusic(music_planetSelector, false, false);
    }
    #endregion
}
