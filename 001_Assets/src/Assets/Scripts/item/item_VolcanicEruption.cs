/*
 * Declares two empty types, so VolcanicEruptionItem keeps every WeaponItem default.
 */
using UnityEngine;

using System;
using Random = UnityEngine.Random;

using UnityEngine.UI;


public class VolcanicBullet {
}

public class VolcanicEruptionItem : WeaponItem{

}
