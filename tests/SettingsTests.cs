/*
 * Tests drive the settings panel with taps on canvas paths built from two constants, then check
 * three things together: the PlayerPrefs flag, the toggle's icon or checkmark, and the game state
 * that follows it (AudioManager flags, scheduled notifications, bubble shine sprites). A restart
 * is EngineLoop.Quit followed by Launch, so anything checked after it must have come back from
 * PlayerPrefs.
 */
using Assets.SimpleAndroidNotifications;
using LannoLin.Controllers;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Scene;

// The settings screen the map's right side panel opens: each toggle flips its PlayerPrefs flag, and the game
// follows the flag, after a restart too.
public class SettingsTests : GameTest
{
    const string Panel = "EpisodeScreen/right-side-panel-main/";
    /// <summary>
    /// Settings is nested under Panel, so a control's path is Panel + "Setting/Main-Content/" + its
    /// name.
    /// </summary>
    const string Settings = Panel + "Setting/Main-Content/";

    // The player on the map opens the settings.
    static void OpenSettings()
    {
        Tap(Panel + "right-side-panel/btn-settings-main");
        WaitFor("Setting");
    }

    static void Press(string control)
    {
        Tap(Settings + control);
        // The 0.6 s run after the tap lets the toggle's handler and icon swap finish before the
        // test reads them.
        EngineLoop.Run(0.6f);
    }

    static string Icon(string button)
    {
        // The button's child "Image-icon" carries the state; its sprite name ends in "_on" or
        // "_off".
        return Scene.Canvas.Find(Settings + button + "/Image-icon").GetComponent<Image>().sprite.name;
    }

    [Fact]
    public void SoundVibrateAnd3DTouchFlipTheirFlagsWhichTheGameFollowsAfterARestart()
    {
        Launch();
        OpenSettings();
        Assert.Equal("setting_sound_on", Icon("btn-Sound"));
        Assert.Equal("setting_vibrate_off", Icon("btn-Vibrate"));
        Assert.Equal("setting_3dtouch_off", Icon("btn-3DTouch"));
        Assert.Equal("V 1.1.3", Scene.Canvas.Find(Settings + "txt-Version").GetComponent<Text>().text);
        Press("btn-Sound");
        Press("btn-Vibrate");
        Press("btn-3DTouch");
        // The stored values run opposite to the icons: after one press isSoundEnabled is 1 while
        // the sound icon reads off, and the vibrate and 3D touch flags are 0 while their icons
        // read on.
        Assert.Equal(1, PlayerPrefs.GetInt("isSoundEnabled"));
        Assert.Equal(0, PlayerPrefs.GetInt("isVibrateEnabled"));
        Assert.Equal(0, PlayerPrefs.GetInt("is3DTouchEnabled"));
        Assert.Equal("setting_sound_off", Icon("btn-Sound"));
        Assert.Equal("setting_vibrate_on", Icon("btn-Vibrate"));
        Assert.Equal("setting_3dtouch_on", Icon("btn-3DTouch"));
        EngineLoop.Quit();

        Launch();
        // After the restart the AudioManager flags agree with the icons, not with the raw
        // PlayerPrefs values.
        Assert.False(AudioManager.isSoundEnabled);
        Assert.True(AudioManager.isVibrateEnabled);
        Assert.True(AudioManager.is3DTouchEnabled);
        OpenSettings();
        Assert.Equal("setting_sound_off", Icon("btn-Sound"));
        Assert.Equal("setting_vibrate_on", Icon("btn-Vibrate"));

        Press("btn-Sound");
        Assert.True(AudioManager.isSoundEnabled);
        Assert.Equal(0, PlayerPrefs.GetInt("isSoundEnabled"));
    }

    [Fact]
    public void NotificationsTurnedOffInTheSettingsAreNotScheduledWhenTheGameGoesToTheBackground()
    {
        PlayerPrefs.SetInt("NonPersonalizedAds", 1);
        Launch();
        OpenSettings();
        GameObject checkmark = Scene.Canvas.Find(Settings + "btn-Notification/Image-icon-1/img-checkmark").gameObject;
        Assert.True(checkmark.activeSelf);

        Press("btn-Notification");
        Assert.False(checkmark.activeSelf);
        Assert.Equal(0, PlayerPrefs.GetInt("notificationsEnabled"));
        EngineLoop.Run(10f);
        // Pausing stands for the app going to the background, where notifications are scheduled,
        // so Scheduled is read while paused and the loop is resumed afterwards.
        EngineLoop.Pause(true);
        Assert.Empty(NotificationManager.Scheduled);
        EngineLoop.Pause(false);

        Press("btn-Notification");
        Assert.True(checkmark.activeSelf);
        EngineLoop.Pause(true);
        Assert.NotEmpty(NotificationManager.Scheduled);
    }

    // The bubble shape setting: the next level's cannon bubble and board bubbles wear the other (round) shine.
    [Fact]
    public void TheBubbleShapeToggleGivesTheNextLevelsBubblesTheOtherShine()
    {
        Launch();
        OpenSettings();
        GameObject checkmark = Scene.Canvas.Find(Settings + "btn-ShapeOfBubble/Image-icon-1/img-checkmark").gameObject;
        Assert.False(checkmark.activeSelf);

        Press("btn-ShapeOfBubble");
        Assert.True(checkmark.activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt("ShapeOfBubbleEnabled"));
        Tap(Settings + "btn-close");
        WaitFor("EpisodeScreen");

        EpisodeMap.Press(1);
        EpisodeMap.PlayOnBoost();
        // Both the cannon bubble under "Walls/Ball1" and the first board bubble at [0][0] are
        // expected to show the shine1 sprite.
        Assert.Equal("bubble_blue_shine1", GamePlay.instance.transform.Find("Walls/Ball1/ball_shine").GetComponent<SpriteRenderer>().sprite.name);
        Assert.Equal("bubble_blue_shine1", LevelInfo.instance._BubbleList[0][0]._Bubble.transform.Find("ball_shine").GetComponent<SpriteRenderer>().sprite.name);
    }
}
