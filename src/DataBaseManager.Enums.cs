/*
 * Declares the enums of the DataBaseManager singleton: keys for remote settings, level load
 * conditions, where an offer was bought, purchase kinds, and the stage and outcome of requests; it
 * holds no state and no methods.
 */
using UnityEngine;
using Amazon.DynamoDBv2.Model;
using System;
using Amazon.DynamoDBv2;
using Amazon.DynamoDBv2.DocumentModel;
using Amazon.Runtime;
using Amazon.S3;

public partial class DataBaseManager : Singleton<DataBaseManager>
{

    #region Enums

    #region Bubble Keys enum values must be same as keys defined on database
    /// <summary>
    /// Values start at 1, so an unset field (default 0) matches no named condition.
    /// </summary>
    public enum LevelLoadCondition
    {
        /*----------Operable Conditions-------------*/
        Paying_Level_LQ_50 = 1,
        Level_23 = 2,
        Non_Paying_Level_GT_50 = 3,
        Non_Paying_Level_Retry_GQ_70 = 4
        /*----------Operable Conditions-------------*/
    }


    /// <summary>
    /// Members take their position as their value, so inserting or removing one shifts every later
    /// number and makes the index comments wrong.
    /// </summary>
    public enum BubbleConstants
    {
        /* -- don't remove these -- */
        Google_Update_Version,      //0
        Amazon_Update_Version,      //1
        Samsung_Update_Version,      //2
        IOS_Update_Version,      //3
        SpotAdQueryTime,            //4
        LimitedOfferCapLimit,           //5
        Level_Retry_Upto_20,            //6
        Level_Retry_Upto_30,            //7
        Level_Retry_Upto_40,            //8
        Level_Retry_Upto_60,            //9
        Level_Retry_Upto_80,            //10
        Level_Retry_Upto_100,           //11
        Level_Retry_Upto_120,           //12
        Level_Retry_Upto_140,           //13
        Level_Retry_Upto_160,           //14
        Level_Retry_Upto_180,           //15
        Level_Retry_Upto_200,           //16
                                        /* -- don't remove these -- */
        LCLeaderBoardLevelSlot,                   //17
        LCLeaderBoardDays,                   //18
        LCLeaderBoardUserCount,                   //19
    }
    #endregion

    #region Offer constant

    /// <summary>
    /// An unset RequestStages reads as Sending (0), not NotDefined, which is last at 5.
    /// </summary>
    public enum RequestStages
    {
        Sending,    //0
        Updating,   //1
        Cancelled,  //2
        Successful, //3
        Exception,  //4
        NotDefined  //5
    }

    /// <summary>
    /// No member is 0, so the default value has no name.
    /// </summary>
    public enum OfferPurchasedFrom
    {
        OfferPopup = 1,
        LevelFailBanner = 2,
        ShopScreen = 3
    }

    /// <summary>
    /// None is 0, so it is also the default.
    /// </summary>
    public enum PurchaseType
    {
        None,
        Bundle,
        Gems,
        Coins
    }

    /// <summary>
    /// 0 is not a named status here either.
    /// </summary>
    public enum RequestStatus
    {
        Success = 1,
        Exception = 2
    }

    #endregion

    #endregion

}
