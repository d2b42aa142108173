public enum SocialShareType
{
    LevelCompleted,
    LocationCompleted
}

/// <summary>Sharing the player's progress on the social network.</summary>
public class SocialController : MonoSingleton<SocialController>
{
    public bool IsShareAvailable(SocialShareType type) { throw new System.NotImplementedException("Winning, losing and leaving a level"); }
    public void ShareWithLogin(SocialShareType type, string id) { throw new System.NotImplementedException("Mail, reward and special-offer popups"); }
}

public static class SocialServices
{
    public static void PostLevelToLeaderBoard(int level) { throw new System.NotImplementedException("Winning, losing and leaving a level"); }
}
