using UnityEngine;

/// <summary>Loads the game's resources and its settings files from Resources.</summary>
public static class ResourceManager
{
    public static T GetResource<T>(string path) where T : Object
    {
        return Resources.Load<T>(path);
    }

    public static T GetResource<T>(string folder, string name) where T : Object
    {
        return Resources.Load<T>(folder + "/" + name);
    }

    public static GeneralSettings GetGeneralSettings() { throw new System.NotImplementedException("Level data"); }
    public static GameSettings GetGameSettings() { throw new System.NotImplementedException("Level data"); }
    public static TournamentSettings GetTournamentSettings() { throw new System.NotImplementedException("Level data"); }
}

public class GeneralSettings
{
    public enum Environment { Development, Production }

    public Environment environment;
    public bool DebugMode;
    public bool enableM3ForceFinishButton;
}

public class GameSettings
{
    public int playableLevelsLimit;
}

public class TournamentSettings
{
    public bool disableTournaments;
    public int minM3LevelForTournaments;
}
