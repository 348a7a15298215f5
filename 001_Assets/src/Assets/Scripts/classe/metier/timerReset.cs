/*
 * Shows the time left, as HH:MM:SS, until 24 hours after the date from t.f. The period becomes 12
 * hours when this object or any ancestor is named DailyQuest.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class timerReset : MonoBehaviour
{
    public Text txt;
    public ScriptFieldPlayerPreferenceDateTime t;

    public bool dailyQuests;
    void Awake()
    {
        Transform trans = transform;
        while (trans != null)
        {
            // The OR keeps a value already set to true in the inspector.
            dailyQuests = dailyQuests || trans.gameObject.name == "DailyQuest";
            trans = trans.parent;
        }
    }

    private void LateUpdate()
    {
        if (txt == null)
            txt = GetComponent<Text>();
        // Example: a base of 08:00 in 12-hour mode at 15:30 leaves 4.5 hours, shown from 16200
        // seconds. A null t.f uses today's midnight as the base.
        DateTime value = (t.f == null ? DateTime.Today : t.f.val);
        txt.text = Utils.ToTimeHHMMSS((float)(value.AddMinutes(dailyQuests ? 720 : 1440) - DateTime.Now).TotalSeconds);   //Resets every day (if dailyQuests, resets every 12h)
        txt.resizeTextForBestFit = false;
        txt.fontSize = 22;
    }
}
