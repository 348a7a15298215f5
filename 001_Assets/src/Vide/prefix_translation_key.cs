using UnityEngine;

// the translation keys offered for a TranslatedString field start with prefix
public class prefix_translation_key : PropertyAttribute {
	public string prefix;
	public prefix_translation_key(string prefix) { this.prefix = prefix; }
}
