/*
 * Runtime counterpart of EnnemyWaveLikeBullet, read from a NetStream. The base constructor reads
 * the common fields, then this one reads the bullet-specific fields in the order Write emits them.
 * The bullet shape stays an index until Complete resolves it against the weapon-root table.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using WimpNet;

public class EnnemyWaveLikeBulletFlat :EnnemyWaveFlat, IEnnemyWaveLikeBullet {

    /// <summary>
    /// Index into the weapon-root table; it is only meaningful until Complete sets bulletShape.
    /// </summary>
    private int bulletShape_index;
    public int indice_spawn {
        get; set;
    }
    public Vector2 origin {
        get; set;
    }
    public float angular {
        get; set;
    }

    public IBulletWeaponScriptable bulletShape {
        get; set;
    }
    public int munitions {
        get; set;
    }
    public BulletEnnemyMover.Direction shotDirectionPlayer {
        get; set;
    }
    public float angularShotDec {
        get; set;
    }
    public override int howManySpawn {
        get {
            return bulletShape.n;
        }
    }
    /// <summary>
    /// The after-pause plus one between-pause per dec entry. Example: pauseAfter value 2 with count
    /// 3, and pauseBetween value 1 with count 4 over 5 entries, gives 6 + 20 = 26.
    /// </summary>
    public override int duration {
        get {
            return (int)pauseAfter * pauseAfterInt + (int)pauseBetween * pauseBetweenInt * dec.Length;
        }
    }

    public EnnemyWaveLikeBulletFlat(NetStream stream):base(stream) {
        indice_spawn = stream.ReadByte();
        origin = SerialisationTools.ReadVector2(stream);
        angular = stream.ReadFloat();
        bulletShape_index = SerialisationTools.ReadIndice(stream);
        munitions = stream.ReadInt();
        shotDirectionPlayer = (BulletEnnemyMover.Direction)stream.ReadByte();
        angularShotDec = stream.ReadFloat();
    }
    public override void Complete(IList<FlatEnnemyParam> all_ennemis, IList<IBonusItem> all_bonusses, IList<IBulletWeaponScriptableROOT> all_weapons, IEnnemyWaveRoot[] all_waves) {
        base.Complete(all_ennemis, all_bonusses, all_weapons, all_waves);
        // bulletShape stays null until this runs, so howManySpawn, MarkActiveEnnemies and Preload
        // must come after Complete.
        bulletShape = all_weapons[bulletShape_index] as IBulletWeaponScriptable;
    }

    public override void MarkActiveEnnemies(bool[] buffer) {
        base.MarkActiveEnnemies(buffer);
        bulletShape.MarkActiveEnnemies(buffer);
    }
    public override void Preload() {
        base.Preload();
        bulletShape.Preload();
    }
}
