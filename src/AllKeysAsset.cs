/*
 * A ScriptableObject asset that holds one AllEnabledKeys record: a platform name, a key type, and
 * a list of PredefinedFields, each a plugin's main field with its key-value pairs. KeyManager
 * loads this asset from Resources under the name "AllKeys". It then searches the list by main
 * field and key name, and it treats the test key type as test mode.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
///  Scriptable class of the AllKeysAsset 
/// </summary>


public class AllKeysAsset : ScriptableObject
{

    /// <summary>
    /// The keys data.
    /// </summary>
    public AllEnabledKeys AllKeysData = new AllEnabledKeys();
}
    /// <summary>
    ///  All the  keys  which are enabled 
    /// </summary>
    [Serializable]
public class AllEnabledKeys
    {
        /// <summary>
        ///  The current platform.
        /// </summary>
        public string _CurrentPlatform;
        /// <summary>
        ///  The type of the key.
        /// </summary>
        public KeyType _KeyType;

        /// <summary>
        /// The enabledkeys.
        /// </summary>
        public  List<PredefinedFields> _EnabledkeysDetails = new List<PredefinedFields>();
    /// <summary>
    /// Whether the key was added.
    /// </summary>
    public bool KeyAdded=false;
    /// <summary>
    ///  Construtor
    /// </summary>
    public  AllEnabledKeys()
        {

        }
        /// <summary>
        ///  Construtor 2
        /// </summary>
        /// <param name="currentplatform"> Current Platform.
        /// </param>
        /// <param name="keyType">The Key Type.
        /// </param>
    public  AllEnabledKeys(string currentplatform, KeyType keyType)
        {
            // The key list keeps its empty default, so lookups against this record find nothing
            // until fields are added.
            _CurrentPlatform = currentplatform;
            _KeyType = keyType;
        }

        /// <summary>
        /// Construtor 3 
        /// </summary>
        /// <param name="currentplatform"> Current Platform.</param>
        /// <param name="keyType"> The  Key Type.</param>
        /// <param name="EnabledkeysDetails">The enabled keys details.</param>
        public AllEnabledKeys(string currentplatform, KeyType keyType, List<PredefinedFields> EnabledkeysDetails)
        {
            _CurrentPlatform = currentplatform;
            _KeyType = keyType;
            // Stores the given list itself, not a copy, so later changes to that list show up in
            // this record.
            _EnabledkeysDetails = EnabledkeysDetails;

        }
     
    }
