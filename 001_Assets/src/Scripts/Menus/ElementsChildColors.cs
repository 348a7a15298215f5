using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// One child of a ButtonChangeChilds: its colors and sprites for each state of the button, and the anims played in each state.
/// </summary>
[Serializable]
public class ElementsChildColors
{
    public bool Affected = true;
    public Graphic GElement;
    public Shadow OElement;

    public Color NormalColor = Color.white;
    public Color HighlightedColor = Color.white;
    public Color PressedColor = Color.white;
    public Color DisabledColor = Color.white;

    public Sprite NormalSprite;
    public Sprite HighlightedSprite;
    public Sprite PressedSprite;
    public Sprite DisabledSprite;

    public Animations anim;
    public bool PlayAnimInNormal;
    public bool PlayAnimInHighlighted;
    public bool PlayAnimInPressed;
    public bool PlayAnimInDisabled;
}
