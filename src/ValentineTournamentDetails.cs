using Amazon.DynamoDBv2.DataModel;

/// <summary>
/// One row of the season (valentine) tournament table: its window, player counts and limits, and
/// the reward strings for the five rank bands ("Item_Amount" pairs joined by commas).
/// </summary>
[DynamoDBTable("bubble_seasontournaments")]
public class ValentineTournamentDetails
{
	[DynamoDBHashKey]
	public string Tournament_Id;

	[DynamoDBProperty]
	public string StartDate;

	[DynamoDBProperty]
	public string EndDate;

	[DynamoDBProperty]
	public int UserCount;

	[DynamoDBProperty]
	public int UserLimit;

	[DynamoDBProperty]
	public int SlotLimit;

	[DynamoDBProperty]
	public string Reward1;

	[DynamoDBProperty]
	public string Reward2;

	[DynamoDBProperty]
	public string Reward3;

	[DynamoDBProperty]
	public string Reward4;

	[DynamoDBProperty]
	public string Reward5;
}
