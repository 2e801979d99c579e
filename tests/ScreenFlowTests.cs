using LannoLin.Controllers;
using UnityEngine;
using Xunit;

public class ScreenFlowTests : GameTest
{
    static GameController Game { get { return GameController.instance; } }

    static void PressBack()
    {
        Input.KeysDown.Add(KeyCode.Escape);
        EngineLoop.Step();
    }

    GameObject OnTheMap(params string[] screens)
    {
        PlayerPrefs.SetInt("userage", 17);
        LaunchScene.Build();
        EngineLoop.Run(3f);
        GameObject top = null;
        foreach (string screen in screens) top = Game.SpawnUIScreen(screen);
        return top;
    }

    [Fact]
    public void ScreensStackAndTheBackKeyClosesTheTopOneUntilTheQuitConfirmation()
    {
        GameObject languages = OnTheMap("Setting", "Languages");
        Assert.Equal(3, Game.GameWindowStack.Count);

        PressBack();
        Assert.False(languages.activeSelf);
        Assert.Equal("Setting", Game.PeekScreen().name);

        PressBack();
        Assert.Equal("EpisodeScreen", Game.PeekScreen().name);
        PressBack();
        Assert.Equal("QuitConfirmGame", Game.PeekScreen().name);
    }

    [Fact]
    public void TheBackKeyWaitsOutAnInputLock()
    {
        OnTheMap("Setting");
        Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
        PressBack();
        Assert.Equal("Setting", Game.PeekScreen().name);
        EngineLoop.Run(0.6f);
        PressBack();
        Assert.Equal("EpisodeScreen", Game.PeekScreen().name);
    }
}
