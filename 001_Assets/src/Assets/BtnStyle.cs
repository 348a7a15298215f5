/*
 * Asset holding Selectable colours, sprites, transition mode, animator controller and an optional
 * click sound for BtnStyleApply to copy.
 */
using UnityEngine;
using UnityEngine.UI;

public class BtnStyle : ScriptableObject
{
    public ColorBlock colors;
    public SpriteState spriteState;
    public Selectable.Transition transition;
    public RuntimeAnimatorController animationController;
    [Header("Sons pour les advancedButtons")]
    public bool overrideSound;
    public RefAudioClip clipSound;
}
