/*
 * On Start, including in the editor, replaces the sibling Text's font with the one its FontPicker
 * picks for the current language.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

[ExecuteInEditMode]
[RequireComponent(typeof(Text))]
public class FontText : MonoBehaviour
{
    public FontPicker fontPicker;
    public Text t;


	void Start () {
        if (t == null)
            t = GetComponent<Text>();
        if (fontPicker == null)
        {

            var fonts = FindObjectsOfType<FontPicker>();
            // With no picker assigned, the Text's current font acts as the key, so some FontPicker
            // whose defaultFont equals it must exist before fontPicker.font is read.
            fontPicker = new List<FontPicker>(fonts).Find(x => x.defaultFont == t.font);
        }

        t.font = fontPicker.font;
	}
}
