/*
 * Asset listing help entries, each pairing a description text with a slot number kept as a string
 * rather than a number.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "HelpLevelManagerLevel5", menuName = "BubbleScriptables/Level5HelpLevelList", order = 3)]
[Serializable]
public class HelpLevelManagerLevel5 : ScriptableObject
{
    [Header("Help Level Details")]
    public List<HelpDetailsLevel5> lst_HelpDetails = new List<HelpDetailsLevel5>();
}

[Serializable]
public class HelpDetailsLevel5
{
    public string HelpDesc;
    public string SlotNumber;
}
