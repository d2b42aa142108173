using System;
using Assets.Scripts.Models;
using Match3Client;
using Match3Engine.UI.EventQueueController;
using Match3Engine;
using UnityEngine;

/// <summary>
/// The meta-game's state: the player's level, coins, stars and boosters, and the garden's systems the
/// match-3 mode hides while it plays.
/// </summary>
public class GameController : MonoSingleton<GameController>
{
    private const string Finish = "Winning, losing and leaving a level";
    private const string Boosters = "Boosters, the energy meter and extra goods";

    [NonSerialized] public bool isMatch3Mode;

    public CharactersController Characters = new CharactersController();
    public LocationsController Locations = new LocationsController();
    public GardenSceneGameEventsQueue GardenSceneGameEventsQueue = new GardenSceneGameEventsQueue();
    public Journal Journal = new Journal();
    public ABTests AB = new ABTests();
    public M3TournamentsClient M3Tournaments = new M3TournamentsClient();
    public DailyChallengesController DailyChallenges = new DailyChallengesController();
    public SpecialOffersController SpecialOffers = new SpecialOffersController();

    public Camera GetMainCamera() { throw new NotImplementedException("The start, and a level's board is built"); }
    public int GetMatch3Level() { throw new NotImplementedException("The start, and a level's board is built"); }
    public int GetRandomM3Level() { throw new NotImplementedException("Daily challenges and endless play"); }
    public void Match3LevelStarted() { throw new NotImplementedException(Finish); }
    public void CompleteMatch3Level(int addLevel, int coins, bool noKey) { throw new NotImplementedException(Finish); }
    public void QuitMatch3Level() { throw new NotImplementedException("Daily challenges and endless play"); }
    public int GetCoins() { throw new NotImplementedException(Finish); }
    public int GetStars() { throw new NotImplementedException(Finish); }
    public bool IsUserReadyForTournaments() { throw new NotImplementedException(Finish); }

    public bool IsBoosterLocked(BoosterType type) { throw new NotImplementedException(Boosters); }
    public int GetBoosterCount(BoosterType type) { throw new NotImplementedException(Boosters); }
    public bool IsBoosterSelected(BoosterType type) { throw new NotImplementedException(Boosters); }
    public void DeselectBooster(BoosterType type) { throw new NotImplementedException(Boosters); }
    public void ClearSelectedBoosters() { throw new NotImplementedException(Boosters); }
    public bool UseBooster(BoosterType type) { throw new NotImplementedException(Boosters); }
    public void AddBooster(BoosterType type, int count) { throw new NotImplementedException(Boosters); }
}

/// <summary>The garden's characters, hidden while the match-3 mode plays.</summary>
[Serializable]
public class CharactersController
{
    public bool Enabled = true;

    public void DisableCharacters(bool immediately) { Enabled = false; }
    public void EnableCharacters(bool immediately) { Enabled = true; }
}

/// <summary>The garden's location bundles.</summary>
[Serializable]
public class LocationsController
{
    public bool Loaded = true;

    public void UnloadAllLocationBundles() { Loaded = false; }
}

/// <summary>A/B tests that swap a level's file for another.</summary>
[Serializable]
public class ABTests
{
    /// <summary>No A/B test runs here: every level plays its own file.</summary>
    public ABLevelData GetABLevelData(int levelNum) { return null; }
}
