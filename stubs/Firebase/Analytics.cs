// Stand-in for Firebase Analytics (Firebase.Analytics): nothing is sent; the events are kept in memory
// in FirebaseAnalytics.LoggedEvents (name and parameters, in order) while collection is enabled, with
// the user properties and current screen, for tests to read.
using System;
using System.Collections.Generic;

namespace Firebase.Analytics
{
    public class Parameter
    {
        public Parameter(string parameterName, string parameterValue) { Name = parameterName; Value = parameterValue; }
        public Parameter(string parameterName, long parameterValue) { Name = parameterName; Value = parameterValue; }

        public string Name { get; private set; }
        public object Value { get; private set; }
    }

    // One logged event: its name and its parameters by name.
    public class LoggedEvent
    {
        public LoggedEvent(string name, Parameter[] parameters)
        {
            Name = name;
            Parameters = new Dictionary<string, object>();
            if (parameters != null)
                foreach (Parameter p in parameters) Parameters[p.Name] = p.Value;
        }

        public string Name { get; private set; }
        public Dictionary<string, object> Parameters { get; private set; }
    }

    public static class FirebaseAnalytics
    {
        public const string EventEarnVirtualCurrency = "earn_virtual_currency";
        public const string EventLevelUp = "level_up";
        public const string EventSpendVirtualCurrency = "spend_virtual_currency";
        public const string EventTutorialBegin = "tutorial_begin";
        public const string EventTutorialComplete = "tutorial_complete";

        public const string ParameterItemName = "item_name";
        public const string ParameterLevel = "level";
        public const string ParameterLevelName = "level_name";
        public const string ParameterValue = "value";
        public const string ParameterVirtualCurrencyName = "virtual_currency_name";

        public static readonly List<LoggedEvent> LoggedEvents = new List<LoggedEvent>();
        public static readonly Dictionary<string, string> UserProperties = new Dictionary<string, string>();
        public static string CurrentScreen { get; private set; }
        public static bool CollectionEnabled { get; private set; } = true;

        public static void LogEvent(string name)
        {
            Log(name, null);
        }

        public static void LogEvent(string name, string parameterName, string parameterValue)
        {
            Log(name, new[] { new Parameter(parameterName, parameterValue) });
        }

        public static void LogEvent(string name, params Parameter[] parameters)
        {
            Log(name, parameters);
        }

        static void Log(string name, Parameter[] parameters)
        {
            if (CollectionEnabled) LoggedEvents.Add(new LoggedEvent(name, parameters));
        }

        public static void SetAnalyticsCollectionEnabled(bool enabled) { CollectionEnabled = enabled; }
        /// <summary>
        /// Firebase applies both session durations to how it measures sessions, but this stub
        /// ignores them.
        /// </summary>
        public static void SetMinimumSessionDuration(TimeSpan timeSpan) { }
        public static void SetSessionTimeoutDuration(TimeSpan timeSpan) { }
        /// <summary>
        /// The user id is dropped in this stub, unlike Firebase, which attaches it to the events
        /// logged afterwards.
        /// </summary>
        public static void SetUserId(string userId) { }

        public static void SetUserProperty(string name, string property)
        {
            if (property == null) UserProperties.Remove(name);
            else UserProperties[name] = property;
        }

        // screenClass names the screen's class; only the screen name is kept.
        public static void SetCurrentScreen(string screenName, string screenClass) { CurrentScreen = screenName; }
    }
}
