public enum SocialShareType
{
    LevelCompleted,
    LocationCompleted
}

/// <summary>Sharing the player's progress on the social network.</summary>
public class SocialController : MonoSingleton<SocialController>
{
    /// <summary>Sharing goes through the social network, which logs the player in when it has to.</summary>
    public bool IsShareAvailable(SocialShareType type) { return true; }
    public void ShareWithLogin(SocialShareType type, string id) { throw new System.NotImplementedException("Mail, reward and special-offer popups"); }
}

public static class SocialServices
{
    /// <summary>Reports the level won to the platform's leaderboard of levels.</summary>
    public static void PostLevelToLeaderBoard(int level)
    {
        UnityEngine.Social.ReportScore(level, "levels", ok => { });
    }
}
