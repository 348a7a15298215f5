// The start: Unity's part of the game. Unity would load the first scene ("Loading") and call the scripts;
// this program builds each scene's objects with the game's real components (Scenes), runs the engine stand-in's
// frame loop, builds every scene the game asks SceneManager for, and prints what the game logs.
// Usage: dotnet run --project example/Start [-- <first scene> [frames]]
using System;
using UnityEngine;

static class Program
{
    static int Main(string[] args)
    {
        int frames = args.Length > 1 ? int.Parse(args[1]) : 1200;
        EngineLoop.Reset();
        Scenes.Register();
        EngineLoop.LoadFirstScene(args.Length > 0 ? args[0] : "Loading");
        EngineLoop.Run(frames);
        Console.WriteLine("Ran " + Time.frameCount + " frames (" + Time.time.ToString("0.00") + " s); scene now '" + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name + "'");
        return EngineLoop.exceptions.Count == 0 ? 0 : 1;
    }
}
