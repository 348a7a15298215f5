/*
 * Builds a label by substituting one translated string into another at a placeholder, once at
 * Start, including in edit mode.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class composedTranslation : MonoBehaviour {
    public TranslatedString base_;
    public TranslatedString toreplace;
    public Text txt;
    public string placeholder = "%1$s";

    // Use this for initialization
    void Start () {
        // Replace substitutes every occurrence of the placeholder, not just the first.
        txt.text = base_.str.Replace(placeholder, toreplace.str);
    }
	
}
