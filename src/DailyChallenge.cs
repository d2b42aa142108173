using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Assets.Scripts.Core;
using UnityEngine;

public enum DailyChallengeState
{
    Available,
    Progress,
    Completed,
    Expired
}

/// <summary>
/// A daily challenge: a run of match-3 levels with rewards on some of them. Started, it is open until its end
/// time by the clock; the player's progress in it is kept with the player's data.
/// </summary>
public class DailyChallenge
{
    public DailyChallengeSO DCSO;
    public ChallengeData Data;

    private static PlayerProgress Progress
    {
        get { return MonoSingleton<StorageController>.Instance.Progress; }
    }

    public DailyChallengeState CurrentState
    {
        get { return Progress.challengeState; }
        set { Progress.challengeState = value; }
    }

    /// <summary>How many of its levels the player has won.</summary>
    public int GetCurrentMatch3UnlockCount()
    {
        return Progress.challengePassed;
    }

    public int Match3LevelListLength()
    {
        return Data.levels.Length;
    }

    /// <summary>Seconds until the end time; the whole duration before the challenge starts; below 0 once it is over.</summary>
    public int GetSecondsLeft()
    {
        if (Progress.challengeEndTicks == 0)
            return Data.hours * 3600;
        return (int)Math.Floor((new DateTime(Progress.challengeEndTicks, DateTimeKind.Utc) - DateTime.UtcNow).TotalSeconds);
    }

    /// <summary>The numbers (from 1) of the levels that carry a reward.</summary>
    public List<int> GetRewardLevels()
    {
        return Data.rewards.Select(r => r.level).ToList();
    }

    /// <summary>The challenge's levels; with notPassed, only those still to win.</summary>
    public int[] GetMatch3Levels(bool notPassed)
    {
        return notPassed ? Data.levels.Skip(GetCurrentMatch3UnlockCount()).ToArray() : Data.levels;
    }

    /// <summary>Starts the clock the first time: the challenge ends its duration from now.</summary>
    public void SaveEndTime()
    {
        if (Progress.challengeEndTicks == 0)
            Progress.challengeEndTicks = DateTime.UtcNow.AddHours(Data.hours).Ticks;
        MonoSingleton<StorageController>.Instance.SaveAll(true);
    }

    public ChallengeRewardData GetRewardByLevelNumber(int levelNum)
    {
        return Data.rewards.Find(r => r.level == levelNum);
    }
}

/// <summary>A challenge's view: the names of its pieces, its map, colours and texts.</summary>
public class DailyChallengeSO : ScriptableObject
{
    [Serializable]
    public class MapPoint
    {
        public Vector2 circlePos;
        public Vector2 trackPos;
    }

    public string bundlesName;
    public string bgPrefabName1, bgPrefabName2, rewardPrefabName, trackPrefabName, titleBGPrefabName, tracksFolderName;
    public string titleTextKey, descriptionTextKey;
    public string match3BG;
    public Color bgBottomGradient, bgTopGradient;
    public MapPoint[] map;
}

/// <summary>The reward of a challenge level.</summary>
public class ChallengeRewardData
{
    [XmlAttribute] public int level;
    [XmlAttribute] public RewardType type;
    [XmlAttribute] public int amount;
    [XmlAttribute] public string iconName;
    [XmlAttribute] public string reqName;
    [XmlAttribute] public string additionalName;
    [XmlAttribute] public string questToPlay;
}

/// <summary>A challenge as its data file gives it.</summary>
public class ChallengeData
{
    [XmlAttribute] public string id;
    [XmlAttribute] public int hours;
    public int[] levels;
    public List<ChallengeRewardData> rewards = new List<ChallengeRewardData>();
    public DailyChallengeSO view;
}

/// <summary>The player's daily challenges, from the data file Challenges/Challenges.</summary>
[Serializable]
public class DailyChallengesController
{
    private DailyChallenge _challenge;

    private static PlayerProgress Progress
    {
        get { return MonoSingleton<StorageController>.Instance.Progress; }
    }

    /// <summary>The challenge the player plays, or null when there is none to play.</summary>
    public DailyChallenge GetCurrentPlayingChallenge()
    {
        if (_challenge == null)
        {
            var asset = Resources.Load<TextAsset>("Challenges/Challenges");
            if (!asset)
                return null;
            var data = new LevelLoaderXML(new MemoryStream(asset.bytes)).Load<ChallengeData>();
            _challenge = new DailyChallenge { Data = data, DCSO = data.view };
        }
        return _challenge;
    }

    /// <summary>A challenge whose time is over expires.</summary>
    public void UpdateChallenges()
    {
        var challenge = GetCurrentPlayingChallenge();
        if (challenge != null && challenge.GetSecondsLeft() < 0 && challenge.CurrentState != DailyChallengeState.Completed)
            challenge.CurrentState = DailyChallengeState.Expired;
    }

    /// <summary>
    /// A level of the challenge is won: the count goes up to its number in the run and its reward is given, once;
    /// the last one completes the challenge.
    /// </summary>
    public void OnLevelFinished()
    {
        var challenge = GetCurrentPlayingChallenge();
        int won = MonoSingleton<Match3Engine.LevelLoadController>.Instance.CurrSequenceNum;
        if (won <= Progress.challengePassed)
            return;
        Progress.challengePassed = won;
        var reward = challenge.GetRewardByLevelNumber(Progress.challengePassed);
        if (reward != null)
            BaseReward.CreateRewardByType(reward.type, reward.amount, reward.reqName, reward.additionalName).DoPostAction();
        if (Progress.challengePassed >= challenge.Match3LevelListLength())
            challenge.CurrentState = DailyChallengeState.Completed;
    }

    public void OnLevelFailed()
    {
        Progress.challengeFails++;
    }

    /// <summary>Plays the garden's quest that shows a challenge's reward.</summary>
    public void TryPlayChallengeAction(string questToPlay)
    {
        if (!string.IsNullOrEmpty(questToPlay))
            Assets.Scripts.Cutscene.ActionManager.Instance.PlayAction(questToPlay);
    }
}
