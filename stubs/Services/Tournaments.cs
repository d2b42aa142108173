// Stand-in for the tournament server: no server here, so each score posted is recorded and accepted.
using System;
using System.Collections.Generic;

namespace Tournaments
{
    public static class TournamentServer
    {
        public static readonly List<KeyValuePair<string, int>> Scores = new List<KeyValuePair<string, int>>();

        static TournamentServer() { UnityEngine.Host.ResetHandlers += () => Scores.Clear(); }

        public static void PostScore(string player, int points, Action<bool> callback)
        {
            Scores.Add(new KeyValuePair<string, int>(player, points));
            callback?.Invoke(true);
        }
    }
}
