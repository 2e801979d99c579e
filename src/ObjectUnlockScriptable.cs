/*
 * Asset listing objects, each with a text description, an integer ID and a level number, made from
 * the ObjectUnlockList menu item.
 */
using System.Collections.Generic;
using UnityEngine;
[System.Serializable]
[CreateAssetMenu(fileName = "LevelSequenceManager", menuName = "GPScriptables/ObjectUnlockList", order = 4)]
public class ObjectUnlockMnager : ScriptableObject
{
    [Header("Object Unlock Sequence Details")]
    public List<ObjectSequence> lst_ObjectUnlock = new List<ObjectSequence>();
}

[System.Serializable]
public class ObjectSequence
{
    public string Desc_obj;
    public int Id_obj;
    public int Level_obj;
}
