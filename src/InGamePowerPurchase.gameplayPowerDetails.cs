/*
 * One pack row: LevelId picks the "layer-N" object, a positive OfferValue shows a savings badge,
 * CoinValue is the price and PowerCount is the amount granted.
 */
using System;
using UnityEngine;

[Serializable]
public class gameplayPowerDetails
{
	public int LevelId;

	public int OfferValue;

	public int CoinValue;

	public int PowerCount;

	public gameplayPowerDetails(int _levelId, int _offerValue, int _coinValue, int _powerCount)
	{
		LevelId = _levelId;
		OfferValue = _offerValue;
		CoinValue = _coinValue;
		PowerCount = _powerCount;
	}
}
