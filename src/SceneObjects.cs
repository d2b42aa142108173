using UnityEngine;

/// <summary>Switches the game between its garden and match-3 scenes.</summary>
public class SceneLoader : MonoSingleton<SceneLoader>
{
    public string ActiveScene = "GardenScene";

    public void SceneManagerOnActiveSceneChanged(string from, string to)
    {
        ActiveScene = to;
    }

    public void TryStartMatch3() { throw new System.NotImplementedException("Daily challenges and endless play"); }
}

/// <summary>The garden's location assets, hidden while the match-3 mode plays.</summary>
public class LocationAssetsHolder : MonoSingleton<LocationAssetsHolder>
{
}

/// <summary>The garden characters' pathfinding, off while the match-3 mode plays.</summary>
public class PathfinderManager : MonoSingleton<PathfinderManager>
{
}
