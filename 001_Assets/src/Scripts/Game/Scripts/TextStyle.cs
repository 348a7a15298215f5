/*
 * An asset holding font, color, alignment, shadow and outline settings that TextStyleApply copies
 * onto a Text; OnChange starts as an empty delegate and is the hook TextStyleApply listens on to
 * reapply.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class TextStyle : ScriptableObject {
	
	[Header("Font")]
	public Font font;
	public FontStyle fontStyle;

	public int fontSize=24;
	public Color textColor=Color.white;
	public TextAnchor textAnchor;
	
	[Header("Shadow")]
	public bool enableShadow;
	public Color shadowColor=new Color(0,0,0,0.5f);
	public float shadowDistanceX=1;
	public float shadowDistanceY=-1;
	
	[Header("Outline")]
	public bool enableOutline; 
	public Color outlineColor=new Color(0, 0, 0, 0.5f);
	public float outlineDistanceX=1;
	public float outlineDistanceY=-1;

	public Action OnChange=delegate {
	};
}
