using Amazon.DynamoDBv2.DataModel;

/// <summary>
/// One row of the on-fire tournament table: the tournament's window, how many players joined and
/// how many fit in it and in each slot, and the app versions it is not offered to.
/// </summary>
[DynamoDBTable("bubble_onfire_tournament")]
public class OnFireTournamentDetails
{
	[DynamoDBHashKey]
	public string Tournament_Id;

	[DynamoDBProperty]
	public string StartDate;

	[DynamoDBProperty]
	public string EndDate;

	[DynamoDBProperty]
	public string Duration;

	[DynamoDBProperty]
	public int UserCount;

	[DynamoDBProperty]
	public int UserLimit;

	[DynamoDBProperty]
	public int SlotLimit;

	[DynamoDBProperty]
	public string GoogleExcludeVersions;

	[DynamoDBProperty]
	public string IosExcludeVersions;

	[DynamoDBProperty]
	public string AmazonExcludeVersions;

	[DynamoDBProperty]
	public string SamsungExcludeVersions;

	public OnFireTournamentDetails()
	{
		GoogleExcludeVersions = string.Empty;
		IosExcludeVersions = string.Empty;
		AmazonExcludeVersions = string.Empty;
		SamsungExcludeVersions = string.Empty;
	}
}
