using System;
using UnityEngine;

/// <summary>
/// The monthly subscription offer's countdown notification: subscribers (the VIP gift pack) get the
/// time left as "hh:mm:ss".
/// </summary>
public class Sub_MonthlyOfferTimerController : Singleton<Sub_MonthlyOfferTimerController>
{
    public static event Action<string> OnTournamentTimerUpdateEvent;
}
