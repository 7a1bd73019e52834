// Stand-in for GameAnalytics (GameAnalyticsSDK): no service is reached; the events sent are kept in a list.
using System.Collections.Generic;
using System.Globalization;

namespace GameAnalyticsSDK
{
    public enum GAErrorSeverity { Undefined, Debug, Info, Warning, Error, Critical }

    public static class GameAnalytics
    {
        private static readonly object gate = new object();
        private static readonly List<string> events = new List<string>();

        public static bool Initialized { get; private set; }

        /// <summary>The events sent so far, as "Design:...", "Business:...", "Error:Severity:...", oldest first.</summary>
        public static List<string> Events { get { lock (gate) return new List<string>(events); } }

        /// <summary>
        /// Only sets the flag: no settings are read and no session is started, as the real SDK's
        /// Initialize does.
        /// </summary>
        public static void Initialize() { lock (gate) Initialized = true; }

        public static void NewDesignEvent(string eventName) => Add("Design:" + eventName);
        public static void NewDesignEvent(string eventName, float eventValue) => Add("Design:" + eventName + "=" + eventValue.ToString(CultureInfo.InvariantCulture));
        public static void NewErrorEvent(GAErrorSeverity severity, string message) => Add("Error:" + severity + ":" + message);
        public static void NewBusinessEvent(string currency, int amount, string itemType, string itemId, string cartType)
            => Add("Business:" + currency + ":" + amount + ":" + itemType + ":" + itemId + ":" + cartType);

        private static void Add(string e) { lock (gate) events.Add(e); }
    }
}
