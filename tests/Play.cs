using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Drives the game in process as a player does: the host's first scene, taps on named buttons, presses
/// on the screen, keys and time; the screen is read through the engine's text printout.
/// </summary>
static class Play
{
    public static string Data;
    public static StringWriter Log;

    /// <summary>
    /// Starts the game as a new process would (with the save folder dir, a fresh one when null) and
    /// waits out the loading screen.
    /// </summary>
    public static void Launch(string dir = null, int seed = 7)
    {
        Engine.Reset();
        GameData.Infinites.Clear();
        SelectLevelView.slidePosition = 0;
        GameControl.LevelID = 1;
        Data = dir ?? Path.Combine(Path.GetTempPath(), "beads-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Data);
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", Data);
        Log = new StringWriter();
        Console.SetOut(Log);
        UnityEngine.Random.InitState(seed);
        Program.BuildScene();
        Engine.Wait(4);
    }

    /// <summary>
    /// A returning player's level record: stars on levels 1..stars.Length, the level after them open.
    /// </summary>
    public static void SaveStars(params int[] stars)
    {
        Directory.CreateDirectory(Data);
        var records = Enumerable.Range(0, 66).Select(i => new System.Collections.Generic.Dictionary<string, object> {
            { "id", i }, { "numStar", i < stars.Length ? stars[i] : 0 }, { "highScore", 0 }, { "locked", i > stars.Length } });
        File.WriteAllText(Path.Combine(Data, "LevelRecord"), LitJson.JsonMapper.ToJson(records.ToList()));
    }

    public static void Click(string name)
    {
        Assert.True(Engine.Click(name), "no active button " + name + "\n" + Engine.Show());
    }

    public static string Screen(string path = null)
    {
        return Engine.Show(path) ?? "";
    }

    public static void ToMap()
    {
        Click("play");
        Engine.Wait(1);
    }

    public static void EnterLevel(int id)
    {
        var button = View<SelectLevelView>.Current.GetComponentsInChildren<LevelButton>().First(b => b.id == id);
        button.GetComponent<Button>().onClick.Invoke();
        Engine.Wait(1);
        if (View<TeachingInfoView>.Current != null)
        {
            Click("close");
        }
        WaitWheel();
    }

    /// <summary>
    /// Waits until the wheel has all but stopped and the cannon is ready.
    /// </summary>
    public static void WaitWheel()
    {
        for (int i = 0; i < 1200; i++)
        {
            var w = BeadWheel.Instance;
            if (!GameControl.Instance.spinning && Mathf.Abs(w.rotateAnimation.angularVelocity) < 2 && GameControl.Instance.shotReady)
            {
                return;
            }
            Engine.Frame();
        }
    }

    /// <summary>
    /// Taps at a point of the level in canvas units (the screen's centre is 0, 0) and lets the shot fly.
    /// </summary>
    public static void Tap(Vector2 canvas, float seconds = 2)
    {
        Engine.Press(canvas.x + 540, canvas.y + 960);
        Engine.Release(canvas.x + 540, canvas.y + 960);
        Engine.Wait(seconds);
    }

    /// <summary>
    /// Where a wheel cell is now, in canvas units.
    /// </summary>
    public static Vector2 CellPos(Point p)
    {
        var w = BeadWheel.Instance;
        return w.transform.localPosition + Quaternion.Euler(0, 0, w.beadContent.eulerAngles.z) * (Vector3)BeadWheel.Key2Pos(p.Key);
    }

    /// <summary>
    /// Shoots at the wheel bead nearest the cannon.
    /// </summary>
    public static void ShootLowest()
    {
        WaitWheel();
        var target = BeadWheel.Instance.beads.Values.Select(b => CellPos(b.point)).OrderBy(p => p.y).First();
        Tap(target);
    }

    /// <summary>
    /// Shoots at the lowest bead until the wheel has lost beads (a group went) or shots runs out; returns
    /// how many beads went.
    /// </summary>
    public static int ShootUntilGroup(int shots = 8)
    {
        for (int i = 0; i < shots; i++)
        {
            int before = BeadWheel.Instance.beads.Count;
            ShootLowest();
            if (BeadWheel.Instance.beads.Count < before)
            {
                return before + 1 - BeadWheel.Instance.beads.Count;
            }
        }
        return 0;
    }
}
