using Amazon.DynamoDBv2.DataModel;

/// <summary>
/// A player's entry in a season (valentine) tournament: the same row as an on-fire tournament slot,
/// in the season tournament's slot table.
/// </summary>
[DynamoDBTable("bubble_seasontournament_slots")]
public class ValentineTournamentSlotDetails : OnFireTournamentSlotDetails
{
}
