/// <summary>
/// One player of the local player's on-fire tournament slot, as the leaderboard shows it.
/// </summary>
public class OnFireTournamentPlayersDetails : TournamentPlayersDetails
{
}
