/*
 * Inspector attribute that carries an atlas name for a property drawer to read.
 */
using UnityEngine;

public class SpriteNameOfAtlas : PropertyAttribute {
public string atlas;
	public SpriteNameOfAtlas(string a) {atlas = a;}
}
