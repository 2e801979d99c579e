/*
 * Declares record classes that the AWS SDK's DynamoDB object persistence model maps to tables.
 * Each class with a table attribute names its table and marks one member as the partition key.
 * Some also mark a sort key, and the rest are tagged as stored attributes. Beyond data, the only
 * code is a few constructors that preset defaults. Key members decide item identity, so renaming,
 * retyping or re-tagging a key changes which stored items a class can address. One class has no
 * DynamoDB attributes and is just a version-and-name pair.
 */
using System;
using Amazon.DynamoDBv2;
using Amazon.DynamoDBv2.DataModel;
using Amazon.DynamoDBv2.DocumentModel;
using Amazon.DynamoDBv2.Model;
using Amazon.Runtime;
using Amazon.CognitoIdentity;
using Amazon.CognitoIdentity.Model;
using Amazon;
using Amazon.S3;
/// <summary>
/// An item is identified by the pair Unique_Id and RegisterDate, so one user can hold many rows,
/// one per distinct RegisterDate. Every field is a string, including counts such as Coin, SpentCoin
/// and IsPaying, so numeric comparisons need parsing first.
/// </summary>
[DynamoDBTable("bubble_supportdata")]
public class SupportData
{
    /// <summary>
    /// The persistence model needs a public parameterless constructor to create instances when
    /// loading. If another constructor is added without keeping this one, the class loses that
    /// ability.
    /// </summary>
    public SupportData()
    {

    }
    [DynamoDBHashKey]
    public string Unique_Id { get; set; }
    /// <summary>
    /// String sort keys order by byte value, so "10" sorts before "9". Dates returned for one
    /// Unique_Id come back in calendar order only if every RegisterDate uses the same fixed-width
    /// layout with the largest unit first.
    /// </summary>
    [DynamoDBRangeKey]
    public string RegisterDate { get; set; }
    [DynamoDBProperty]
    public string Email { get; set; }
    [DynamoDBProperty]
    public string AppVersion { get; set; }
    [DynamoDBProperty]
    public string OS { get; set; }
    [DynamoDBProperty]
    public string Platform { get; set; }
    [DynamoDBProperty]
    public string Model { get; set; }
    [DynamoDBProperty]
    public string IsPaying { get; set; }
    [DynamoDBProperty]
    public string Comment { get; set; }
    [DynamoDBProperty]
    public string AppsflyerId { get; set; }
    [DynamoDBProperty]
    public string FacebookId { get; set; }
    [DynamoDBProperty]
    public string LastUnlockedLevel { get; set; }
    [DynamoDBProperty]
    public string Coin { get; set; }
    [DynamoDBProperty]
    public string PurchasedCoin { get; set; }
    [DynamoDBProperty]
    public string SpentCoin { get; set; }
    [DynamoDBProperty]
    public string FreeCoin { get; set; }
    [DynamoDBProperty]
    public string UserName { get; set; }
    [DynamoDBProperty]
    public string AdvertisingId { get; set; }
    [DynamoDBProperty]
    public string QueryType { get; set; }
    [DynamoDBProperty]
    public string UpdatedDate { get; set; }
    [DynamoDBProperty]
    public string UpdatedDateTime { get; set; }
}

/// <summary>
/// Repeats SupportData's key scheme and fields except Email and QueryType, but stores to a separate
/// table. A change to one schema does not carry over to the other.
/// </summary>
[DynamoDBTable("bubble_feedbackdata")]
public class FeedbackData
{
    public FeedbackData()
    {

    }
    [DynamoDBHashKey]
    public string Unique_Id { get; set; }
    [DynamoDBRangeKey]
    public string RegisterDate { get; set; }
    [DynamoDBProperty]
    public string AppVersion { get; set; }
    [DynamoDBProperty]
    public string OS { get; set; }
    [DynamoDBProperty]
    public string Platform { get; set; }
    [DynamoDBProperty]
    public string Model { get; set; }
    [DynamoDBProperty]
    public string IsPaying { get; set; }
    [DynamoDBProperty]
    public string Comment { get; set; }
    [DynamoDBProperty]
    public string AppsflyerId { get; set; }
    [DynamoDBProperty]
    public string FacebookId { get; set; }
    [DynamoDBProperty]
    public string LastUnlockedLevel { get; set; }
    [DynamoDBProperty]
    public string Coin { get; set; }
    [DynamoDBProperty]
    public string PurchasedCoin { get; set; }
    [DynamoDBProperty]
    public string SpentCoin { get; set; }
    [DynamoDBProperty]
    public string FreeCoin { get; set; }
    [DynamoDBProperty]
    public string UserName { get; set; }
    [DynamoDBProperty]
    public string AdvertisingId { get; set; }
    [DynamoDBProperty]
    public string UpdatedDate { get; set; }
    [DynamoDBProperty]
    public string UpdatedDateTime { get; set; } 

}

