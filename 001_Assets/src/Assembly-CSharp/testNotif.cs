/*
 * Test buttons for local notifications. OnButton reads a minute count from the input field and
 * schedules a notification that many minutes ahead through the Android plugin; ClearNotif calls
 * Alerts.clear.
 */
using UnityEngine;
using AndroidPlugin;
using UnityEngine.UI;
using PluginProps;

public class TestNotif : MonoBehaviour {
    public InputField input;
    int track;

    public void ClearNotif() {
        Alerts.clear();
    }

    public void OnButton() {
        track++;
        // int.Parse throws on text that is not an integer, and a negative count gives a time in
        // the past.
        int i = int.Parse(input.text);
        System.DateTime test = System.DateTime.Now.AddMinutes(i);
        PushNotif(test);
    }

    public void Quit() {
        Application.Quit();
    }

    private void PushNotif(System.DateTime date) {
        System.TimeSpan tst = date - System.DateTime.Now;
        // The delay is turned into a span and added to the plugin's clock; for example, 5 minutes
        // gives currentTimeMillis() + 300000.
        long currentTimeMillis = Alerts.currentTimeMillis() + (long)tst.TotalMilliseconds;
        string content = "Notif spawn at " + date + " ( TimeSpan = " + tst.TotalMinutes + " min)";
        // track increments on each button press, giving tracking pages Notif_1, Notif_2 and so on.
        string trackPage = "Notif_" + track;
        CreateNotif(currentTimeMillis, "SQUADROOOOOOON", content, trackPage);
    }


    private void CreateNotif(long displayTimeInMilli, string title, string content, string trackPage) {
        AndroidPlugin.Alerts.add(displayTimeInMilli, title, content, trackPage);
    }
}
