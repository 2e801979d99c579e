using System;
using System.IO;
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

    // The device gives a tap to what is drawn on top: a level tapped beneath the daily reward is not taken (a line
    // says so), the popup stays and its own close works, and then the level opens its booster screen.
    [Fact]
    public void ATapBeneathAPopupIsNotTakenAndThePopupsOwnCloseWorks()
    {
        const string level = "EpisodeScreen-Content-1/EpisodeContainer/LevelContainer/Level-6";
        EpisodeMap.Launch(6);
        Scene.WaitFor("DailyRewards");
        string said = Said("tap " + level);
        EngineLoop.Run(1.5f);

        Assert.EndsWith("tap " + level + ": under DailyRewards", said);
        Assert.Equal("DailyRewards", Scene.Top);
        Scene.Tap("DailyRewards/Main-Content/Boxes/Box-3/Box-3");
        EngineLoop.Run(5f);
        Scene.Tap("DailyRewards/Main-Content/Top-Panel/btn-close");
        Scene.WaitFor("EpisodeScreen");
        EpisodeMap.Press(6);
        Assert.Equal("Boost", Scene.Top);
    }

    // A screen nested in another is drawn over what comes before it there: beneath the star tournament's help on a won
    // level's booster screen, Play is not taken until the help is closed.
    [Fact]
    public void ATapBeneathAHelpOnItsScreenIsNotTaken()
    {
        EpisodeMap.Launch(3, won: true);
        PlayerPrefs.SetInt("Show_PreviousLevel_Help", 0); // as a star tournament's start sets it
        EpisodeMap.Press(2);
        Scene.WaitFor("Tournament_Help");

        Assert.EndsWith("tap Boost/Main-Content/btn-play: under Tournament_Help", Said("tap Boost/Main-Content/btn-play"));
        EngineLoop.Run(1.5f);
        Assert.Equal("Tournament_Help", Scene.Top);
        Scene.Tap("Boost/Tournament_Help/Main-Content/btn-close");
        Scene.WaitFor("Boost");
    }

    // What the device prints for the input line.
    static string Said(string line)
    {
        TextWriter console = Console.Out;
        StringWriter said = new StringWriter();
        Console.SetOut(said);
        try { Scene.Play(line); } finally { Console.SetOut(console); }
        return said.ToString().Trim();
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
