using UnityEngine;

public static partial class Scenes
{
    // The first scene: the persistent managers and the loading screen.
    public static void Loading()
    {
        Object.DontDestroyOnLoad(ResLoader.I.gameObject);
        Canvas("Canvas");
    }
}
