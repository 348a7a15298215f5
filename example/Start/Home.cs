using UnityEngine;

public static partial class Scenes
{
    public static void Home()
    {
        Canvas("Canvas");
    }
}