/// <summary>
/// The version and platform together form the key, so TotalLevels is held once per pair. For
/// example, the same AppVersion on two platforms gives two separate items.
/// </summary>
[DynamoDBTable("bubble_episodeupdate")]
public class EpisodeUpdateData
{
    [DynamoDBHashKey]
    public string AppVersion;
    [DynamoDBRangeKey]
    public string Platform;
    [DynamoDBProperty]
    public int  TotalLevels;
}

[DynamoDBTable("bubble_shop_details")]
public class UserShopDetails
{

    [DynamoDBHashKey]
    public string Unique_Id;
    /// <summary>
    /// The integer sort key gives each distinct TotalShopOpenCount for a user its own item, ordered
    /// numerically (2 before 10). Saving another record with the same Unique_Id and count addresses
    /// that same item.
    /// </summary>
    [DynamoDBRangeKey]
    public int TotalShopOpenCount;

    /// <summary>
    /// SpentTime is a float, unlike the other numeric fields here, so fractional values are kept.
    /// </summary>
    [DynamoDBProperty]
    public float  SpentTime;
    
    [DynamoDBProperty]
    public string ClickedInApp;
    
    [DynamoDBProperty]
    public int IsPaying;
    
    [DynamoDBProperty]
    public int TotalInApp;
    
    [DynamoDBProperty]
    public string OpenFrom;
    
    [DynamoDBProperty]
    public int OpenBeforePurchase;
    
    [DynamoDBProperty]
    public int LastUnlockedLevel;
    
    [DynamoDBProperty]
    public string OpenDate;

    [DynamoDBProperty]
    public string ScreenName;

    [DynamoDBProperty]
    public string UpdatedDate;

    [DynamoDBProperty]
    public string UpdatedDateTime;

    [DynamoDBProperty]
    public int PurchaseStatus;


}
/// <summary>
/// Carries no DynamoDB attributes and names no table; it only pairs an integer version with a name.
/// </summary>
public class XmlVersionData
{
    public XmlVersionData()
    {

    }
    /// <summary>
    /// Copies both arguments into the properties. The parameterless constructor instead leaves
    /// version at 0 and xmlname null.
    /// </summary>
    public XmlVersionData(int _version, string _xmlname)
    {
        version = _version;
        xmlname = _xmlname;
    }
    public int version
    {
        get;
        set;
    }
    public string xmlname
    {
        get;
        set;
    }

}

/// <summary>
/// ConstantName alone is the key, so each name maps to at most one value, and that value is always
/// held as a string.
/// </summary>
[DynamoDBTable("bubble_constants")]
public class BubbleConstantsData
{

    [DynamoDBHashKey]
    public string ConstantName;

    [DynamoDBProperty]
    public string ConstantValue;
}
[DynamoDBTable("bubble_dynamic_offers")]
public class DynamicOfferDetails
{
  
 /// <summary>
 /// OfferId is the only key, so each offer id addresses exactly one item. The counts of coins and
 /// gameplay items below are plain integer attributes.
 /// </summary>
 [DynamoDBHashKey]
 public int OfferId;

 [DynamoDBProperty]
 public string Type;
 
 [DynamoDBProperty]
 public string Sku;
 
 [DynamoDBProperty]
 public string Title;
 
 [DynamoDBProperty]
 public string Description;

 [DynamoDBProperty]
 public int DiscountValue;
 
 [DynamoDBProperty]
 public int CoinDiscountValue;
 
 [DynamoDBProperty]
 public int Coins;
 
 [DynamoDBProperty]
 public int BundleCoins;

 [DynamoDBProperty]
 public int InfiniteLife;
 
 [DynamoDBProperty]
 public int GamePlayRainbow;
 
 [DynamoDBProperty]
 public int GamePlaySwap;
 
 [DynamoDBProperty]
 public int RainbowBubbleFusion;
 
 [DynamoDBProperty]
 public int GamePlayBigBomb;
 
 [DynamoDBProperty]
 public int OnfirePowerPumper;
 
 [DynamoDBProperty]
 public int SurpriseBubbleBlower;
 
 [DynamoDBProperty]
 public int BossRollingPin;

 /// <summary>
 /// Hours and CountdownHours are floats while the other numbers in this class are ints, so
 /// fractional hours such as 1.5 survive a round trip.
 /// </summary>
 [DynamoDBProperty]
 public float Hours;

