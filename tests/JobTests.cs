/*
 * Each test is one feature of the game, driven the way a player drives it and checked against the
 * engine's text printout, live component fields and the save files written under Play.Data. Nearly
 * every test begins with Play.Launch, which resets the engine and the shared statics, points the
 * save folder at a fresh or given directory, builds the scene with a fixed seed and waits out the
 * loading screen. Play.cs turns off parallel test runs, because GameData, Console.Out and the
 * current views are shared statics. RunHost is the exception: it runs the built program as a
 * separate process.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// One test a job, driven as a player drives the game; where a test injects a state instead (a save file,
/// a counter, a bead placed on the wheel), the helper or line that does it says so.
/// </summary>
public class JobTests
{
    /// <summary>
    /// Runs the built program as a child process with its own save folder. It writes the whole
    /// command script to standard input, then closes it so the host reaches end of input and exits.
    /// It returns all of standard output.
    /// </summary>
    static string RunHost(string commands)
    {
        // The program's assembly sits beside the tests, so dotnet can run it by that path, with
        // its folder as the working directory.
        var dll = typeof(Program).Assembly.Location;
        var info = new ProcessStartInfo("dotnet", "\"" + dll + "\"")
        {
            RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true,
            WorkingDirectory = Path.GetDirectoryName(dll),
        };
        // Gives each run a new, empty save folder through the same variable Play.Launch sets, so
        // the host starts as a first-time player.
        info.Environment["GAME_DATA_PATH"] = Path.Combine(Path.GetTempPath(), "beads-" + Guid.NewGuid().ToString("N"));
        using (var p = Process.Start(info))
        {
            p.StandardInput.Write(commands);
            p.StandardInput.Close();
            // Standard error is drained asynchronously while standard output is read. If only one
            // redirected pipe were read and the other filled its buffer, both processes could
            // block.
            var error = p.StandardError.ReadToEndAsync();
            var output = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            // Anything the host writes to standard error fails the test.
            Assert.Equal("", error.Result);
            return output;
        }
    }

    [Fact]
    public void LoadingScreenGivesWayToTheStartScreenAndTheMap()
    {
        var output = RunHost("show InitView\nwait 4\nshow\nclick play\nwait 1\nshow SelectLevelView\n");
        // IndexOf returns -1 for a view that was never printed. So the check init >= 0 && init <
        // start && start < map also proves that StartView and SelectLevelView were printed, in
        // that order.
        int init = output.IndexOf("InitView ("), start = output.IndexOf("StartView ("), map = output.IndexOf("SelectLevelView (");
        Assert.True(init >= 0 && init < start && start < map, output);
        Assert.DoesNotContain("InitView (", output.Substring(start));
        Assert.Contains("text=\"1\"", output.Substring(map));
    }

    [Fact]
    public void LevelMapShowsStarsLocksTheUnlockTextAndHidesTheLottery()
    {
        // SaveStars(3, 1) gives level 1 three stars and level 2 one star. Records are locked only
        // where i > 2, so levels 1 to 3 are open and level 4 onward is locked.
        Play.Launch(Play.SaveStars(3, 1));
        Play.ToMap();
        var buttons = View<SelectLevelView>.Current.GetComponentsInChildren<LevelButton>().ToDictionary(b => b.id);
        Assert.All(buttons[1].starImage, s => Assert.Equal("hlddd/222.png", s.sprite.name));
        Assert.Equal(new[] { "hlddd/222.png", null, null }, buttons[2].starImage.Select(s => s.sprite?.name));
        // Level 3 is open but unplayed, so its star images are hidden and it has no background
        // sprite. Locked level 4 gets its own background and is faded to alpha 0.7.
        Assert.False(buttons[3].starImage[0].gameObject.activeSelf);
        Assert.Null(buttons[3].bgImage.sprite);
        Assert.Equal("hlddd/zhujm.png", buttons[4].bgImage.sprite.name);
        Assert.Equal(0.7f, buttons[4].canvasGroup.alpha);
        Assert.Contains("text=\"还需要19  解锁\"", Play.Screen("unlockInfo"));
        // With only 4 stars saved, the map has no lottery button. The tests that open the lottery
        // save 33 stars.
        Assert.Null(Engine.Find("lottery"));
        // Tapping a locked level leaves the map open.
        Play.TapLevel(4);
        Assert.NotNull(View<SelectLevelView>.Current);
    }

    [Fact]
    public void DraggingTheMapBringsEachOpenLevelOntoTheScreenAndTheUnlockTextAtTheTop()
    {
        // Stars(9) saves nine levels at 3 stars each, 27 in all. The record at index 9 is not
        // locked, so levels 1 to 10 are open.
        Play.Launch(Play.SaveStars(Play.Stars(9)));
        Play.ToMap();
        var view = View<SelectLevelView>.Current;
        var bar = view.starBarGO.transform.position;
        // Converts a world position to screen pixels. Scaling by WorldScale gives canvas units
        // centred on 0, the same units Play.Tap uses, and +960 moves the origin to the bottom of
        // the 1920-high screen. World y 0 maps to 960.
        Func<Transform, float> screenY = t => t.position.y * ViewRoot.WorldScale + 960;
        var seen = new System.Collections.Generic.HashSet<int>();
        for (int i = 0; i < 5; i++)
        {
            foreach (var b in view.GetComponentsInChildren<LevelButton>())
            {
                // No level button may sit more than 200 pixels past either screen edge.
                Assert.InRange(screenY(b.transform), -200, 2120);
                if (screenY(b.transform) > 0 && screenY(b.transform) < 1920)
                {
                    seen.Add(b.id);
                }
            }
            // Each of the five drags moves the pointer 500 pixels down the screen.
            Engine.Drag(540, 1500, 540, 1000);
        }
        // Subset is called as (superset, subset), so every level from 1 to 10 must have been fully
        // on screen at some point.
        Assert.Subset(seen, Enumerable.Range(1, 10).ToHashSet());
        Assert.InRange(screenY(view.unlockInfoGO.transform), 0, 1920);
        Assert.True(view.starBarGO.transform.position.y < bar.y);
        // Drags back up 500 pixels at a time until level 10 is more than 100 pixels above the
        // screen's bottom, so that the tap lands on it.
        while (!view.GetComponentsInChildren<LevelButton>().Any(b => b.id == 10 && screenY(b.transform) > 100))
        {
            Engine.Drag(540, 1000, 540, 1500);
        }
        Play.TapLevel(10);
        Assert.Equal(10, GameControl.LevelID);
    }

    [Fact]
    public void PlayingALevelEliminatesAGroupAndRaisesProgressAndScore()
    {
        Play.Launch();
        Play.EnterLevel(1);
        Assert.Equal(6, BeadWheel.Instance.beads.Count);
        // ShootUntilGroup counts the beads removed plus the fired bead that joined the group. A
        // group therefore yields at least 3.
        Assert.True(Play.ShootUntilGroup() >= 3);
        Engine.Wait(2);
        int left = BeadWheel.Instance.beads.Count;
        // Progress is the cleared share of the 6 starting beads, rounded down. With 2 left: 100 -
        // (int)33.3 = 67. With 3 left: 100 - 50 = 50.
        Assert.Equal(100 - (int)(100f * left / 6), GameControl.Instance.progress);
        Assert.True(GameControl.Instance.score >= 30);
        // The progress fill is printed with up to two decimals, so 67 prints as 0.67 and 50 prints
        // as 0.5.
        Assert.Contains("fill=" + (GameControl.Instance.progress / 100f).ToString("0.##"), Play.Screen("GameView/progress"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void WinningShowsTheSettlementUnlocksTheNextLevelAndSavesTheRecord()
    {
        Play.Launch();
        Play.WinLevel1();
        // Six seconds gives the settlement screen time to open and finish adding its stars.
        Engine.Wait(6);
        Assert.Contains("text=\"通过第1关了！\"", Play.Screen("settlement"));
        Assert.Contains("addStar (", Play.Screen("settlement"));
        Assert.Contains("text=\"" + GameControl.Instance.score + "\"", Play.Screen("settlement/scores/score"));
        // LevelDatas is indexed from 0, so index 1 is level 2.
        Assert.False(GameData.LevelDatas[1].locked);
        var record = File.ReadAllText(Path.Combine(Play.Data, "LevelRecord"));
        Assert.Contains("{\"id\":0,\"numStar\":3,", record);
        Assert.Contains("{\"id\":1,\"numStar\":0,\"highScore\":0,\"locked\":false}", record);
        Play.Click("next");
        Engine.Wait(1);
        Assert.NotNull(View<SelectLevelView>.Current);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void LosingAtAWallOrOnASkullShowsTheCauseAndOffersReviveAndQuit()
    {
        Play.Launch();
        Play.EnterLevel(1);
        var far = Play.LoseAtWall();
        Assert.Contains("text=\"豆 豆 撞 到 墙 上 了\"", Play.Screen("GameFailedView"));
        Engine.Wait(2);
        // Two seconds after the loss, the hand tip rests on the revive button.
        Assert.Equal(Engine.Find("GameFailedView/plate/revive").transform.position, HandTip.Instance.transform.position);
        Play.Click("revive");
        Engine.Wait(2.5f);
        Assert.Null(View<GameFailedView>.Current);
        Assert.False(GameControl.Instance.gameOver);
        // Reviving removes the bead that reached the wall and leaves the spin stock at zero.
        Assert.False(BeadWheel.Instance.beads.ContainsKey(far.Key));
        Assert.Equal(0, GameData.SpinCount);

        // A second launch with a fresh save checks the skull loss.
        Play.Launch();
        Play.EnterLevel(1);
        // The skull goes on the free ring-3 cell nearest the cannon, so shooting the lowest bead
        // hits it.
        var skull = Play.LowestFree(3);
        BeadWheel.Instance.AddBead(skull, Bead.BeadType.skull);
        Engine.Wait(1);
        Play.ShootLowest();
        Engine.Wait(1);
        Assert.Equal(GameControl.GameOverType.skull, GameControl.Instance.gameOverType);
        Assert.Contains("text=\"豆 豆 撞 到 鬼 上 了\"", Play.Screen("GameFailedView"));
        Engine.Wait(1);
        Play.Click("quit");
        Engine.Wait(1);
        Assert.NotNull(View<SelectLevelView>.Current);
    }

    [Fact]
    public void EndlessModeOpensWithTheStarsAndSavesEachClearedRound()
    {
        Play.Launch();
        Play.ToMap();
        // With no stars, endless mode shows a prompt and starts no game.
        Play.Click("endless1");
        Assert.Contains("text=\"在1-33关中收集99颗星星来解锁\"", Play.Screen("PromptBox"));
        Assert.Null(View<GameView>.Current);

        // Thirty-three levels at 3 stars give the 99 stars the prompt asks for.
        Play.Launch(Play.SaveStars(Play.Stars(33)));
        Play.ToMap();
        Play.Click("endless1");
        Engine.Wait(1);
        Assert.True(GameControl.Instance.isInfinity);
        Play.WaitWheel();
        // The first round's GameControl is kept so the test can later prove a new round began, and
        // the cannon's loaded colour is read for the pair.
        var first = GameControl.Instance;
        var type = Cannon.Instance.beads[0].beadType;
        // The test leaves one pair of the cannon's colour on the wheel; the shot clears it.
        foreach (var b in BeadWheel.Instance.beads.Values.ToList())
        {
            BeadWheel.Instance.RemoveBead(b);
            b.DropOut();
        }
        // Cells (4, 0) and (3, 1) lie one radius apart across and √3 radii apart up, so their
        // centres are 2 radii apart and the beads touch.
        BeadWheel.Instance.AddBead(new Point(4, 0), type);
        BeadWheel.Instance.AddBead(new Point(3, 1), type);
        Play.ShootLowest();
        Engine.Wait(1);
        Assert.Equal(1, GameData.Infinites[0].numStar);
        Assert.Contains("{\"id\":0,\"numStar\":1,", File.ReadAllText(Path.Combine(Play.Data, "InfinityRecord")));
        // Clearing the wheel saves one star for endless round 1 and starts a new round that is
        // still endless and has a refilled wheel.
        Assert.NotSame(first, GameControl.Instance);
        Assert.True(GameControl.Instance.isInfinity);
        Assert.NotEmpty(BeadWheel.Instance.beads);
    }

    [Fact]
    public void SpinAndLaserAreLockedUnderThirtyThreeStarsAndUsedFromStock()
    {
        Play.Launch();
        Play.EnterLevel(1);
        Assert.Null(Engine.Find("spinBar"));
        Play.Click("spin");
        Assert.Contains("text=\"还需要33颗星星\\n才能解锁\"", Play.Screen("PromptBox"));

        // Eleven levels at 3 stars reach the 33 stars needed. The stocks are set directly before
        // the level opens.
        Play.Launch(Play.SaveStars(Play.Stars(11)));
        GameData.SpinCount = 1;
        GameData.LaserCount = 1;
        Play.EnterLevel(1);
        Assert.Contains("text=\"1\"", Play.Screen("spinBar"));
        // After the spin, this bead on the far outer ring must be off the wheel and the spin stock
        // must be used up.
        var outer = BeadWheel.Instance.AddBead(new Point(18, 0), Bead.BeadType.bubble_1);
        Play.Click("spin");
        Assert.NotNull(Engine.Find("SpinEffect"));
        Engine.Wait(1);
        Assert.False(BeadWheel.Instance.beads.ContainsValue(outer));
        Assert.Equal(0, GameData.SpinCount);
        Engine.Wait(2);
        Play.Click("laser");
        Assert.Equal(0, GameData.LaserCount);
        // The first printed line of laserMode, and later of LaserTip while the screen is pressed,
        // must list no alpha.
        Assert.DoesNotContain("alpha", Play.Screen("laserMode").Split('\n')[0]);
        Engine.Press(540, 1500);
        Assert.DoesNotContain("alpha", Play.Screen("LaserTip").Split('\n')[0]);
        Engine.Release(540, 1500);
        Engine.Wait(3);
        // With both stocks empty, tapping spin opens the shop.
        Play.Click("spin");
        Assert.NotNull(View<ShopView>.Current);
    }

    [Fact]
    public void TheShopIsRefusedByThePaymentStandInAndPaysOnlyWhenATestSaysSo()
    {
        Play.Launch(Play.SaveStars(Play.Stars(11)));
        Play.ToMap();
        Play.Click("menu");
        Engine.Wait(1);
        Play.Click("shop");
        Engine.Wait(1);
        // Launch set the payment answer to failure, so the purchase adds nothing and only the
        // attempt is logged.
        Play.Click("laserItem");
        Assert.Equal(0, GameData.LaserCount);
        Assert.Contains("pay: 5个引导线 for 600: 失败", Play.Log.ToString());
        // The test switches the answer to success for one purchase and then back to failure.
        TJSDK.SetPayAnswer(CallBackManager.PayResult.成功);
        Play.Click("spinItem");
        Assert.Equal(5, GameData.SpinCount);
        Assert.Contains("toast: 购买成功", Play.Log.ToString());
        TJSDK.SetPayAnswer(CallBackManager.PayResult.失败);
        Play.Click("close");
        Assert.Null(View<ShopView>.Current);
    }

    [Fact]
    public void TheDailyLotteryGivesOneSpinADayThenCountsDown()
    {
        Play.Launch(Play.SaveStars(Play.Stars(11)));
        Play.ToMap();
        Play.Click("lottery");
        Play.Click("draw");
        // Twelve seconds lets the lottery finish and close.
        Engine.Wait(12);
        // The draw gives exactly one item, either a spin or a laser.
        Assert.Equal(1, GameData.SpinCount + GameData.LaserCount);
        Assert.Null(View<LotteryView>.Current);
        Assert.False(GameData.HasDailyGift);
        Assert.Matches("text=\"\\d\\d:\\d\\d:\\d\\d\"", Play.Screen("lottery/time"));
        Play.Click("lottery");
        // Reopening the lottery the same day shows a countdown instead of the wheel, and the draw
        // button can no longer be clicked.
        Assert.Null(Engine.Find("LotteryView/wheel"));
        Assert.Matches("time \\(\\d+, \\d+\\) text=\"\\d+\"", Play.Screen("LotteryView/time"));
        Assert.False(Engine.Click("draw"));
    }

    [Fact]
    public void TheMenuPlateOpensClosesSharesSwitchesSoundAndGoesBack()
    {
        Play.Launch();
        Play.ToMap();
        Assert.Null(Engine.Find("MenuPlate/plate"));
        Play.Click("menu");
        Engine.Wait(1);
        Play.Click("share");
        Assert.Contains("share: 0颗星星到手，敢来挑战吗？", Play.Log.ToString());
        Play.Click("sound");
        Assert.Contains("image=hlddd/功能_0002_图层-66-拷贝.png", Play.Screen("sound/icon"));
        Play.Click("menu");
        Assert.Null(Engine.Find("MenuPlate/plate"));

        // Relaunching with the same folder checks that the sound switch was saved as off.
        Play.Launch(Play.Data);
        Assert.False(SoundManager.SoundState);
        Play.ToMap();
        Assert.DoesNotContain("sound:", Play.Log.ToString());
        Play.Click("menu");
        Engine.Wait(1);
        Assert.Contains("image=hlddd/功能_0002_图层-66-拷贝.png", Play.Screen("sound/icon"));
        Play.Click("back");
        Engine.Wait(1);
        // Back returns to the start screen, whose bead content holds 120 images.
        Assert.Equal(120, View<StartView>.Current.beadContent.GetComponentsInChildren<Image>().Length);
        Assert.Null(View<SelectLevelView>.Current);
    }

    [Fact]
    public void TutorialsTeachOnTheFirstLevelAndPromptOnTheSecond()
    {
        // One star on level 1 opens levels 1 and 2.
        Play.Launch(Play.SaveStars(1));
        Play.ToMap();
        Play.TapLevel(1);
        Assert.NotNull(View<TeachingInfoView>.Current);
        // The hand tip appears only after the teaching view is closed.
        Assert.True(HandTip.Instance == null);
        Play.Click("close");
        Assert.True(HandTip.Instance != null);
        Assert.Equal(1, GameData.LevelEnterCount);

        // Relaunching with the same save, level 2 shows a prompt instead of the teaching view.
        Play.Launch(Play.Data);
        Play.ToMap();
        Play.TapLevel(2);
        Engine.Wait(1.5f);
        Assert.Null(View<TeachingInfoView>.Current);
        Assert.Contains("text=\"凑齐三个相同的球\\n可以消除\"", Play.Screen("PromptBox"));
    }

    [Fact]
    public void SavedStarsRecordsAndCountersSurviveARestart()
    {
        Play.Launch();
        Play.WinLevel1();
        // The laser stock is set after the win to check that it survives the relaunch below.
        GameData.LaserCount = 2;
        int high = GameControl.Instance.selectLevel.highScore;

        Play.Launch(Play.Data);
        Assert.Equal(3, GameData.LevelDatas[0].numStar);
        Assert.False(GameData.LevelDatas[1].locked);
        Assert.Equal(2, GameData.LaserCount);
        Assert.Equal(1, GameData.LevelEnterCount);
        Play.ToMap();
        Assert.Contains("text=\"3\"", Play.Screen("starBar"));
        Play.EnterLevel(1);
        Assert.Null(View<TeachingInfoView>.Current);
    }

    [Fact]
    public void TheBackKeyLeavesEachView()
    {
        Play.Launch(Play.SaveStars(Play.Stars(11)));
        // The back key on the start screen leaves the start screen open.
        Engine.Key(KeyCode.Escape);
        Assert.NotNull(View<StartView>.Current);
        Play.ToMap();
        Engine.Key(KeyCode.Escape);
        Assert.NotNull(View<StartView>.Current);
        Play.ToMap();
        Play.Click("lottery");
        Engine.Key(KeyCode.Escape);
        Assert.Null(View<LotteryView>.Current);
        Play.EnterLevel(1);
        // With 33 stars but no spin stock, the spin bar opens the shop.
        Play.Click("spinBar");
        Assert.NotNull(View<ShopView>.Current);
        Engine.Key(KeyCode.Escape);
        Assert.Null(View<ShopView>.Current);
        Assert.NotNull(View<GameView>.Current);
        Engine.Key(KeyCode.Escape);
        Engine.Wait(1);
        Assert.NotNull(View<SelectLevelView>.Current);
        Play.EnterLevel(1);
        Play.LoseAtWall();
        Engine.Key(KeyCode.Escape);
        Engine.Wait(1);
        Assert.NotNull(View<SelectLevelView>.Current);
        Assert.Null(View<GameFailedView>.Current);
    }

    [Fact]
    public void QFliesTheNextStarInAndWStartsTheSuccessOrbit()
    {
        Play.Launch();
        Play.EnterLevel(1);
        var stars = Mtest.Instance.Star;
        Assert.Equal(StarEF.state._state2, stars[0].State);
        // Q moves star 1 into _state1 while star 2 stays in _state0. Four seconds later, star 1
        // reaches _state2.
        Engine.Key(KeyCode.Q);
        Assert.Equal(StarEF.state._state1, stars[1].State);
        Assert.Equal(StarEF.state._state0, stars[2].State);
        Engine.Wait(4);
        Assert.Equal(StarEF.state._state2, stars[1].State);
        Engine.Key(KeyCode.W);
        Assert.Equal(StarEF.state._state3, stars[0].State);
        Assert.Equal(StarEF.state._state3, stars[1].State);
    }

    [Fact]
    public void MyFunctionMeasuresFullTurnAnglesAndPlanarDistances()
    {
        Assert.Equal(270, MyFunction.Angle360(Vector3.down), 3);
        // Distance ignores z. The x and y differences of 3 and 4 give 5, and the z difference of
        // 18 does not count.
        Assert.Equal(5, MyFunction.Distance(new Vector3(0, 0, 9), new Vector3(3, 4, -9)), 3);
    }
}
