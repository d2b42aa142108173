using System;

namespace Match3Client
{
    /// <summary>The game's client of the tournament server.</summary>
    [Serializable]
    public class M3TournamentsClient
    {
        /// <summary>Posts the player's points to the tournament server; onDone runs when it answers.</summary>
        public void PostScore(int points, Action onDone)
        {
            var player = MonoSingleton<Assets.Scripts.Core.StorageController>.Instance.Progress.userName;
            Tournaments.TournamentServer.PostScore(player, points, ok => { if (onDone != null) onDone(); });
        }
    }
}
