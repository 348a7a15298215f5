/*
 * Copies a TextStyle onto the Text on this object, in edit mode too, and reapplies it when that
 * style raises OnChange. Assigning textStyle moves the OnChange subscription from the old style to
 * the new one. OnEnable applies default_value only while no style has been assigned.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class TextStyleApply : MonoBehaviour {

	public TextStyle default_value;
	TextStyle ex_value;
	bool affected;
	Text text_;
	public bool overrideAlign=true;
	public bool overrideFontSize=true;

	void OnEnable ()
	{
		if(!affected){
	    	textStyle=default_value;
		}
	}

	public TextStyle textStyle {
		get {
			return ex_value;
		}
		set {
			affected=true;
			if(ex_value!= null)
				ex_value.OnChange-=changed;
			apply(value);
			ex_value=value;
			if(value!=null)
				if(value.OnChange==null)
					value.OnChange=changed;
				else
					value.OnChange+=changed;
		}
	}

	void changed ()
	{
		apply (textStyle);
	}

	public Text text {
		get {
			if(!text_ || text_.gameObject != gameObject)
				text_=GetComponent<Text>();
			return text_;
		}
	}

	public void apply(TextStyle textStyle)
	{
		// Returns when this component has been destroyed, since a style can still hold its changed
		// handler.
		if (!this)
			return;
		if (!textStyle || !textStyle.font)
			return;
		
		text.font = textStyle.font;
		text.fontStyle = textStyle.fontStyle;
		if(overrideFontSize)
			text.fontSize = textStyle.fontSize;
		text.color = textStyle.textColor;
		if(overrideAlign)
			text.alignment = textStyle.textAnchor;
		// Outline derives from Shadow, so this also removes outlines before the style adds fresh
		// ones; DestroyImmediate is used outside play mode, where Destroy is not allowed.
		foreach(Shadow c in GetComponents<Shadow>())
		{
			if (Application.isPlaying) {
				Destroy (c);
			}else{
				DestroyImmediate(c);
			}
		}
		if(textStyle.enableShadow)
		{
			Shadow s=gameObject.AddComponent<Shadow>();
			s.effectColor = textStyle.shadowColor;
			s.effectDistance = new Vector2(textStyle.shadowDistanceX, textStyle.shadowDistanceY);
		}
		if(textStyle.enableOutline)
		{
			Outline s=gameObject.AddComponent<Outline>();
			s.effectColor = textStyle.outlineColor;
			s.effectDistance = new Vector2(textStyle.outlineDistanceX, textStyle.outlineDistanceY);
		}
	}
}
