/*
 * Extends IMarkEnnemy with one BulletWeaponMultiSeq and an array of them.
 */
using UnityEngine;

public interface ArmedI:IMarkEnnemy
{
    BulletWeaponMultiSeq Weapons { get; }
    BulletWeaponMultiSeq[] WeaponsDifficulty { get; }

}
