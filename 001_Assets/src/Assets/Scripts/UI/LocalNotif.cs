/*
 * Schedules and clears local notifications through AndroidPlugin.Alerts from a single component
 * reached through I, which is found in the scene or created on first use.
 */
using System;
using UnityEngine;

public class LocalNotif : MonoBehaviour
{
    public string title = "Squadron";

    private static LocalNotif _i;
    public static LocalNotif I
    {
        get
        {
            // Looks for a scene instance first; only when none exists does it create one on an
            // object kept across scene loads.
            if (_i == null)
            {
                _i = FindObjectOfType<LocalNotif>();
                if (_i == null)
                {
                    GameObject go = new GameObject("LocalNotif");
                    DontDestroyOnLoad(go);
                    _i = go.AddComponent<LocalNotif>();
                }
            }
            return _i;
        }
    }

    void Awake()
    {
        // A second component removes only itself, leaving its GameObject and the first instance in
        // place.
        if (_i != null && _i != this)
        {
            Destroy(this);
            return;
        }
        _i = this;
    }

    void OnDestroy()
    {
        if (_i == this)
            _i = null;
    }

    /// <summary>
    /// Cancels every local notification of the game.
    /// </summary>
    public void clear()
    {
        AndroidPlugin.Alerts.clear();
    }

    /// <summary>
    /// Schedules a local notification shown at notif.date; a date already past is dropped.
    /// </summary>
    public void addNotif(NotifParams notif)
    {
        TimeSpan delay = notif.date - DateTime.Now;
        if (delay.TotalMilliseconds <= 0)
            return;

        // Turns the local-time delay into the plugin's millisecond clock: a date 90 s ahead shows
        // at currentTimeMillis + 90000.
        long displayTimeInMilli = AndroidPlugin.Alerts.currentTimeMillis() + (long)delay.TotalMilliseconds;
        AndroidPlugin.Alerts.add(displayTimeInMilli, title, notif.text, "Notif_" + notif.tag);
    }
}
