/*
 * Asset listing help entries, each pairing a description with a slot number that is stored as a
 * string, not an int.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "HelpLevelManagerLevel10", menuName = "BubbleScriptables/Level10HelpLevelList", order = 3)]
[Serializable]
public class HelpLevelManagerLevel10 : ScriptableObject
{
    [Header("Help Level Details")]
    public List<HelpDetailsLevel10> lst_HelpDetails = new List<HelpDetailsLevel10>();
}

[Serializable]
public class HelpDetailsLevel10
{
    public string HelpDesc;
    public string SlotNumber;
}
