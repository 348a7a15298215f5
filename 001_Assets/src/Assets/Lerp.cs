/*
 * Asset wrapping an AnimationCurve used to ease Pan animations.
 */
using UnityEngine;

public class Lerp : ScriptableObject {
    public AnimationCurve curve;
}
