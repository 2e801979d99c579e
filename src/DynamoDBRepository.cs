/*
 * Declares the record shapes a bubble game uses for cloud storage and data exchange. Four classes
 * carry AWS DynamoDB object persistence attributes that bind them to tables: per-level results,
 * paying-user summaries, purchases and user profiles. Each table class marks one property as its
 * hash key, and the level table also marks a range key, so the key attributes decide which saves
 * overwrite each other. The other classes carry no attributes: friend data, friend level scores
 * and a level-update descriptor. The only logic is in constructors, which fill defaults or copy
 * arguments into properties.
 */
using UnityEngine;
using UnityEngine.UI;
using Amazon;
using Amazon.Runtime;
using Amazon.DynamoDBv2;
using Amazon.DynamoDBv2.DataModel;
using Amazon.Util;
using Amazon.CognitoIdentity;
using Amazon.CognitoIdentity.Model;
using Amazon.Runtime.Internal;
using Amazon.DynamoDBv2.DocumentModel;

using Amazon.S3;
using Amazon.S3.Model;
using Amazon.S3.Transfer;

using System;

using Facebook.Unity;

using Firebase;


#region Tables
// Level Data Table
[DynamoDBTable("bubble_leveldata")]
public class LevelData
{
    /// <summary>
    /// Partition key of the level table, shared by all of one player's level items; LevelNo below
    /// tells those items apart.
    /// </summary>
    [DynamoDBHashKey]
    public string Unique_Id {get;set;}

    /// <summary>
    /// Range key, so a save with the same Unique_Id and LevelNo replaces the earlier item for that
    /// level instead of adding a new one.
    /// </summary>
    [DynamoDBRangeKey]
    public int LevelNo {get;set;}

    [DynamoDBProperty]
    public int LevelStar {get;set;}

    [DynamoDBProperty]
    public int LevelScore {get;set;}

    [DynamoDBProperty]
    public string LevelType {get;set;} //Mini game (m) and gold (g)

    [DynamoDBProperty]
    public int RemainingMoves {get;set;}

    /// <summary>
    /// StartTime and CompTime are held as strings, and the constructor starts both at "0" rather
    /// than null.
    /// </summary>
    [DynamoDBProperty]
    public string StartTime {get;set;}

    [DynamoDBProperty]
    public string CompTime {get;set;}

    [DynamoDBProperty]
    public string FB_Id {get;set;}

    /// <summary>
    /// Stored as a string even though the constructor's default, "0", is numeric text.
    /// </summary>
    [DynamoDBProperty]
    public string RemainingObjectives {get;set;}

    [DynamoDBProperty]
    public int StartSession {get;set;}

    [DynamoDBProperty]
    public int EndSession {get;set;}

    [DynamoDBProperty]
    public int TotalSpentCoin {get;set;}

    [DynamoDBProperty]
    public int BoostPowerUsed {get;set;}

    [DynamoDBProperty]
    public int InGamePowerUsed {get;set;}

    [DynamoDBProperty]
    public int TotalRescueCount {get;set;}

    [DynamoDBProperty]
    public int TotalMultiRescueCount {get;set;}

    [DynamoDBProperty]
    public int MaxRescueCount {get;set;}

    [DynamoDBProperty]
    public int TotalLevelRetry {get;set;}

    [DynamoDBProperty]
    public string ObjectiveType {get;set;} // Last objective wise weather it is Regular or ChooseObjective

    [DynamoDBProperty]
    public string OnfireFireBall {get;set;}

    [DynamoDBProperty]
    public string OnfireBomb {get;set;}

    [DynamoDBProperty]
    public string OnfireStripe {get;set;}
    
    [DynamoDBProperty]
    public string RainbowPower {get;set;}

    [DynamoDBProperty]
    public string SwapPower {get;set;}
    
    [DynamoDBProperty]
    public string BigBombPower {get;set;}

    [DynamoDBProperty]
    public string RainbowBubbleFusion {get;set;}

    [DynamoDBProperty]
    public string OnfirePowerPumper {get;set;}

    [DynamoDBProperty]
    public string SurpriseBubbleBlower {get;set;}

    [DynamoDBProperty]
    public string BossRollingPin {get;set;}

    [DynamoDBProperty]
    public int LifeRefillCoins {get;set;}

    [DynamoDBProperty]
    public int LevelSequence {get;set;}

    [DynamoDBProperty]
    public int TotalCoins {get;set;}

