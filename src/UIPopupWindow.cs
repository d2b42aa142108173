using System;

/// <summary>A window that reports how it was left through a callback.</summary>
public class UIPopupWindow : UIBaseWindow
{
    protected Action<PopupCallbackParameters> _callback;

    public void OpenPopup(Action<PopupCallbackParameters> callback)
    {
        _callback = callback;
        OpenWindow();
    }

    /// <summary>A popup closed without an answer reports Declined to its caller, once.</summary>
    public override void CloseWindow()
    {
        var callback = _callback;
        _callback = null;
        base.CloseWindow();
        if (callback != null)
            callback(new PopupCallbackParameters { CallbackType = PopupCallbackType.Declined });
    }
}

public enum PopupCallbackType
{
    Accepted,
    Declined
}

public class PopupCallbackParameters
{
    public PopupCallbackType CallbackType;
}
