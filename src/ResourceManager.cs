/*
 * Loads Unity assets by path through Resources.Load and builds the settings objects from XML text
 * assets. All three settings getters go through GetSettings, which caches one instance per type in
 * _settings. Each settings type is therefore read at most once per run, and later calls return the
 * same object. A missing settings file yields a default-constructed instance, which is cached the
 * same way.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>Loads the game's resources and its settings files from Resources.</summary>
public static class ResourceManager
{
    /// <summary>
    /// Keyed by the settings type; entries are only ever added, so a returned settings object is
    /// shared by every later caller.
    /// </summary>
    private static readonly Dictionary<Type, object> _settings = new Dictionary<Type, object>();

    public static T GetResource<T>(string path) where T : UnityEngine.Object
    {
        return Resources.Load<T>(path);
    }

    public static T GetResource<T>(string folder, string name) where T : UnityEngine.Object
    {
        // Joins the two parts with a slash, so ("Windows", "MailPopup") loads Windows/MailPopup.
        return Resources.Load<T>(folder + "/" + name);
    }

    public static GeneralSettings GetGeneralSettings()
    {
        return GetSettings<GeneralSettings>();
    }

    public static GameSettings GetGameSettings()
    {
        return GetSettings<GameSettings>();
    }

    public static TournamentSettings GetTournamentSettings()
    {
        return GetSettings<TournamentSettings>();
    }

    /// <summary>The settings file Settings/&lt;type name&gt;, read once.</summary>
    private static T GetSettings<T>() where T : new()
    {
        object settings;
        if (!_settings.TryGetValue(typeof(T), out settings))
        {
            // Uses the short type name without its namespace, so GameSettings is read from
            // Settings/GameSettings.
            var asset = Resources.Load<TextAsset>("Settings/" + typeof(T).Name);
            // A TextAsset converts to false when it is null, so a missing file gives new T() with
            // its field initialisers. That default is cached too, so the file is not looked for
            // again.
            settings = asset ? new LevelLoaderXML(new MemoryStream(asset.bytes)).Load<T>() : new T();
            _settings[typeof(T)] = settings;
        }
        return (T)settings;
    }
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

    /// <summary>The photos of the journal, unlocked fragment by fragment on photo levels.</summary>
    public List<string> journalPhotos = new List<string>();

    /// <summary>The boosters a new player starts with.</summary>
    public List<Assets.Scripts.Core.BoosterStock> startBoosters = new List<Assets.Scripts.Core.BoosterStock>();

    /// <summary>The level each booster opens at.</summary>
    public List<BoosterUnlock> boosterUnlockLevels = new List<BoosterUnlock>();
}

public class BoosterUnlock
{
    [System.Xml.Serialization.XmlAttribute] public BoosterType type;
    [System.Xml.Serialization.XmlAttribute] public int level;
}

public class TournamentSettings
{
    public bool disableTournaments;
    public int minM3LevelForTournaments;
}
