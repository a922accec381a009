/*
 * Boots the game, pauses game time, and expects the main scene after a half-second wait, with time
 * scale one again and Engine.Errors empty.
 */
using StandIn;
using UnityEngine;
using Xunit;

public class BootTests
{
    [Fact]
    public void BootsFromSceneZeroThroughPreloadIntoTheMainScene()
    {
        TestGame.Boot();
        Time.timeScale = 0f;
        Assert.Equal("GameLoader", Engine.CurrentScene);
        TestGame.Do("wait 0.5");
        Assert.Equal("BD_MainScene", Engine.CurrentScene);
        Assert.Equal(1f, Time.timeScale);
        Assert.Empty(Engine.Errors);
    }
}
