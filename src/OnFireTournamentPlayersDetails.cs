/// <summary>
/// One player of the local player's on-fire tournament slot, as the leaderboard shows it.
/// </summary>
[System.Serializable]
public class OnFireTournamentPlayersDetails
{
    public string Unique_Id;
    public int Tournament_Id;
    public int SlotNo;
    public int Score;
    public string Name;

    public OnFireTournamentPlayersDetails()
    {
    }

    public OnFireTournamentPlayersDetails(string _uniqueId, int _tournamentId, int _slotId, int _score, string _name = "Guest User")
    {
        Unique_Id = _uniqueId;
        Tournament_Id = _tournamentId;
        SlotNo = _slotId;
        Score = _score;
        Name = _name;
    }
}
