using UnityEngine;

public static partial class Scenes
{
    public static void LevelSelector()
    {
        Canvas("Canvas");
    }
}
