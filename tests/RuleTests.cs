/*
 * Tests that drive the game through the Play and Engine helpers, step frames, then assert on
 * shared singletons such as BeadWheel, Cannon, GameControl, GameData and CallBackManager. Most
 * tests start with Play.Launch and Play.EnterLevel so that they begin from a fresh level. The
 * wheel tests build their own layout with Board and then fire beads with Hit. Board clears the
 * wheel and its mirror, AnotherBeadWheel, and Hit places a bead beside a chosen wheel bead and
 * sends it inward, so both must run in that order. Cell keys are "x|y" strings, and in these tests
 * neighbours differ by (±2, 0) or (±1, ±1).
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Wheel rules, on level 1 with the wheel laid out by each test.
/// </summary>
public class WheelRules
{
    static BeadWheel Wheel { get { return BeadWheel.Instance; } }

    /// <summary>
    /// Replaces the level's layout with the given beads. The values are copied with ToList before
    /// the loop, so removing beads cannot alter the collection being enumerated. The mirror wheel
    /// is reset so that it keeps no drawn beads from the old layout. The two frames at the end let
    /// the new beads settle before a test fires anything.
    /// </summary>
    static void Board(params (string key, Bead.BeadType type)[] beads)
    {
        Play.Launch();
        Play.EnterLevel(1);
        foreach (var b in Wheel.beads.Values.ToList())
        {
            Wheel.RemoveBead(b);
            UnityEngine.Object.Destroy(b.gameObject);
        }
        AnotherBeadWheel.Instance.Reset();
        foreach (var b in beads)
        {
            Wheel.AddBead(new Point(b.key), b.type);
        }
        Engine.Frames(2);
    }

    /// <summary>
    /// Sends a bead of that type (the player's shot, or a punishment bead) into the wheel bead at hitKey,
    /// coming from the side of the cell toKey, from a start that far from it.
    /// </summary>
    static Bead Hit(Bead.BeadType type, string hitKey, string toKey, int layer = 9, int frames = 20, float from = 0.5f)
    {
        var hit = Wheel.beads[hitKey];
        // This is the unit direction from the hit cell toward the toKey cell in wheel space,
        // turned by the wheel content's rotation into world space. It makes the shot start on the
        // toKey side even when the wheel has spun.
        Vector3 dir = Wheel.beadContent.rotation * (Vector3)(BeadWheel.Key2Pos(toKey) - BeadWheel.Key2Pos(hitKey)).normalized;
        var shot = Bead.Create(type);
        shot.transform.SetParent(GameControl.Instance.transform, false);
        shot.transform.position = hit.transform.position + dir * from;
        // The velocity points back along -dir, so the bead travels from its start straight into
        // the hit bead. The tests use layer 11 for punishment beads and the default 9 for the
        // player's shot.
        shot.Shot(-dir * 5);
        shot.Layer = layer;
        // isShot is set so that the game treats the bead as a live shot. With frames set to 0, Hit
        // returns before any landing is processed.
        GameControl.Instance.isShot = true;
        Engine.Frames(frames);
        return shot;
    }

    [Fact]
    public void ThreeOfOneColourGoAndOtherColoursStay()
    {
        Board(("-2|-2", Bead.BeadType.bubble_2), ("0|-2", Bead.BeadType.bubble_2), ("4|0", Bead.BeadType.bubble_3));
        // A bubble_1 beside two bubble_2 beads makes no group, so it sticks at -1|-3 and the count
        // becomes 4.
        var shot = Hit(Bead.BeadType.bubble_1, "0|-2", "-1|-3");
        Assert.Equal(new Point(-1, -3), shot.point);
        Assert.Equal(4, Wheel.beads.Count);
        Assert.False(GameControl.Instance.isClear);
        // Landing at 1|-3 makes three bubble_2 beads. They clear, and the bubble_1 goes with them,
        // which gives an eliminateCount of 4. Only three frames run, so the clear is still in
        // progress at the next asserts.
        Hit(Bead.BeadType.bubble_2, "0|-2", "1|-3", frames: 3);
        Assert.Equal(new[] { "4|0" }, Wheel.beads.Keys);
        Assert.Equal(4, Wheel.eliminateCount);
        Assert.True(GameControl.Instance.isClear);
        // Stepping is capped at 300 frames. The score must stay under 30 while the clear runs and
        // reach 30 once isClear drops.
        for (int f = 0; f < 300 && GameControl.Instance.isClear; f++)
        {
            Assert.True(GameControl.Instance.score < 30);
            Engine.Frame();
        }
        Assert.False(GameControl.Instance.isClear);
        Assert.Equal(30, GameControl.Instance.score);
        Engine.Wait(1);
        Assert.False(AnotherBeadWheel.Instance.beads.ContainsKey("1|-3"));
    }

    [Fact]
    public void IcedBeadsDoNotMatchAndBreakBesideAGroup()
    {
        Board(("0|-2", Bead.BeadType.icebox), ("2|-2", Bead.BeadType.bubble_1), ("-2|-2", Bead.BeadType.bubble_1), ("4|0", Bead.BeadType.icebox));
        Assert.True(Wheel.beads["0|-2"].ice);
        Hit(Bead.BeadType.bubble_1, "0|-2", "1|-3");
        Assert.Equal(5, Wheel.beads.Count);
        // The cell -4|-4 completes the row -2|-2, -3|-3, -4|-4 of bubble_1 beads. The ice at 0|-2
        // sits beside -2|-2 and breaks. The ice at 4|0 is not next to the group and keeps its ice.
        // The bubble_1 beads at 1|-3 and 2|-2 are only two, so they stay.
        Hit(Bead.BeadType.bubble_1, "-2|-2", "-3|-3");
        Hit(Bead.BeadType.bubble_1, "-3|-3", "-4|-4");
        Assert.Equal(new[] { "0|-2", "1|-3", "2|-2", "4|0" }, Wheel.beads.Keys.OrderBy(k => k));
        Assert.False(Wheel.beads["0|-2"].ice);
        Assert.True(Wheel.beads["4|0"].ice);
        Assert.True(GlassPiece.Instance != null);
    }

    [Fact]
    public void RocksAndZombiesNeverMatchAndAZombieTurnsItsNewNeighbour()
    {
        Board(("-2|-2", Bead.BeadType.rock), ("0|-2", Bead.BeadType.rock), ("2|-2", Bead.BeadType.zombie), ("4|0", Bead.BeadType.bubble_1));
        // Three touching rocks do not clear, so the count goes from 4 to 5.
        Hit(Bead.BeadType.rock, "0|-2", "-1|-3");
        Assert.Equal(5, Wheel.beads.Count);
        var nextToZombie = Hit(Bead.BeadType.bubble_2, "2|-2", "3|-3");
        Assert.Equal(Bead.BeadType.zombie, nextToZombie.beadType);
        var apart = Hit(Bead.BeadType.bubble_2, "4|0", "6|0");
        Assert.Equal(Bead.BeadType.bubble_2, apart.beadType);
        // A zombie beside a zombie and a rock removes nothing. The total is 4 placed beads plus 4
        // shots, which is 8.
        Hit(Bead.BeadType.zombie, "2|-2", "1|-3");
        Assert.Equal(8, Wheel.beads.Count);
    }

    [Fact]
    public void BeadsNoLongerHeldByRingTwoFall()
    {
        Board(("-2|-2", Bead.BeadType.bubble_2), ("0|-2", Bead.BeadType.bubble_2), ("-3|-3", Bead.BeadType.bubble_3),
              ("-4|-4", Bead.BeadType.bubble_3), ("4|0", Bead.BeadType.bubble_3), ("5|-1", Bead.BeadType.bubble_4));
        var hanging = Wheel.beads["-4|-4"];
        // The shot completes three bubble_2 beads. -3|-3 and -4|-4 were connected only through
        // -2|-2, so they drop as well, which gives 3 + 2 = 5 eliminated.
        Hit(Bead.BeadType.bubble_2, "0|-2", "-1|-3");
        Assert.Equal(new[] { "4|0", "5|-1" }, Wheel.beads.Keys.OrderBy(k => k));
        Assert.Equal(5, Wheel.eliminateCount);
        Assert.False(hanging.Enable);
        float y = hanging.transform.position.y;
        Engine.Wait(0.5f);
        Assert.True(hanging.transform.position.y < y);
    }

    [Fact]
    public void AShotTakesTheFreeCellNearestItsContactOutsideTheCore()
    {
        Board(("0|-2", Bead.BeadType.bubble_1), ("4|0", Bead.BeadType.bubble_2));
        Assert.Equal(new Point(-1, -3), Hit(Bead.BeadType.bubble_3, "0|-2", "-1|-3").point);
        Assert.Equal(new Point(1, -3), Hit(Bead.BeadType.bubble_3, "0|-2", "1|-3").point);
        Assert.Equal(new Point(2, -2), Hit(Bead.BeadType.bubble_4, "0|-2", "2|-2").point);
        // The direction toward 3|1 yields 3|1. The direction toward 2|0 yields 3|-1 instead,
        // because this test's name treats 2|0 as part of the core.
        var fromCore = Hit(Bead.BeadType.bubble_5, "4|0", "3|1");
        Assert.Equal(new Point(3, 1), fromCore.point);
        Assert.Equal(new Point(3, -1), Hit(Bead.BeadType.bubble_5, "4|0", "2|0").point);
    }

    [Fact]
    public void ABeadAlreadyOnTheWheelIsNeverTakenAsAShot()
    {
        Board(("0|-2", Bead.BeadType.bubble_1), ("4|0", Bead.BeadType.bubble_2));
        // The first bead runs zero frames, and the second starts farther out at 0.75. After both
        // land, every dictionary key must still match its bead's own point.
        Hit(Bead.BeadType.bubble_3, "0|-2", "-1|-3", 11, 0);
        Hit(Bead.BeadType.bubble_4, "0|-2", "-1|-3", 11, 20, 0.75f);
        Assert.Equal(4, Wheel.beads.Count);
        Assert.All(Wheel.beads, kv => Assert.Equal(kv.Key, kv.Value.point.Key));
    }

    [Fact]
    public void ABeadFiledAtACellAnUnfinishedClearEmptiedReplacesItsDrawnBead()
    {
        // i runs from 2 to 10, which gives keys 4|0 to 20|0. Seven bubble_1 beads (4 to 16) are
        // followed by bubble_2 beads at 18|0 and 20|0. Rotation is stopped so that the cells keep
        // their screen positions.
        Board(Enumerable.Range(2, 9).Select(i => (i * 2 + "|0", i < 9 ? Bead.BeadType.bubble_1 : Bead.BeadType.bubble_2)).ToArray());
        Wheel.rotateAnimation.angularVelocity = 0;
        Engine.Wait(1);
        Hit(Bead.BeadType.bubble_2, "20|0", "22|0", frames: 3);
        // After three frames, the bubble_2 row 18, 20, 22 is mid-clear. A punishment bead then
        // fills 18|0. The result is 7 bubble_1 beads plus this one, which makes 8 on the wheel.
        // The mirror must also hold 8 drawn beads and no stale one.
        Hit(Bead.BeadType.bubble_3, "16|0", "18|0", 11);
        Engine.Wait(3);
        Assert.Equal(8, Wheel.beads.Count);
        Assert.Equal(8, AnotherBeadWheel.Instance.GetComponentsInChildren<AnotherBead>().Length);
    }

    [Fact]
    public void APlayersShotOnASkullEndsTheRoundButAPunishmentBeadSticks()
    {
        Board(("0|-2", Bead.BeadType.skull), ("4|0", Bead.BeadType.bubble_1));
        // A punishment bead on layer 11 sticks beside the skull and does not end the round.
        var punishment = Hit(Bead.BeadType.bubble_2, "0|-2", "-1|-3", 11);
        Assert.Equal(3, Wheel.beads.Count);
        Assert.Equal(GameControl.GameOverType.none, GameControl.Instance.gameOverType);
        var shot = Hit(Bead.BeadType.bubble_2, "0|-2", "1|-3");
        Assert.Equal(GameControl.GameOverType.skull, GameControl.Instance.gameOverType);
        Assert.Equal(3, Wheel.beads.Count);
        Assert.False(shot.Enable);
        Engine.Wait(2.5f);
        Assert.NotNull(View<GameFailedView>.Current);
    }
}

public class CannonRules
{
    [Fact]
    public void TheDepotRefillsTheSlotsAndPunishmentBeadsComeWhenItRunsOut()
    {
        // The cannon holds two beads. The second is parented to the cannon itself.
        Play.Launch(Play.SaveStars(1, 1));
        Play.EnterLevel(3);
        var level = GameControl.Instance.selectLevel;
        Assert.Equal(2, Cannon.Instance.beads.Count);
        Assert.Equal(Cannon.Instance.transform, Cannon.Instance.beads[1].transform.parent);
        bool punished = false;
        for (int shot = 0; shot < level.punishmentUpperLimit; shot++)
        {
            // Two beads must stay loaded for every shot except the last one the loop fires.
            Assert.True(shot >= level.punishmentUpperLimit - 1 || Cannon.Instance.beads.Count == 2);
            Play.WaitWheel();
            // The loop aims at the wheel bead with the lowest y. Pressing and releasing at the
            // same point fires the shot.
            var target = BeadWheel.Instance.beads.Values.Select(b => Play.CellPos(b.point)).OrderBy(p => p.y).First();
            Engine.Press(target.x + 540, target.y + 960);
            Engine.Release(target.x + 540, target.y + 960);
            for (int f = 0; f < 150; f++)
            {
                Engine.Frame();
                // This flag latches once the count of layer-11 beads under GameControl equals the
                // level's numPunishmentBubbles in any frame.
                punished |= GameControl.Instance.GetComponentsInChildren<Bead>().Count(b => b.Layer == 11) == level.numPunishmentBubbles;
            }
        }
        Assert.True(punished);
        Engine.Wait(2);
        Assert.Equal(2, Cannon.Instance.beads.Count);
        Assert.True(Cannon.Instance.ready);
        // After refilling, each cannon bead's type must be one that still exists on the wheel.
        Assert.All(Cannon.Instance.beads, b => Assert.Contains(b.beadType, BeadWheel.Instance.existTypes));
    }

    [Fact]
    public void AShotThatBouncesOffFiveWallsDropsAndGoesBackToTheCannon()
    {
        Play.Launch();
        Play.EnterLevel(1);
        var type = Cannon.Instance.beads[0].beadType;
        var shot = Cannon.Instance.beads[0];
        Vector2 c = Cannon.Instance.transform.localPosition;
        // The tap aims nearly sideways. The log must record five wall thumps, and afterwards the
        // wheel still holds its 6 beads. The same type is back as the first cannon bead and isShot
        // is cleared.
        Play.Tap(c + new Vector2(500, 11), 4);
        Assert.Equal(5, Play.Log.ToString().Split('\n').Count(l => l == "sound: thump2"));
        Assert.False(shot.Enable);
        Assert.Equal(6, BeadWheel.Instance.beads.Count);
        Assert.Equal(2, Cannon.Instance.beads.Count);
        Assert.Equal(type, Cannon.Instance.beads[0].beadType);
        Assert.False(GameControl.Instance.isShot);
    }
}

public class GameControlRules
{
    [Fact]
    public void TheDangerCheckEndsTheRoundWhenABeadOnAnyRingReachesAWall()
    {
        Play.Launch();
        Play.EnterLevel(1);
        // Two beads are added to level 1 with Play.Reach. The one called near is flagged in danger
        // with a ratio between 0.8 and 0.99 and a visible warning, but the round goes on.
        var high = BeadWheel.Instance.AddBead(Play.Reach(0, 720), Bead.BeadType.bubble_1);
        var near = BeadWheel.Instance.AddBead(Play.Reach(470, 0), Bead.BeadType.bubble_1);
        GameControl.Instance.CheckState();
        Engine.Wait(1);
        Assert.Contains(near, BeadWheel.Instance.dangerBeads);
        Assert.InRange(near.dangerRatio, 0.8f, 0.99f);
        Assert.True(near.warningImage.gameObject.activeSelf);
        Assert.False(GameControl.Instance.gameOver);
        // This bead is on a lower ring than high, yet it still ends the round at the wall.
        // FailCount records one loss.
        var inner = BeadWheel.Instance.AddBead(Play.Reach(540, 0), Bead.BeadType.bubble_1);
        Assert.True(inner.point.Layer < high.point.Layer);
        GameControl.Instance.CheckState();
        Engine.Wait(1);
        Assert.Equal(GameControl.GameOverType.wall, GameControl.Instance.gameOverType);
        Assert.Equal(1, GameData.FailCount);
    }

    [Fact]
    public void RevivesAreFreeOnceThenTakeASpinThenOneAdThenAPayment()
    {
        Play.Launch();
        Play.EnterLevel(1);
        Play.LoseAtWall();
        // The first revive leaves SpinCount at 1. The second spends it, reaching 0. The third
        // plays a rewarded ad. The fourth logs a failed payment and ends the game.
        GameData.SpinCount = 1;
        Play.Click("revive");
        Engine.Wait(2.5f);
        Assert.Equal(1, GameData.SpinCount);
        Play.LoseAtWall();
        Play.Click("revive");
        Engine.Wait(2.5f);
        Assert.Equal(0, GameData.SpinCount);
        Assert.False(GameControl.Instance.gameOver);
        Play.LoseAtWall();
        Play.Click("revive");
        Engine.Wait(2.5f);
        Assert.Contains("ad: rewarded", Play.Log.ToString());
        Assert.False(GameControl.Instance.gameOver);
        Play.LoseAtWall();
        Play.Click("revive");
        Engine.Wait(2.5f);
        Assert.Contains("pay: 1个超级旋转 for 300: 失败", Play.Log.ToString());
        Assert.True(GameControl.Instance.gameOver);
        Assert.NotNull(View<GameFailedView>.Current);
    }

    [Fact]
    public void StarsFollowProgressWhichNeverFalls()
    {
        Play.Launch(Play.SaveStars(1));
        Play.EnterLevel(2);
        var wheel = BeadWheel.Instance;
        int total = wheel.beads.Count;
        foreach (var b in wheel.beads.Values.Take(total / 2).ToList())
        {
            wheel.RemoveBead(b);
            b.DropOut();
        }
        GameControl.Instance.CheckState();
        // Progress is 100 minus the remaining share, truncated. For example, with 7 beads, 3 are
        // removed and 4 remain; 100*4/7 = 57, so progress is 43.
        Assert.Equal(100 - (int)(100f * (total - total / 2) / total), GameControl.Instance.progress);
        Assert.Equal(2, wheel.StarCount);
        Assert.Equal(StarEF.state._state1, Mtest.Instance.Star[1].State);
        int progress = GameControl.Instance.progress;
        // Adding a bead raises the remaining share, but the asserted progress stays the same.
        wheel.AddBead(Play.LowestFree(6), Bead.BeadType.bubble_1);
        GameControl.Instance.CheckState();
        Assert.Equal(progress, GameControl.Instance.progress);
        foreach (var b in wheel.beads.Values.ToList())
        {
            wheel.RemoveBead(b);
            b.DropOut();
        }
        GameControl.Instance.CheckState();
        Assert.Equal(3, wheel.StarCount);
        Assert.Equal(GameControl.GameOverType.success, GameControl.Instance.gameOverType);
        // LevelDatas is indexed from zero here, so index 1 holds level 2's saved stars.
        Assert.Equal(3, GameData.LevelDatas[1].numStar);
    }
}

public class GameDataRules
{
    /// <summary>
    /// The environment variable points the save location at dir. Infinites is cleared before Init
    /// so that entries from an earlier Init do not remain.
    /// </summary>
    static void Init(string dir)
    {
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", dir);
        GameData.Infinites.Clear();
        GameData.Init();
    }

    [Fact]
    public void RecordsKeepScoresTheFirstLevelOpensAndEndlessLocksFollowTheStars()
    {
        var dir = Play.SaveStars(Play.Stars(32));
        Init(dir);
        Assert.True(GameData.Infinites[0].locked);
        GameData.Infinites[0].numStar = 4;
        GameData.SaveInfinityRecord();
        GameData.LevelDatas[32].numStar = 3;
        GameData.LevelDatas[32].highScore = 120;
        // After the reload, level 0 reads as unlocked even though it was saved locked.
        // Infinites[0] reads as unlocked with 4 stars, and Infinites[1] stays locked.
        GameData.LevelDatas[0].locked = true;
        GameData.SaveLevelRecord();
        Init(dir);
        Assert.Equal(120, GameData.LevelDatas[32].highScore);
        Assert.False(GameData.LevelDatas[0].locked);
        Assert.False(GameData.Infinites[0].locked);
        Assert.Equal(4, GameData.Infinites[0].numStar);
        Assert.True(GameData.Infinites[1].locked);
    }

    [Fact]
    public void TheDailyGiftComesBackTheNextDay()
    {
        Init(Play.SaveStars());
        Assert.True(GameData.GetDailyGift());
        // Moving the stored date back one day makes the gift available again.
        GameData.DailyGiftDate = DateTime.Now.AddDays(-1);
        Assert.True(GameData.HasDailyGift);
    }
}

public class CallBackRules
{
    [Fact]
    public void EachSetIsHandedBackOnceAndRunsItsHandlersByName()
    {
        int runs = 0;
        var info = new CallBackInfo();
        info.Add("成功", () => runs++);
        info.Add("成功", () => runs += 10);
        // Get with false returns the set and leaves it stored. A plain Get returns it and removes
        // it, so a third Get yields a different, empty set.
        var key = CallBackManager.Set(info);
        Assert.Same(info, CallBackManager.Get(key, false));
        Assert.Same(info, CallBackManager.Get(key));
        var empty = CallBackManager.Get(key);
        Assert.NotSame(info, empty);
        empty.Run("成功");
        // An unknown name runs nothing, while "成功" runs both handlers, giving 1 + 10 = 11.
        // Set(null) still hands back a non-null set.
        info.Run("失败");
        info.Run("成功");
        Assert.Equal(11, runs);
        Assert.NotNull(CallBackManager.Get(CallBackManager.Set(null)));
    }
}
