/*
 * Small contracts and enums used across the game. They cover timed objects with a duration and a
 * repeat flag, and observable player-preference arrays of one to three dimensions over int, bool
 * and DateTime. A generic observable is also declared, along with game-wide enums for sounds,
 * modes, rarity, bonus mode, rescue sequences and rewards.
 */
using UnityEngine;

public interface TimedObject {
    int duration { get; }
    bool repeat { get; }
}

/// <summary>
/// Each preference array pairs a typed onchange event, whose parameters are the indexer's index
/// types followed by its value type, with addOnChange for a callback that takes no arguments.
/// </summary>
public interface IPlayerPreferenceArrayInt {
    event System.Action<int, int> onchange;
    void addOnChange(System.Action a);
    int this[int index] { get; set; }
}

public interface IPlayerPreferenceArrayBool {
    event System.Action<int, bool> onchange;
    void addOnChange(System.Action a);
    bool this[int index] { get; set; }
}

public interface IPlayerPreferenceArrayDateTime {
    event System.Action<int, System.DateTime> onchange;
    void addOnChange(System.Action a);
    System.DateTime this[int index] { get; set; }
}

public interface IPlayerPreferenceArray2DInt {
    event System.Action<int, int, int> onchange;
    void addOnChange(System.Action a);
    int this[int index1, int index2] { get; set; }
}

public interface IPlayerPreferenceArray2DBool {
    event System.Action<int, int, bool> onchange;
    void addOnChange(System.Action a);
    bool this[int index1, int index2] { get; set; }
}

public interface IPlayerPreferenceArray3DInt {
    event System.Action<int, int, int, int> onchange;
    void addOnChange(System.Action a);
    int this[int index1, int index2, int index3] { get; set; }
}

public interface IPlayerPreferenceArray3DBool {
    event System.Action<int, int, int, bool> onchange;
    void addOnChange(System.Action a);
    bool this[int index1, int index2, int index3] { get; set; }
}

/// <summary>
/// This IObservable&lt;T&gt; is a global-namespace type, apart from System.IObservable&lt;T&gt;; it
/// offers Get plus adding and removing observer actions.
/// </summary>
public interface IObservable<T> {
    T Get();
    void addObserver(System.Action<T> act);
    void removeObserver(System.Action<T> act);
}

public enum ESoundName {
    InsectoidExplosion, DefaultExplosion
}

public enum IngameMode {
    Normal, Sos, Daily, Infinite
}

public enum Rarity {
	Common, Epic, Legendary
}

/// <summary>
/// IEnnemyWave.BonusMode returns this type.
/// </summary>
public enum BonusMode {
	Random, All
}

/// <summary>
/// ILevel.Types returns an array of these.
/// </summary>
public enum SOSSequenceType {
	None,
	Rescue,
}

public enum RewardType {
	Exp, Coins, Crystals
}
