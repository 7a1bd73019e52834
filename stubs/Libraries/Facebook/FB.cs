// Stand-in for the Facebook SDK (Facebook.Unity): it initializes, but nobody is signed in; a login answers cancelled,
// a Graph call answers an error, no deferred app link exists. Events sent to it (ActivateApp, LogPurchase) are kept.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void FacebookDelegate<T>(T result) where T : IResult;
    public enum HttpMethod { GET, POST, DELETE }

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
        IDictionary<string, object> ResultDictionary { get; }
    }

    public interface ILoginResult : IResult { }
    public interface IGraphResult : IResult { }
    public interface IAppLinkResult : IResult { string TargetUrl { get; } }

    internal class Result : ILoginResult, IGraphResult, IAppLinkResult
    {
        public Result(string error, bool cancelled) { Error = error; Cancelled = cancelled; }
        public string Error { get; }
        public bool Cancelled { get; }
        public IDictionary<string, object> ResultDictionary { get; } = new Dictionary<string, object>();
        public string TargetUrl => null;
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; private set; }
        public string UserId { get; }
    }

    public static class FB
    {
        /// <summary>What the game sent to Facebook (app activations and purchases), in order.</summary>
        public static readonly List<string> LoggedEvents = new List<string>();

        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn => AccessToken.CurrentAccessToken != null;

        public static void Init(InitDelegate onInitComplete = null)
        {
            IsInitialized = true;
            onInitComplete?.Invoke();
        }

        public static void ActivateApp() => LoggedEvents.Add("ActivateApp");

        /// <summary>
        /// The parameters are dropped and only the amount and currency are kept, whereas the SDK
        /// sends the parameters with the purchase.
        /// </summary>
        public static void LogPurchase(float logPurchase, string currency = null, Dictionary<string, object> parameters = null)
            => LoggedEvents.Add("Purchase " + logPurchase.ToString(System.Globalization.CultureInfo.InvariantCulture) + " " + currency);

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
            => callback?.Invoke(new Result(null, true));

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
            => callback?.Invoke(new Result("Not signed in to Facebook", false));

        public static class Mobile
        {
            public static void FetchDeferredAppLinkData(FacebookDelegate<IAppLinkResult> callback = null)
                => callback?.Invoke(new Result(null, false));
        }
    }
}
