using System;
using UnityEngine;
using Xunit;

public class LivesTests : GameTest
{
    [Fact]
    public void InitRefillsTheLivesEarnedSinceTheLastRefillAndCountsDownToTheNext()
    {
        PlayerPrefs.SetInt("StoredLivesCount", 0);
        PlayerPrefs.SetString("LastLifeRefillTime", DateTime.Now.AddSeconds(-4000).ToBinary().ToString());
        string timerText = null;
        Action<string, bool> onTimer = (text, infinite) => timerText = text;
        LifeController.OnLifeTimerUpdateEvent += onTimer;
        try
        {
            Singleton<LifeController>.Instance.Init();
            EngineLoop.Run(1f);
        }
        finally { LifeController.OnLifeTimerUpdateEvent -= onTimer; }

        Assert.Equal(2, Singleton<LifeController>.Instance.livesCount);
        Assert.Matches("^2[23]:[0-5][0-9]$", timerText); // 1400 s left to the next life
    }
}
