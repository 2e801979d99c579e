using System;
using System.IO;
using System.Reflection;
using LannoLin.Controllers;
using UnityEngine;
using Xunit;

// What the tests build as the engine would load it: the launch scene (host/LaunchScene, the program's own start),
// the objects a script finds by path with their components and inspector fields, prefab templates registered at
// their Resources paths, and the screen stack as the player sees it.
public static class Scene
{
    public const string Screens = "Prefabs/UIScreens 1/";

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

    // The object at the path under root, made with its parents where missing.
    public static Transform Node(Transform root, string path)
    {
        Transform node = root;
        foreach (string name in path.Split('/'))
        {
            Transform child = node.Find(name);
            if (child == null)
            {
                child = new GameObject(name).transform;
                child.SetParent(node, false);
            }
            node = child;
        }
        return node;
    }

    public static T Part<T>(Transform root, string path) where T : Component
    {
        Transform node = Node(root, path);
        return node.GetComponent<T>() ?? node.gameObject.AddComponent<T>();
    }

    public static Transform Inactive(Transform root, string path)
    {
        Transform node = Node(root, path);
        node.gameObject.SetActive(false);
        return node;
    }

    // A serialized field the inspector or the prefab sets (private ones too).
    public static void Set(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }

    // A prefab template registered at its Resources path, built while inactive so that no script of it runs.
    public static void Template(string path, Action<Transform> build, bool active = true)
    {
        GameObject root = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
        root.SetActive(false);
        build(root.transform);
        Resources.Add(path, root);
        root.SetActive(active);
    }

    // A screen's prefab, which GameController.SpawnUIScreen loads by the screen's name; saved inactive, as the
    // screens are: GameController names the copy, then shows it.
    public static void ScreenTemplate(string name, Action<Transform> build)
    {
        Template(Screens + name, build, false);
    }

    // A screen as GameController finds it on the canvas: an inactive child, its objects built, with its script and
    // the script's inspector fields.
    public static T Screen<T>(string name, Action<Transform> build = null, Action<T> inspector = null) where T : Component
    {
        Transform screen = Inactive(Canvas, name);
        if (build != null) build(screen);
        T script = screen.gameObject.AddComponent<T>();
        if (inspector != null) inspector(script);
        return script;
    }
}
