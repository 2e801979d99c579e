/// <summary>
/// The season (valentine) tournament's timer: OnfireTournamentTimerController's countdown with its
/// own event, that at zero tells ValentineTournamentController that the tournament is over.
/// </summary>
public class ValentineTournamentTimerController : OnfireTournamentTimerController<ValentineTournamentTimerController>
{
    protected override void TimerStopped()
    {
        Singleton<ValentineTournamentController>.Instance.CallAfterTimerStop();
    }
}
