/*
 * Shows this object's Image only while a bool preference equals valueToEnable, listening for
 * changes from Start to OnDestroy; the button handler flips the preference.
 */
using UnityEngine;
using UnityEngine.UI;

public class CheckBoxPlayerPref : MonoBehaviour
{
    public ScriptFieldPlayerPreferenceBool preference;
    public bool valueToEnable = true;

    void Start()
    {
        preference.f.onchange += onChange;
        onChange(preference.f.val);
    }

    void OnDestroy()
    {
        preference.f.onchange -= onChange;
    }

    void onChange(bool val)
    {
        GetComponent<Image>().enabled = val == valueToEnable;
    }
    public void OnClickButton()
    {
        preference.f.val = !preference.f.val;
    }
}
