/*
 * Data types for the editor's key setup. FieldsManager is an asset that holds the editor window
 * state (icons, foldouts, the selected platform and key type) alongside the master list of fields,
 * the enabled key sets for each platform, and the verification settings. PredefinedFields groups a
 * main field name with KeyFieldData name-value pairs, and this is the shape KeyManager searches at
 * runtime: the main field is matched to a plugin name and the key field to a key name.
 * AddKeysTestData, PlatformAndKeyType and KeysTestModule are not marked Serializable, so Unity
 * does not save them in assets.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
///  Scriptable FieldsManager.
/// </summary>
public class FieldsManager : ScriptableObject
{
    /// <summary>
    ///  Cross icon .
    /// </summary>
    public Texture2D crossIcon;
    /// <summary>
    ///  for plus icon
    /// </summary>
     public Texture2D plusIcon;
    /// <summary>
    ///  Whether list is foldout or not.
    /// </summary>
    public bool listEditingFoldOut=false;
    /// <summary>
    /// Whether all plaform dropdown are foldout in or not.
    /// </summary>
    public bool platformEditingFoldOut=false;
    /// <summary>
    ///  Current state.
    /// </summary>
    public currentState CurrentWindowState;
        /// <summary>
        /// The current selected platform.
        /// </summary>
    public int currentSelectedPlatform;

    /// <summary>
    ///  List of all platfrom available.
    /// </summary>
    public List<string> AllPlatforms = new List<string>();
    /// <summary>
    /// List to store all the fields 
    /// </summary>
    public List<PredefinedFields> MainFields = new List<PredefinedFields>();
    /// <summary>
    /// List to update all the enabled fields 
    /// </summary>
    public List<AllEnabledKeys> AllEnabledKeysDetails = new List<AllEnabledKeys>();
    /// <summary>
    /// List to update all verification data
    /// </summary>
    public List<VerificationDetails> VerificationData = new List<VerificationDetails>();
    /// <summary>
    ///  Current selected key type.
    /// </summary>
    public KeyType CurrentSelectedkeyType = KeyType.live;
}
/// <summary>
/// Serilizable class for PredefinedFields class .
/// </summary>
[Serializable]
public class PredefinedFields
{
    /// <summary>
    /// main field OF THE Key.
    /// </summary>
    public string _MainField= string.Empty;
    /// <summary>
    /// List to update all the fields .
    /// </summary>
    public List<KeyFieldData> _KeyFields = new List<KeyFieldData>();
    /// <summary>
    /// Whether the Field is folded out or not.
    /// </summary>
    public bool subFieldslistFoldOut = true;
    /// <summary>
    ///  Constructor.
    /// </summary>
    /// <param name="MainField">Main mainfield of the key.</param>
    /// <param name="KeyFields"> List  of all the Keys</param>
    public PredefinedFields(string MainField, List<KeyFieldData> KeyFields)
    {
        // Keeps the given list reference. A null list would make KeyManager's key search throw,
        // because GetPlugInKey calls Find on it directly.
        _MainField = MainField;
        _KeyFields = KeyFields;
    }
}
 /// <summary>
 ///  Class for AddKeysTestData.
 /// </summary>
public class AddKeysTestData
{
    /// <summary>
    ///   Pridefined  field to add.
    /// </summary>
    public PredefinedFields FieldToAdd;
    /// <summary>
    /// List for all platforms and keytype.
    /// </summary>
    public List<PlatformAndKeyType> PlatformData;
}
/// <summary>
///  class for PlatformAndKeyType.
/// </summary>
public class PlatformAndKeyType
{
    /// <summary>
    ///  Platform type.
    /// </summary>

    public string Platform;
    /// <summary>
    ///  key type
    /// </summary>
    public List<KeyType> keytypesToAdd;
}
/// <summary>
/// Class for KeysTestModule.
/// </summary>
public class KeysTestModule
{
    /// <summary>
    ///  Whether live key is to be added or not.
    /// </summary>
    public bool AddLiveKey = false;
    /// <summary>
    ///   Whether test key is to be added or not.
    /// </summary>
    public bool AddTestKey = false;
    /// <summary>
    ///   Main field od the key.
    /// </summary>
    public PredefinedFields tempField;
    /// <summary>
    ///  List of all enabled keys.
    /// </summary>
    public List<AllEnabledKeys> AllKeys = new List<AllEnabledKeys>();
    /// <summary>
    ///  Test Field.
    /// </summary>
    public PredefinedFields _TempFieldTest;
}
/// <summary>
/// Serilization class for All the KeyFieldData .
/// </summary>
[Serializable]
public class KeyFieldData
   
{
    /// <summary>
    ///  Fieldname of the key.
    /// </summary>
    public string _keyField;
    /// <summary>
    ///   Value of the key of the field key .
    /// </summary>
    public string _keyFieldValue;
    /// <summary>
    ///  Contructor 
    /// </summary>
    /// <param name="keyField">The keyField</param>
    /// <param name="keyFieldValue">The KeyFieldValue.</param>
    public KeyFieldData(string keyField,string keyFieldValue)
    {
       
        // No checks are made, so duplicate field names are accepted. KeyManager's Find returns the
        // first pair with a matching name, so later duplicates are never read.
        _keyField = keyField;
        _keyFieldValue = keyFieldValue;
       
    }
}
