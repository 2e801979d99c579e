// The start: does what the engine does when the game launches, and no more. It builds the launch scene's
// objects, points the persistent data path at the folder given, starts the stand-in server for the game's
// REST servers (unless GAME_SERVER_BASE already names one), runs the frame loop and prints the top screen
// (GameController.PeekScreen) each time it changes. The stand-in servers keep their data in the data folder
// (unless GAME_SERVER_FOLDER names one). It is the device too (Device.cs): the player's input lines on standard
// input are handed to the game in order between the frames, and then the loop runs on until the seconds given
// have passed. It prints the errors and exceptions the game logs to standard error, and when the player leaves,
// the notifications the game has scheduled. Everything else is the game's own code.
//
//   dotnet run --project host -- <data folder> <seconds> [--creator]
//
// With --creator, it is the build made with the level designer (Constants.withCreator).
using System;
using System.Globalization;
using System.IO;
using Assets.SimpleAndroidNotifications;
using LannoLin.Controllers;
using StandInServer;
using UnityEngine;
using UnityEngine.Networking;

static class Program
{
    static int Main(string[] args)
    {
        Constants.withCreator = Array.IndexOf(args, "--creator") >= 0;
        args = Array.FindAll(args, a => a != "--creator");
        if (args.Length < 2)
        {
            Console.Error.WriteLine("usage: dotnet run --project host -- <data folder> <seconds> [--creator]");
            return 2;
        }
        Directory.CreateDirectory(args[0]);
        Application.persistentDataPath = Path.GetFullPath(args[0]);
        float seconds = float.Parse(args[1], CultureInfo.InvariantCulture);

        GameServer.KeepDataIn(Application.persistentDataPath);
        GameServer server = null;
        if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable(WebRequests.BaseSetting)))
        {
            server = GameServer.Start(0);
            Environment.SetEnvironmentVariable(WebRequests.BaseSetting, server.BaseUrl);
        }

        Application.logMessageReceived += Device.Print;
        LaunchScene.Build();
        Device device = new Device(Console.IsInputRedirected ? Console.In : null);
        string shown = null;
        while (device.Next(seconds))
        {
            EngineLoop.Step();
            GameObject top = GameController.instance != null ? GameController.instance.PeekScreen() : null;
            string name = top != null ? top.name : "(none)";
            if (name == shown) continue;
            shown = name;
            Console.WriteLine(Time.unscaledTime.ToString("F2", CultureInfo.InvariantCulture).PadLeft(7) + " s  " + name);
        }
        // The player leaves: the app goes to the background, then ends, as on the device, whose list shows the
        // notifications the game has scheduled.
        EngineLoop.Pause(true);
        foreach (ScheduledNotification n in NotificationManager.Scheduled)
            Console.WriteLine("           notification " + n.DueAt.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture) + "  " + n.Params.Title + ": " + n.Params.Message);
        EngineLoop.Quit();
        if (server != null) server.Stop();
        return 0;
    }
}
