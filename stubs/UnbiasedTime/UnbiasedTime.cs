// Stand-in for the UnbiasedTime plugin (a clock the player cannot move by changing the device time): the game
// asks UnbiasedTime.Instance.Now() for the current time; here it is the machine's local time.
using System;

public class UnbiasedTime
{
    static UnbiasedTime instance;

    public static UnbiasedTime Instance
    {
        get
        {
            if (instance == null) instance = new UnbiasedTime();
            return instance;
        }
    }

    public DateTime Now()
    {
        return DateTime.Now;
    }
}
