/*
 * The on-fire tournament's leaderboard, written from its callers: EpisodeScreen opens it from the map's button
 * and when the tournament is won, EpisodeScreenManager among the map's popups. It lists the players of the
 * player's slot (OnfireTournamentController.TournamentPlayersDetails, sorted by score) with their ranks, equal
 * scores sharing one, and shows the time left or, once the tournament is over, its end. Closed, a won
 * tournament goes on to its winner screen, as the star and valentine boards do.
 */
using System.Collections.Generic;
using LannoLin.Controllers;
using UnityEngine;
using UnityEngine.UI;

public class OnFireTournamentLeaderBoard : MonoBehaviour
{
    /// <summary>
    /// A row ("txt-rank", "txt-name", "txt-score", and "img-you" shown on the player's own), copied for each player.
    /// </summary>
    public Transform UserContainer;
    [SerializeField] GameObject TournamentOverText;
    [SerializeField] GameObject ClockPanel;

    private List<GameObject> lstObjects = new List<GameObject>();

    protected virtual void OnEnable()
    {
        ClockPanel.SetActive(!Singleton<OnfireTournamentController>.Instance.doShowRewardScreen);
        TournamentOverText.SetActive(Singleton<OnfireTournamentController>.Instance.doShowRewardScreen);
        Singleton<InputController>.Instance.DisableInputForDelay(1f);
        OnfireTournamentController.OnTournamentRankUpdate += FillData;
        FillData();
        Singleton<OnfireTournamentController>.Instance.getUsersList();
    }

    protected virtual void OnDisable()
    {
        OnfireTournamentController.OnTournamentRankUpdate -= FillData;
        if (Singleton<OnfireTournamentController>.Instance.doShowRewardScreen)
        {
            EpisodeScreenManager.instance.ShowOnFireTournamentCompleteScreen();
        }
        else if (EpisodeScreenManager.instance != null)
        {
            EpisodeScreenManager.instance.OnFreeCoinsPopupClose();
        }
    }

    /// <summary>
    /// One row a player in the list's order; a rank starts anew only where the score changes, so scores 50, 40,
    /// 40, 30 rank 1, 2, 2, 4.
    /// </summary>
    protected void FillData()
    {
        foreach (GameObject row in lstObjects)
        {
            Destroy(row);
        }
        lstObjects.Clear();

        List<OnFireTournamentPlayersDetails> players = Singleton<OnfireTournamentController>.Instance.TournamentPlayersDetails;
        int rank = 1;
        for (int i = 0; i < players.Count; i++)
        {
            if (i > 0 && players[i].Score != players[i - 1].Score)
            {
                rank = i + 1;
            }
            Transform row = Instantiate(UserContainer.gameObject, UserContainer.parent).transform;
            row.name = "Player-" + (i + 1);
            row.Find("txt-rank").GetComponent<Text>().text = rank.ToString();
            row.Find("txt-name").GetComponent<Text>().text = players[i].Name;
            row.Find("txt-score").GetComponent<Text>().text = players[i].Score.ToString();
            row.Find("img-you").gameObject.SetActive(players[i].Unique_Id == UserProfile.uniqueId);
            row.gameObject.SetActive(true);
            lstObjects.Add(row.gameObject);
        }
    }

    public void OnCloseButtonClick(Transform clickedButton)
    {
        if (InputController.canInput)
        {
            Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
            GameUIController.instance.OnButtonTap(clickedButton, GameUIController.ButtonType.close_button, true);
            GameController.instance.DespawnUIScreen(true);
        }
    }
}
