/*
 * Checks that a start with an age already stored in PlayerPrefs reaches the episode map with the
 * cloud sync on.
 */
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void WithAnAgeStoredTheGameGoesOnToTheEpisodeMap()
    {
        PlayerPrefs.SetInt("userage", 17);
        LaunchScene.Build();
        EngineLoop.Run(3f);

        Assert.Equal("EpisodeScreen", Scene.Top);
        Assert.True(Constants.AWSSync);
    }
}
