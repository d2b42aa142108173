using UnityEngine;

/// <summary>Switches the game between its garden and match-3 scenes.</summary>
public class SceneLoader : MonoSingleton<SceneLoader>
{
    public string ActiveScene = "GardenScene";

    public void SceneManagerOnActiveSceneChanged(string from, string to)
    {
        ActiveScene = to;
    }

    /// <summary>Goes over to the match-3 scene, unless it plays already.</summary>
    public void TryStartMatch3()
    {
        if (ActiveScene != "Match3Scene")
            MonoSingleton<Match3Engine.LevelLoadController>.Instance.StartMatch3Game();
    }
}

/// <summary>The garden's location assets, hidden while the match-3 mode plays.</summary>
public class LocationAssetsHolder : MonoSingleton<LocationAssetsHolder>
{
}

/// <summary>The garden characters' pathfinding, off while the match-3 mode plays.</summary>
public class PathfinderManager : MonoSingleton<PathfinderManager>
{
}