    [DynamoDBProperty]
    public string UpdatedDateTime {get;set;}

    [DynamoDBProperty]
    public string UserType {get;set;}

    [DynamoDBProperty]
    public int PurchaseCount {get;set;}

    [DynamoDBProperty]
    public int ShopOpenCount {get;set;}

    [DynamoDBProperty]
    public int DifficultyBy {get;set;}

    [DynamoDBProperty]
    public int FreeCoins {get;set;}

    [DynamoDBProperty]
    public int FreeRescue {get;set;}

    [DynamoDBProperty]
    public int TotalAdSeen {get;set;}

    [DynamoDBProperty]
    public int FreePowers {get;set;}

    /// <summary>
    /// EpisodeNumber and status have no DynamoDB attribute of their own, so whether they are stored
    /// depends only on the context's default mapping of public properties.
    /// </summary>
    public int EpisodeNumber {get;set;}

    public int status {get;set;}

    /// <summary>
    /// A public field, not a property, initialised here and again in the constructor to the same
    /// "0".
    /// </summary>
    public string Theme = "0";

    [DynamoDBProperty]
    public int CrownEnabled {get;set;}

    [DynamoDBProperty]
    public int CrownStatus {get;set;}


    /// <summary>
    /// Fills every stored property, so a new record has no null strings and all counters at zero,
    /// except for the defaults noted below.
    /// </summary>
    public LevelData()
    {
        // status starts at 1 rather than 0.
        status = 1;
        LevelStar = 0;
        LevelScore = 0;
        // The default level type is the upper-case "M".
        LevelType = "M";
        RemainingMoves = 0;

        // RemainingObjectives and ObjectiveType start as "0" and "Regular", so both strings
        // already have values before gameplay updates them.
        RemainingObjectives = "0";
        
		ObjectiveType = "Regular";
        
		TotalCoins = 0;
        // LevelSequence is the one counter that starts at -1; every other int here starts at 0.
        LevelSequence = -1;
        LifeRefillCoins = 0;

        // The three Onfire strings start as a single "0", while the seven power strings after them
        // start in the paired "0_0" form.
        OnfireFireBall = "0";
        OnfireBomb = "0";
        OnfireStripe = "0";
        RainbowPower = "0_0";//(PowerStatus over PowerUsed)
        SwapPower = "0_0";
        BigBombPower = "0_0";
        RainbowBubbleFusion = "0_0";
        OnfirePowerPumper = "0_0";
        SurpriseBubbleBlower = "0_0";
        BossRollingPin = "0_0";
        TotalSpentCoin = 0;
        BoostPowerUsed = 0;
        InGamePowerUsed = 0;
        TotalRescueCount = 0;
        TotalMultiRescueCount = 0;
        MaxRescueCount = 0;
        
        // StartSession, EndSession, StartTime and CompTime all start at zero values, as numbers or
        // as text.
        StartSession = 0;
        EndSession = 0;
        StartTime = "0";
        CompTime = "0";

        // UpdatedDateTime starts as "0" and UserType as "NA", not null.
        UpdatedDateTime = "0";
        UserType = "NA";

        PurchaseCount = 0;
        ShopOpenCount = 0;
        DifficultyBy = 0;
        FreeCoins = 0;
        FreeRescue = 0;
        TotalAdSeen = 0;
        FreePowers = 0;
        Theme = "0";
        CrownEnabled = 0;
        CrownStatus = 0;
    }

}

/// <summary>
/// Has no constructor, so its strings start as null and its ints as 0 until a caller sets them.
/// </summary>
[DynamoDBTable("bubble_payinguserdetails")]
public class PayingUserData
{    
    /// <summary>
    /// The only key, so each Unique_Id holds a single paying-user item and every save of it
    /// overwrites the previous one.
    /// </summary>
    [DynamoDBHashKey]
    public string Unique_Id {get;set;}

    [DynamoDBProperty]
    public int LastUnlockedLevel {get;set;}

    [DynamoDBProperty]
    public int LastLevelRetry {get;set;}

    [DynamoDBProperty]
    public string FireBallPower {get;set;}

    [DynamoDBProperty]
    public string BombPower {get;set;}

    [DynamoDBProperty]
    public string StripePower {get;set;}
    
    [DynamoDBProperty]
    public string RainbowPower {get;set;}

    [DynamoDBProperty]
    public string SwapPower {get;set;}
    
