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
