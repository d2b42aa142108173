public enum SocialShareType
{
    LevelCompleted,
    LocationCompleted
}

/// <summary>Sharing the player's progress on the social network.</summary>
public class SocialController : MonoSingleton<SocialController>
{
    /// <summary>Sharing goes through the social network, which logs the player in when it has to.</summary>
    public bool IsShareAvailable(SocialShareType type)
    {
        return true;
    }

    /// <summary>Shares, logging the player in first when needed; a post shared is told to the open windows.</summary>
    public void ShareWithLogin(SocialShareType type, string id)
    {
        if (Facebook.Unity.FB.IsLoggedIn)
            Share(type, id);
        else
            Facebook.Unity.FB.LogIn(ok => { if (ok) Share(type, id); });
    }

    private void Share(SocialShareType type, string id)
    {
        Facebook.Unity.FB.ShareLink(type + ":" + id, ok =>
        {
            if (ok)
                UIMainController.Instance.SendUIEvent(new UIEventsArgs { eventType = UIEventType.SocialPostShared });
        });
    }
}

public static class SocialServices
{
    /// <summary>Reports the level won to the platform's leaderboard of levels.</summary>
    public static void PostLevelToLeaderBoard(int level)
    {
        UnityEngine.Social.ReportScore(level, "levels", ok => { });
    }
}
