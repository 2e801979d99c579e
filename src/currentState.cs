/*
 * Window state of the key-manager editor data (FieldsManager.CurrentWindowState); no state is named by the code.
 */
public enum currentState
{
}
