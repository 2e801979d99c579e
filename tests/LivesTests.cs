/*
 * Checks the life controller's refill and unlimited-lives timing. Each test seeds the count and
 * time stamps in PlayerPrefs, launches the scene through Start, and then reads the controller's
 * fields. It also reads the last timer text and infinite flag that the constructor's handlers
 * capture from the controller's static events. EngineLoop.Quit between launches plays the part of
 * a restart, so a later Start must read back what was stored.
 */
using System;
using UnityEngine;
using Xunit;

// Lives over time. The clock is the real one (UnbiasedTime), so instead of waiting, the tests move the
// stored stamps, or the running countdown's end, to the present or the past.
public class LivesOverTimeTests : GameTest
{
    string timerText;
    bool? countInfinite;

    /// <summary>
    /// The handlers keep only the latest event values, so tests that relaunch clear timerText first
    /// to tell a fresh report from a stale one.
    /// </summary>
    public LivesOverTimeTests()
    {
        LifeController.OnLifeTimerUpdateEvent += (text, infinite) => timerText = text;
        LifeController.OnLifeCountUpdatedEvent += (count, infinite) => countInfinite = infinite;
    }

    /// <summary>
    /// Turns a time in the past into the text these tests store as a stamp. For example, Ago(60)
    /// gives DateTime.Now minus one minute, stored as its ToBinary value.
    /// </summary>
    static string Ago(double seconds)
    {
        return DateTime.Now.AddSeconds(-seconds).ToBinary().ToString();
    }

    static LifeController Start()
    {
        Scene.Launch();
        return Singleton<LifeController>.Instance;
    }

    [Fact]
    public void LivesRefillOneAtATimeAndStopAtTheMaximum()
    {
        PlayerPrefs.SetInt("StoredLivesCount", 3);
        PlayerPrefs.SetString("LastLifeRefillTime", Ago(1000));
        LifeController life = Start();
        Assert.Equal(3, life.livesCount);
        // The expected countdown is 30 minutes per life. The last refill was 1000 s ago, which
        // leaves 800 s, shown as 13:20.
        Assert.Matches("^13:[12][0-9]$", timerText);

        // Moving the countdown's end to now makes it expire on the next ticks. One life is added,
        // and a fresh 30-minute countdown starts.
        life.refillTimer = DateTime.Now;
        EngineLoop.Run(2f);
        Assert.Equal(4, life.livesCount);
        Assert.Matches("^(29:5[0-9]|30:00)$", timerText);

        // Away for five hours: the lives earned meanwhile fill up to the maximum and no further.
        EngineLoop.Pause(true);
        // The stamp moves while the game is paused, as if five hours passed in the background.
        // That is ten refills, but the count only climbs from 4 to 5.
        PlayerPrefs.SetString("LastLifeRefillTime", Ago(5 * 3600));
        EngineLoop.Pause(false);
        EngineLoop.Run(2f);
        Assert.Equal(5, life.livesCount);
        Assert.Equal(5, PlayerPrefs.GetInt("StoredLivesCount"));
        Assert.Equal("FULL", timerText);
    }

    // A life earned while the game was closed keeps the part of the next refill already waited, also after a
    // further restart.
    [Fact]
    public void ThePartOfTheNextRefillAlreadyWaitedIsKeptAcrossRestarts()
    {
        PlayerPrefs.SetInt("StoredLivesCount", 2);
        // 2800 s is one full refill plus 1000 s. The count goes from 2 to 3, and 800 s (13:20)
        // remain.
        PlayerPrefs.SetString("LastLifeRefillTime", Ago(1800 + 1000));
        LifeController life = Start();
        Assert.Equal(3, life.livesCount);
        Assert.Matches("^13:[12][0-9]$", timerText);
        EngineLoop.Quit();

        timerText = null;
        life = Start();
        Assert.Equal(3, life.livesCount);
        Assert.Matches("^13:[12][0-9]$", timerText);
    }

    [Fact]
    public void ALifeLostFromFullStartsACountdownThatGoesOnAfterARestart()
    {
        LifeController life = Start();
        Assert.Equal("FULL", timerText);

        life.ReduceLife();
        EngineLoop.Run(1f);
        Assert.Equal(4, life.livesCount);
        Assert.Matches("^(29:5[0-9]|30:00)$", timerText);
        EngineLoop.Quit();

        timerText = null;
        life = Start();
        Assert.Equal(4, life.livesCount);
        Assert.Matches("^(29:5[0-9]|30:00)$", timerText);
    }

    [Fact]
    public void UnlimitedLivesLastUntilTheirDeadlineAlsoAcrossARestart()
    {
        PlayerPrefs.SetInt("StoredLivesCount", 1);
        LifeController life = Start();
        // The one-hour unlimited period is started before the life is lost. The count then shows
        // the maximum of 5, not 0.
        life.StartInfiniteTimer(3600);
        life.ReduceLife();
        EngineLoop.Run(1f);
        Assert.True(life.isInfiniteTimer);
        Assert.Equal(5, life.livesCount);
        Assert.Matches("^(00:59:5[0-9]|1:00:00)$", timerText);
        EngineLoop.Quit();

        life = Start();
        Assert.True(life.isInfiniteTimer);
        // After the restart, the one-hour deadline is still counting down rather than starting
        // over.
        Assert.Matches("^00:59:[45][0-9]$", timerText);

        life.refillTimer = DateTime.Now;
        EngineLoop.Run(2f);
        Assert.False(life.isInfiniteTimer);
        // When the deadline expires, the count event reports finite lives again.
        Assert.False(countInfinite);
        Assert.Equal("FULL", timerText);
    }

    [Fact]
    public void UnlimitedLivesWhoseDeadlinePassedWhileTheGameWasClosedAreOver()
    {
        PlayerPrefs.SetInt("StoredLivesCount", 2);
        // The stored unlimited deadline is a minute in the past, so launching ends it, keeps the
        // stored count and deletes the key.
        PlayerPrefs.SetString("InfiniteTimer", Ago(60));
        PlayerPrefs.SetString("LastLifeRefillTime", Ago(60));
        LifeController life = Start();
        Assert.False(life.isInfiniteTimer);
        Assert.Equal(2, life.livesCount);
        Assert.False(PlayerPrefs.HasKey("InfiniteTimer"));
    }
}