 [DynamoDBProperty]
 public string DynamoDBName;

[DynamoDBProperty]
 public float CountdownHours;
}


/// <summary>
/// Keyed by user and OfferDate, giving one row of per-offer counters per user and date. OfferId is
/// only an attribute, so two offers recorded under the same user and date would address one item.
/// </summary>
[DynamoDBTable("bubble_dynamic_offers_individuals_data")]
public class IndividualUserOfferData
{
  
	[DynamoDBHashKey]
	public string UniqueId;

	[DynamoDBRangeKey]
	public string OfferDate;

	[DynamoDBProperty]
	public int OfferId;

	[DynamoDBProperty]
	public string OfferStartDate;

	 [DynamoDBProperty]
	 public int CoinPurchasedFromShop;
	 
	 [DynamoDBProperty]
	 public int BundlesPurchasedFromShop;

	 [DynamoDBProperty]
	 public int CoinPurchasedFromCoinShop;
	 
	 [DynamoDBProperty]
	 public int BundlesPurchasedFromCoinShop;

	 [DynamoDBProperty]
	 public int CoinPurchasedFromLFBanner;
	 
	 [DynamoDBProperty]
	 public int BundlesPurchasedFromLFBanner;

	 [DynamoDBProperty]
	 public int PopupViewed;

	 [DynamoDBProperty]
	 public int PopupClicked;

	 [DynamoDBProperty]
	 public int CoinPurchasedFromPopup;
	 
	 [DynamoDBProperty]
	 public int BundlesPurchasedFromPopup;

	 [DynamoDBProperty]
	 public int TotalSalePurchases;

	 [DynamoDBProperty]
	 public int CountDownButtonClick;

	 [DynamoDBProperty]
	 public int ShopVisit;

	 [DynamoDBProperty]
	 public int OfferStarted;

	 [DynamoDBProperty]
	 public string UpdatedDate;
	 
	 [DynamoDBProperty]
	 public string UpdatedDateTime;
}


[DynamoDBTable("bubble_dynamic_offers_all_data")]
public class OfferDataForAllUsers
{

	/// <summary>
	/// OfferTitle alone is the key, so there is one counter item per title. The members named after
	/// stores and platforms (Amazon, Google, Ios, Samsung, Facebook) are integer counts, not nested
	/// data.
	/// </summary>
	[DynamoDBHashKey]
	public string OfferTitle;

	[DynamoDBProperty]
	public int TotalAffectedUsers;

	[DynamoDBProperty]
	public int TotalPurchaseFromCoinShop;
	 
	[DynamoDBProperty]
	public int CoinPurchasedFromCoinShop;

	[DynamoDBProperty]
	public int BundlesPurchasedFromCoinShop;

	[DynamoDBProperty]
	public int TotalPurchaseFromShop;
	 
	[DynamoDBProperty]
	public int CoinPurchasedFromShop;

	[DynamoDBProperty]
	public int BundlesPurchasedFromShop;

	[DynamoDBProperty]
	public int TotalPurchaseFromLFBanner;

	[DynamoDBProperty]
	public int CoinPurchasedFromLFBanner;

	[DynamoDBProperty]
	public int BundlesPurchasedFromLFBanner;

	[DynamoDBProperty]
	 public int PopupViewed;

	 [DynamoDBProperty]
	 public int PopupClicked;

	 [DynamoDBProperty]
	 public int TotalPurchaseFromPopup;
	 
	 [DynamoDBProperty]
	 public int CoinPurchasedFromPopup;

	 [DynamoDBProperty]
	 public int BundlesPurchasedFromPopup;

	[DynamoDBProperty]
	public int Amazon;

	[DynamoDBProperty]
	 public int Google;

	[DynamoDBProperty]
	 public int Ios;

	[DynamoDBProperty]
	 public int Samsung;

	[DynamoDBProperty]
	 public int Facebook;

	 [DynamoDBProperty]
	 public int ShopVisit;

	 [DynamoDBProperty]
	 public int CountDownButtonClick;

}


[DynamoDBTable("bubble_starter_offers_data")]
public class StarterOfferData
{
		[DynamoDBHashKey]
		public string UniqueId;

		/// <summary>
		/// The sort key is the integer PopupViewed, so each distinct view count for a UniqueId is a
		/// separate item. This class mixes auto-properties with public fields.
		/// </summary>
		[DynamoDBRangeKey]
		public int PopupViewed { get; set; }

		[DynamoDBProperty]
		public string OfferType;

		[DynamoDBProperty]
		public string OfferShownDate;
		
		[DynamoDBProperty]
		public string Plateform { get; set; }
		
		[DynamoDBProperty]
		public string AppVersion;

