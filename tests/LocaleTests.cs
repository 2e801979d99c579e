using LannoLin.Controllers;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Changing the language from the language screen, and the labels that follow it.
public class LocaleTests : GameTest
{
    // The language screen as its script finds it: the panel inside a scroll view, and the button
    // template with its name label and toggle. Start builds one button per language.
    static Languages OpenLanguageScreen()
    {
        new GameObject("GameUIController").AddComponent<GameUIController>();
        new GameObject("FirebaseController").AddComponent<FirebaseController>();

        GameObject screen = new GameObject("LanguageScreen");
        GameObject scrollView = new GameObject("Scroll View", typeof(ScrollRect));
        scrollView.transform.SetParent(screen.transform);
        GameObject panel = new GameObject("Content");
        panel.transform.SetParent(scrollView.transform);
        GameObject template = new GameObject("btn-Language", typeof(Button));
        new GameObject("Text-LangName", typeof(Text)).transform.SetParent(template.transform);
        new GameObject("Toggle", typeof(Toggle)).transform.SetParent(template.transform);
        template.transform.SetParent(screen.transform);
        template.SetActive(false);

        Languages languages = screen.AddComponent<Languages>();
        languages.languagePanel = panel.transform;
        languages.langaugeButtonTemplate = template.transform;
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
