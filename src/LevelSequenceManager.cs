/*
 * Asset listing level sequences, each with an ID, a start and end level kept to 1–100 in the
 * Inspector, and an ordered list of HelpDetails entries.
 */
using System.Collections.Generic;
using UnityEngine;
[System.Serializable]
[CreateAssetMenu(fileName = "LevelSequenceManager", menuName = "GPScriptables/LevelSequenceManager", order = 2)]
public class LevelSequenceManager : ScriptableObject
{
	[Header("Level Sequence Details")]
    public List<LevelSequenceDetails> lst_LevelSequenceDetails = new List<LevelSequenceDetails>();
}

[System.Serializable]
public class LevelSequenceDetails
{
    public int sequenceId;
    
    /// <summary>
    /// Range only limits Inspector input; nothing here checks that startLevel is at most endLevel.
    /// </summary>
    [Header("LevelDetails...")][Range(1, 100)]
    public int startLevel = 1;
    [Range(1, 100)]
    public int endLevel = 1;

    [Header("Help Order Details...")]
    public List<HelpDetails> helpOrderDetails = new List<HelpDetails>();
}
