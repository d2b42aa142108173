using UnityEngine;

/// <summary>
/// One live component of T. Instance finds it in the scene or, when there is none, puts one on a new object;
/// Init runs once, when an instance is first taken.
/// </summary>
public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
{
    private static T _instance;

    public static T Instance
    {
        get
        {
            if (!_instance)
            {
                _instance = FindObjectOfType<T>() ?? new GameObject(typeof(T).Name).AddComponent<T>();
                _instance.Init();
            }
            return _instance;
        }
    }

    /// <summary>Whether an instance is alive, without creating one.</summary>
    public static bool HasInstance
    {
        get { return _instance || FindObjectOfType<T>(); }
    }

    protected virtual void Init()
    {
    }
}
