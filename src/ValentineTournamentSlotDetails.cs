using Amazon.DynamoDBv2.DataModel;

/// <summary>
/// A player's entry in a season (valentine) tournament: the slot the player was put in, the
/// slot's window, the score and whether the reward was claimed.
/// </summary>
[DynamoDBTable("bubble_seasontournament_slots")]
public class ValentineTournamentSlotDetails
{
	[DynamoDBHashKey]
	public string Unique_Id;

	[DynamoDBRangeKey]
	public string Tournament_Id;

	[DynamoDBProperty]
	public string UserName;

	[DynamoDBProperty]
	public string StartTime;

	[DynamoDBProperty]
	public string EndTime;

	[DynamoDBProperty]
	public int isClaim;

	[DynamoDBProperty]
	public int SlotNo;

	[DynamoDBProperty]
	public int Score;
}
