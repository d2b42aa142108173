using UnityEngine.Events;

public static class EventHelper
{
    /// <summary>Raises the event when it has a listener.</summary>
    public static void SafeCall<T>(UnityAction<T> action, T arg)
    {
        if (action != null)
            action(arg);
    }
}
