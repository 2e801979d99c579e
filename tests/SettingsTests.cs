using Assets.SimpleAndroidNotifications;
using LannoLin.Controllers;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Scene;

// The settings screen's toggles: each flips its PlayerPrefs flag, and the game follows the flag.
public class SettingsTests : GameTest
{
    static GameUIController Launch()
    {
        GameUIController ui = new GameObject("GameUIController").AddComponent<GameUIController>();
        ui.Button = new AudioClip();
        Singleton<InputController>.Instance.EnableInput();
        AudioManager.initAudioStatus();
        return ui;
    }

    static void Press(Button button)
    {
        button.onClick.Invoke();
        EngineLoop.Run(0.6f);
    }

    [Fact]
    public void TheSoundButtonTurnsTheSoundOffAndOnAndTheGameFollows()
    {
        GameUIController ui = Launch();
        Sprite on = new Sprite(), off = new Sprite();
        GameObject go = new GameObject("btn-Sound", typeof(Button));
        go.SetActive(false);
        SoundButton sound = go.AddComponent<SoundButton>();
        sound.img_Icon = Part<Image>(go.transform, "Image-icon");
        Set(sound, "btn_Sound", go.GetComponent<Button>());
        Set(sound, "OnSound", on);
        Set(sound, "OffSound", off);
        go.SetActive(true);
        go.GetComponent<Button>().onClick.AddListener(sound.OnSoundbuttonPress);

        Press(go.GetComponent<Button>());
        AudioSource uiAudio = ui.GetComponent<AudioSource>();
        Assert.True(uiAudio.isPlaying); // the tap sounded while the sound was still on
        Assert.False(AudioManager.isSoundEnabled);
        Assert.Equal(1, PlayerPrefs.GetInt("isSoundEnabled"));
        Assert.Same(off, sound.img_Icon.sprite);
        ui.PlayPopupSound();
        Assert.Empty(uiAudio.PlayedOneShots);

        Press(go.GetComponent<Button>());
        Assert.True(AudioManager.isSoundEnabled);
        Assert.Equal(0, PlayerPrefs.GetInt("isSoundEnabled"));
        Assert.Same(on, sound.img_Icon.sprite);
        ui.PlayPopupSound();
        Assert.Single(uiAudio.PlayedOneShots);
    }

    [Fact]
    public void VibrateAnd3DTouchFlipTheirFlagsWhichAreReadBackAfterARestart()
    {
        Launch();
        Sprite on = new Sprite(), off = new Sprite();
        GameObject go = new GameObject("Setting");
        go.SetActive(false);
        VibrateButton vibrate = Part<Button>(go.transform, "btn-Vibrate").gameObject.AddComponent<VibrateButton>();
        vibrate.btnVibrate = vibrate.GetComponent<Button>();
        vibrate.btnVibrateImage = Part<Image>(vibrate.transform, "Image-icon");
        vibrate.vibrateOnSprite = on;
        vibrate.vibrateOffSprite = off;
        Touch3DButton touch = Part<Button>(go.transform, "btn-3DTouch").gameObject.AddComponent<Touch3DButton>();
        touch.btn3dTouch = touch.GetComponent<Button>();
        touch.btnTouchImage = Part<Image>(touch.transform, "Image-icon");
        touch.touch3dOnSprite = on;
        touch.touch3dOffSprite = off;
        go.SetActive(true);
        Assert.Same(off, vibrate.btnVibrateImage.sprite);
        Assert.Same(off, touch.btnTouchImage.sprite);

        Press(vibrate.btnVibrate);
        Press(touch.btn3dTouch);
        Assert.Equal(0, PlayerPrefs.GetInt("isVibrateEnabled"));
        Assert.Equal(0, PlayerPrefs.GetInt("is3DTouchEnabled"));
        Assert.Same(on, vibrate.btnVibrateImage.sprite);
        Assert.Same(on, touch.btnTouchImage.sprite);

        EngineLoop.Quit();
        Assert.Equal(0, PlayerPrefs.GetInt("isVibrateEnabled"));
        Assert.Equal(0, PlayerPrefs.GetInt("is3DTouchEnabled"));
        AudioManager.initAudioStatus();
        Assert.True(AudioManager.isVibrateEnabled);
        Assert.True(AudioManager.is3DTouchEnabled);
    }

