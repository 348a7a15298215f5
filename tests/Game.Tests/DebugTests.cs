using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The debug tools as the release scripts have them, in the Home and InGame scenes.</summary>
public class DebugTests : GameSceneTest
{
    [Fact]
    public void GodModeKeepsTheShipAliveWhenHit()
    {
        Hold(Open());
        // the ship dragged into the screen, past the shield of its first seconds
        var ship = Player.Current;
        // The drag lifts the ship by 500 px.
        Touch(TouchPhase.Began, new Vector2(540, 500));
        EngineLoop.Step();
        Touch(TouchPhase.Moved, new Vector2(540, 1000));
        EngineLoop.Step();
        GodMode.Enabled = true;
        // 150 frames outlast the ship's starting shield, so only god mode can spare it.
        EngineLoop.Run(150);
        var shots = (BulletMoverDirection)ConfigIngame.I.ennemyBulletSpawnConfig[0].bm;
        // A still bullet on the ship's centre hits it on the next steps.
        shots.AddBullet(0, Vector2.zero, ship.center01, 0, 0, 0, 0, null, 0);
        EngineLoop.Run(3);
        Assert.False(ship.dead);
        Assert.Equal(3, PlayerLifes.GetLifes());

        GodMode.Enabled = false;
        shots.AddBullet(0, Vector2.zero, ship.center01, 0, 0, 0, 0, null, 0);
        // Without god mode, one step is enough for the hit to kill.
        EngineLoop.Step();
        Assert.True(ship.dead);
        Assert.Equal(2, PlayerLifes.GetLifes());
    }

    // Home drops the debug button and turns debug mode off; in the game scene the tools destroy themselves as they wake.
    [Fact]
    public void TheReleaseScriptsTakeTheDebugToolsOut()
    {
        Scenes.Register();
        EngineLoop.LoadFirstScene("Loading");
        // Debug is turned on before Home starts, so the assert below shows Home turning it off.
        Data.I.pref_debug.val = true;
        Assert.True(EngineLoop.RunUntil(() => SceneManager.GetActiveScene().name == "Home", 20));
        EngineLoop.Step();
        Assert.False(Object.FindObjectOfType<Home>().DebugBtn);
        Assert.False(Data.I.pref_debug.val);

        EngineLoop.LoadFirstScene("InGame");
        // Unity's bool conversion of a missing object is false, so none of the four tools may
        // remain.
        Assert.False(GameObject.Find("RageActivator") || GameObject.Find("SkipInfiniteStage") || GameObject.Find("CountEnnemies") || GameObject.Find("Timer"));
        // PassLevelHack stays in the release scene.
        Assert.True(Object.FindObjectOfType<PassLevelHack>());
    }
}
