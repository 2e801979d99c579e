using System;
using System.IO;
using LannoLin.Controllers;
using UnityEngine;
using Xunit;

// How the tests drive and read the game: the start through the launch scene (host/LaunchScene, the program's own
// start) with the shipped prefabs, the player's input lines through the host's device, and the screen stack as the
// player sees it.
public static class Scene
{
    public static Transform Canvas { get { return GameController.instance.UICanvas.transform; } }

    // The name of the screen on top; null when the stack is empty.
    public static string Top { get { GameObject top = GameController.instance.PeekScreen(); return top == null ? null : top.name; } }

    public static T TopScreen<T>() where T : Component { return GameController.instance.PeekScreen().GetComponent<T>(); }

    // A player who answered the age question on an earlier run starts the game and comes to the episode map;
    // before runs once the save data is loaded, on the first frame, before the start asks for the age.
    public static void Launch(int age = 17, Action<UserProfile> before = null)
    {
        PlayerPrefs.SetInt("userage", age);
        LaunchScene.Build();
        EngineLoop.Step();
        if (before != null) before(UserProfile.instance);
        WaitFor("EpisodeScreen", 10f);
    }

    // The player has reached the level: the levels up to it are in the save data and it is the last unlocked one.
    public static void Unlock(int level)
    {
        for (int i = UserProfile.LastUnlokedLevel + 1; i <= level; i++)
            UserProfile.instance.CreatenodeWithDefaultValue(i);
        UserProfile.SetLastUnlokedLevel(Math.Max(level, UserProfile.LastUnlokedLevel));
    }

    // Runs the frames until the screen is on top and shown, and then until the player may press (ready).
    public static void WaitFor(string screen, float seconds = 5f, bool ready = true)
    {
        Assert.True(EngineLoop.RunUntil(() => Top == screen && GameController.instance.PeekScreen().activeInHierarchy, seconds), "waited for " + screen + ", top is " + Top);
        EngineLoop.Run(0.5f);
        if (ready) Ready();
    }

    public static void Ready()
    {
        Assert.True(EngineLoop.RunUntil(() => InputController.canInput, 5f));
    }

    // The player's input lines, handed to the game by the host's device (host/Device.cs), each over its frames.
    public static void Play(params string[] lines)
    {
        Device device = new Device(new StringReader(string.Join("\n", lines)));
        while (device.Next(0f)) EngineLoop.Step();
    }

    // The player taps the control at the path under the canvas.
    public static void Tap(string path)
    {
        Transform control = Canvas.Find(path);
        Assert.True(control != null && control.gameObject.activeInHierarchy, "no active " + path);
        Play("tap " + path);
    }
}