		[DynamoDBProperty]
		public int SessionCount { get; set; }

		[DynamoDBProperty]
		public int LastUnlockedLevel { get; set; }

		[DynamoDBProperty]
		public int LastLevelRetry { get; set; }

		[DynamoDBProperty]
		public int PlayingDay { get; set; }

		[DynamoDBProperty]
		public int PurchaseStatus;
		
		[DynamoDBProperty]
		public string UpdatedDate;
		
		[DynamoDBProperty]
		public string UpdatedDateTime;
}


[DynamoDBTable("bubble_session_data")]
public class SessionData
{

	[DynamoDBHashKey]
	public string UniqueId;

	/// <summary>
	/// SessionId as an integer sort key gives one item per session per user, ordered numerically.
	/// Timing values such as StartTime, CompTime and SessionDuration are stored as strings, while
	/// GameLoadingTime is a float.
	/// </summary>
	[DynamoDBRangeKey]
	public int SessionId;

	[DynamoDBProperty]
	public string StartTime;
	
	[DynamoDBProperty]
	public string CompTime;
	 
	[DynamoDBProperty]
	public float SpentAmount;
	
	[DynamoDBProperty]
	public int TotalPurchase;

	[DynamoDBProperty]
	public string InterSessionTime;

	[DynamoDBProperty]
	public string SessionDuration;

	[DynamoDBProperty]
	public int PlayedTotalLevels;

	[DynamoDBProperty]
	public int TimeChanged;

	[DynamoDBProperty]
	public int CompletedLevels;

	[DynamoDBProperty]
	public int TotalRetries;

	[DynamoDBProperty]
	public int TotalSpentCoins;

	[DynamoDBProperty]
	public string UpdatedDate;

	[DynamoDBProperty]
	public string UpdatedDateTime;

	[DynamoDBProperty]
	public float GameLoadingTime;

	[DynamoDBProperty]
	public string ScreenFlow;

	/// <summary>
	/// Presets ScreenFlow to "NA" so a new record saved without a screen flow holds that text
	/// rather than null. The persistence model also runs this constructor before filling in a
	/// loaded item.
	/// </summary>
	public SessionData() 
	{
	ScreenFlow = "NA";
	}
}

[DynamoDBTable("bubble_conditional_offers_data")]
public class ConditionalOfferData
{

	/// <summary>
	/// Keyed by user and OfferDate, like the individual offer data. Max_IAP and
	/// TransactionsPercentage are floats, while MaxIAPInLastTransactions and Condition_Id are
	/// strings.
	/// </summary>
	[DynamoDBHashKey]
	public string UniqueId;

	[DynamoDBRangeKey]
	public string OfferDate;

	[DynamoDBProperty]
	public int Offer_Id;

	[DynamoDBProperty]
	public float Max_IAP;

	[DynamoDBProperty]
	public int TotalPurchases;

	[DynamoDBProperty]
	public float TransactionsPercentage;
	
	[DynamoDBProperty]
	public int TransactionsToCheck;
	
	[DynamoDBProperty]
	public string MaxIAPInLastTransactions;

	[DynamoDBProperty]
	public string Condition_Id;
	 
	[DynamoDBProperty]
	public string AppVersion;

	[DynamoDBProperty]
	public string Platform;

	[DynamoDBProperty]
	public string OfferGiven;

	[DynamoDBProperty]
	public int OfferByModule;

	[DynamoDBProperty]
	public string UpdatedDate;
	
	[DynamoDBProperty]
	public string UpdatedDateTime;
}



[DynamoDBTable("bubble_gift_tournament_details")]
public class EpisodeLevelEventDetails
{
	/// <summary>
	/// Id alone is the key. The three Level_CapLimit strings and the three Gifts_n_Completed
	/// integers are independent fields, so nothing here ties a cap to a counter.
	/// </summary>
	[DynamoDBHashKey]
	public int Id;

	[DynamoDBProperty]
	public int UserLimit;
	
	[DynamoDBProperty]
	public int TotalUsers;

	[DynamoDBProperty]
	public string StartDate;
	
	[DynamoDBProperty]
	public string EndDate;

	[DynamoDBProperty]
	public string Level_CapLimit_1;

	[DynamoDBProperty]
	public string Level_CapLimit_2;

	[DynamoDBProperty]
	public string Level_CapLimit_3;

	[DynamoDBProperty]
	public string Rewards;
	
	[DynamoDBProperty]
	public int Gifts_3_Completed;

	[DynamoDBProperty]
	public int Gifts_2_Completed;
	 
	[DynamoDBProperty]
	public int Gifts_1_Completed;
	
