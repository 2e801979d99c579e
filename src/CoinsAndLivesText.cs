/*
 * Writes the player's coins and lives where a screen shows them: the map's top panel (the coins, the
 * lives in the heart and their countdown), the shops' and the out-of-lives screens' coin counts. The
 * coins come from UserProfile.OnCoinUpdated, after the delay it gives; the lives from LifeController's
 * count and timer events: the count, or "∞" while the lives are unlimited, and the countdown to the next
 * life or to the end of the unlimited ones, else "FULL". On enable it asks both for the present values.
 * A text the prefab leaves unset is not written.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class CoinsAndLivesText : MonoBehaviour
{
    public Text txtCoins, txtLives, txtTimer;

    void OnEnable()
    {
        UserProfile.OnCoinUpdated += UserProfile_OnCoinUpdated;
        LifeController.OnLifeCountUpdatedEvent += LifeController_OnLifeCountUpdatedEvent;
        LifeController.OnLifeTimerUpdateEvent += LifeController_OnLifeTimerUpdateEvent;
        UserProfile.UpdateCoinBalance();
        Singleton<LifeController>.Instance.RefreshTimerData();
    }

    void OnDisable()
    {
        UserProfile.OnCoinUpdated -= UserProfile_OnCoinUpdated;
        LifeController.OnLifeCountUpdatedEvent -= LifeController_OnLifeCountUpdatedEvent;
        LifeController.OnLifeTimerUpdateEvent -= LifeController_OnLifeTimerUpdateEvent;
    }

    void UserProfile_OnCoinUpdated(int coinBalance, float delay)
    {
        if (txtCoins == null)
            return;
        if (delay > 0f)
            StartCoroutine(SetCoins(coinBalance, delay));
        else
            txtCoins.text = coinBalance.ToString();
    }

    IEnumerator SetCoins(int coinBalance, float delay)
    {
        yield return new WaitForSeconds(delay);
        txtCoins.text = coinBalance.ToString();
    }

    void LifeController_OnLifeCountUpdatedEvent(int livesCount, bool isInfiniteLives)
    {
        if (txtLives != null)
            txtLives.text = isInfiniteLives ? "∞" : livesCount.ToString();
    }

    void LifeController_OnLifeTimerUpdateEvent(string time, bool isInfiniteLives)
    {
        if (txtTimer != null)
            txtTimer.text = time;
    }
}
