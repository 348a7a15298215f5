/*
 * Scene-wide holder of weapon definitions, spawner configs and bullet movers, reached through a
 * lazily found singleton.
 */
using System.Collections.Generic;
using UnityEngine;

public class WeaponsData : MonoBehaviour {
    public List<Player.BulletShotData> weapons;
    public ConfigIngame.BulletSpawnerConfig[] playersBulletSpawnConfig;
    public BulletMoverDirection[] playersBulletMover;

    static WeaponsData _I = null;
    /// <summary>
    /// The first access searches the scene with FindObjectOfType and caches the result; if none
    /// exists, _I stays null and every access searches again.
    /// </summary>
    public static WeaponsData I {
        get {
            if (_I == null)
                _I = FindObjectOfType<WeaponsData>();
            return _I;
        }
    }
    PapierAMusique p;
    /// <summary>
    /// Fetches the Normal-mode PapierAMusique once at Awake.
    /// </summary>
    void Awake() {
        p = PapierAMusique.I(PapierAMusique.Mode.Normal);
    }
}
