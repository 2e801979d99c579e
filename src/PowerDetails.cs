/*
 * Serializable record of one power's state: its count, lock, coin price and unlock level, plus
 * flags for use, free grants and direct purchase. Only the first four values must be passed; the
 * rest default to false or 0.
 */
using UnityEngine;

[System.Serializable]
public class PowerDetails
{

	#region PUBLIC_MEMBER_VARIABLES

	public int power_id;
	public int power_count;
	public bool isLocked;
	public int coinValue;
	public bool isUsed;
	public int UnlockLevelNo;

	public int GetFreePowerCount;
	public bool isGetFreePower;

	public bool isFromDirectPurchase;

	#endregion

	#region CONSTRUCTOR

	public PowerDetails (int _power_id, int _power_count, bool _isLocked, int _coinValue, bool _isUsed = false, int _UnlockLevelNo = 0, bool _isGetFreePower = false, int _GetFreePowerCount = 0, bool _isFromDirectPurchase = false)
	{
		power_id = _power_id;
		power_count = _power_count;
		isLocked = _isLocked;
		coinValue = _coinValue;
		isUsed = _isUsed;
		UnlockLevelNo = _UnlockLevelNo;
		isGetFreePower = _isGetFreePower;
		GetFreePowerCount = _GetFreePowerCount;
		isFromDirectPurchase = _isFromDirectPurchase;
	}

	#endregion

}
