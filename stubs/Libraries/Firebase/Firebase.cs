// Stand-in for Firebase (Firebase, Firebase.Analytics, Firebase.Crashlytics): no service is reached; dependencies
// report Available, and the analytics events, user id, custom keys and exceptions sent are kept in lists.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Firebase
{
    public enum DependencyStatus { Available, UnavailableDisabled, UnavailableInvalid, UnavailableMissing, UnavailablePermission, UnavailableUpdating, UnavailableUpdaterequired, UnavailableOther }
    public enum InitResult { Success, FailedMissingDependency }

    public class InitializationException : Exception
    {
        public InitializationException(InitResult result, string message) : base(message) { InitResult = result; }
        public InitResult InitResult { get; }
    }

    public sealed class FirebaseApp
    {
        private static readonly FirebaseApp defaultInstance = new FirebaseApp();
        private FirebaseApp() { }
        public static FirebaseApp DefaultInstance => defaultInstance;
        public static Task<DependencyStatus> CheckAndFixDependenciesAsync() => Task.FromResult(DependencyStatus.Available);
    }
}

namespace Firebase.Analytics
{
    public class Parameter
    {
        public Parameter(string parameterName, string parameterValue) { Name = parameterName; Value = parameterValue; }
        public Parameter(string parameterName, long parameterValue) { Name = parameterName; Value = parameterValue; }
        public Parameter(string parameterName, double parameterValue) { Name = parameterName; Value = parameterValue; }
        public string Name { get; }
        public object Value { get; }
    }

    public static class FirebaseAnalytics
    {
        private static readonly object gate = new object();
        private static readonly List<KeyValuePair<string, Parameter[]>> events = new List<KeyValuePair<string, Parameter[]>>();

        /// <summary>
        /// Starts false here, while Firebase collects analytics unless collection is turned off.
        /// </summary>
        public static bool CollectionEnabled { get; private set; }
        public static string UserId { get; private set; }

        /// <summary>The events logged so far (name, parameters), oldest first.</summary>
        public static List<KeyValuePair<string, Parameter[]>> LoggedEvents { get { lock (gate) return new List<KeyValuePair<string, Parameter[]>>(events); } }

        /// <summary>
        /// Events are kept even while collection is off, unlike Firebase, which sends none then.
        /// </summary>
        public static void LogEvent(string name, params Parameter[] parameters)
        {
            lock (gate) events.Add(new KeyValuePair<string, Parameter[]>(name, parameters ?? Array.Empty<Parameter>()));
        }

        public static void SetAnalyticsCollectionEnabled(bool enabled) { lock (gate) CollectionEnabled = enabled; }
        public static void SetUserId(string userId) { lock (gate) UserId = userId; }
    }
}

namespace Firebase.Crashlytics
{
    public static class Crashlytics
    {
        private static readonly object gate = new object();
        private static readonly List<Exception> exceptions = new List<Exception>();
        private static readonly Dictionary<string, string> keys = new Dictionary<string, string>();

        public static List<Exception> LoggedExceptions { get { lock (gate) return new List<Exception>(exceptions); } }
        public static Dictionary<string, string> CustomKeys { get { lock (gate) return new Dictionary<string, string>(keys); } }

        public static void LogException(Exception exception) { lock (gate) exceptions.Add(exception); }
        public static void SetCustomKey(string key, string value) { lock (gate) keys[key] = value; }
    }
}
