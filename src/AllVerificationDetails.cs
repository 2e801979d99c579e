/*
 * A ScriptableObject list of named settings. Each setting stores its value as a string and carries
 * a key type. KeyManager loads the list from Resources under the name "VerificationData" and
 * parses each value into a bool, int, float or string on request.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Class for scriptable AllVerificationDetails.
/// </summary>
public class AllVerificationDetails : ScriptableObject
{ 
    /// <summary>
    /// The all the enabled keys
    /// </summary>
    public List<VerificationDetails> AllVerificationKeysData = new List<VerificationDetails>();
}
/// <summary>
/// Class for AllVerificationDetails.
/// </summary>
[Serializable]
public class VerificationDetails
{
    /// <summary>
    /// Name of the field
    /// </summary>
    public string _fieldName;
    /// <summary>
    /// Value of the field
    /// </summary>
    public string _fieldValue;
    /// <summary>
    /// Type of the key .
    /// </summary>
    public KeyType _keyType;
    /// <summary>
    /// Cons the constructor
    /// </summary>
    public VerificationDetails(string fieldName, string fieldValue, KeyType keyType)
    {
        _fieldName = fieldName;
        _fieldValue = fieldValue;
        _keyType = keyType;
    }
}
