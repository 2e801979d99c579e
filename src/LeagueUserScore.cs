/*
 * Shows the player's tournament total score in a UI Text, reading either the on-fire or the
 * regular tournament controller as a serialized flag selects. OnEnable subscribes to the chosen
 * controller's static score-update event and fills the label at once; OnDisable unsubscribes from
 * that same event.
 */
using UnityEngine;
using UnityEngine.UI;

public class LeagueUserScore : MonoBehaviour
{
    [SerializeField] private Text txtStar;
    /// <summary>
    /// Read in both OnEnable and OnDisable, so it must not change while the component is enabled or
    /// the wrong event is unsubscribed.
    /// </summary>
    [SerializeField] private bool isOnFireTournament = true;

    private void OnEnable()
    {
        if (txtStar == null)
        {
            // Uses the Text on this GameObject when the field is left empty.
            txtStar = GetComponent<Text>();
        }

        if (isOnFireTournament)
        {
            OnfireTournamentController.OnTournamentScoreUpdate += OnFireTournamentController_OnTournamentScoreUpdate;
            // Immediate refresh so the score appears before the first update event.
            OnFireTournamentController_OnTournamentScoreUpdate();
        }
        else
        {
            TournamentController.OnTournamentScoreUpdate += TournamentController_OnTournamentScoreUpdate;
            TournamentController_OnTournamentScoreUpdate();
        }
    }

    void TournamentController_OnTournamentScoreUpdate()
    {
        txtStar.text = Singleton<TournamentController>.Instance.TournamentTotalScore.ToString();
    }

    void OnFireTournamentController_OnTournamentScoreUpdate()
    {
        txtStar.text = Singleton<OnfireTournamentController>.Instance.OnfireTournamentTotalScore.ToString();
    }

    private void OnDisable()
    {
        if (isOnFireTournament)
        {
            OnfireTournamentController.OnTournamentScoreUpdate -= OnFireTournamentController_OnTournamentScoreUpdate;
        }
        else
        {
            TournamentController.OnTournamentScoreUpdate -= TournamentController_OnTournamentScoreUpdate;
        }
    }
}
