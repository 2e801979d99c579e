using System;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
using Xunit;

// Sessions: the app away longer than SessionDuration (five minutes) starts a new one, and each session is
// recorded in the SessionDetails save file.
public class SessionTests : GameTest
{
    static SessionManager Start()
    {
        Scene.Launch();
        SessionManager sessions = Singleton<SessionManager>.Instance;
        EngineLoop.Run(2f);
        return sessions;
    }

    // The player sends the app to the background for the seconds (the host's input line), then it runs a second.
    static void AwayFor(float seconds)
    {
        Scene.Play("background " + seconds.ToString(System.Globalization.CultureInfo.InvariantCulture), "wait 1");
    }

    static XElement[] SavedSessions()
    {
        return Profile.SaveFile("SessionDetails.xml").Root.Elements("Session").ToArray();
    }

    [Fact]
    public void ASessionStartsAnewAfterTheAppWasAwayLongerThanSessionDuration()
    {
        int announced = 0;
        Action<int> onCount = count => announced = count;
        SessionManager.OnSessionCountUpdate += onCount;
        SessionManager sessions = Start();
        Assert.Equal(1, sessions.SessionCount);
        Assert.Single(SavedSessions());

        AwayFor(290f);
        Assert.Equal(1, sessions.SessionCount);

        AwayFor(301f);
        Assert.Equal(2, sessions.SessionCount);
        Assert.Equal(2, announced);
        XElement[] saved = SavedSessions();
        Assert.Equal(new[] { "1", "2" }, saved.Select(s => s.Attribute("id").Value));
        Assert.NotEqual("0", saved[0].Attribute("CompTime").Value);
        Assert.Equal("0", saved[1].Attribute("CompTime").Value);
    }

    [Fact]
    public void ARestartClosesTheLastSessionAndCountsOn()
    {
        Start();
        EngineLoop.Quit();

        SessionManager sessions = Start();
        Assert.Equal(2, sessions.SessionCount);
        Assert.Equal(new[] { 1, 2 }, UserProfile.SessionDetails.Select(s => s.SessionId));
        Assert.NotEqual("0", UserProfile.SessionDetails[0].CompTime);
        Assert.Equal(2, SavedSessions().Length);
    }
}
