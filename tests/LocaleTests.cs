using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Scene;

// Changing the language from the language screen the settings open, and the labels that follow it.
public class LocaleTests : GameTest
{
    // The player on the map opens the settings, then the language screen, taps a language and closes it.
    static void ChooseLanguage(string language)
    {
        Tap("EpisodeScreen/right-side-panel-main/right-side-panel/btn-settings-main");
        WaitFor("Setting");
        Tap("EpisodeScreen/right-side-panel-main/Setting/Main-Content/btn-Language");
        WaitFor("Languages");
        Transform list = Scene.Canvas.Find("Languages/Main-Content/Scroll View/Content");
        Assert.Equal("English", list.GetChild(0).name);
        Tap("Languages/Main-Content/Scroll View/Content/" + language);
        Assert.True(list.Find(language + "/Toggle").GetComponent<Toggle>().isOn);
        Tap("Languages/Main-Content/btn-close");
        WaitFor("EpisodeScreen");
    }

    // The map's label that the heart shows when the lives are full.
    static Text LivesFull()
    {
        Tap("EpisodeScreen/Top-Panel/Panel/life-button-panel/btn-life");
        EngineLoop.Run(0.5f);
        return Scene.Canvas.Find("EpisodeScreen/Top-Panel/LivesFull").GetComponent<Text>();
    }

    [Fact]
    public void ALanguageChosenRewritesTheLabelsShownAndIsBackAfterARestart()
    {
        Launch();
        Text full = LivesFull();
        Assert.Equal("Full", full.text);

        ChooseLanguage("Russia");
        Assert.Equal("Полно", full.text);
        ChooseLanguage("French");
        Assert.Equal("Plein", full.text);
        Assert.Equal("French", PlayerPrefs.GetString("CurrentLanguage"));
        EngineLoop.Quit();

        Launch();
        Assert.Equal("Plein", LivesFull().text);
    }
}
