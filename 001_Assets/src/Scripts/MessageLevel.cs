/*
 * Defines a wave entry that spawns no enemies and only carries a text message, a boss-warning flag
 * and an optional sound. It exists as an editor asset and as a flat object that is rebuilt from a
 * NetStream or built in code. Both forms report zero spawns and a 12-tick duration, wait that
 * whole duration before continuing, and wait nothing after. Both preload the sound only when
 * playSound is set. Write emits a leading 0 byte before the four fields, while the stream
 * constructor starts directly at isWarningBoss.
 */
using System.Collections.Generic;
using UnityEngine;
using WimpNet;

public class MessageLevel : EnnemyWaveRoot, IMessageLevel
{

    public bool isWarningBoss;

    public string Message;

    public bool playSound;
    public RefAudioClip sound;

    bool IMessageLevel.isWarningBoss
    {
        get
        {
            return isWarningBoss;
        }
    }

    string IMessageLevel.Message
    {
        get
        {
            return Message;
        }
    }

    bool IMessageLevel.playSound
    {
        get
        {
            return playSound;
        }
    }

    RefAudioClip IMessageLevel.sound
    {
        get
        {
            return sound;
        }
    }

    public override int howManySpawn
    {
        get
        {
            return 0;
        }
    }

    public override int duration
    {
        get
        {
            return 12;
        }
    }

    /// <summary>
    /// Follows duration, so changing the 12 above changes the wait as well.
    /// </summary>
    public override int ntickToWait
    {
        get
        {
            return duration;
        }
    }

    public override int ntickToWaitAfter
    {
        get
        {
            return 0;
        }
    }

    /// <summary>
    /// Leaves the buffer untouched, consistent with howManySpawn being 0.
    /// </summary>
    public override void MarkActiveEnnemies(bool[] buffer)
    {

    }
    public override void Preload()
    {
        if (playSound)
        {
            SoundEventManager.I.Preload(sound);
        }
    }
    public override void Write(NetStream stream, List<BulletWeaponMultiSeq> allweaponsMSeq, List<DirectionCurve> all_dcurves, List<WaveCurve> all_curves, List<AnimationCurve> all_Animationcurves, List<EnnemyParam> all_ennemis, List<BonusItem> all_bonusses, List<BulletWeaponScriptableROOT> all_weapons)
    {
        // MessageLevelFlat's stream constructor does not read this constant 0, so it must already
        // be consumed before that constructor is called.
        stream.WriteByte(0);
        stream.WriteBool(isWarningBoss);
        stream.WriteLString(Message);
        stream.WriteBool(playSound);
        // The field order must match the reads in MessageLevelFlat(NetStream).
        SerialisationTools.WriteRefAudio(stream, sound);
    }

    public override void Collect(List<BulletWeaponMultiSeq> allweaponsMSeq, List<DirectionCurve> all_dcurves, List<WaveCurve> all_curves, List<AnimationCurve> all_Animationcurves, List<BonusItem> allBonusses, List<BulletWeaponScriptableROOT> allWeapons, List<EnnemyParam> allEnnemis, List<EnnemyWaveRoot> allWaves)
    {
    }
}

public class MessageLevelFlat : IEnnemyWaveRoot, IMessageLevel
{

    public MessageLevelFlat(NetStream stream)
    {
        isWarningBoss = stream.ReadBool();
        Message = stream.ReadLString();
        playSound = stream.ReadBool();
        sound = SerialisationTools.ReadRefAudioClip(stream);
    }

    /// <summary>
    /// Built without a stream, playSound keeps its default of false, so Preload skips the sound.
    /// </summary>
    public MessageLevelFlat(string s, bool isWarningBoss)
    {
        Message = s;
        this.isWarningBoss = isWarningBoss;
    }


    public int howManySpawn
    {
        get
        {
            return 0;
        }
    }

    public int duration
    {
        get
        {
            return 12;
        }
    }

    public int ntickToWait
    {
        get
        {
            return duration;
        }
    }

    public int ntickToWaitAfter
    {
        get
        {
            return 0;
        }
    }

    public void MarkActiveEnnemies(bool[] buffer)
    {

    }
    public void Preload()
    {
        if (playSound)
        {
            SoundEventManager.I.Preload(sound);
        }
    }
    public bool isWarningBoss { get; set; }
    public string Message { get; set; }
    public bool playSound { get; set; }
    public RefAudioClip sound { get; set; }

    public bool repeat { get { return false; } }
}
