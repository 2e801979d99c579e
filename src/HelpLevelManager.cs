/*
 * Asset holding a list of help entries, each pairing a help description with the level number it
 * belongs to.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "HelpLevelManager", menuName = "BubbleScriptables/HelpLevelList", order = 3)]
[Serializable]
public class HelpLevelManager : ScriptableObject
{
    [Header("Help Level Details")]
    public List<HelpDetails> lst_HelpDetails = new List<HelpDetails>();
}

[Serializable]
public class HelpDetails
{
    public string HelpDesc;
    public int HelpLevel;
}
