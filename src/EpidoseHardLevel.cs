/*
 * A ScriptableObject asset holding a list of per-episode entries, each pairing an episode number
 * string with a hardLevel string. The asset can be created from the editor's GPScriptables menu.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "EpidoseHardLevel", menuName = "GPScriptables/EpidoseHardLevel", order = 2)]
public class EpidoseHardLevel : ScriptableObject
{
    public List<EpidoseHardLevelData> episodeHardLevelData;
}


[Serializable]
public class EpidoseHardLevelData
{
    public string EpisodeNo;
    /// <summary>
    /// Defaults to "0" both as a field initializer and as the constructor's optional argument, so
    /// entries made either way start with that value.
    /// </summary>
    public string hardLevel = "0";

    public EpidoseHardLevelData(string _levelNos, string _hardLevel = "0")
    {
        EpisodeNo = _levelNos;
        hardLevel = _hardLevel;
    }
}
