/*
 * A placeholder in a localised text (Key, e.g. "###") and the value that replaces it.
 */
public class TextFormation
{
    public string Key { get; private set; }
    public string Value { get; private set; }

    public TextFormation(string key, string value)
    {
        Key = key;
        Value = value;
    }
}
