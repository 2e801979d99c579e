/*
 * Serializable data holders: ObjectList pairs a reward transform with its bonus transforms, and
 * PowerData keeps a power's id, count, description, status and used flag.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;
using Amazon.S3.Model;
using System.Security.AccessControl;

using Facebook.MiniJSON;
using UnityEngine.Networking;


[System.Serializable]
public class ObjectList
{
	public Transform RewardObject;
	public List<Transform> BonusObjects;
	public ObjectList(Transform _RewardObj, List<Transform> _BonusObjs)
	{
		RewardObject = _RewardObj;
		BonusObjects = _BonusObjs;
	}
}

#region PowerData
public class PowerData
{
	public int _powerId = 0;
	public int _powerCount = 0;
	public string _powerDesc;
	public int _powerStatus = 0;
	public bool _isUsed = false;
	public PowerData()
	{ }
	/// <summary>
	/// Status stays 0 and _isUsed stays false; only the id, count and description are set.
	/// </summary>
	public PowerData(int powerId, int powerCount, string powerDesc)
	{
		_powerId = powerId;
		_powerCount = powerCount;
		_powerDesc = powerDesc;
	}
}
#endregion
