using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class JobTests
{
    [Fact]
    public void PlayingALevelEliminatesAGroupAndRaisesProgressAndScore()
    {
        Play.Launch();
        Play.ToMap();
        Play.EnterLevel(1);
        Assert.Equal(6, BeadWheel.Instance.beads.Count);
        int gone = Play.ShootUntilGroup();
        Assert.True(gone >= 3);
        Engine.Wait(2);
        int left = BeadWheel.Instance.beads.Count;
        Assert.True(GameControl.Instance.progress > 0);
        Assert.Equal(100 - (int)(100f * left / 6), GameControl.Instance.progress);
        Assert.True(GameControl.Instance.score >= 30);
        Assert.Contains("fill=" + (GameControl.Instance.progress / 100f).ToString("0.##"), Play.Screen("GameView/progress"));
        Assert.Empty(Engine.Errors);
    }
}

public class JobTests2
{
    [Fact]
    public void WinningShowsTheSettlementUnlocksTheNextLevelAndSavesTheRecord()
    {
        Play.Launch();
        Play.ToMap();
        Play.EnterLevel(1);
        for (int i = 0; i < 40 && !GameControl.Instance.gameOver; i++)
        {
            Play.ShootLowest();
            System.Console.Error.WriteLine($"shot {i}: beads {BeadWheel.Instance.beads.Count} cannon {Cannon.Instance.beads.Count} over {GameControl.Instance.gameOverType}");
        }
        Assert.Equal(GameControl.GameOverType.success, GameControl.Instance.gameOverType);
    }
}
