using UnityEngine;
using Xunit;

public class SmokeTests : EngineTest
{
    [Fact]
    public void NewPlayerReachesTheLevel()
    {
        PlayToLevel();
        Assert.NotNull(GameObject.FindGameObjectWithTag("Player"));
        Assert.Equal(2, rows.Count);
    }
}