    [DynamoDBProperty]
    public string BigBombPower {get;set;}

    [DynamoDBProperty]
    public int TotalRescueCount {get;set;}

    [DynamoDBProperty]
    public int TotalMultiRescueCount {get;set;}
    
    [DynamoDBProperty]
    public string UserType {get;set;}
    
    [DynamoDBProperty]
    public string FB_Id {get;set;}
    
    [DynamoDBProperty]
    public int PlayingDay {get;set;}
    
    [DynamoDBProperty]
    public int ShopOpenCount {get;set;}

    [DynamoDBProperty]
    public string AdvertisingId {get;set;}

    [DynamoDBProperty]
    public string Version {get;set;}

    [DynamoDBProperty]
    public string OfferId {get;set;}

    [DynamoDBProperty]
    public int Session {get;set;}

    [DynamoDBProperty]
    public string DeviceInfo {get;set;}

    [DynamoDBProperty]
    public string Platform {get;set;}

    [DynamoDBProperty]
    public string LastLevelStartDate {get;set;}

    [DynamoDBProperty]
    public int MaxRetriesForAnyLevel {get;set;}

    [DynamoDBProperty]
    public int MaxSessionsForAnyLevel {get;set;}


    [DynamoDBProperty]
    public int LevelShopCount {get;set;}

    [DynamoDBProperty]
    public int LevelPurchaseCount {get;set;}

    [DynamoDBProperty]
    public int TotalInAppCount {get;set;}

    [DynamoDBProperty]
    public int LastLevelSession {get;set;}
    
    [DynamoDBProperty]
    public string UpdatedDate {get;set;}
    
    [DynamoDBProperty]
    public string UpdatedDateTime {get;set;}
}

// UserPurchase Data Table
[DynamoDBTable("bubble_purchasedetails")]
public class UserPurchaseDetails
{
    /// <summary>
    /// Keyed by Order_Id, not by user, so one user can have many purchase items, one per order id.
    /// </summary>
    [DynamoDBHashKey]
    public string Order_Id {get;set;}

    /// <summary>
    /// A plain attribute, not a key, so finding all of one user's purchases needs a scan or an
    /// index rather than a key lookup.
    /// </summary>
    [DynamoDBProperty]
    public string Unique_Id {get;set;}

    /// <summary>
    /// Price, base price and dates are stored as text; the int fields alongside them hold counts
    /// and flags.
    /// </summary>
    [DynamoDBProperty]
    public string price {get;set;}

    [DynamoDBProperty]
    public string CurrancyCode {get;set;}

    [DynamoDBProperty]
    public string PurchaseDate {get;set;}

    [DynamoDBProperty]
    public int PurchasedCoins {get;set;}

    [DynamoDBProperty]
    public string InAppType {get;set;}

    [DynamoDBProperty]
    public string Plateform {get;set;}

    [DynamoDBProperty]
    public int PlayingDay {get;set;}

    [DynamoDBProperty]
    public int ProcessComplete {get;set;}

    [DynamoDBProperty]
    public string ProcessType {get;set;}

    [DynamoDBProperty]
    public int SessionCount {get;set;}

    [DynamoDBProperty]
    public int ShopOpenCount {get;set;}

    [DynamoDBProperty]
    public int Verified {get;set;}

    [DynamoDBProperty]
    public int LastUnlockedLevel {get;set;}

    [DynamoDBProperty]
    public int FBLogin {get;set;}

    [DynamoDBProperty]
    public int LevelRetry {get;set;}

    [DynamoDBProperty]
    public string Baseprice {get;set;}

    [DynamoDBProperty]
    public string UpdatedDate {get;set;}

    [DynamoDBProperty]
    public string UpdatedDateTime {get;set;}

    [DynamoDBProperty]
    public string sku {get;set;}

    [DynamoDBProperty]
    public string EventName {get;set;}
    
    [DynamoDBProperty]
    public string PurchaseToken {get;set;}
}

// UserProfile Data Table
[DynamoDBTable("bubble_userprofile")]
public class UsersProfileData
{
    /// <summary>
    /// Hash key with no range key, so there is exactly one profile item per Unique_Id.
    /// </summary>
    [DynamoDBHashKey]
    public string Unique_Id {get;set;}

    [DynamoDBProperty]
    public int LastUnlockedLevel {get;set;}

    [DynamoDBProperty]
    public int Coin {get;set;}

    [DynamoDBProperty]
    public int FreeCoin {get;set;}

