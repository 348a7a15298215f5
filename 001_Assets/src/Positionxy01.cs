using UnityEngine;

// a Vector2 in [0,1]x[0,1] picked on the sprite held by the field named spriteField
public class Positionxy01 : PropertyAttribute {
	public string spriteField;
	public bool clamp;
	public Positionxy01(string spriteField, bool clamp) {
		this.spriteField = spriteField;
		this.clamp = clamp;
	}
}
