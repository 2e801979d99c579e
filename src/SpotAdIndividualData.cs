/*
 * One player's cross-promotion counters, one row per player keyed by UniqueId. The two popup
 * columns are created at 0; the banner-click columns are added by name through ADD updates
 * (DataBaseManager.ConstantsAndOffer.cs).
 */
using Amazon.DynamoDBv2.DataModel;

[DynamoDBTable("bubble_spot_ad_individual_data")]
public class SpotAdIndividualData
{
	[DynamoDBHashKey]
	public string UniqueId;

	[DynamoDBProperty]
	public int PopupViewedFromLC;

	[DynamoDBProperty]
	public int PopupViewedFromEpisode;
}
