/*
 * The on-fire tournament's closed screen, written from its caller (EpisodeScreenManager.ShowOnFireTournamentCloseScreen,
 * once the final list has ranked the player below the winners): the final leaderboard, as OnFireTournamentLeaderBoard
 * lists it. Closed, the player's slot is marked done on the server and the tournament is cleared, as the valentine
 * closed screen does, and the map goes on to its next popup.
 */
public class OnFireTournamentCloseScreen : OnFireTournamentLeaderBoard
{
    protected override void OnEnable()
    {
        FillData();
    }

    protected override void OnDisable()
    {
        DataBaseManager.Instance.UpdateOnFireTournamentUserClaimStatus(Singleton<OnfireTournamentController>.Instance.OnfireTournamentId, null);
        Singleton<OnfireTournamentController>.Instance.ResetTournamentData();
        if (EpisodeScreenManager.instance != null)
        {
            EpisodeScreenManager.instance.CheckForTournamentPopup();
        }
    }
}
