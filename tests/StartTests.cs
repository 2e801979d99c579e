using System.IO;
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
    static string Top() { return GameController.instance.PeekScreen().name; }

    [Fact]
    public void FirstRunCreatesTheSaveDataAndAsksTheAge()
    {
        LaunchScene.Build();
        EngineLoop.Run(3f);

        Assert.Equal("PolicyPopupNew", Top());
        Assert.True(File.Exists(Path.Combine(DataPath, "UserData.xml")) || Directory.GetFiles(DataPath, "*", SearchOption.AllDirectories).Length > 1);
    }

    [Fact]
    public void WithAnAgeStoredTheGameGoesOnToTheEpisodeMap()
    {
        PlayerPrefs.SetInt("userage", 17);
        LaunchScene.Build();
        EngineLoop.Run(3f);

        Assert.Equal("EpisodeScreen", Top());
        Assert.True(Constants.AWSSync);
    }
}
