/*
 * Keeps one instance reachable through the static field d, marked to persist across scene loads.
 * On every GUI pass it stamps a fixed notice in the bottom-left corner as black text with a white
 * outline.
 */
using UnityEngine;


public class DEBUGMODE : MonoBehaviour
{

    public static DEBUGMODE d;

    void Awake()
    {
        // A later instance removes only this component and leaves the first one stored in d.
        if (d != this && d !=null)
        {
            Destroy(this);
        }
        else
        {
            d = this;
            DontDestroyOnLoad(this);
        }
    }

    void OnGUI()
    {

        GUIStyle aStyle = new GUIStyle();
        aStyle.fontSize = 12;

        GUIContent a = new GUIContent("TEST MODE ENABLED");
        aStyle.fontStyle = FontStyle.Bold;
        int y = Screen.height;
        int size = 12;

        aStyle.normal.textColor = Color.white;
        // The four white copies are offset by 0 or 2 pixels on each axis and surround the black
        // copy drawn at (1,1) afterwards. On an 800-pixel-high screen the rows sit at 786, 787 and
        // 788.
        GUI.Label(new Rect(0, y - size, 500, size), a, aStyle);
        GUI.Label(new Rect(0, y - size - 2, 500, size), a, aStyle);
        GUI.Label(new Rect(2, y - size, 500, size), a, aStyle);
        GUI.Label(new Rect(2, y - size - 2, 500, size), a, aStyle);

        aStyle.normal.textColor = Color.black;
        GUI.Label(new Rect(1, y - size - 1, 500, size), a, aStyle);

    }
}