    [DynamoDBProperty]
    public int PurchasedCoin {get;set;}

    [DynamoDBProperty]
    public int SpentCoin {get;set;}

    [DynamoDBProperty]
    public string SellType {get;set;}

    [DynamoDBProperty]
    public string UserType {get;set;}

    [DynamoDBProperty]
    public string FB_Id {get;set;}

    [DynamoDBProperty]
    public string OnfireFireBall {get;set;}

    [DynamoDBProperty]
    public string OnfireBomb {get;set;}

    [DynamoDBProperty]
    public string OnfireStripe {get;set;}
    
    [DynamoDBProperty]
    public string RainbowPower {get;set;}

    [DynamoDBProperty]
    public string SwapPower {get;set;}
    
    [DynamoDBProperty]
    public string BigBombPower {get;set;}

    [DynamoDBProperty]
    public string RainbowBubbleFusion {get;set;}

    [DynamoDBProperty]
    public string OnfirePowerPumper {get;set;}

    [DynamoDBProperty]
    public string SurpriseBubbleBlower {get;set;}

    [DynamoDBProperty]
    public string BossRollingPin {get;set;}


    [DynamoDBProperty]
    public string FirstPlayingDay {get;set;}

    [DynamoDBProperty]
    public int ShopOpenCount {get;set;}

    [DynamoDBProperty]
    public string UserName {get;set;}

    [DynamoDBProperty]
    public string AdvertisingId {get;set;}

    [DynamoDBProperty]
    public string PushWooshId {get;set;}
    
    [DynamoDBProperty]
    public int TotalInAppCount {get;set;}
    
    [DynamoDBProperty]
    public string Version {get;set;}

    [DynamoDBProperty]
    public string PlatForm {get;set;}

    [DynamoDBProperty]
    public string EmailId {get;set;}

    [DynamoDBProperty]
    public int LastLevelRetry {get;set;}

    [DynamoDBProperty]
    public string LastPlayedDate {get;set;}

    [DynamoDBProperty]
    public string DeviceInfo {get;set;} // store in json format

    [DynamoDBProperty]
    public int TotalRescueCount {get;set;}

    [DynamoDBProperty]
    public int TotalMultiRescueCount {get;set;}

    [DynamoDBProperty]
    public int CoinsToAdd {get;set;} // It is contributed for adding coins server side

    [DynamoDBProperty]
    public string LanguageCode {get;set;}

    [DynamoDBProperty]
    public string InstalledGames {get;set;}

    [DynamoDBProperty]
    public int ShowAds {get;set;}

    [DynamoDBProperty]
    public int IsAdEnabledFromServer {get;set;}

    [DynamoDBProperty]
    public int UserOfferId {get;set;}

    [DynamoDBProperty]
    public string UserOfferStartDate {get;set;}


    /// <summary>
    /// TotalSpentAmount, TotalPlayingDays, MaxSessionPerDay and GameLoadingTime are floats, unlike
    /// the int counters.
    /// </summary>
    [DynamoDBProperty]
    public float TotalSpentAmount {get;set;}

    [DynamoDBProperty]
    public float TotalPlayingDays {get;set;}

    [DynamoDBProperty]
    public int ActivePlayingDays {get;set;}

    [DynamoDBProperty]
    public float MaxSessionPerDay {get;set;}

    [DynamoDBProperty]
    public int DeviceRam {get;set;}

    [DynamoDBProperty]
    public string DeviceModel {get;set;}

    [DynamoDBProperty]
    public string DeviceOS {get;set;}

    [DynamoDBProperty]
    public string OneSignalUserId {get;set;}

    [DynamoDBProperty]
    public string UpdatedDateTime {get;set;}
    
    [DynamoDBProperty]
    public string NextLevelWithDifficulty {get;set;}
    
    [DynamoDBProperty]
    public float GameLoadingTime {get;set;}
    
    [DynamoDBProperty]
    public string FBGender {get; set;}
    
    [DynamoDBProperty]
    public string FBAge_Range {get; set;}
    
    [DynamoDBProperty]
    public string IpAddress {get; set;}
    
    [DynamoDBProperty]
    public string CountryCode {get; set;}
    
    [DynamoDBProperty]
    public string FBEmailId {get; set;}

    [DynamoDBProperty]
    public string InstalledVersion {get; set;}

    [DynamoDBProperty]
    public string XmlName {get; set;}

    [DynamoDBProperty]
    public int TotalAdsShown {get; set;}


