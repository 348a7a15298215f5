// The start: Unity's part of the game. Unity would load the first scene ("Loading") and call the scripts;
// this program builds each scene's objects with the game's real components, runs the engine stand-in's frame loop,
// builds every scene the game asks SceneManager for, and prints what the game logs.
using System;
using UnityEngine;

static class Program
{
    static int Main(string[] args)
    {
        int frames = 600;
        EngineLoop.Reset();
        EngineLoop.scenes["Loading"] = Loading;
        EngineLoop.sceneNames.Add("Loading");
        EngineLoop.LoadFirstScene(args.Length > 0 ? args[0] : "Loading");
        EngineLoop.Run(frames);
        Console.WriteLine("Ran " + Time.frameCount + " frames (" + Time.time.ToString("0.00") + " s) in scene '" + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name + "'");
        return EngineLoop.exceptions.Count == 0 ? 0 : 1;
    }

    static RectTransform Canvas(string name)
    {
        var go = new GameObject(name, typeof(RectTransform), typeof(Canvas));
        var rt = (RectTransform)go.transform;
        rt.sizeDelta = new Vector2(Screen.width, Screen.height);
        return rt;
    }

    // The first scene: the persistent managers.
    static void Loading()
    {
        UnityEngine.Object.DontDestroyOnLoad(ResLoader.I.gameObject);
        Canvas("Canvas");
    }
}
