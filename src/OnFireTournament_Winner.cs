/*
 * The on-fire tournament's winner screen, written from its caller (EpisodeScreenManager.ShowOnFireTournamentCompleteScreen,
 * after the leaderboard of a tournament won in the first ten places) and OnfireTournamentController: it shows the
 * player's rank and points and claims the rank's reward, as the star winner screen does with the same reward table
 * (TournamentRewardDetails: power ids, 20 for unlimited lives in hours, 99 for coins). The claim marks the player's
 * slot on the server, then the rewards go into the profile and the tournament is cleared.
 */
using System.Collections.Generic;
using LannoLin.Controllers;
using UnityEngine;
using UnityEngine.UI;

public class OnFireTournament_Winner : MonoBehaviour
{
    [SerializeField] Text txtRank;
    [SerializeField] Text txtScore;
    /// <summary>
    /// Holds "Reward-" + PowerId for each reward, shown with its count in "text" once claimed.
    /// </summary>
    public Transform ObjectsContainer;
    public List<TournamentRewardDetails> Tournament_Reward = new List<TournamentRewardDetails>();

    void Start()
    {
        Singleton<InputController>.Instance.DisableInputForDelay(1f);
        int rank = Singleton<OnfireTournamentController>.Instance.UserRank;
        txtRank.text = rank.ToString();
        txtScore.text = Singleton<OnfireTournamentController>.Instance.OnfireTournamentTotalScore.ToString();
        DataBaseManager.Instance.UpdateOnFireTournamentUserClaimStatus(Singleton<OnfireTournamentController>.Instance.OnfireTournamentId, status =>
        {
            TournamentRewardDetails data = Tournament_Reward.Find(o => o.Rank == rank);
            if (data != null)
            {
                foreach (TournamentRewardDetails.Rewards rewardData in data.RewardList)
                {
                    if (rewardData.PowerId == 99)
                    {
                        UserProfile.AddCoins(rewardData.Count, false, "Free");
                    }
                    else if (rewardData.PowerId == 20)
                    {
                        Singleton<LifeController>.Instance.StartInfiniteTimer(rewardData.Count * 60 * 60);
                    }
                    else
                    {
                        UserProfile.instance.SetPowerCount(rewardData.PowerId, UserProfile.instance.GetPowerCount(rewardData.PowerId) + rewardData.Count);
                    }
                    Transform reward = ObjectsContainer.Find("Reward-" + rewardData.PowerId);
                    reward.Find("text").GetComponent<Text>().text = rewardData.Count.ToString();
                    reward.gameObject.SetActive(true);
                }
            }
            Singleton<OnfireTournamentController>.Instance.ResetTournamentData();
        });
    }

    public void OnClosePressed(Transform clickedButton)
    {
        if (InputController.canInput)
        {
            Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
            GameUIController.instance.OnButtonTap(clickedButton, GameUIController.ButtonType.close_button, true);
            GameController.instance.DespawnUIScreen(true);
        }
    }

    void OnDisable()
    {
        if (EpisodeScreenManager.instance != null)
        {
            EpisodeScreenManager.instance.CheckForTournamentPopup();
        }
    }
}
