/*
 * Caches one window instance per name, created under the canvas on first request. It forwards UI
 * events only to cached windows whose state is Opened.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Finds windows by name. A window is made from its view, Resources/Windows/&lt;name&gt;, on first use.
/// </summary>
public class UIMainController : MonoSingleton<UIMainController>
{
    private readonly Dictionary<string, UIBaseWindow> _windows = new Dictionary<string, UIBaseWindow>();

    public RectTransform canvas;

    public UIBaseWindow GetWindow(string name)
    {
        UIBaseWindow window;
        // The "&& window" test is Unity's destroyed-object check, so a cached window that was
        // destroyed is rebuilt from its view and overwrites the stale entry.
        if (_windows.TryGetValue(name, out window) && window)
            return window;
        var view = Resources.Load<GameObject>("Windows/" + name);
        if (view == null)
        {
            Debug.LogError("No window " + name);
            return null;
        }
        window = Instantiate(view, canvas, false).GetComponent<UIBaseWindow>();
        window.name = name;
        _windows[name] = window;
        return window;
    }

    public T GetWindow<T>(string name) where T : UIBaseWindow
    {
        // The "as" cast gives null, with nothing logged, when the window exists but is of another
        // type.
        return GetWindow(name) as T;
    }

    public RectTransform GetUICanvas()
    {
        return canvas;
    }

    /// <summary>Sends an event to every open window.</summary>
    public void SendUIEvent(UIEventsArgs args)
    {
        // Only windows already created through GetWindow are reached; a window never requested
        // gets no events.
        foreach (var window in _windows.Values)
            if (window && window.CurrentState == WindowState.Opened)
                window.ReceiveUIEvents(args);
    }
}
