using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts on an empty host; Play builds a scene as the example does.
public abstract class GameTest
{
    protected GameTest()
    {
        // A fresh host, no listeners and a fixed random seed, so random-dependent results repeat
        // between runs.
        Host.Reset();
        EventManager.ClearListeners();
        Random.InitState(1);
        Host.sceneBuilder = Scenes.Build;
    }

    protected static void Play(string scene)
    {
        Scenes.Build(scene);
        Host.Wake();
    }

    // The Game scene with the fight's flow and the keyboard held still.
    protected static PlayerCharacter QuietGame()
    {
        Play("Game");
        GameMain.instance.enabled = false;
        Find<PlayerController>().enabled = false;
        return GameMain.instance.player;
    }

    /// <summary>
    /// First throws if no such component exists.
    /// </summary>
    protected static T Find<T>() where T : Component => Object.FindObjectsOfType<T>().First();

    protected static void Near(Vector3 expected, Vector3 actual, float within = 0.01f) =>
        Assert.True(Vector3.Distance(expected, actual) <= within, $"expected {expected}, got {actual}");

    /// <summary>
    /// The absolute value treats q and -q as the same rotation; Min keeps rounding from pushing
    /// Acos past 1.
    /// </summary>
    protected static float Angle(Quaternion a, Quaternion b) =>
        2f * (float)System.Math.Acos(System.Math.Min(1.0, System.Math.Abs(a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w))) / Mathf.Deg2Rad;
}
