/*
 * Destroys its own object on `Awake`. Its `Update` writes the music-clock time into `txt` as
 * minutes, seconds and milliseconds.
 */
using UnityEngine.UI;
using UnityEngine;

public class TimerInGame : MonoBehaviour
{
    public Text txt;
    void Awake()
    {
        DestroyImmediate(this.gameObject);
    }

    void Update()
    {
        txt.gameObject.SetActive(false);
        txt.text = ConvertTimer(GlobalWeapons.I.ennemis.bullets.papierAMusique.time);
    }

    static string ConvertTimer(float time)
    {
        // For example, 125.4567 s gives minute 2, second 5 and millis 125456 % 1000 = 456.
        int minute = Mathf.FloorToInt(time / 60);
        int second = Mathf.FloorToInt(time%60);
        int millis = (int)(time * 1000);
        millis %= 1000;

        return Utils.ToTimeMMSSmmm(minute, second, millis);
    }
}
