/*
 * A parsed JSON object, as FacebookManager reads a share dialog's raw result with it: Parse reads
 * the text, and GetBoolean_Result tells whether a key holds a true value. A missing key, null,
 * false, "false" or 0 read as false. A key holding an object or a list reads as true, so an
 * "error" that carries an error object counts as an error.
 */
using System.Collections.Generic;
using Facebook.MiniJSON;

public class JSONObject
{
    private Dictionary<string, object> values = new Dictionary<string, object>();

    public static JSONObject Parse(string json)
    {
        JSONObject jsonObject = new JSONObject();
        Dictionary<string, object> parsed = Json.Deserialize(json) as Dictionary<string, object>;
        if (parsed != null)
        {
            jsonObject.values = parsed;
        }
        return jsonObject;
    }

    public bool GetBoolean_Result(string key)
    {
        object value;
        if (!values.TryGetValue(key, out value) || value == null)
        {
            return false;
        }
        if (value is bool)
        {
            return (bool)value;
        }
        if (value is string)
        {
            bool result;
            if (bool.TryParse((string)value, out result))
            {
                return result;
            }
            return (string)value == "1";
        }
        if (value is long)
        {
            return (long)value != 0;
        }
        if (value is double)
        {
            return (double)value != 0;
        }
        return true;
    }
}
