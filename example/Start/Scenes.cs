using UnityEngine;
using UnityEngine.UI;

/// <summary>The scenes of the game, one function each: what Unity's scene files hold.</summary>
public static partial class Scenes
{
    public static void Register()
    {
        EngineLoop.scenes["Loading"] = Loading;
        EngineLoop.scenes["Home"] = Home;
        EngineLoop.scenes["LevelSelector"] = LevelSelector;
        EngineLoop.scenes["InGame"] = InGame;
        EngineLoop.sceneNames.AddRange(new[] { "Loading", "Home", "LevelSelector", "InGame" });
    }

    // The labels' font: the managers' FontPicker has it as its default, and a label's FontText finds the picker by it
    // and takes the font of the player's language.
    public static readonly Font labelFont = Resources.Load<Font>("Fonts/Main");

    public static Text WithFont(Text t)
    {
        t.font = labelFont;
        t.gameObject.AddComponent<FontText>();
        return t;
    }

    public static RectTransform Canvas(string name)
    {
        var go = new GameObject(name, typeof(RectTransform), typeof(Canvas));
        var rt = (RectTransform)go.transform;
        rt.sizeDelta = new Vector2(Screen.width, Screen.height);
        return rt;
    }
}
