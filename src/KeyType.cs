/*
 * Key set of the key-manager data: live or test.
 */
public enum KeyType
{
    live,
    test
}
