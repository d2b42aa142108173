using System;
using System.Collections.Generic;
using Assets.Scripts.Core;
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
    [NonSerialized] public bool isMatch3Mode;

    public CharactersController Characters = new CharactersController();
    public LocationsController Locations = new LocationsController();
    public GardenSceneGameEventsQueue GardenSceneGameEventsQueue = new GardenSceneGameEventsQueue();
    public Journal Journal = new Journal();
    public ABTests AB = new ABTests();
    public M3TournamentsClient M3Tournaments = new M3TournamentsClient();
    public DailyChallengesController DailyChallenges = new DailyChallengesController();
    public SpecialOffersController SpecialOffers = new SpecialOffersController();

    /// <summary>The garden's camera.</summary>
    [SerializeField] private Camera mainCamera;

    private readonly HashSet<BoosterType> _selectedBoosters = new HashSet<BoosterType>();

    private PlayerProgress Progress
    {
        get { return MonoSingleton<StorageController>.Instance.Progress; }
    }

    public Camera GetMainCamera()
    {
        return mainCamera;
    }

    /// <summary>The level the player plays next.</summary>
    public int GetMatch3Level()
    {
        return Progress.level;
    }

    /// <summary>A level for endless play: any of the playable levels.</summary>
    public int GetRandomM3Level()
    {
        return UnityEngine.Random.Range(1, ResourceManager.GetGameSettings().playableLevelsLimit + 1);
    }

    /// <summary>Counts a start of the player's level.</summary>
    public void Match3LevelStarted()
    {
        Progress.attempts++;
    }

    /// <summary>A won level: the player goes on by addLevel levels, takes the coins and, unless noKey, a key.</summary>
    public void CompleteMatch3Level(int addLevel, int coins, bool noKey)
    {
        Progress.level += addLevel;
        Progress.coins += coins;
        if (!noKey)
            Progress.keys++;
    }

    /// <summary>Pays coins; false, and nothing paid, when the player has too few.</summary>
    public bool SpendCoins(int coins)
    {
        if (Progress.coins < coins)
            return false;
        Progress.coins -= coins;
        return true;
    }
    /// <summary>
    /// A level of a challenge is won: the sequence goes on with its next level, loaded once the finish is
    /// handled as a level load is, and after its last the player is back in the garden with the challenge's map.
    /// </summary>
    public void QuitMatch3Level()
    {
        var llc = MonoSingleton<LevelLoadController>.Instance;
        if (llc.IsSequenceModeSequence() && !llc.IsSequenceComplete())
        {
            llc.Invoke("LoadNextLevelFromSequence", 0f);
            return;
        }
        llc.EndMatch3Game();
        var map = UIMainController.Instance.GetWindow<UIChallengesProgressPopup>("ChallengeProgressPopup");
        map.SetData(DailyChallenges.GetCurrentPlayingChallenge(), true);
        map.OpenWindow();
    }

    public int GetCoins()
    {
        return Progress.coins;
    }

    public int GetStars()
    {
        return Progress.stars;
    }

    /// <summary>Tournaments open at the level the tournament settings give, unless they are off.</summary>
    public bool IsUserReadyForTournaments()
    {
        var settings = ResourceManager.GetTournamentSettings();
        return !settings.disableTournaments && Progress.level >= settings.minM3LevelForTournaments;
    }

    /// <summary>A booster is locked until the player reaches the level the game settings open it at.</summary>
    public bool IsBoosterLocked(BoosterType type)
    {
        var unlock = ResourceManager.GetGameSettings().boosterUnlockLevels.Find(b => b.type == type);
        return unlock == null || Progress.level < unlock.level;
    }

    public int GetBoosterCount(BoosterType type)
    {
        var stock = Progress.boosters.Find(b => b.type == type);
        return stock != null ? stock.count : 0;
    }

    public bool IsBoosterSelected(BoosterType type)
    {
        return _selectedBoosters.Contains(type);
    }

    /// <summary>Chooses a pre-level booster, as the booster buttons do.</summary>
    public void SelectBooster(BoosterType type)
    {
        _selectedBoosters.Add(type);
    }

    public void DeselectBooster(BoosterType type)
    {
        _selectedBoosters.Remove(type);
    }

    public void ClearSelectedBoosters()
    {
        _selectedBoosters.Clear();
    }

    /// <summary>Takes one booster from the stock; false when there is none.</summary>
    public bool UseBooster(BoosterType type)
    {
        if (GetBoosterCount(type) <= 0)
            return false;
        AddBooster(type, -1);
        return true;
    }

    public void AddBooster(BoosterType type, int count)
    {
        var stock = Progress.boosters.Find(b => b.type == type);
        if (stock == null)
            Progress.boosters.Add(stock = new BoosterStock { type = type });
        stock.count += count;
    }
}

/// <summary>The garden's characters, hidden while the match-3 mode plays.</summary>
[Serializable]
public class CharactersController
{
    public bool Enabled = true;

    public void DisableCharacters(bool immediately)
    {
        Enabled = false;
    }

    public void EnableCharacters(bool immediately)
    {
        Enabled = true;
    }
}

/// <summary>The garden's location bundles.</summary>
[Serializable]
public class LocationsController
{
    public void UnloadAllLocationBundles()
    {
    }
}

/// <summary>A/B tests that swap a level's file for another.</summary>
[Serializable]
public class ABTests
{
    /// <summary>No A/B test runs here: every level plays its own file.</summary>
    public ABLevelData GetABLevelData(int levelNum)
    {
        return null;
    }
}
