/*
 * Analytics user properties (by name).
 */
public enum UserProperty
{
    EventPlayers,
    AdWatcher,
    current_level,
    RescueUser
}
