/// <summary>
/// Plain data holders with no behaviour: TournamentDetails has fields named after the keys the
/// tournament check replies carry, and TournamentPlayersDetails is one leaderboard row as merged by
/// TournamentController.
/// </summary>
public class TournamentDetails
{
    public string CompletionTime;
    public string StartTime;
    public string EndTime;
    public string Unique_Id;
    public int Tournament_Id;
    public int SlotNo;
    public int isClaim;
    public string Message;
    public int Score;
}
public class TournamentPlayersDetails
{
    public string Unique_Id;
    public int Tournament_Id;
    public int SlotNo;
    public int Score;
    public string Name;

    public TournamentPlayersDetails()
    {
    }
    /// <summary>
    /// Name defaults to "Guest User" when not given.
    /// </summary>
    public TournamentPlayersDetails(string _uniqueId, int _tournamentId, int _slotId, int _score, string _name = "Guest User")
    {
        Unique_Id = _uniqueId;
        Tournament_Id = _tournamentId;
        SlotNo = _slotId;
        Score = _score;       
        Name = _name;
    }
}
