/*
 * One slot of GameController.boost_seq_list: how many of the pre-level boost are taken, which
 * power it is and how the player got it.
 */
using System;

[Serializable]
public class BoostSeq
{
    public int Count;
    public string PowerName = string.Empty;
    public BoostPowerFrom boostpowerfrom;
}
