/*
 * Picks a font for the current language by searching the list of language overrides first and
 * falling back to defaultFont.
 */
using UnityEngine;
using System.Collections.Generic;

public class FontPicker : MonoBehaviour
{
   
    [System.Serializable]
    public class SpecialCase
    {
        public SystemLanguage lang;
        public Font font;
    }
    public Font defaultFont;
    public List<SpecialCase> specials;

    public Font font
    {
        get
        {
            if (specials != null)
            {

                foreach (SpecialCase sp in specials)
                {
                    // The first matching entry wins, so a repeated language later in the list is
                    // never used. A null or empty list falls through to defaultFont.
                    if (sp.lang.Equals(TextManager.translate.systemLanguage))
                        return sp.font;

                }
            }
            return defaultFont;
        }
    }
}
