// Stand-in for the Facebook SDK (Facebook.Unity), the social network the game shares to: no sign-in or
// server here, so a log-in always succeeds and each share is recorded and reported as posted.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
    public static class FB
    {
        public static bool IsLoggedIn { get; private set; }
        public static readonly List<string> Shared = new List<string>();

        static FB() { UnityEngine.Host.ResetHandlers += () => { IsLoggedIn = false; Shared.Clear(); }; }

        public static void LogIn(Action<bool> callback)
        {
            IsLoggedIn = true;
            callback?.Invoke(true);
        }

        public static void ShareLink(string contentId, Action<bool> callback)
        {
            if (!IsLoggedIn) { callback?.Invoke(false); return; }
            Shared.Add(contentId);
            callback?.Invoke(true);
        }
    }
}
