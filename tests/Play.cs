using System;
using System.IO;
using System.Linq;
using UnityEngine;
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
        TJSDK.SetPayAnswer(CallBackManager.PayResult.失败);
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
    /// A save folder holding a returning player's level record: stars on levels 1..stars.Length, the
    /// level after them open.
    /// </summary>
    public static string SaveStars(params int[] stars)
    {
        var dir = Path.Combine(Path.GetTempPath(), "beads-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        var records = Enumerable.Range(0, 66).Select(i => new System.Collections.Generic.Dictionary<string, object> {
            { "id", i }, { "numStar", i < stars.Length ? stars[i] : 0 }, { "highScore", 0 }, { "locked", i > stars.Length } });
        File.WriteAllText(Path.Combine(dir, "LevelRecord"), LitJson.JsonMapper.ToJson(records.ToList()));
        return dir;
    }

    public static int[] Stars(int count, int each = 3)
    {
        return Enumerable.Repeat(each, count).ToArray();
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

    /// <summary>
    /// Taps the map's button of that level where it is on the screen now.
    /// </summary>
    public static void TapLevel(int id)
    {
        var button = View<SelectLevelView>.Current.GetComponentsInChildren<LevelButton>().First(b => b.id == id);
        Tap(button.transform.position * ViewRoot.WorldScale, 1);
    }

    public static void EnterLevel(int id)
    {
        if (View<SelectLevelView>.Current == null)
        {
            ToMap();
        }
        TapLevel(id);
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
    /// Plays level 1 to the end by shooting at the lowest bead.
    /// </summary>
    public static void WinLevel1()
    {
        EnterLevel(1);
        for (int i = 0; i < 40 && !GameControl.Instance.gameOver; i++)
        {
            ShootLowest();
        }
        Assert.Equal(GameControl.GameOverType.success, GameControl.Instance.gameOverType);
    }

    /// <summary>
    /// The wheel cell nearest the offset (x, y) from the wheel's centre, in canvas units, as the wheel is
    /// turned now.
    /// </summary>
    public static Point Reach(float canvasX, float canvasY)
    {
        var local = Quaternion.Euler(0, 0, -BeadWheel.Instance.beadContent.eulerAngles.z) * new Vector3(canvasX, canvasY, 0);
        int y = (int)Math.Round(local.y / (Bead.CollisionRadius * Mathf.Sqrt(3)));
        int x = (int)Math.Round(local.x / Bead.CollisionRadius);
        return new Point(x + (x + y) % 2, y);
    }

    /// <summary>
    /// Adds a bead at the right wall's reach (a state injected by the test); the state check files it
    /// among the danger beads and GameControl's danger check ends the round.
    /// </summary>
    public static Point LoseAtWall()
    {
        var far = Reach(530, 0);
        BeadWheel.Instance.AddBead(far, Bead.BeadType.bubble_1);
        GameControl.Instance.CheckState();
        Engine.Wait(3);
        Assert.Equal(GameControl.GameOverType.wall, GameControl.Instance.gameOverType);
        return far;
    }

    /// <summary>
    /// The free cell of the given ring that is nearest the cannon.
    /// </summary>
    public static Point LowestFree(int ring)
    {
        var free = new System.Collections.Generic.List<Point>();
        for (int y = -ring; y <= ring; y++)
        {
            for (int x = -2 * ring; x <= 2 * ring; x++)
            {
                var p = new Point(x, y);
                if ((x + y) % 2 == 0 && p.Layer == ring && !BeadWheel.Instance.beads.ContainsKey(p.Key))
                {
                    free.Add(p);
                }
            }
        }
        return free.OrderBy(p => CellPos(p).y).First();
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
