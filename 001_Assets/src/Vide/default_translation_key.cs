using UnityEngine;

// the translation key a TranslatedString field takes when left empty
public class default_translation_key : PropertyAttribute {
	public string key;
	public default_translation_key(string key) { this.key = key; }
}
