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
        Scene.Launch();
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
        Assert.Equal("Setting", Scene.Top);

        PressBack();
        Assert.Equal("EpisodeScreen", Scene.Top);
        PressBack();
        Assert.Equal("QuitConfirmGame", Scene.Top);
    }

    [Fact]
    public void TheBackKeyWaitsOutAnInputLock()
    {
        OnTheMap("Setting");
        Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
        PressBack();
        Assert.Equal("Setting", Scene.Top);
        EngineLoop.Run(0.6f);
        PressBack();
        Assert.Equal("EpisodeScreen", Scene.Top);
    }
}