    // The settings screen as its script finds it, on top of the game started with the save data loaded.
    static Settings_Screen OpenSettings()
    {
        Profile.Launch();
        Singleton<InputController>.Instance.EnableInput();
        Constants.isAgeAbove13 = true;
        GameObject screen = new GameObject("Setting");
        screen.SetActive(false);
        Settings_Screen settings = screen.AddComponent<Settings_Screen>();
        settings.version = Part<Text>(screen.transform, "txt-Version");
        settings.UserId = Part<Text>(Part<RectTransform>(screen.transform, "UserId"), "txt-UserId");
        settings.AvatarPanel = Part<RectTransform>(screen.transform, "Avatar");
        Part<Image>(settings.AvatarPanel, "Image-icon");
        Part<Text>(settings.AvatarPanel, "txt-userName");
        Set(settings, "BtnSupport", Part<Button>(screen.transform, "btn-Support").gameObject);
        Transform facebook = Part<Button>(screen.transform, "btn-Facebook").transform;
        Part<Text>(facebook, "txt-ConnectTofb");
        Set(settings, "BtnFacebookConnect", facebook);
        settings.btnNotification = Part<Button>(screen.transform, "btn-Notification");
        settings.btnShapeOfBubble = Part<Button>(screen.transform, "btn-ShapeOfBubble");
        foreach (Button toggle in new[] { settings.btnNotification, settings.btnShapeOfBubble })
        {
            Part<RectTransform>(Part<RectTransform>(toggle.transform, "Image-icon-1"), "img-checkmark");
            toggle.onClick.AddListener(toggle == settings.btnNotification
                ? (UnityEngine.Events.UnityAction)(() => settings.OnNotificationButtonPressed(toggle))
                : () => settings.OnShapeOfBubbleButtonPressed(toggle));
        }
        screen.SetActive(true);
        EngineLoop.Run(0.5f);
        return settings;
    }

    [Fact]
    public void NotificationsTurnedOffInTheSettingsAreNotScheduledWhenTheGameGoesToTheBackground()
    {
        Settings_Screen settings = OpenSettings();
        PlayerPrefs.SetInt("NonPersonalizedAds", 1);
        GameObject checkmark = settings.btnNotification.transform.Find("Image-icon-1/img-checkmark").gameObject;
        Assert.True(checkmark.activeSelf);

        Press(settings.btnNotification);
        Assert.False(checkmark.activeSelf);
        Assert.Equal(0, PlayerPrefs.GetInt("notificationsEnabled"));
        EngineLoop.Run(10f);
        NotificationManager.CancelAll();
        EngineLoop.Pause(true);
        Assert.Empty(NotificationManager.Scheduled);
        EngineLoop.Pause(false);

        Press(settings.btnNotification);
        Assert.True(checkmark.activeSelf);
        EngineLoop.Pause(true);
        Assert.NotEmpty(NotificationManager.Scheduled);
        EngineLoop.Pause(false);
        NotificationManager.CancelAll();
    }

    // The bubble shape setting: the next level's cannon bubble and board bubbles wear the other (round) shine.
    [Fact]
    public void TheBubbleShapeToggleGivesTheNextLevelsBubblesTheOtherShine()
    {
        Settings_Screen settings = OpenSettings();
        GameObject checkmark = settings.btnShapeOfBubble.transform.Find("Image-icon-1/img-checkmark").gameObject;
        Assert.False(checkmark.activeSelf);

        Press(settings.btnShapeOfBubble);
        Assert.True(checkmark.activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt("ShapeOfBubbleEnabled"));
        EngineLoop.Quit();

        Sprite round = new Sprite();
        LevelScene.Play(new[] { "4,4,0,0,0,0,0,0,0,0,0" }, shot: 4, gamePlay: prefab => prefab.GetComponent<GamePlay>().bubble_red_shine1 = round);
        Assert.Same(round, LevelScene.Cannon(1).Find("ball_shine").GetComponent<SpriteRenderer>().sprite);
        Assert.Same(round, LevelScene.Slot(0, 0)._Bubble.transform.Find("ball_shine").GetComponent<SpriteRenderer>().sprite);
    }
}
