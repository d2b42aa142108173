public enum UIEventType
{
    SocialPostShared
}

/// <summary>An event sent to the open windows.</summary>
public class UIEventsArgs
{
    public UIEventType eventType;
}
