using System;
using System.Collections.Generic;
using UnityEngine;

public enum DailyChallengeState
{
    Locked,
    Available,
    Progress,
    Completed,
    Expired
}

/// <summary>A daily challenge: a run of match-3 levels with rewards on some of them, open until its end time.</summary>
public class DailyChallenge
{
    private const string Challenges = "Daily challenges and endless play";

    public DailyChallengeSO DCSO;
    public DailyChallengeState CurrentState;

    public int GetCurrentMatch3UnlockCount() { throw new NotImplementedException(Challenges); }
    public int Match3LevelListLength() { throw new NotImplementedException(Challenges); }
    public int GetSecondsLeft() { throw new NotImplementedException(Challenges); }
    public List<int> GetRewardLevels() { throw new NotImplementedException(Challenges); }
    public int[] GetMatch3Levels(bool notPassed) { throw new NotImplementedException(Challenges); }
    public void SaveEndTime() { throw new NotImplementedException(Challenges); }
    public ChallengeRewardData GetRewardByLevelNumber(int levelNum) { throw new NotImplementedException(Challenges); }
}

/// <summary>A challenge's data: its levels, map, views and texts.</summary>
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
    public RewardType type;
    public int amount;
    public string iconName;
    public string reqName;
    public string additionalName;
    public string questToPlay;
}

/// <summary>The player's daily challenges.</summary>
[Serializable]
public class DailyChallengesController
{
    private const string Challenges = "Daily challenges and endless play";

    public DailyChallenge GetCurrentPlayingChallenge() { throw new NotImplementedException(Challenges); }
    public void UpdateChallenges() { throw new NotImplementedException(Challenges); }
    public void OnLevelFinished() { throw new NotImplementedException(Challenges); }
    public void OnLevelFailed() { throw new NotImplementedException(Challenges); }
    public void TryPlayChallengeAction(string questToPlay) { throw new NotImplementedException(Challenges); }
}
