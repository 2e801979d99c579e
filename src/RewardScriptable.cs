/*
 * Asset holding a list of RewardImageManager entries, a serializable class with no fields, made
 * from the RewardImagesScriptable menu item.
 */
using System.Collections.Generic;
using UnityEngine;


[CreateAssetMenu(fileName = "RewardImagesScriptable", menuName = "GPScriptables/RewardImagesScriptable", order = 3)]
public class RewardImagesScriptable : ScriptableObject
{
    [SerializeField]
    public List<RewardImageManager> rewardImages = new List<RewardImageManager>();
}

[System.Serializable]
public class RewardImageManager
{
}
