/*
 * A singleton component that loads the plugin-key asset and the verification-settings asset from
 * Resources when enabled, then answers lookups with a default supplied by the caller. The Instance
 * getter finds or creates a GameObject named "AllKeysManager" on first use. Because AddComponent
 * runs Awake and OnEnable at once, the data is loaded before Instance returns. GetPlugInKey
 * searches in two steps: main field, then key name. The GetFieldValue_ methods find a setting by
 * name and parse its string value.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
///  Class for KeyManger.
/// </summary>
public class KeyManager : MonoBehaviour
{
    /// <summary>
    ///  Whether we are in test mode or not.
    /// </summary>
    private bool isTestModeKeys;
    /// <summary>
    /// Instance of the class.
    /// </summary>
    static KeyManager _instance;
    /// <summary>
    /// The single instance of the  Class .
    /// </summary>
    public static KeyManager Instance
    {
        get
        {
            // After the first access, the cached instance is returned without searching the scene
            // again.
            if (_instance != null)
            {
                return _instance;
            }
            Initialize();
            return _instance;
        }
    }
    /// <summary>
    /// The keys of all enabled plugins.
    /// </summary>
    public AllEnabledKeys AllPluginKeys = new AllEnabledKeys();
    /// <summary>
    /// List for alll verification data .
    /// </summary>
    public List<VerificationDetails> AllVerificationData =new List<VerificationDetails>();
    /// <summary>
    /// Start 
    /// </summary>
    public void Start()
    {
        // Keeps the manager and its loaded data alive across scene loads.
        DontDestroyOnLoad(this);
    }
    /// <summary>
    /// Awake
    /// </summary>
    public void Awake()
    {
        // When Initialize creates the object, _instance is still null during this Awake, so that
        // first component survives. A second KeyManager added later removes only itself, not its
        // GameObject.
        if (_instance != null)
        {
            Destroy(this);
        }
    }
    /// <summary>
    /// Initializes the instance.
    /// </summary>
    public static void Initialize()
    {
        
            // The object is found by name, so a KeyManager placed in the scene under
            // "AllKeysManager" is reused instead of a new one being made.
            var gameObject = GameObject.Find("AllKeysManager");
            if (gameObject == null)
            {
                gameObject = new GameObject("AllKeysManager");
                gameObject.AddComponent<KeyManager>();
            }
            _instance = gameObject.GetComponent<KeyManager>();
        
    }

    /// <summary>
    /// Ons the enable.
    /// </summary>
    private void OnEnable()
    {
           GetKeysData();
    }
    /// <summary>
    /// Gets the keys data.
    /// </summary>
    public  void GetKeysData()
    {
        // If an asset is missing, the matching field keeps its default (an empty key record or an
        // empty list), and every lookup returns the caller's default.
        var keysData = Resources.Load<AllKeysAsset>("AllKeys");
        if(keysData!=null)
        {
            AllPluginKeys = keysData.AllKeysData;
            // Only an asset whose key type is test sets the flag. Nothing here sets it back to
            // false.
            if(AllPluginKeys!=null && AllPluginKeys._KeyType== KeyType.test)
            {
                isTestModeKeys = true;
                ShowLogs("keymanager isTestModeKeys:" + isTestModeKeys);
            }
        }
        var verificationdata = Resources.Load<AllVerificationDetails>("VerificationData");
        if (verificationdata != null)
        {
            AllVerificationData = verificationdata.AllVerificationKeysData;
        }
    }
    /// <summary>
    ///  Gets the plug in key.
    /// </summary>
    /// <returns>The unique key for the plugin name parameter and the keyname parameter.</returns>
    /// <param name="plugInName">Plug in name.</param>
    /// <param name="keyName">Key name.</param>
    /// <param name="DefaultValue"> Default Value.</param>
    public string GetPlugInKey(string plugInName, string keyName, string DefaultValue = "")
    {
        if (AllPluginKeys != null)
        {
            // Example: GetPlugInKey("Ads", "appId", "x") returns the value stored under key
            // "appId" of main field "Ads", or "x" if either name is absent.
            PredefinedFields foundPlugIn = AllPluginKeys._EnabledkeysDetails.Find(o => o._MainField == plugInName);
           if(foundPlugIn!=null)
            {
                KeyFieldData foundKey= foundPlugIn._KeyFields.Find(o=>o._keyField==keyName);
                if(foundKey!=null)
                {
                    ShowLogs("Keymanager GetPluginKey "+ plugInName+":"+ keyName+":"+foundKey._keyFieldValue);
                    // A found key with an empty value is returned as empty. It does not fall back
                    // to the default the way GetFieldValue_string does.
                    return foundKey._keyFieldValue;
                }
            }
        }
        return DefaultValue;
    }
   /// <summary>
   /// Gets the field value as bool.
   /// </summary>
   /// <returns>The   bool value for this field.</returns>
   /// <param name="fieldName">name of the field.</param>
   /// <param name="DefaultValue"> Default value.</param>
    public bool GetFieldValue_bool(string fieldName, bool DefaultValue)
    {
        if (AllVerificationData != null&&AllVerificationData.Count>0)
        {
          
            var foundsField = AllVerificationData.Find(o => o._fieldName == fieldName);
            if (foundsField != null)
            {
                bool DataToReturn = DefaultValue;
                // TryParse overwrites the preset value. A found field whose text does not parse
                // gives false, not DefaultValue. "True" and "false" parse whatever their letter
                // case.
                bool.TryParse(foundsField._fieldValue,out DataToReturn);
                ShowLogs("Keymanager GetFieldValue_bool " + foundsField._fieldName+":"+ foundsField._fieldValue);
                return DataToReturn;
            }
        }
        return DefaultValue;
    }
    /// <summary>
    ///  Gets the field value as int.
    /// </summary>
    /// <returns>The int value for the particular field.</returns>
    /// <param name="FieldName">Field name.</param>
    /// <param name="DefaultValue">  DefaultValue.</param>
    public int GetFieldValue_int(string FieldName, int DefaultValue)
    {
        if (AllVerificationData != null&&AllVerificationData.Count>0)
        {
            var foundsField = AllVerificationData.Find(o => o._fieldName == FieldName);
            if (foundsField != null)
            {
                int DataToReturn = DefaultValue;
                // A failed parse sets the result to 0: "12" gives 12, but "1.5" or an empty value
                // gives 0 even when DefaultValue is 5.
                int.TryParse(foundsField._fieldValue, out DataToReturn);
                ShowLogs("Keymanager GetFieldValue_int " + foundsField._fieldName + ":" + foundsField._fieldValue);
                return DataToReturn;
            }
        }
        return DefaultValue;
    }
    /// <summary>
    /// Gets the field value as float.
    /// </summary>
    /// <returns>The field value float for this particular field name.</returns>
    /// <param name="FieldName">field name.</param>
    /// <param name="DefaultValue">default value.</param>
    public float GetFieldValue_float(string FieldName, float DefaultValue)
    {
        if (AllVerificationData != null&&AllVerificationData.Count>0)
        {
            var foundsField = AllVerificationData.Find(o => o._fieldName == FieldName);
            if (foundsField != null)
            {
                float DataToReturn = DefaultValue;
                // float.TryParse uses the current culture's number format, and a failed parse
                // gives 0, not DefaultValue.
                float.TryParse(foundsField._fieldValue, out DataToReturn);
                ShowLogs("Keymanager GetFieldValue_float " + foundsField._fieldName + ":" + foundsField._fieldValue);
                return DataToReturn;
            }
        }
        return DefaultValue;
    }
     /// <summary>
     /// Gets the field value as a string value.
     /// </summary>
     /// <returns>The field value as a string value.</returns>
     /// <param name="FieldName">The field name.</param>
     /// <param name="DefaultValue">The default value.</param>
    public string GetFieldValue_string(string FieldName, string DefaultValue)
    {
        if (AllVerificationData != null && AllVerificationData.Count > 0)
        {
            var foundsField = AllVerificationData.Find(o => o._fieldName == FieldName);
            if(foundsField!=null)
            {
                // A field that is found but has a null or empty value falls back to DefaultValue,
                // the same as a missing field.
                if (foundsField._fieldValue!=null&&foundsField._fieldValue!=string.Empty)
                {
                    ShowLogs("Keymanager GetFieldValue_string " + foundsField._fieldName + ":" + foundsField._fieldValue);
                    return foundsField._fieldValue;
                }
            }
        }
        return DefaultValue;
    }



    /// <summary>
    /// Log hook for key lookups; output is disabled.
    /// </summary>
    /// <param name="message"></param>
    private void ShowLogs(string message)
    {
    }
}
