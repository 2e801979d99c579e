/*
 * Shows the player's tournament rank as "#" plus the number in a UI Text, reading either the
 * on-fire tournament controller or the regular tournament controller as a serialized flag selects.
 * OnEnable subscribes to that controller's static rank-update event and refreshes at once;
 * OnDisable unsubscribes from the same event.
 */
using UnityEngine;
using UnityEngine.UI;

public class LeagueUserRank : MonoBehaviour
{
    [SerializeField] private Text txtRank;
    /// <summary>
    /// Read in both OnEnable and OnDisable; if it changes while enabled, OnDisable removes the
    /// handler from the other event and the original subscription stays.
    /// </summary>
    [SerializeField] private bool isOnFireTournament = true;

    private void OnEnable()
    {
        // Falls back to a Text on the same GameObject when none is assigned in the Inspector.
        if (txtRank == null)
        {
            txtRank = GetComponent<Text>();
        }
        if (isOnFireTournament)
        {
            OnfireTournamentController.OnTournamentRankUpdate += OnfireTournamentController_OnTournamentRankUpdate;
            // Called directly so the label is right before any update event fires.
            OnfireTournamentController_OnTournamentRankUpdate();
        }
        else
        {
            TournamentController.OnTournamentRankUpdate += TournamentController_OnTournamentRankUpdate;
            TournamentController_OnTournamentRankUpdate();
        }
    }

    public void TournamentController_OnTournamentRankUpdate()
    {
        // A rank of 5 shows as "#5".
        txtRank.text = "#" + Singleton<TournamentController>.Instance.UserRank.ToString();
    }

    public void OnfireTournamentController_OnTournamentRankUpdate()
    {
        txtRank.text = "#" + Singleton<OnfireTournamentController>.Instance.UserRank.ToString();
    }

    private void OnDisable()
    {
        if (isOnFireTournament)
        {
            OnfireTournamentController.OnTournamentRankUpdate -= OnfireTournamentController_OnTournamentRankUpdate;
        }
        else
        {
            TournamentController.OnTournamentRankUpdate -= TournamentController_OnTournamentRankUpdate;
        }
    }
}
