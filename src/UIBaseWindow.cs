using UnityEngine;

public enum WindowState
{
    Closed,
    Opened
}

/// <summary>
/// A window of the UI. OpenWindow and CloseWindow move its state and tell the window through
/// OnWindowStateChanged; CreateWindow runs once, before the first opening.
/// </summary>
public class UIBaseWindow : MonoBehaviour
{
    public Transform ContainerForPopups;

    private bool _created;

    public WindowState CurrentState { get; private set; }

    protected virtual void CreateWindow()
    {
    }

    public virtual void OpenWindow()
    {
        if (!_created)
        {
            _created = true;
            CreateWindow();
        }
        CurrentState = WindowState.Opened;
        OnWindowStateChanged();
    }

    public virtual void CloseWindow()
    {
        CurrentState = WindowState.Closed;
        OnWindowStateChanged();
    }

    public virtual void OnWindowStateChanged()
    {
    }

    public virtual void ReceiveUIEvents(UIEventsArgs args)
    {
    }
}
