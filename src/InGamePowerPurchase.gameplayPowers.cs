/*
 * Inspector entry for one power id, holding the sprite drawn in each pack row and the list of pack
 * rows offered for that power.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class gameplayPowers
{
	public int PowerId;

	public Sprite ImgPower;

	public List<gameplayPowerDetails> powerDetails;

	public gameplayPowers(int _powerId, Sprite _imgPower, List<gameplayPowerDetails> _powerdetails)
	{
		PowerId = _powerId;
		ImgPower = _imgPower;
		powerDetails = _powerdetails;
	}
}
