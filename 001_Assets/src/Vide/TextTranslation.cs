/*
 * Sets the Text on the same GameObject from TextManager using key and a case mode. This happens
 * once in Awake and again on each OnLanguageChanged while the component is enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class TextTranslation : MonoBehaviour {
    public bool NixMode;
	public Mode mode;
	public string key;

	protected Text lbl;

	void Awake () {
        lbl = GetComponent<Text>();
        // In NixMode the label's own text at startup becomes the key.
        if (NixMode)
        {
            key = lbl.text;
        }
		translate();
	}

	public virtual void translate() {
		lbl.text = ApplyMode(mode, TextManager.translate[key]);
	}

	public enum Mode {
		Normal,
		Uppercase,
		Capitalize
	}

	void OnEnable() {
		TextManager.OnLanguageChanged += translate;
	}
	void OnDisable() {
		TextManager.OnLanguageChanged -= translate;
	}
	public static string ApplyMode(Mode mode, string t) {
		switch(mode) {
		case Mode.Uppercase:
			return t.ToUpper();
		case Mode.Capitalize:
			// Title case in the current culture, so "hello world" gives "Hello World".
			return System.Globalization.CultureInfo.CurrentCulture.TextInfo.ToTitleCase(t);
		case Mode.Normal:
			return t;
		default:
			return t;
		}
	}

}
