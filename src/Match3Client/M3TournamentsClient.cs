using System;

namespace Match3Client
{
    /// <summary>The game's client of the tournament server.</summary>
    [Serializable]
    public class M3TournamentsClient
    {
        public void PostScore(int points, Action onDone) { throw new NotImplementedException("Winning, losing and leaving a level"); }
    }
}
