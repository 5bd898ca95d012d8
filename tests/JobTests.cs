// One short test for each job in shared/JOBS.md, driven as the host's commands drive the game.
using System;
using Xunit;

public class JobTests : GameTest
{
    [Fact]
    public void Job21_CountdownHelper()
    {
        GlobalCountDown.StartCountDown(TimeSpan.FromSeconds(60));
        Assert.InRange(GlobalCountDown.TimeLeft.TotalSeconds, 59, 60);
        GlobalCountDown.TimeStarted = DateTime.UtcNow.AddSeconds(-75);
        Assert.Equal(TimeSpan.Zero, GlobalCountDown.TimeLeft);
        Assert.InRange(GlobalCountDown.currentTimeMillis() - DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), -1000, 0);
    }
}
