using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Scene;

// Changing the language from the language screen, and the labels that follow it.
public class LocaleTests : GameTest
{
    // The game started, and the language screen as its script finds it: the panel inside a scroll view, and the
    // button template with its name label and toggle. Start builds one button per language.
    static Languages OpenLanguageScreen()
    {
        Profile.Launch();
        Transform screen = new GameObject("LanguageScreen").transform;
        Part<ScrollRect>(screen, "Scroll View");
        Transform template = Part<Button>(screen, "btn-Language").transform;
        Part<Text>(template, "Text-LangName");
        Part<Toggle>(template, "Toggle");
        template.gameObject.SetActive(false);

        Languages languages = screen.gameObject.AddComponent<Languages>();
        languages.languagePanel = Node(screen, "Scroll View/Content");
        languages.langaugeButtonTemplate = template;
        EngineLoop.Step();
        return languages;
    }

    // A label carrying LocaleText_uGUI, with an identifier set in the inspector or none.
    static Text Label(string shown, string txtID = "")
    {
        GameObject go = new GameObject("txt-Label");
        go.SetActive(false);
        Text text = go.AddComponent<Text>();
        text.text = shown;
        go.AddComponent<LocaleText_uGUI>().txtID = txtID;
        go.SetActive(true);
        return text;
    }

    static void Press(Languages languages, string languageName)
    {
        languages.OnLanguagesButtonPress(languages.languagePanel.Find(languageName).GetComponent<Button>());
    }

    [Fact]
    public void PressingALanguageRewritesTheLabelsInIt()
    {
        Languages languages = OpenLanguageScreen();
        Text play = Label("Play Now");

        Press(languages, "French");
        Assert.Equal("Jouer maintenant", play.text);

        Press(languages, "Russia");
        Assert.Equal("Играть сейчас", play.text);
        Assert.Equal("Russia", PlayerPrefs.GetString("CurrentLanguage"));
    }

    [Fact]
    public void AnIdTheTextsLackLeavesTheLabelAsItWas()
    {
        Languages languages = OpenLanguageScreen();
        Text known = Label("Continue");
        Text unknown = Label("Bonus", "txtNotInTheTexts");

        Press(languages, "Russia");

        Assert.Equal("Продолжить", known.text);
        Assert.Equal("Bonus", unknown.text);
    }

    [Fact]
    public void TheChosenLanguageIsBackAfterARestart()
    {
        Press(OpenLanguageScreen(), "French");
        EngineLoop.Quit();

        Assert.Equal("Continuer", Label("Continue").text);
    }
}