	[DynamoDBProperty]
	public float Duration;
	 
	[DynamoDBProperty]
	public string GoogleExcludeVersions;

	[DynamoDBProperty]
	public string IosExcludeVersions;
	
	[DynamoDBProperty]
	public string AmazonExcludeVersions;

	[DynamoDBProperty]
	public string SamsungExcludeVersions;

	/// <summary>
	/// Starts each per-store exclude list as an empty string, so readers get "" rather than null
	/// when no list is set. The two tournament classes below repeat this pattern.
	/// </summary>
	public EpisodeLevelEventDetails()
	{
		GoogleExcludeVersions=string.Empty;
		IosExcludeVersions=string.Empty;
		AmazonExcludeVersions=string.Empty;
		SamsungExcludeVersions=string.Empty;
	}

}

/// <summary>
/// Marks a hash key and properties but declares no table attribute, so the SDK's object model falls
/// back to the class name as the table name unless configuration supplies one.
/// </summary>
public class LevelTournamentDetails
{
	[DynamoDBHashKey]
	public int Id;

	[DynamoDBProperty]
	public int TotalUsers;
	
	[DynamoDBProperty]
	public int UserLimit;

	[DynamoDBProperty]
	public string EventType;
	
	[DynamoDBProperty]
	public string StartDate;
	
	[DynamoDBProperty]
	public string EndDate;
	 
	[DynamoDBProperty]
	public string Rewards;
	 
	[DynamoDBProperty]
	public string GoogleExcludeVersions;

	[DynamoDBProperty]
	public string IosExcludeVersions;
	
	[DynamoDBProperty]
	public string AmazonExcludeVersions;

	[DynamoDBProperty]
	public string SamsungExcludeVersions;

	public LevelTournamentDetails()
	{
		GoogleExcludeVersions=string.Empty;
		IosExcludeVersions=string.Empty;
		AmazonExcludeVersions=string.Empty;
		SamsungExcludeVersions=string.Empty;
	}

}

/// <summary>
/// Has no table attribute, the same as LevelTournamentDetails. Duration is an int here but a float
/// in EpisodeLevelEventDetails.
/// </summary>
public class CrownTournamentDetails
{
	[DynamoDBHashKey]
	public int Id;

	[DynamoDBProperty]
	public string StartDate;
	
	[DynamoDBProperty]
	public string EndDate;
	 
	[DynamoDBProperty]
	public string Rewards;
	 
	[DynamoDBProperty]
	public int Duration;
	 
	[DynamoDBProperty]
	public string GoogleExcludeVersions;

	[DynamoDBProperty]
	public string IosExcludeVersions;
	
	[DynamoDBProperty]
	public string AmazonExcludeVersions;

	[DynamoDBProperty]
	public string SamsungExcludeVersions;

	public CrownTournamentDetails()
	{
		GoogleExcludeVersions=string.Empty;
		IosExcludeVersions=string.Empty;
		AmazonExcludeVersions=string.Empty;
		SamsungExcludeVersions=string.Empty;
	}
}

[DynamoDBTable("other_game_bannernew")]
public class OtherGamesBanner
{
	/// <summary>
	/// GameName is the key, so each game name has at most one banner. OtherGamePriority is a
	/// string, so ordering by it compares text: "10" comes before "2". ID is only an attribute, not
	/// a key.
	/// </summary>
	[DynamoDBHashKey]
	public string GameName;

	[DynamoDBProperty]
	public string PackageName;

	[DynamoDBProperty]
	public string IosAppId;
	
	[DynamoDBProperty]
	public string IconName;

	[DynamoDBProperty]
	public string BannerName;
	
	[DynamoDBProperty]
	public string OtherGamePriority;
	
	[DynamoDBProperty]
	public int ID;
}

[DynamoDBTable("bubble_onfire_slot")]
public class OnFireTournamentSlotDetails
{
	/// <summary>
	/// Keyed by user and Tournament_Id, so each user has one slot record per tournament. SlotNo,
	/// Score and isClaim are plain integers.
	/// </summary>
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

[DynamoDBTable("bubble_subscription")]
public class SubscriptionDetails
{

	[DynamoDBHashKey]
	public string Unique_Id;

	/// <summary>
	/// Keyed by user and an integer Id, so one user can hold several numbered subscription items.
	/// </summary>
	[DynamoDBRangeKey]
	public int Id;

	[DynamoDBProperty]
	public string EndDate;
	
	/// <summary>
	/// The only Boolean field in this file; every other flag-like value is stored as an int or a
	/// string.
	/// </summary>
	[DynamoDBProperty]
	public  Boolean Subscription;
}