    [DynamoDBProperty]
    public int AvatarId {get; set;}

    /// <summary>
    /// The DynamoDB context builds objects through a parameterless constructor when it loads items,
    /// so this one is needed alongside the one with arguments.
    /// </summary>
    public UsersProfileData()
    {

    }

    /// <summary>
    /// Sets eleven properties and leaves the rest at their defaults. For example, new
    /// UsersProfileData("u1", 5, 100, fbId, day, 0) gives FreeCoin 0, PurchasedCoin 0, SpentCoin 0,
    /// SellType "0", UserType "N", while strings such as Version and EmailId stay null.
    /// </summary>
    public UsersProfileData(string uniqueId,int lastUnlockedLevel,int coin,string fbId,string firstplayingtime,int shopOpenCount,int freeCoin=0,int purchaseCoin=0,int spentCoin=0,string sellType="0",string userType="N")
    {
        Unique_Id = uniqueId;
        LastUnlockedLevel = lastUnlockedLevel;
        Coin = coin;
        FreeCoin = freeCoin;
        PurchasedCoin = purchaseCoin;
        SpentCoin = spentCoin;
        SellType = sellType;
        UserType = userType;
        FB_Id = fbId;
        FirstPlayingDay = firstplayingtime;
        ShopOpenCount = shopOpenCount;
    }
}

#endregion

#region Tables Only for transfer class

/// <summary>
/// Carries no DynamoDB attributes, so the context does not bind it to a table; it only holds friend
/// fields.
/// </summary>
public class FriendsAllData
{
    public string FB_Id {get;set;}

    public int LastUnlockedLevel {get;set;}

    public string Name {get;set;}

    public string Unique_Id {get;set;}

    public int Coin {get;set;}

    /// <summary>
    /// Leaves every property at its default, so strings are null and ints are 0.
    /// </summary>
    public FriendsAllData()
    {

    } 

    /// <summary>
    /// Sets only the id and name; LastUnlockedLevel and Coin stay 0 and Unique_Id stays null.
    /// </summary>
    public FriendsAllData(string facebook_id,string name)
    {
        FB_Id = facebook_id;
        Name = name;
    }

    /// <summary>
    /// Sets only the id and level, leaving Name and Unique_Id null.
    /// </summary>
    public FriendsAllData(string _FB_Id,int _LastUnlockedLevel)
    {
        FB_Id = _FB_Id;
        LastUnlockedLevel = _LastUnlockedLevel;
    }
}

/// <summary>
/// Carries no table attributes; it holds one friend's score for one level.
/// </summary>
public class FriendsLevelData
{
    public string FB_Id {get;set;}

    public int LevelNo {get;set;}

    public int LevelScore {get;set;}

    public string Unique_Id {get;set;}

    public FriendsLevelData()
    {

    }

    /// <summary>
    /// Leaves Unique_Id null; the four-argument overload below also sets it.
    /// </summary>
    public FriendsLevelData(string facebook_id,int levelNo,int levelScore)
    {
        FB_Id = facebook_id;
        LevelNo = levelNo;
        LevelScore = levelScore;
    }

    public FriendsLevelData(string facebook_id,int levelNo,int levelScore,string unique_id)
    {
        FB_Id = facebook_id;
        LevelNo = levelNo;
        LevelScore = levelScore;
        Unique_Id = unique_id;
    }
}
#endregion

/// <summary>
/// Uses public fields instead of properties and carries no DynamoDB attributes.
/// </summary>
public class LevelUpdateData
{
    public int levelupdateversion;
    public int id;
    public string[] xmlnames;
    public int forceupdate;
    public string googlegameversion;
    public string iosgameversion;
    public string amazongameversion;

    /// <summary>
    /// Leaves xmlnames null and every version string null.
    /// </summary>
    public LevelUpdateData()
    {

    }

    /// <summary>
    /// Copies the arguments into the matching fields by name.
    /// </summary>
    public LevelUpdateData(int _levelupdateversion,int _id,string[] _xmlnames,string _gameversion,int _forceupdate,string _googlegameversion,string _iosgameversion,string _amazongameversion)
    {
        levelupdateversion = _levelupdateversion;
        id = _id;
        xmlnames = _xmlnames;
        forceupdate = _forceupdate;
        googlegameversion = _googlegameversion;
        iosgameversion = _iosgameversion;
        amazongameversion = _amazongameversion;
    }


}
