// Stand-in for Unity's social API (UnityEngine.Social, UnityEngine.SocialPlatforms): no game service is signed in;
// authentication and score reports answer false.
using System;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }
}

namespace UnityEngine
{
    using UnityEngine.SocialPlatforms;

    public static class Social
    {
        public static ILocalUser localUser { get; } = new SignedOutUser();

        public static void ReportScore(long score, string board, Action<bool> callback) => callback?.Invoke(false);

        /// <summary>Opens nothing: there is no leaderboard service without a signed-in user.</summary>
        public static void ShowLeaderboardUI() { }

        private class SignedOutUser : ILocalUser
        {
            public bool authenticated => false;
            public void Authenticate(Action<bool> callback) => callback?.Invoke(false);
        }
    }
}
